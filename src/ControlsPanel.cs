using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The screen area that turns the camera: active while a finger pressed on it is held, and
/// currentVector is how far that finger moved since the last frame, scaled to degrees.
/// </summary>
public class ControlsPanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public static ControlsPanel Instance;

	// Degrees per pixel moved.
	public float sensitivity = 0.2f;

	[HideInInspector]
	public bool active;
	[HideInInspector]
	public Vector3 currentVector;

	int pointerId;
	Vector3 lastPosition;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	void OnDisable()
	{
		active = false;
		currentVector = Vector3.zero;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		active = true;
		pointerId = eventData.pointerId;
		lastPosition = eventData.position;
		currentVector = Vector3.zero;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (eventData.pointerId != pointerId)
			return;
		active = false;
		currentVector = Vector3.zero;
	}

	void Update()
	{
		if (!active)
			return;
		Vector3 position = PointerPosition();
		currentVector = (position - lastPosition) * sensitivity;
		lastPosition = position;
	}

	// The touch that pressed the panel (the joystick may hold another one); the mouse otherwise.
	Vector3 PointerPosition()
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			if (touch.fingerId == pointerId)
				return touch.position;
		}
		return Input.mousePosition;
	}
}
