/*
 * Counts food the player's EatAbility reports as eaten.
 */
using UnityEngine;

namespace Animals.Missions.Tasks
{
	[CreateAssetMenu(menuName = "Task/Eat Food")]
	public class EatFood : Task, IActivatable
	{
		private EatAbility eatAbility;

		public void Activate()
		{
			eatAbility = Player.Instance.GetAbility<EatAbility>();
			if (eatAbility != null)
			{
				eatAbility.AteFood += OnAteFood;
			}
			else
			{
				// Without the ability, the task logs an error and never advances.
				Debug.LogError("There is no eat ability on player");
			}
		}

		private void OnAteFood(Food food)
		{
			// Passing the food lets subclasses filter it in CheckProgress.
			AddProgress(food);
		}

		public void Deactivate()
		{
			if (eatAbility != null && eatAbility.AteFood != null)
			{
				eatAbility.AteFood -= OnAteFood;
			}
		}
	}
}
