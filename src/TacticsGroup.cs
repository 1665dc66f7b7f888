using System;

/// <summary>
/// Groups of AI tactics; a strategy with no group set uses every tactic.
/// </summary>
[Flags]
public enum TacticsGroup
{
	WalkingAround = 1 << 0,
	Easy = 1 << 1,
	Manual = 1 << 2,
	BossRaid = 1 << 3
}
