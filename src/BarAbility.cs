/// <summary>
/// Pairs a stat with the bar of one interface layout; InterfaceChanger gives the stat that bar when
/// the layout is turned on.
/// </summary>
[System.Serializable]
public class BarAbility
{
	public StatAbility ability;
	public StatBar bar;
}
