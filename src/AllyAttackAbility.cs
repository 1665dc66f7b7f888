/// <summary>
/// Holds the base and per-level attack values for allies, filled from cloud data by ApplyCloudData.
/// </summary>
[Prefix("Атака союзников", "Ally's Attack", PrefixAttribute.PrefixType.Show), RequiredAbility(typeof(SpawnAlliesAbility))]
public class AllyAttackAbility : Ability
{
	public float baseAttack;
	public float perLevelBonus;

	public override void ApplyCloudData(Animal.CloudAbilitiesData data)
	{
		baseAttack = data.baseLevel;
		perLevelBonus = data.perLevelBonus;
	}
}
