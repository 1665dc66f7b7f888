using UnityEngine;

namespace Animals.Missions.Tasks
{
	/// <summary>
	/// Counts the player's kills of animals whose name contains nameMask; while it is the current
	/// task, BotManager spawns more of the matching bots.
	/// </summary>
	[CreateAssetMenu(menuName = "Task/Kill animal by name")]
	public class KillAnimalByName : Task, IActivatable
	{
		// Lower case, since BotManager compares it with lower-cased prefab names.
		public string nameMask;

		private AttackAbility attackAbility;
		private SuperAttackAbility superAttackAbility;
		private TongueAbility tongueAbility;

		public void Activate()
		{
			attackAbility = Player.Instance.GetAbility<AttackAbility>();
			superAttackAbility = Player.Instance.GetAbility<SuperAttackAbility>();
			tongueAbility = Player.Instance.GetAbility<TongueAbility>();

			if (attackAbility != null)
			{
				attackAbility.Kill += OnKill;
			}
			if (superAttackAbility != null)
			{
				superAttackAbility.Kill += OnKill;
			}
			if (tongueAbility != null)
			{
				tongueAbility.Kill += OnKill;
			}
		}

		public void Deactivate()
		{
			if (attackAbility != null)
			{
				attackAbility.Kill -= OnKill;
			}
			if (superAttackAbility != null)
			{
				superAttackAbility.Kill -= OnKill;
			}
			if (tongueAbility != null)
			{
				tongueAbility.Kill -= OnKill;
			}
		}

		private void OnKill(Animal animal)
		{
			AddProgress(animal);
		}

		protected override bool CheckProgress(object targetObject = null)
		{
			// Clones are named after their prefab, e.g. "Wolf(Clone)" matches "wolf".
			var animal = targetObject as Animal;
			return animal != null && !string.IsNullOrEmpty(nameMask) && animal.name.ToLower().Contains(nameMask.ToLower());
		}
	}
}
