/*
 * Each fixed-update callback moves this object toward target and turns it toward target's
 * rotation, with optional smoothing. With wall clipping on, a sphere cast from wallClipStartPos
 * toward target finds a blocking collider on wallClipMask, and the object is placed short of the
 * hit instead of at target.
 */
using UnityEngine;
using System.Collections.Generic;

public class SmoothFollow : MonoBehaviour, IFixedUpdatable
{
	[SerializeField] public Transform target;
	[SerializeField] public float positionDamping;
	[SerializeField] public float rotationDamping;
	[Header("WallClip")]
	public bool useWallClip;
	public LayerMask wallClipMask;
	public bool useDamping = true;

	public Transform wallClipStartPos;

	public Renderer[] transparentRenderers;
	public AnimationCurve transparencyByDistanceCurve;
	public float sphereCastRadius = 0.3f;
	public List<Material> materials;
	/// <summary>
	/// Caches base.transform in Awake and hides the inherited property.
	/// </summary>
	private Transform transform;

	private void Awake ()
	{
		transform = base.transform;

		if (target)
			transform.Set(target, false, false);
		else
			return;
	}

	private void OnEnable ()
	{
		// Paired with OnDisable, so fixed updates are switched on and off together with the
		// component.
		this.EnableFixedUpdates ();
	}

	private void OnDisable ()
	{
		this.DisableFixedUpdates ();
	}

	void IFixedUpdatable.OnFixedUpdate ()
	{
		if (!target) {
			Debug.LogError ("There is no target!");
			return;
		}

		Vector3 targetPosition = target.position;
		if (useWallClip)
		{
			targetPosition = WallClipPosition();
		}
		if (useDamping)
		{
			// Moves a fraction of the remaining gap each call: with damping 5 and a step of 0.02,
			// that fraction is 10%.
			targetPosition = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * positionDamping);
			transform.position = targetPosition;
			// t is this object's distance from wallClipStartPos over the start-to-target distance.
			// At 2 of 4 units, t is 0.5 and the rotation aims halfway between the two rotations.
			var t =(transform.position - wallClipStartPos.position).magnitude / (wallClipStartPos.position - target.position).magnitude;
     		var targetRotation = Quaternion.Lerp(wallClipStartPos.rotation, target.rotation, t);
			transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, Time.deltaTime * rotationDamping);
		}
		else
			transform.Set(target, false, false);
	}

	Vector3 WallClipPosition()
    {
		RaycastHit raycastHit;
		var direction = target.position - wallClipStartPos.position;
		// The ray begins one radius behind the start point, and its length is extended by the same
		// amount to make up for it.
		var sphereRay = new Ray(wallClipStartPos.position - direction.normalized*sphereCastRadius, direction);
		if (Physics.SphereCast(sphereRay, sphereCastRadius, out raycastHit, direction.magnitude+sphereCastRadius, wallClipMask, QueryTriggerInteraction.Ignore))
		{
			// Backs off six radii from the hit distance: with radius 0.3 and a hit at 3, the point
			// lies 1.2 from the start. If the hit is closer than 1.8, the point ends up behind the
			// start.
			return wallClipStartPos.position + direction.normalized * (raycastHit.distance-sphereCastRadius*6);
		}
		else
			return target.position;
	}
}
