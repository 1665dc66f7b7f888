using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One age of an animal: its scale, the abilities it switches off and on (by type name), and an
/// optional material that replaces every skin.
/// </summary>
[CreateAssetMenu(fileName = "Age", menuName = "Age")]
public class Age : ScriptableObject
{
	public float Scale = 1;
	public Material UniqueMaterial;
	public List<string> AbilitiesTypesToDeactivate = new List<string>();
	public List<string> AbilitiesTypesToActivate = new List<string>();
}
