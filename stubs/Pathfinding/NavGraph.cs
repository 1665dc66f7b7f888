// Stand-in for Pathfinding.NavGraph (A* Pathfinding Project): the base of the graphs AstarPath holds.
using UnityEngine;

namespace Pathfinding
{
	public abstract class NavGraph
	{
		// The node nearest to position, walkable or not; null when the graph has none.
		public abstract GraphNode GetNearest(Vector3 position);
	}
}
