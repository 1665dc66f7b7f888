using System;

/// <summary>
/// How a passive ability is meant to be refreshed: the allowed refresh kinds, the preferred one,
/// and the timer limits in seconds.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class TargetRefreshAttribute : Attribute
{
	public RefreshMask refreshType = RefreshMask.All;
	public PassiveAbility.RefreshType preferredRefresh = PassiveAbility.RefreshType.Update;
	public float refreshMin;
	public float refreshMax;
	public float refreshTime;
}
