/// <summary>
/// Tracks how many allies were spawned and the cap on them. MaxAllies adds perLevelBonus per level,
/// e.g. 5 plus 1 times 3 is 8. ApplyCloudData truncates the cloud values to integers.
/// </summary>
[Prefix("Базовый размер стаи", "Size of Pack", PrefixAttribute.PrefixType.Show), RequiredAbility(typeof(SpawnAlliesAbility))]
public class SizeOfPackAbility : Ability
{
	public int spawned;
	public int additionalAllies = 5;
	public int perLevelBonus = 1;

	public int MaxAllies { get { return additionalAllies + perLevelBonus * level; } }

	public override void ApplyCloudData(Animal.CloudAbilitiesData data)
	{
		additionalAllies = (int)data.baseLevel;
		perLevelBonus = (int)data.perLevelBonus;
	}
}
