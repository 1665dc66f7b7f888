using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// An on-screen button that is held rather than clicked: active while a finger is on it, also when
/// it slides on or off. AdditionalControls listens to the four events.
/// </summary>
public class ControlsButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
	public bool forward;

	[HideInInspector]
	public bool active;

	public event Action<PointerEventData, ControlsButton> PointerDown;
	public event Action<PointerEventData, ControlsButton> PointerUp;
	public event Action<PointerEventData, ControlsButton> PointerEnter;
	public event Action<PointerEventData, ControlsButton> PointerExit;

	public void OnPointerDown(PointerEventData eventData)
	{
		active = true;
		PointerDown?.Invoke(eventData, this);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		active = false;
		PointerUp?.Invoke(eventData, this);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		active = true;
		PointerEnter?.Invoke(eventData, this);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		active = false;
		PointerExit?.Invoke(eventData, this);
	}

	// A hidden button gets no pointer up, so it lets go here.
	void OnDisable()
	{
		active = false;
	}
}
