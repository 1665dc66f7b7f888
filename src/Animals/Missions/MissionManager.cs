/*
 * Holds the Missions found under this object and picks which one runs. Awake reads the mode flag
 * and saved index from PlayerPrefs, or disables the object when GameManager reports IsAngryAnimal.
 * Start activates the first mission in multiplayer and the second otherwise. Mission.Progress
 * reads missionMode and currentMission from here.
 */
using System;
using System.Collections.Generic;
using GameCore;
using UnityEngine;

namespace Animals.Missions
{
	public class MissionManager : Singleton<MissionManager>
	{
		internal  List<Mission>  missions;
		public    Mission currentMission;
		internal  int            currentMissionIndex;
		public    Action<Mission> MissionChanged;

		private int currentPlayerLevel;

		public bool missionMode { get; private set; }

		void Awake()
		{
			missions = new List<Mission>(GetComponentsInChildren<Mission>());

			if (GameManager.Instance.IsAngryAnimal)
			{
				gameObject.SetActive(false);
				return;
			}
			
			// GetInt returns 0 for a missing key, so with nothing saved the game starts outside
			// mission mode at index 0.
			missionMode          = PlayerPrefs.GetInt("MissionsMode") != 0;
			currentMissionIndex = PlayerPrefs.GetInt("currentMissionIndex");
		}

		void Start()
		{
			GC.Collect();
			Player.Instance.LevelChanged += OnLevelChanged;
			currentMission               =  GameManager.Instance.IsMultiplayer ? missions[0] : missions[1];
			currentMission.Activate();
			GC.Collect();
		}

		void OnLevelChanged(int level)
		{
			currentPlayerLevel = level;
		}

		public void Restart()
		{

			foreach (var mission in missions)
			{
				mission.Restart();
			}
		}
	}
}
