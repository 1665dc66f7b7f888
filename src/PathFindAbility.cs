using System.Collections.Generic;
using Pathfinding;
using UnityEngine;
using _Project.Code.Gameplay;

/// <summary>
/// Finds a path on the scene's grid to the target one ability asked for and gives the move
/// abilities a joystick-like moveDirection in the animal's own frame: x turns, z goes forward,
/// y climbs (for fliers and swimmers).
/// </summary>
[TargetRefresh(refreshType = RefreshMask.Update)]
public class PathFindAbility : PassiveAbility
{
	// Grid tags by name, used when the scene's AstarPath does not name them.
	private static readonly Dictionary<string, int> tagIndices = new Dictionary<string, int>
	{
		{ "water", 1 },
		{ "home", 2 }
	};

	[Header("Path Find")]
	public int graphMask = -1;
	public bool needToLookAtTarget;
	public float nextWaypointDistance = 1f;
	public float endReachedDistance = 1.5f;
	// A target that moved this far from the path's end gets a new path.
	public float repathDistance = 2f;
	public float repathRate = 0.5f;

	[ColorBackground(ColorBackground.ColorType.DebugOnly)]
	public Vector3 moveDirection;
	/// <summary>
	/// Set by abilities whose trigger touches the target.
	/// </summary>
	[ColorBackground(ColorBackground.ColorType.DebugOnly)]
	public bool targetReached;

	public Transform target { get; private set; }

	private Object requester;
	private Seeker seeker;
	// Named grounds are closed until an ability opens them (swimmers the water, allies the home).
	private readonly Dictionary<string, bool> tagAvailability = new Dictionary<string, bool>
	{
		{ "water", false },
		{ "home", false }
	};
	private List<Vector3> path;
	private int currentWaypoint;
	private Vector3 pathEnd;
	private float nextRepathTime;

	public bool TargetReached
	{
		get
		{
			if (target == null)
			{
				return false;
			}
			if (targetReached)
			{
				return true;
			}
			var pathfindRequester = requester as IPathfindTargetRequester;
			if (pathfindRequester != null && pathfindRequester.CheckTarget())
			{
				return true;
			}
			return (target.position - animal.animalTransform.position).XZ().sqrMagnitude <= endReachedDistance * endReachedDistance;
		}
	}

	public override void AbilityAwake()
	{
		type = RefreshType.Update;
		base.AbilityAwake();
	}

	public void SetTarget(Object requester, Transform target)
	{
		this.requester = requester;
		if (this.target != target)
		{
			this.target = target;
			Reset();
		}
	}

	public void SetTagAvailability(string tagName, bool available)
	{
		tagAvailability[tagName] = available;
		// The current path may cross ground that is closed now.
		path = null;
	}

	private int TraversableTags()
	{
		int tags = -1;
		foreach (var tag in tagAvailability)
		{
			int index = TagIndex(tag.Key);
			if (index >= 0 && !tag.Value)
			{
				tags &= ~(1 << index);
			}
		}
		return tags;
	}

	private static int TagIndex(string tagName)
	{
		if (AstarPath.active != null && AstarPath.active.tagNames != null)
		{
			int index = System.Array.IndexOf(AstarPath.active.tagNames, tagName);
			if (index >= 0)
			{
				return index;
			}
		}
		int tag;
		return tagIndices.TryGetValue(tagName, out tag) ? tag : -1;
	}

	/// <summary>
	/// Drops the current path and the reached flag; the next step searches again.
	/// </summary>
	public void Reset()
	{
		path = null;
		currentWaypoint = 0;
		targetReached = false;
		moveDirection = Vector3.zero;
		nextRepathTime = 0;
	}

	/// <summary>
	/// Searches a path to the target now. Without a grid, or with no way through it, the path is
	/// the straight line to the target.
	/// </summary>
	public void TrySearchPath()
	{
		nextRepathTime = Time.time + repathRate;
		if (target == null)
		{
			path = null;
			return;
		}

		Vector3 start = animal.animalTransform.position;
		pathEnd = target.position;
		path = null;
		if (AstarPath.active != null)
		{
			if (seeker == null)
			{
				seeker = GetComponent<Seeker>();
				if (seeker == null)
				{
					seeker = gameObject.AddComponent<Seeker>();
				}
			}
			seeker.traversableTags = TraversableTags();
			seeker.graphMask = graphMask;
			var foundPath = seeker.StartPath(start, pathEnd);
			if (foundPath != null && !foundPath.error && foundPath.vectorPath.Count > 0)
			{
				path = new List<Vector3>(foundPath.vectorPath);
			}
		}
		if (path == null)
		{
			path = new List<Vector3> { start, pathEnd };
		}
		// The first point is where the animal stands.
		currentWaypoint = path.Count > 1 ? 1 : 0;
	}

	public override void Act()
	{
		base.Act();

		if (target == null)
		{
			moveDirection = Vector3.zero;
			return;
		}

		Vector3 position = animal.animalTransform.position;
		if (TargetReached)
		{
			path = null;
			// Stands still, turning toward the target when asked to, or to the target's heading when
			// it stands on the target.
			Vector3 look = (target.position - position).XZ().sqrMagnitude < 0.01f ? target.forward : target.position - position;
			moveDirection = needToLookAtTarget ? LocalDirection(look, false) : Vector3.zero;
			return;
		}

		bool targetMoved = path != null && (target.position - pathEnd).sqrMagnitude > repathDistance * repathDistance;
		if (path == null || (targetMoved && Time.time >= nextRepathTime))
		{
			TrySearchPath();
		}

		// Skips the points already passed; the last one is the target itself.
		while (currentWaypoint < path.Count - 1 && (path[currentWaypoint] - position).XZ().sqrMagnitude <= nextWaypointDistance * nextWaypointDistance)
		{
			currentWaypoint++;
		}

		Vector3 waypoint = currentWaypoint == path.Count - 1 ? target.position : path[currentWaypoint];
		// Fliers and swimmers aim at the target's height, not at the grid's.
		waypoint.y = target.position.y;
		moveDirection = LocalDirection(waypoint - position, true);
	}

	/// <summary>
	/// The direction in the animal's frame, as a joystick would give it: a point behind makes it
	/// turn on the spot instead of walking backwards.
	/// </summary>
	private Vector3 LocalDirection(Vector3 direction, bool move)
	{
		Transform body = animal.animalTransform;
		Vector3 flat = direction.XZ();
		if (flat.sqrMagnitude < 0.0001f)
		{
			return Vector3.zero;
		}
		flat.Normalize();

		Vector3 forward = body.forward.XZ().normalized;
		Vector3 right = body.right.XZ().normalized;
		float x = Vector3.Dot(flat, right);
		float z = Vector3.Dot(flat, forward);
		if (z < 0)
		{
			x = x < 0 ? -1 : 1;
			z = 0;
		}
		if (!move)
		{
			// Only turns, and stops turning once it faces the target within a few degrees.
			return Mathf.Abs(x) < 0.05f ? Vector3.zero : new Vector3(Mathf.Clamp(x * 2, -1, 1), 0, 0);
		}

		float y = Mathf.Clamp(direction.y / Mathf.Max(direction.XZ().magnitude, 1f), -1, 1);
		return new Vector3(x, y, z);
	}
}
