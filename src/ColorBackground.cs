using System;

/// <summary>
/// Tints a field in the inspector by its kind: debug-only values, interface links, or values that
/// depend on the model.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Class)]
public class ColorBackground : Attribute
{
	public enum ColorType
	{
		DebugOnly,
		GUI,
		ModelDependent
	}

	public readonly ColorType colorType;

	public ColorBackground(ColorType colorType)
	{
		this.colorType = colorType;
	}
}
