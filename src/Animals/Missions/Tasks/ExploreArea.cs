/*
 * Completes when the player comes within the given radius of an explore point picked at
 * activation. Because a ScriptableObject cannot run coroutines, the distance polling runs as a
 * coroutine on the Player. Deactivate stops it.
 */
using System.Collections;
using UnityEngine;

namespace Animals.Missions.Tasks
{
	[CreateAssetMenu(menuName = "Task/Scout area")]
	public class ExploreArea : Task, IActivatable, ITargetable
	{
		public Transform target;
		public float     radius;

		private float        sqrRadius;
		private Vector3      targetPosition;
		private Coroutine    coroutine;
		private Transform    playerTransform;

		public void Activate()
		{
			// Overwrites any target set in the inspector.
			target = GamePrefabs.Instance.explorePoints.RandomItem();
			
			// Squared values avoid a square root. For example, radius 5 gives 25.
			sqrRadius = radius * radius;
			// The position is captured once, so a moving target is not followed.
			targetPosition = target.position.XZ();
			playerTransform = Player.Instance.animalTransform;
			coroutine = Player.Instance.StartCoroutine(CheckProgressCoroutine());
		}

		public void Deactivate()
		{
			if (coroutine != null)
			{
				Player.Instance.StopCoroutine(coroutine);
				coroutine = null;
			}
		}

		public IEnumerator CheckProgressCoroutine()
		{
			float sqrDistance = (playerTransform.position.XZ() - (targetPosition)).sqrMagnitude;
			while (sqrDistance > sqrRadius)
			{
				sqrDistance = (playerTransform.position.XZ() - (targetPosition)).sqrMagnitude;

				// Re-checks once per frame. After the loop ends, progress is added once and the
				// coroutine finishes.
				yield return 0;
			}

			AddProgress();
		}

		public Transform[] GetTargets()
		{
			return new[] {target};
		}
	}
}
