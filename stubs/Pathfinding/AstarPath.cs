// Stand-in for AstarPath (A* Pathfinding Project): the scene's pathfinding object; Awake makes it AstarPath.active.
// The scene configures it in code: var astar = go.AddComponent<AstarPath>();
//   astar.graphs = new NavGraph[] { new GridGraph(center, width, depth, nodeSize) };
// then sets node Walkable/Tag, and names tags in tagNames (e.g. astar.tagNames[1] = "water").
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
	public static AstarPath active;

	public NavGraph[] graphs = new NavGraph[0];

	// Tag names by index (0..31), as the A* inspector names them.
	public string[] tagNames = DefaultTagNames();

	static string[] DefaultTagNames()
	{
		var names = new string[32];
		names[0] = "Basic Ground";
		for (int i = 1; i < names.Length; i++)
			names[i] = "Tag " + i;
		return names;
	}

	void Awake()
	{
		active = this;
	}

	void OnDestroy()
	{
		if (active == this)
			active = null;
	}
}
