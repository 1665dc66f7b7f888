/*
 * Turns the object to face the main camera each frame and scales it with its depth along the view
 * axis, for a near-constant on-screen size.
 */
using UnityEngine;

public class Billboard : MonoBehaviour 
{
	private Camera cam;
	public float size = 1;

	void Start () 
	{
		cam = Camera.main;
	}

	void LateUpdate()
	{

		if(cam == null)
			cam = Camera.main;
		
		transform.LookAt(cam.transform, cam.transform.up);
		transform.localScale = Vector3.one * CalculateGizmoScale(transform.position) * size;
		Vector3 rotation = transform.localRotation.eulerAngles;
		transform.localRotation = Quaternion.Euler(rotation);
	}

	float CalculateGizmoScale(Vector3 pos)
	{
		float dist = Vector3.Dot(pos - cam.transform.position, cam.transform.forward);
	
		float screenOffs = Mathf.Sqrt(cam.pixelWidth * cam.pixelWidth + cam.pixelHeight * cam.pixelHeight) * Mathf.Tan (cam.fieldOfView * Mathf.Deg2Rad);
		// Clamped above zero so objects at or behind the camera plane never get zero or flipped
		// scale.
		return Mathf.Max(0.0001f, dist / screenOffs * 100f);
	}
}
