using System;

/// <summary>
/// Names the abilities an ability needs on the same animal.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class RequiredAbilityAttribute : Attribute
{
	public readonly Type[] abilities;

	public RequiredAbilityAttribute(params Type[] abilities)
	{
		this.abilities = abilities;
	}
}
