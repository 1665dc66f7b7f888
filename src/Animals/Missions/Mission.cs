/*
 * Runs one mission as an ordered list of tasks kept in a saved ScriptableObject, to which the task
 * list and current task forward. Activate loads the saved data, tops it up with preset copies or
 * one random level-filtered task, picks the current task and subscribes to its events. The static
 * Progress call sends gameplay reports to the current task by type. When a task reports
 * completion, NextTask moves on, or past the end pays out, raises MissionComplete and may generate
 * another task. Activate, NextTask and Restart each save the data through SaveManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameCore;
using UnityEngine;
using UnityEngine.Events;

namespace Animals.Missions
{
	public class Mission : MonoBehaviour
	{		
		public string missionName = string.Empty;

		public bool generate;

		public bool launchNext;

		public bool canWin;

		/// <summary>
		/// This and currentTask both read through missionData, so it must be assigned before use;
		/// Activate swaps in the loaded copy first.
		/// </summary>
		public List<Task> tasks
		{
			get
			{
				return missionData.tasks;
			}
			set
			{
				missionData.tasks = value;
			}
		}

		public List<Task> availableTasks;

		public List<Task> presetTasks;

		public Task currentTask
		{
			get
			{
				return missionData.currentTask;
			}
			set
			{
				missionData.currentTask = value;
			}
		}

		public static Mission Instance
		{
			get
			{
				return MissionManager.Instance.currentMission;
			}
		}

		/// <summary>
		/// Returns false when there is no manager or mission mode is off; otherwise returns whether
		/// this report completed the current task.
		/// </summary>
		public static bool Progress(Type progressType, object target = null)
		{
			if(MissionManager.Instance == null || !MissionManager.Instance.missionMode)
			{
				return false;
			}

			return Instance.TaskProgress(progressType, target);
		}

		/// <summary>
		/// Adds a copy so that progress never alters the asset. The name is copied over because
		/// Instantiate would add a (Clone) suffix.
		/// </summary>
		private void Generate()
		{
			var tasksLevel = availableTasks.Where(task => task != null && task.minLevel <= Player.Instance.Level).ToList();

			var randomTask = tasksLevel.RandomItem();

			var availableTask = Instantiate(randomTask);
			availableTask.name = randomTask.name;
			tasks.Add(availableTask);
		}

		public void Activate()
		{
			Debug.Log(Application.persistentDataPath);
			missionData                 = SaveManager.Instance.LoadObject(name, missionData);

			InitializePresetTasks();

			if(tasks.Count == 0)
			{
				Generate();
			}

			if (tasks.Count > 0)
			{	
				if (currentTask == null)
				{
					currentTask = tasks[0];
				}
				
				TaskChanged?.Invoke(currentTask);
				
				if (currentTask is IActivatable activatable)
				{
					activatable.Activate();
				}

				currentTask.TaskChangedAction += OnTaskChanged;
				currentTask.TaskCompleted     += OnTaskCompleted;
				MissionActivated?.Invoke();
			}	
			
			SaveManager.Instance.SaveObject(missionData);
		}

		void InitializePresetTasks()
		{
			// Starts at the loaded count, so only presets past it are copied: with 2 saved tasks
			// and 5 presets, presets 2 to 4 are appended.
			for (int i = tasks.Count; i < presetTasks.Count; i++)
			{
				var task = Instantiate(presetTasks[i]);
				task.name = presetTasks[i].name;
				tasks.Add(task);
			}
		}

		void OnDestroy()
		{
			// Loaded tasks outlive the scene (SaveManager keeps them for the next load), so the
			// mission lets go of its task, or it would still move on and pay with the next one.
			if (missionData != null && currentTask != null)
				currentTask.TaskCompleted -= OnTaskCompleted;
		}

		void OnTaskCompleted(Task task)
		{
			// Unsubscribed before moving on, so this task can no longer drive the mission.
			task.TaskCompleted -= OnTaskCompleted;
			NextTask();
		}

		public void Restart()
		{
			if (missionData != null )
			{
				missionData.currentTask = null;
				if (missionData.tasks != null)
				{
					missionData.tasks.Clear();
				}
			}

			
			SaveManager.Instance.SaveObject(missionData);
		}

		public void NextTask()
		{
			// If currentTask is not in the list, LastIndexOf gives -1 and the index becomes 0.
			// With 3 tasks and the last one current, the index is 3, which ends the mission.
			int taskIndex = tasks.LastIndexOf(currentTask) + 1;

			if (taskIndex >= tasks.Count)
			{
				GameManager.Instance.AddMoney(currentTask.baseMoney);
				XPSpawnController.Instance.Spawn(currentTask.baseExpa);
				MissionComplete?.Invoke(this);

				if(canWin)
				{
					GameManager.Instance.AddMoney(currentTask.baseMoney);
					GameManager.Instance.Win();
					Generate();
				}
				else if (launchNext)
				{
					// MissionComplete above has told its handlers to launch the next mission.
				}
				else
				{
					Generate();
				}
				
			}

			// This is a second check rather than an else. Once Generate has appended a task, the
			// count grows past taskIndex and the mission goes straight into it. The launchNext
			// branch adds nothing, so this is skipped.
			if (taskIndex < tasks.Count)
			{

				if (currentTask is IActivatable activatable)
				{
					activatable.Deactivate();
				}

				currentTask = tasks[taskIndex];
				currentTask.TaskCompleted += OnTaskCompleted;
				currentTask.ResetProgress();

				if (currentTask is IActivatable activatable1)
				{
					activatable1.Activate();
				}
				TaskChanged?.Invoke(currentTask);
				
				currentTask.TaskChangedAction += OnTaskChanged;
				nextTaskEvent?.Invoke();
			}
			
			SaveManager.Instance.SaveObject(missionData);
		}

		private void OnTaskChanged(Task obj)
		{
			TaskChanged?.Invoke(obj);
		}

		private bool TaskProgress(Type progressType, object target)
		{
			// Matches the exact type or any subclass; an interface type never matches, as
			// IsSubclassOf only follows base classes.
			if (currentTask.GetType() == progressType || currentTask.GetType().IsSubclassOf(progressType))
			{
				var completed = currentTask.AddProgress(target);

				Debug.Log("NewMission > TaskProgress: " + progressType + " +1 / completed = " + completed);

				return completed;
			}

			return false;
		}

		[Serializable]
		public class SavableMissionData : ScriptableObject
		{
			public List<Task> tasks = new List<Task>();
			public Task       currentTask;
		}

		public SavableMissionData missionData;
		
		public UnityAction     nextTaskEvent;
		public UnityAction     MissionActivated;
		public Action<Task>    TaskChanged;
		public Action<Mission> MissionComplete;
	}
}
