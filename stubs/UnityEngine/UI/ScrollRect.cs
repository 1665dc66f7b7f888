// Stand-in for UnityEngine.UI.ScrollRect (engine): content and normalized scroll position; a change invokes onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		/// <summary>
		/// A plain stored value here; Unity derives the position from where the content sits in the
		/// viewport.
		/// </summary>
		Vector2 position;

		public RectTransform content { get; set; }
		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

		public Vector2 normalizedPosition
		{
			get => position;
			set
			{
				if (value == position)
					return;
				position = value;
				onValueChanged.Invoke(position);
			}
		}

		public float horizontalNormalizedPosition
		{
			get => position.x;
			set => normalizedPosition = new Vector2(value, position.y);
		}
	}
}
