/*
 * Defines the base for mission tasks kept as ScriptableObject assets: each counts progress toward
 * neededProgress and reports changes through several callbacks. Subclasses subscribe to game
 * events and call AddProgress. CheckProgress decides whether that call counts. Completion
 * listeners are one-shot: they run when progress reaches the goal and are then dropped. Listeners
 * added after the goal is reached are run at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Animals.Missions
{
	[CreateAssetMenu(fileName = "NewTask", menuName = "Create new task", order = 1001)]
	public abstract class Task : ScriptableObject, ICloneable, ISavable
	{
		public Action<Task> TaskChangedAction;

		[FormerlySerializedAs("Description")] 
		[SerializeField] private string description;
		
		[Header("Available ages/levels (task available):")]
		public List<Age> ages;
		public int minLevel = 0;
		public int maxLevel;
		
		[Header("Delta progress/time:")]
		public int         deltaProgressByLevel = 1;
		public float       deltaTimeByLevel;
		
		[Header("Progress:")]
		public int neededProgress = 1;
		
		[Header("Prizes:")]
		public int baseMoney, baseExpa, deltaMoney, deltaExpa;

		private int saveId;
		
		public           string Description
		{
			// Blank or all-space descriptions fall back to the asset name, which is then cached in
			// the field. Only spaces are stripped, so a description of tabs is kept.
			get
			{
				if (description == null || description.Replace(" ", string.Empty).Equals(string.Empty))
				{
					description = name;
				}

				return description;
			}
		}

		public event Action<Task> TaskCompleted
		{
			add
			{
				// A task that is already complete runs the new handler immediately and never
				// stores it.
				if (currentProgress >= neededProgress)
				{
					value(this);
				}
				else
				{
					taskCompleted += value;
				}
			}
			remove => taskCompleted -= value;
		}

		private event Action<Task> taskCompleted;
		public event Action<float, float> progressAction;
		private event Action<UnityEngine.Object> needToSaveAction;

		public Action<string, string> sendProgressDataAction;

		[ColorBackground(ColorBackground.ColorType.DebugOnly)] public int currentProgress;

		public void ResetProgress()
		{
			currentProgress = 0;
		}
		
		protected virtual bool CheckProgress(object targetObject = null)
		{
			return true;
		}

		/// <summary>
		/// Only the increment and its three notifications depend on CheckProgress. The save request
		/// and the completion check run on every call. Example: at 3 of 4, a passing call sends
		/// 0.75 and "4/4", fires completion and returns true.
		/// </summary>
		public bool AddProgress(object targetObject = null)
		{
			if (CheckProgress(targetObject))
			{
				currentProgress++;

				progressAction?.Invoke((float) currentProgress / neededProgress, 0f);

				TaskChangedAction?.Invoke(this);
				
				sendProgressDataAction?.Invoke(Description, currentProgress + "/" + neededProgress);
			}

			needToSaveAction?.Invoke(this);
			
			if (currentProgress >= neededProgress)
			{
				taskCompleted?.Invoke(this);
				// Clearing the handlers makes completion fire once, yet later calls at or above
				// the goal still return true.
				taskCompleted = null;
				return true;
			}

			return false;
		}

		/// <summary>
		/// MemberwiseClone is shallow, so the clone shares the ages list and the subscribed
		/// delegates.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}

		private void OnEnable()
		{
			// Reading the property is what stores the name fallback when the asset loads.
			string desc = this.Description;
		}
		
		public void SetNeedToSaveListener(Action<UnityEngine.Object> callback)
		{
			// Replaces any earlier listener rather than adding to it.
			needToSaveAction = callback;
		}
	}
}
