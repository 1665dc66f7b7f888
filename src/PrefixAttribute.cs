using System;

/// <summary>
/// Inspector label for an ability or a field: a Russian title, an optional hint, and whether the
/// prefix is shown.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field, Inherited = false)]
public class PrefixAttribute : Attribute
{
	public enum PrefixType
	{
		Hide,
		Show
	}

	public readonly string prefix;
	public readonly string description;
	public readonly PrefixType type;

	public PrefixAttribute(string prefix, string description = null, PrefixType type = PrefixType.Hide)
	{
		this.prefix = prefix;
		this.description = description;
		this.type = type;
	}
}
