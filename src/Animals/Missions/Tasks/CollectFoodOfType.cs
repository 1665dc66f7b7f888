/*
 * Narrows food collection to meat or plants. Food counts as meat when it carries an Animal
 * component. Null food is ignored.
 */
using System;
using UnityEngine;

namespace Animals.Missions.Tasks
{
	[CreateAssetMenu(menuName = "Task/Collect Food of Type")]
	public class CollectFoodOfType : CollectFood
	{
		public FoodType foodType;

		public enum FoodType
		{
			Meat,
			Plant
		}

		protected override void OnFoodAdded(Home home1, Food food)
		{
			if (food != null)
			{
				Animal animal = food.GetComponent<Animal>();

				switch (foodType)
				{
					case FoodType.Meat:
						if (animal)
						{
							// Removals are not filtered here, but the base only undoes food it
							// tracked.
							base.OnFoodAdded(home1, food);
						}

						break;

					case FoodType.Plant:
						if (!animal)
						{
							base.OnFoodAdded(home1, food);
						}

						break;
				}
			}
		}
	}
}
