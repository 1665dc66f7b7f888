/*
 * Drives a virtual input axis from the forward and backward buttons among this object's children.
 * On enable it takes the first forward and first non-forward ControlsButton, replaces any axis
 * named axisName with a fresh one, shows only the buttons the chosen option allows and subscribes
 * to their pointer events. Pressing or entering a button sets the axis to 1 or -1, and releasing
 * or leaving sets it back. Update mirrors the axis into axisValue, and OnDisable removes the axis
 * again.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;

public class AdditionalControls : MonoBehaviour
{
	public enum ControlsOption
	{
		Both,
		OnlyForward,
		OnlyBackward
	}

	private ControlsButton forwardButton;
	private ControlsButton backwardButton;
	public ControlsOption controlsToUse;
	public float axisValue;
	public string axisName = "Forward";
	private bool m_UseForward;
	private bool m_UseBackward;
	private CrossPlatformInputManager.VirtualAxis m_ForwardVirtualAxis;

	private void OnEnable()
	{
		var buttons = GetComponentsInChildren<ControlsButton>();
		for (int i = 0; i < buttons.Length; i++)
		{
			if (buttons[i].forward)
			{
				// Only the first button of each kind is kept, and both kinds must be present
				// because CreateVirtualAxis uses them.
				if (forwardButton == null)
				{
					forwardButton = buttons[i];
				}
			}
			else
			{
				if (backwardButton == null)
				{
					backwardButton = buttons[i];
				}
			}
		}

		CreateVirtualAxis();
	}

	void UpdateVirtualAxis(float value)
	{
		CrossPlatformInputManager.SetAxis(m_ForwardVirtualAxis.name, value);
	}

	void CreateVirtualAxis()
	{
		// set whether the axes will work for both or only one axis
		m_UseForward = controlsToUse == ControlsOption.Both || controlsToUse == ControlsOption.OnlyForward;
		m_UseBackward = controlsToUse == ControlsOption.Both || controlsToUse == ControlsOption.OnlyBackward;

		// A previously registered axis with this name is removed so the new one can be registered
		// under the same name.
		if (CrossPlatformInputManager.AxisExists(axisName))
		{
			CrossPlatformInputManager.UnRegisterVirtualAxis(axisName);
		}

		m_ForwardVirtualAxis?.Remove();

		m_ForwardVirtualAxis = new CrossPlatformInputManager.VirtualAxis(axisName);
		CrossPlatformInputManager.RegisterVirtualAxis(m_ForwardVirtualAxis);

		// A hidden button raises no pointer events, so it cannot change the axis.
		forwardButton.gameObject.SetActive(m_UseForward);
		backwardButton.gameObject.SetActive(m_UseBackward);

		if (m_UseForward)
		{
			forwardButton.PointerDown += CheckButton;
			forwardButton.PointerEnter += CheckButton;
			forwardButton.PointerExit += UncheckButton;
			forwardButton.PointerUp += UncheckButton;
		}
		if (m_UseBackward)
		{
			backwardButton.PointerDown += CheckButton;
			backwardButton.PointerEnter += CheckButton;
			backwardButton.PointerExit += UncheckButton;
			backwardButton.PointerUp += UncheckButton;
		}
	}

	void OnDisable()
	{
		m_ForwardVirtualAxis.Remove();
		CrossPlatformInputManager.UnRegisterVirtualAxis(axisName);
		m_ForwardVirtualAxis = null;
	}

	void UncheckButton(PointerEventData data, ControlsButton button)
	{
		// Releasing forward while the backward button's active flag is set gives -1. Releasing
		// backward gives 0 in every case.
		var isBackwardUnckeck = button.forward && backwardButton.active;
		var isForwardUnckeck = !button.forward && forwardButton.active;

		if (isBackwardUnckeck || isForwardUnckeck)
		{
			UpdateVirtualAxis(button.forward ? -1 : 0);
		}
		else
		{
			UpdateVirtualAxis(0);
		}
	}

	void CheckButton(PointerEventData data, ControlsButton button)
	{
		// Forward gives 1 and backward gives -1, and entering a button counts the same as pressing
		// it.
		UpdateVirtualAxis(button.forward ? 1 : -1);
	}

	void Update()
	{
		// Read every frame, so axisValue reflects the latest pointer events.
		axisValue = CrossPlatformInputManager.GetAxis(axisName);
	}
}
