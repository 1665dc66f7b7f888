using System;

/// <summary>
/// Shows an enum field as a set of flags in the inspector.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class EnumFlagsAttribute : Attribute
{
}
