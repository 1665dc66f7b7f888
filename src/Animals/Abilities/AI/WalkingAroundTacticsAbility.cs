/*
 * Wandering tactic: a random grid node inside viewBounds is picked on a worker thread and its
 * position becomes targetPosition. Act polls with at most one job at a time. It starts a search
 * when there is no node, the path target is reached, or a random roll succeeds, and takes the node
 * once the job reports IsDone. OnDestroy aborts a pending job.
 */
using UnityEngine;

using MyTools.Threads;

using Pathfinding;

namespace Animals.Abilities.AI
{
	public class WalkingAroundTacticsAbility : TacticsAbility
	{
		PathFindAbility pathFindAbility;

		GraphNode selectedNode;
		GetNodesThreaded getNodesThreadedJob;

		public float reselectNodePossibility = 0.2f;
		[SerializeField]
		private float minExecutionTime = 5f;
		[SerializeField]
		private float maxExecutionTime = 15f;

		public override void AbilityStart()
		{
			pathFindAbility = GetAbility<PathFindAbility>();
			AddPriorityModifier(this, 1f);
			// Drawn once per start, e.g. anywhere from 5 to 15 seconds with the defaults.
			estimateExecutionTime = Random.Range(minExecutionTime, maxExecutionTime);
			base.AbilityStart();
		}

		public override void Act()
		{
			base.Act();
			if (getNodesThreadedJob == null)
			{
				// With 0.2, about one Act in five starts a new search even mid-walk, as long as no
				// job is pending.
				if (selectedNode == null || pathFindAbility.TargetReached || Random.value <= reselectNodePossibility)
				{
					getNodesThreadedJob = new GetNodesThreaded { viewBounds = viewBounds };
					ThreadsManager.Instance.AddJob(getNodesThreadedJob);
				}
			}
			else
			{
				if (getNodesThreadedJob.IsDone)
				{
					selectedNode = getNodesThreadedJob.selectedNode;
					getNodesThreadedJob = null;
				}
			}
			// Until the first node arrives the target is the animal's own position, so it stays
			// where it is.
			targetPosition = selectedNode == null ? animal.animalTransform.position : (Vector3)selectedNode.position;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// A search still queued when the scene goes would read a grid that is gone.
			getNodesThreadedJob?.Abort();
		}

		class GetNodesThreaded : ThreadedJob
		{
			public GraphNode selectedNode;
			public Bounds viewBounds;

			public GetNodesThreaded() : base(null, null)
			{
			}

			protected override void ThreadFunction()
			{
				// Searches only the first graph, which must be a GridGraph for the cast to
				// succeed.
				var nodes = ((GridGraph)AstarPath.active.graphs[0]).GetNodesInRegion(viewBounds);
				selectedNode = nodes.RandomItem();
			}
		}
	}
}
