/*
 * Runs configurable action queues from Unity lifecycle hooks or button clicks. Each CallQueue
 * chooses its trigger, and its position in callActionQueues is its queue number.
 * ExecuteActionQueue hands the queue to a persistent coroutine runner, which executes the actions
 * one after another. An action can wait some frames, switch the analytics menu, or send an
 * analytics event whose values may contain %name% auto-properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AnalyticsPack;
using UnityEngine.UI;

namespace TELLEREN
{
    public class TELLEREN_ActionQueueCaller : MonoBehaviour
    {
        /// <summary>
        /// Starts with one default queue: a ButtonClick trigger holding a single CallEvent action.
        /// </summary>
        [HideInInspector]
        public List<CallQueue> callActionQueues = new List<CallQueue> { new CallQueue() };         

        /// <summary>
        /// Button listeners and Awake queues are wired here. The index is copied into queueIndex
        /// because idx keeps changing while the lambdas are created.
        /// </summary>
        void Awake()
        {
            int idx = -1;
            callActionQueues.ForEach(callQueue =>
            {
                idx++;
                switch (callQueue.executeOn)
                {
                    case ExecuteOn.ButtonClick:
                        // A ButtonClick queue needs a Button on the same GameObject. Without one,
                        // nothing hooks that queue up.
                        var button = GetComponent<Button>();
                        if (button)
                        {
                            int queueIndex = idx;
                            button.onClick.AddListener(() => { ExecuteActionQueue(queueIndex); });
                        }
                        break;
                    case ExecuteOn.Awake:
                        ExecuteActionQueue(idx);
                        break;
                }

            });
        }

        void Start()
        {
            int idx = -1;
            callActionQueues.ForEach(callQueue =>
            {
                // idx advances before the filter, so it stays equal to the list position even for
                // skipped queues.
                idx++;
                if (callQueue.executeOn != ExecuteOn.Start) return;
                
                {
                    ExecuteActionQueue(idx);
                }
            });
        }

        void OnEnable()
        {
            int idx = -1;
            callActionQueues.ForEach(callQueue =>
            {
                idx++;
                // Unity calls OnEnable after Awake and before Start, and again on each re-enable,
                // so these queues can run many times.
                if (callQueue.executeOn != ExecuteOn.OnEnable) return;

                {
                    ExecuteActionQueue(idx);
                }
            });
        }

        void OnDisable()
        {
            int idx = -1;
            callActionQueues.ForEach(callQueue =>
            {
                idx++;
                if (callQueue.executeOn != ExecuteOn.OnDisable) return;

                {
                    ExecuteActionQueue(idx);
                }
            });
        }

        private IEnumerator ExecuteActionQueueInternal(int queueNum)
        {
            // Yielding each action's iterator nests it, so a DelayFrames action holds back every
            // later action in the queue.
            foreach (var evt in callActionQueues[queueNum].queue)
            {
                yield return evt.Execute();
            }
        }

        public void ExecuteActionQueue(int queueNum)
        {
            if (queueNum < 0 || queueNum >= callActionQueues.Count)
            {
                Debug.LogWarning("TELLEREN Warning: wrong queue index");
                return;
            }

            // The coroutine runs on the shared runner rather than on this component, so a started
            // queue keeps going if this object is disabled or destroyed.
            TELLEREN_CoroutineRunner.Run(ExecuteActionQueueInternal(queueNum));
        }

        public enum ExecuteOn
        {
            ButtonClick,
            /// <summary>
            /// No hook handles Never, so such a queue runs only when ExecuteActionQueue is called
            /// explicitly.
            /// </summary>
            Never,
            Awake,
            OnEnable,
            Start,
            OnDisable
        }

        public enum ActionType
        {
            CallEvent,
            SwitchMenu,
            DelayFrames
        }

        [Serializable]
        public class CallQueue
        {
            public ExecuteOn executeOn = ExecuteOn.ButtonClick;
            public List<CallAction> queue = new List<CallAction> { new CallAction() };
        }

        [Serializable]
        public class CallAction
        {
            public ActionType aType = ActionType.CallEvent;

            public string evtName;
            public string evtKeys;
            public string evtValues;

            public string PrepareValues(string values)
            {
                // Every dot becomes a comma before substitution, e.g. "1.5;%menu%" becomes "1,5;"
                // followed by the current menu number.
                values = values.Replace('.', ',');

                foreach (var autoProp in TELLEREN_Core.AutoProperties)
                {
                    var key = "%" + autoProp.Key + "%";

                    // Only placeholders present in the string are evaluated, so an absent
                    // property's getter never runs.
                    if (!values.Contains(key)) continue;

                    try
                    {
                        var evaluatedValue = autoProp.Value();

                        values = values.Replace(key, evaluatedValue);
                    }
                    catch(Exception e)
                    {
                        // A property that throws is logged, and its placeholder text is left in
                        // the values.
                        Debug.LogError($"TELLEREN: Can not evaluate autoproperty <color=red>{key}</color>\n{e}");
                    }
                }

                return values;
            }

            public IEnumerator Execute()
            {
                //============= DELAY FRAMES
                if (aType == ActionType.DelayFrames)
                {
                    int numFramesToDelay = -1;
                    // Spaces are stripped first, so " 3 " waits three frames. A non-numeric value,
                    // zero or a negative number finishes the action at once.
                    if (int.TryParse(evtValues.Replace(" ", string.Empty), out numFramesToDelay))  //Parse value
                    {
                        while (numFramesToDelay-- > 0)
                        {
                            yield return 0;
                        }
                    }

                    yield break;
                }

                //=============SWITCH MENU
                if (aType == ActionType.SwitchMenu)
                {
                    AnalyticsPack.Menu val = AnalyticsPack.Menu.MainMenu;

                    try
                    {
                        // Enum.Parse here is case-sensitive and takes the menu name from evtKeys,
                        // not evtValues. An unknown name ends the action without changing the
                        // menu.
                        val = (AnalyticsPack.Menu)Enum.Parse(typeof(AnalyticsPack.Menu), evtKeys.Replace(" ", string.Empty));
                    }
                    catch
                    {
                        Debug.LogWarning($"No such menu \"{evtKeys}\"");

                        yield break;
                    }                    

                    Debug.Log("TELLEREN MenuSwitch: " + val);

                    AnalyticsPack.Analytics.Instance.CurrentMenu = val;

                    yield break;
                }

                //============= EVENT
                TELLEREN_Event fkuevt = TELLEREN_Core.EventByName(evtName);
                // Values are split on ';' after preparation, so a ';' produced by an auto-property
                // also splits a value.
                string[] preparedValuesArr = PrepareValues(evtValues).Split(';');

                if (fkuevt == null)
                {
                    // An event not registered in any module takes its keys from evtKeys, e.g. keys
                    // "type;item" with values "2;5" send type 2 and item 5.
                    TELLEREN_Event.Call(evtName, evtKeys.Split(';'), preparedValuesArr);
                }
                else
                {
                    // A registered event uses its own Keys, and evtKeys is ignored.
                    fkuevt.Call(preparedValuesArr);
                }
            }
        }
    }

    public class TELLEREN_CoroutineRunner : MonoBehaviour
    {
        private static TELLEREN_CoroutineRunner _current = null;

        public static void Run(IEnumerator routine)
        {
            // Unity's bool check treats a destroyed runner as missing, so a new persistent one is
            // created on demand.
            if (!_current)
            {
                _current = new GameObject("TELLEREN_CoroutineRunner").AddComponent<TELLEREN_CoroutineRunner>();
                DontDestroyOnLoad(_current);
            }

            _current.StartCoroutine(routine);

        }
    }
}
