/*
 * Counts eaten food only when it matches the chosen type, judged by whether it carries an Animal
 * component.
 */
using System;
using UnityEngine;

namespace Animals.Missions.Tasks
{
	[CreateAssetMenu(menuName = "Task/Eat food with type")]
	public class EatFoodWithType : EatFood
	{
		public FoodType foodType;

		public enum FoodType
		{
			PlantFood,
			Meat
		}

		protected override bool CheckProgress(object targetObject = null)
		{
			Food food = targetObject as Food;

			if (food != null)
			{
				Animal animal = food.GetComponent<Animal>();

				switch (this.foodType)
				{
					case FoodType.Meat:
						return animal != null;

					case FoodType.PlantFood:
						return animal == null;

					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			// A target that is not Food fails the check. AddProgress still requests a save and
			// checks for completion.
			return false;
		}
	}
}
