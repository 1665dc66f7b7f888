// Stand-in for UnityEngine.EventSystems.EventSystem (engine): only the current one; the host sends pointer events itself.
namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
	}
}
