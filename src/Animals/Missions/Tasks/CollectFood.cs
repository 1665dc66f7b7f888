/*
 * Counts food delivered to every Home found in the scene when the task is activated. Food that
 * this task counted and that is later removed takes one step of progress back.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Animals.Missions.Tasks
{
	[CreateAssetMenu(menuName = "Task/Collect food")]
	public class CollectFood : Task, IActivatable
	{
		private List<Food> collectedFood = new List<Food>();
		private Home[]     homes;

		public void Activate()
		{
			homes = FindObjectsOfType<Home>();
			foreach (Home home in homes)
			{
				// Both handlers are virtual, so subclasses can filter which food counts.
				home.FoodAdded += OnFoodAdded;
				home.FoodRemoved += OnFoodRemoved;
			}
		}

		public void Deactivate()
		{
			foreach (Home home in homes)
			{
				if (home != null)
				{
					if (home.FoodAdded != null)
					{
						home.FoodAdded -= OnFoodAdded;
					}

					if (home.FoodRemoved != null)
					{
						home.FoodRemoved -= OnFoodRemoved;
					}
				}
			}
		}

		protected virtual void OnFoodRemoved(Home home1, Food food)
		{
			// Only food this task counted takes its progress back.
			if (!collectedFood.Remove(food))
				return;
			// Subtracting two and then calling AddProgress, which adds one, nets minus one and
			// still sends the progress notifications. Example: 3 becomes 1, then 2.
			currentProgress -= 2;
			AddProgress();
		}

		protected virtual void OnFoodAdded(Home home1, Food food)
		{
			if (food != null)
			{
				// Null food still adds progress but is never tracked, so its removal cannot undo
				// it.
				collectedFood.Add(food);
			}

			AddProgress();
		}
	}
}
