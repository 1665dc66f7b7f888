// The event system's part of the host's `pointer`: of the raycast-target graphics under a held
// finger the last made is taken as the front-most, and the nearest handler at or above it gets the
// pointer events as Unity sends them for a touch: enter and down when pressed, exit and enter as the
// finger slides, up and exit when lifted. Canvases are screen-space overlays: a point is the screen's.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	static class Pointer
	{
		static GameObject over, pressed;

		public static void Send(Vector2 point, TouchPhase phase)
		{
			var data = new PointerEventData(EventSystem.current) { position = point };
			var hit = !Input.GetMouseButton(0) ? null : Engine.Objects.LastOrDefault(o => o.activeInHierarchy
				&& o.GetComponent<Graphic>() is Graphic g && g.enabled && g.raycastTarget
				&& g.rectTransform.rect.Contains(g.rectTransform.InverseTransformPoint(point)));
			if (phase == TouchPhase.Ended)
				Handler<IPointerUpHandler>(pressed)?.OnPointerUp(data);
			if (hit != over)
			{
				Handler<IPointerExitHandler>(over)?.OnPointerExit(data);
				over = hit;
				Handler<IPointerEnterHandler>(over)?.OnPointerEnter(data);
			}
			if (phase == TouchPhase.Began)
				Handler<IPointerDownHandler>(pressed = hit)?.OnPointerDown(data);
		}

		static T Handler<T>(GameObject go) where T : class => go == null ? null : go.GetComponentInParent<T>();
	}
}
