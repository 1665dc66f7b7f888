// Stand-in for UnityEngine.UI.Selectable (engine): whether a control can be used.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;

		// Unity also asks the parent CanvasGroups; the game has none.
		public virtual bool IsInteractable() => interactable;
	}
}
