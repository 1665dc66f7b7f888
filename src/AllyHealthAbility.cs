/// <summary>
/// Holds the base and per-level health values for allies, filled from cloud data by ApplyCloudData.
/// </summary>
[Prefix("Здоровье союзников", "Ally's Healh", PrefixAttribute.PrefixType.Show), RequiredAbility(typeof(SpawnAlliesAbility))]
public class AllyHealthAbility : Ability
{
	public float baseHealth;
	public float perLevelBonus;

	public override void ApplyCloudData(Animal.CloudAbilitiesData data)
	{
		baseHealth = data.baseLevel;
		perLevelBonus = data.perLevelBonus;
	}
}
