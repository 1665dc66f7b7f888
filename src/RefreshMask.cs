using System;

/// <summary>
/// Refresh kinds an ability allows; the bits match PassiveAbility.RefreshType (Update 2,
/// FixedUpdate 4, TimedDelay 8).
/// </summary>
[Flags]
public enum RefreshMask
{
	Update = 1 << 1,
	FixedUpdate = 1 << 2,
	Timer = 1 << 3,
	Updates = Update | FixedUpdate,
	UpdateOrTimer = Update | Timer,
	All = Update | FixedUpdate | Timer
}
