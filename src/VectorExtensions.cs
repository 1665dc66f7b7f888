using System.Globalization;
using UnityEngine;

/// <summary>
/// Component helpers: each name keeps those components of the vector, and an argument sets the one
/// dropped (XZ(h) gives (x, h, z)); Y() keeps y only.
/// </summary>
public static class VectorExtensions
{
	public static Vector3 XZ(this Vector3 v)
	{
		return new Vector3(v.x, 0f, v.z);
	}

	public static Vector3 XZ(this Vector3 v, float y)
	{
		return new Vector3(v.x, y, v.z);
	}

	// The height is taken from another point, e.g. to look at something on one's own level.
	public static Vector3 XZ(this Vector3 v, Vector3 height)
	{
		return new Vector3(v.x, height.y, v.z);
	}

	public static Vector3 XY(this Vector3 v)
	{
		return new Vector3(v.x, v.y, 0f);
	}

	public static Vector3 XY(this Vector3 v, float z)
	{
		return new Vector3(v.x, v.y, z);
	}

	public static Vector3 YZ(this Vector3 v)
	{
		return new Vector3(0f, v.y, v.z);
	}

	public static Vector3 YZ(this Vector3 v, float x)
	{
		return new Vector3(x, v.y, v.z);
	}

	public static Vector3 Y(this Vector3 v)
	{
		return new Vector3(0f, v.y, 0f);
	}

	/// <summary>
	/// A random point on the same height up to range away on the ground plane.
	/// </summary>
	public static Vector3 RandomizeXZ(this Vector3 v, float range)
	{
		return v.RandomizeXZ(0f, range);
	}

	/// <summary>
	/// A random point on the same height between min and max away, in any direction: (4, 6) puts
	/// it on a ring around v.
	/// </summary>
	public static Vector3 RandomizeXZ(this Vector3 v, float min, float max)
	{
		float angle = Random.Range(0f, 2f * Mathf.PI);
		float distance = Random.Range(min, max);
		return new Vector3(v.x + Mathf.Cos(angle) * distance, v.y, v.z + Mathf.Sin(angle) * distance);
	}

	/// <summary>
	/// Reads back what Vector3.ToString() wrote, e.g. "(1.0, 2.5, -3.0)".
	/// </summary>
	public static Vector3 Vector3FromString(this string s)
	{
		string[] parts = s.Trim().TrimStart('(').TrimEnd(')').Split(',');
		return new Vector3(
			float.Parse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture),
			float.Parse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture),
			float.Parse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// Makes transform a child of target, at its position and rotation. The carried food is
	/// released with parent = null.
	/// </summary>
	public static void Set(this Transform transform, Transform target)
	{
		transform.Set(target, true, false);
	}

	/// <summary>
	/// As Set(target), then turned and moved so that pivot (a point inside transform, such as a grab
	/// point) lies on target with target's rotation.
	/// </summary>
	public static void Set(this Transform transform, Transform target, Transform pivot)
	{
		transform.Set(target);
		transform.rotation = target.rotation * Quaternion.Inverse(pivot.rotation) * transform.rotation;
		transform.position += target.position - pivot.position;
	}

	/// <summary>
	/// Puts transform at target's position and rotation; setParent also makes it target's child,
	/// setScale also gives it target's size.
	/// </summary>
	public static void Set(this Transform transform, Transform target, bool setParent, bool setScale)
	{
		if (setParent)
			transform.SetParent(target);
		transform.position = target.position;
		transform.rotation = target.rotation;
		if (setScale)
			transform.localScale = setParent ? Vector3.one : target.localScale;
	}
}
