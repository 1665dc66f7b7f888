using UnityEngine;

public static class QuaternionExtensions
{
	// Upright, facing a random direction.
	public static Quaternion RandomYRotation()
	{
		return Quaternion.Euler(0f, Random.Range(0f, 360f), 0f);
	}
}
