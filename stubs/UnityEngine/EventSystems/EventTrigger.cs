// Stand-in for UnityEngine.EventSystems.EventTrigger (engine): the callbacks set for each pointer event it gets.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	/// <summary>
	/// Only the four pointer events exist in this stub; Unity's EventTriggerType also has
	/// PointerClick, drag, drop, scroll, select, submit and cancel types.
	/// </summary>
	public enum EventTriggerType { PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3 }

	public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
	{
		[Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData> { }

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerEnter;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> triggers = new List<Entry>();

		void Execute(EventTriggerType id, BaseEventData eventData)
		{
			foreach (var entry in triggers)
				if (entry.eventID == id)
					entry.callback.Invoke(eventData);
		}

		public void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);
		public void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);
		public void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
		public void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
	}
}
