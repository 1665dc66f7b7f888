// Stand-in for Pathfinding.Util.ListPool<T> (A* Pathfinding Project): reuses cleared lists; safe from worker threads.
using System.Collections.Generic;

namespace Pathfinding.Util
{
	public static class ListPool<T>
	{
		static readonly Stack<List<T>> pool = new Stack<List<T>>();

		public static List<T> Claim()
		{
			lock (pool)
			{
				return pool.Count > 0 ? pool.Pop() : new List<T>();
			}
		}

		public static void Release(List<T> list)
		{
			if (list == null)
				return;
			list.Clear();
			lock (pool)
			{
				if (!pool.Contains(list))
					pool.Push(list);
			}
		}
	}
}
