// Stand-in for Pathfinding.GridGraph (A* Pathfinding Project): a flat grid of width x depth nodes, nodeSize metres apart, centred on center.
// Node (x, z) sits at center + ((x + 0.5 - width / 2) * nodeSize, 0, (z + 0.5 - depth / 2) * nodeSize) and is nodes[z * width + x].
// Every node starts walkable with Tag 0; the scene sets Walkable and Tag per node (e.g. over GetNodesInRegion(bounds)).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public class GridGraph : NavGraph
	{
		public readonly Vector3 center;
		public readonly int width;
		public readonly int depth;
		public readonly float nodeSize;
		public readonly GridNode[] nodes;

		public GridGraph(Vector3 center, int width, int depth, float nodeSize)
		{
			if (width < 1 || depth < 1 || nodeSize <= 0f)
				throw new ArgumentException("GridGraph needs width, depth >= 1 and nodeSize > 0");
			this.center = center;
			this.width = width;
			this.depth = depth;
			this.nodeSize = nodeSize;
			nodes = new GridNode[width * depth];
			for (int z = 0; z < depth; z++)
			{
				for (int x = 0; x < width; x++)
				{
					var p = new Vector3(OriginX + (x + 0.5f) * nodeSize, center.y, OriginZ + (z + 0.5f) * nodeSize);
					nodes[z * width + x] = new GridNode(this, x, z, (Int3)p);
				}
			}
		}

		float OriginX => center.x - width * nodeSize * 0.5f;
		float OriginZ => center.z - depth * nodeSize * 0.5f;

		// The node at column x, row z, or null outside the grid.
		public GridNode GetNode(int x, int z)
		{
			if (x < 0 || z < 0 || x >= width || z >= depth)
				return null;
			return nodes[z * width + x];
		}

		// A new list of the nodes whose position lies within the bounds' x and z range (y is ignored).
		// Reads only the graph, so worker threads may call it.
		public List<GraphNode> GetNodesInRegion(Bounds bounds)
		{
			var result = new List<GraphNode>();
			Vector3 min = bounds.min, max = bounds.max;
			int x0 = Math.Max(0, (int)Math.Floor((min.x - OriginX) / nodeSize) - 1);
			int x1 = Math.Min(width - 1, (int)Math.Ceiling((max.x - OriginX) / nodeSize));
			int z0 = Math.Max(0, (int)Math.Floor((min.z - OriginZ) / nodeSize) - 1);
			int z1 = Math.Min(depth - 1, (int)Math.Ceiling((max.z - OriginZ) / nodeSize));
			for (int z = z0; z <= z1; z++)
			{
				for (int x = x0; x <= x1; x++)
				{
					var node = nodes[z * width + x];
					var p = (Vector3)node.position;
					if (p.x >= min.x && p.x <= max.x && p.z >= min.z && p.z <= max.z)
						result.Add(node);
				}
			}
			return result;
		}

		public override GraphNode GetNearest(Vector3 position)
		{
			int x = Mathf.Clamp((int)Math.Floor((position.x - OriginX) / nodeSize), 0, width - 1);
			int z = Mathf.Clamp((int)Math.Floor((position.z - OriginZ) / nodeSize), 0, depth - 1);
			return nodes[z * width + x];
		}

		// The node nearest to position (in x and z) among those suitable, or null.
		internal GridNode GetNearest(Vector3 position, Func<GraphNode, bool> suitable)
		{
			var near = (GridNode)GetNearest(position);
			if (suitable(near))
				return near;
			GridNode best = null;
			float bestSqr = float.MaxValue;
			foreach (var n in nodes)
			{
				if (!suitable(n))
					continue;
				var p = (Vector3)n.position;
				float dx = p.x - position.x, dz = p.z - position.z;
				float sqr = dx * dx + dz * dz;
				if (sqr < bestSqr)
				{
					bestSqr = sqr;
					best = n;
				}
			}
			return best;
		}
	}
}
