using System;

/// <summary>
/// Animator state or parameter an ability drives, with the move types it applies to; tag groups
/// the animations (death, attack, surfaceMove...).
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class UsesAnimationAttribute : Attribute
{
	[Flags]
	public enum MoveType
	{
		Surface = 1 << 0,
		Fly = 1 << 1,
		Swim = 1 << 2,
		All = Surface | Fly | Swim
	}

	public readonly string animationName;
	public readonly string parameter;
	public readonly MoveType moveType;
	public string tag;

	public UsesAnimationAttribute(string animationName = "", string parameter = "", MoveType moveType = MoveType.All)
	{
		this.animationName = animationName;
		this.parameter = parameter;
		this.moveType = moveType;
	}
}
