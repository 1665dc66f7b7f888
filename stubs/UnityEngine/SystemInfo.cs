// Stand-in for UnityEngine.SystemInfo (engine): the machine's memory in megabytes.
using System;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
	}
}
