// Stand-in for UnityEngine.RigidbodyConstraints (engine): axes a Rigidbody may not move or turn on.
using System;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotation = 112,
		FreezeAll = 126
	}
}
