// Stand-in for UnityEngine.UI.LayoutGroup and GridLayoutGroup (engine): layout settings only; children are not moved.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class LayoutGroup : UIBehaviour { }

	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
		public Vector2 spacing { get; set; } = Vector2.zero;
	}
}
