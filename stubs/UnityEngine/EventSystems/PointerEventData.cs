// Stand-in for UnityEngine.EventSystems.BaseEventData and PointerEventData (engine): the data of one pointer event.
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		protected readonly EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public int pointerId { get; set; }
		public Vector2 position { get; set; }
	}
}
