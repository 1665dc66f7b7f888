/*
 * Drives the mission task UI: a mini panel with progress and time bars, and a big panel with a
 * description and progress text. Start zeroes the bars and shows the mini panel only in the
 * alternative interface when a MissionManager exists. It also hides the big panel and, in mission
 * mode, follows Mission.TaskChanged. OpenTaskPanel pauses the game with Time.timeScale 0 and swaps
 * the mini panel for the big one. CloseTaskPanel sets the time scale back to 1 and restores the
 * mini panel.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLogic;
using UniRx;
using Animals.Abilities;
using System;

namespace Animals.Missions
{
    public class TaskInterfaceController : MonoBehaviour
    {
        public InterfaceChanger changer;
        /// <summary>
        /// Raised after the big panel has been shown.
        /// </summary>
        public Action OpenTaskPanelEvent;

        [Header("Task mini panel: ")]
        public GameObject MiniPanel;
        public StaticStatBar ProgressTaskBar;
        public StaticStatBar TimeTaskBar;

        [Header("Task panel: ")]
        public GameObject TaskPanel;
        public Text DescriptionTaskText;
        public Text ProgressTaskText;

        void Start()
        {
            if (ProgressTaskBar)
                ProgressTaskBar.fillAmount = 0;
            if (TimeTaskBar) 
                TimeTaskBar.fillAmount = 0;

            if (changer == null) 
                changer = InterfaceChanger.Instance;
            if (changer != null && MiniPanel)
            {
                if (changer.interfaceType == InterfaceTypes.Alternative && Singleton<MissionManager>.Instance != null)
                    MiniPanel.SetActive(true);
                else
                    MiniPanel.SetActive(false);
            }
            if (TaskPanel)
            {
                TaskPanel.SetActive(false);
            }

            // The panels follow the current task of the mission being played.
            if (Singleton<MissionManager>.Instance != null && Singleton<MissionManager>.Instance.missionMode)
            {
                OnTaskChanged(Mission.Instance.currentTask);
                Mission.Instance.TaskChanged += OnTaskChanged;
            }
        }

        void OnTaskChanged(Task task)
        {
            // Example: progress 3 of 10 gives the text "3/10" and a bar at 0.3. The time passed is
            // 0, so the time bar is hidden.
            SetBigPanelText(task.Description, task.currentProgress + "/" + task.neededProgress);
            // The float cast keeps the division from truncating to 0.
            SetMiniPanelStats((float) task.currentProgress / task.neededProgress, 0);
        }

        public void SetBigPanelText(string descText, string progressText)
        {
            if (DescriptionTaskText)
            {
                DescriptionTaskText.text = descText;
            }
            if (ProgressTaskText)
            {
                ProgressTaskText.text = progressText;
            }
        }

        public void SetMiniPanelStats(float progress, float time)
        {
            if (ProgressTaskBar)
                ProgressTaskBar.bar.fillAmount = progress;
            if (TimeTaskBar)
            {
                // A time of zero or less hides the time bar instead of emptying it.
                if (time > 0)
                {
                    if (!TimeTaskBar.gameObject.activeSelf)
                        TimeTaskBar.gameObject.SetActive(true);
                    TimeTaskBar.fillAmount = time;
                }
                else
                {
                    TimeTaskBar.gameObject.SetActive(false);
                }
            }
        }

        public void SetProgress(string _missionName, string _progress)
        {
            // This does nothing when no UIController instance exists.
            if (UIController.Instance)
                UIController.Instance.SetProgress(_missionName, _progress);
        }

        public void OpenTaskPanel()
        {
            if (TaskPanel)
            {
                // The pause happens only when TaskPanel exists, while CloseTaskPanel always sets
                // the time scale back to 1.
                Time.timeScale = 0;
                TaskPanel.SetActive(true);
                if (OpenTaskPanelEvent != null) OpenTaskPanelEvent();

                if (MiniPanel)
                {
                    MiniPanel.SetActive(false);
                }
            }
        }

        public void CloseTaskPanel()
        {
            Time.timeScale = 1;
            if (TaskPanel)
            {
                TaskPanel.SetActive(false);
            }
            // The mini panel comes back only where Start showed it.
            if (MiniPanel && (changer == null || (changer.interfaceType == InterfaceTypes.Alternative && Singleton<MissionManager>.Instance != null)))
            {
                MiniPanel.SetActive(true);
            }
        }
    }
}
