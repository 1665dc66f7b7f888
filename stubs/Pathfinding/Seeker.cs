// Stand-in for Pathfinding.Seeker, Path and OnPathDelegate (A* Pathfinding Project): an A* search over a grid graph, done at once.
// StartPath searches the first GridGraph of AstarPath.active.graphs whose bit is set in graphMask (graphs[0] with the default -1),
// from the walkable node nearest start to the walkable node nearest end, stepping only on walkable nodes whose
// Tag bit is set in traversableTags. The callback, if any, runs before StartPath returns.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public delegate void OnPathDelegate(Path p);

	public class Path
	{
		// Start point, the nodes' positions, end point; empty on error.
		public List<Vector3> vectorPath = new List<Vector3>();
		public List<GraphNode> path = new List<GraphNode>();
		// True when there is no graph or no walkable route.
		public bool error;
		public string errorLog = string.Empty;

		internal static Path Error(string log)
		{
			return new Path { error = true, errorLog = log };
		}
	}

	public class Seeker : MonoBehaviour
	{
		// Bit i set: nodes with Tag i may be crossed.
		public int traversableTags = -1;
		// Bit i set: graphs[i] may be searched.
		public int graphMask = -1;

		public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback = null)
		{
			var p = Search(start, end);
			callback?.Invoke(p);
			return p;
		}

		Path Search(Vector3 start, Vector3 end)
		{
			var astar = AstarPath.active;
			if (astar == null || astar.graphs == null)
				return Path.Error("No AstarPath object in the scene");
			GridGraph graph = null;
			for (int i = 0; i < astar.graphs.Length && i < 32; i++)
			{
				if ((graphMask >> i & 1) != 0 && astar.graphs[i] is GridGraph g)
				{
					graph = g;
					break;
				}
			}
			if (graph == null)
				return Path.Error("No grid graph in graphMask " + graphMask);

			int tags = traversableTags;
			Func<GraphNode, bool> passable = n => n.Walkable && (tags >> (int)(n.Tag & 31) & 1) != 0;
			var from = graph.GetNearest(start, passable);
			var to = graph.GetNearest(end, passable);
			if (from == null || to == null)
				return Path.Error("No walkable node near the start or end");

			var nodes = FindNodes(graph, from, to, passable);
			if (nodes == null)
				return Path.Error("No route from " + start + " to " + end);

			var p = new Path { path = nodes };
			// As the default start/end modifier: the exact start and end points stand for the first and
			// last nodes, so the path never leads back to the middle of the start node.
			p.vectorPath.Add(start);
			for (int i = 1; i < nodes.Count - 1; i++)
				p.vectorPath.Add((Vector3)nodes[i].position);
			p.vectorPath.Add(end);
			return p;
		}

		static List<GraphNode> FindNodes(GridGraph graph, GridNode from, GridNode to, Func<GraphNode, bool> passable)
		{
			int count = graph.nodes.Length;
			var cost = new float[count];
			var parent = new int[count];
			var closed = new bool[count];
			for (int i = 0; i < count; i++)
			{
				cost[i] = float.MaxValue;
				parent[i] = -1;
			}
			var open = new PriorityQueue<GridNode, float>();
			cost[from.NodeInGridIndex] = 0f;
			open.Enqueue(from, Heuristic(from, to, graph.nodeSize));

			while (open.TryDequeue(out var node, out _))
			{
				int index = node.NodeInGridIndex;
				if (closed[index])
					continue;
				closed[index] = true;
				if (node == to)
					break;
				node.GetConnections(other =>
				{
					var next = (GridNode)other;
					int j = next.NodeInGridIndex;
					if (closed[j] || !passable(next))
						return;
					float step = (next.x != node.x && next.z != node.z ? 1.41421356f : 1f) * graph.nodeSize;
					float c = cost[index] + step;
					if (c < cost[j])
					{
						cost[j] = c;
						parent[j] = index;
						open.Enqueue(next, c + Heuristic(next, to, graph.nodeSize));
					}
				});
			}

			if (!closed[to.NodeInGridIndex])
				return null;
			var result = new List<GraphNode>();
			for (int i = to.NodeInGridIndex; i != -1; i = parent[i])
				result.Add(graph.nodes[i]);
			result.Reverse();
			return result;
		}

		// Octile distance: the exact cost on an open 8-connected grid.
		static float Heuristic(GridNode a, GridNode b, float nodeSize)
		{
			int dx = Math.Abs(a.x - b.x), dz = Math.Abs(a.z - b.z);
			return (Math.Max(dx, dz) + 0.41421356f * Math.Min(dx, dz)) * nodeSize;
		}
	}
}
