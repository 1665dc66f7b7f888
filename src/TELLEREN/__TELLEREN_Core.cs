/*
 * Acts as the central config asset loaded from Resources. It lists the connected modules, whose
 * availableEvents are searched by the static lookups, and it supplies the %name% auto-properties
 * used in action values. ClosestValue picks the event whose GameObjSearchName tags match the most
 * given parent names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AnalyticsPack;

namespace TELLEREN
{
    [CreateAssetMenu(menuName = "TELLEREN/Main config (in resources)", fileName = "TELLEREN_CoreCfg")]
    public class TELLEREN_Core : ScriptableObject
    {
        private static TELLEREN_Core _instance = null;
        private static Dictionary<string, Func<string>> _properties;

        public static Dictionary<string, Func<string>> AutoProperties
        {
            get
            {
                if(_properties==null)
                {
                    _properties = new Dictionary<string, Func<string>>();

                    #region CURRENT MENU

                    // %menu% becomes the integer value of Analytics' current menu, evaluated at
                    // the moment of substitution.
                    _properties["menu"] = () =>
                    {
                        return ((int)Analytics.Instance.CurrentMenu).ToString();
                    };

                    #endregion
                   
                }

                return _properties;
            }
        }

        public static TELLEREN_Core Instance
        {
            get
            {
                if (_instance == null)
                {
                    // The asset must be at Resources/TELLEREN_CoreCfg. The first IExtEvent module is
                    // handed to Analytics only while playing.
                    _instance = Resources.Load<TELLEREN_Core>("TELLEREN_CoreCfg");

                    var extEvt = _instance.connectedModules.FirstOrDefault(x => x is IExtEvent) as IExtEvent;
                    if (extEvt != null && Application.isPlaying)
                    {
                        Analytics.Instance.extEvent = extEvt;
                    }
                }

                return _instance;
            }
        }

        public static TELLEREN_Event EventByName(string eventName)
        {
            var instance = Instance;

            // Modules are searched in list order, so the first matching event wins. The result is
            // null if no event has that name.
            return instance.connectedModules.SelectMany(x => x.availableEvents)
                .FirstOrDefault(x => x.Event == eventName);
        }

        public static TELLEREN_ModuleBasic ModuleByEventName(string eventName)
        {
            var instance = Instance;

            // Returns the first module, in list order, that lists the event, or null.
            return instance.connectedModules.FirstOrDefault(x => x.availableEvents.Any(e => e.Event == eventName));
        }

        public static T ModuleByType<T>() where T : TELLEREN_ModuleBasic
        {
            var instance = Instance;

            // Returns the first module assignable to T, so a subclass module also satisfies a
            // request for its base type.
            return instance.connectedModules.FirstOrDefault(x => x is T) as T;
        }
        
        public string ClosestValue(List<string> parents)
        {
            var eventResult = connectedModules.SelectMany(x => x.availableEvents).Select(x =>
            {
                // Tags are split on ';', stripped of spaces and lowercased, e.g. "Play Button;
                // *menu" gives "playbutton" and "*menu". Parent names are compared as given.
                var tags = x.GameObjSearchName.Split(new string[]{ ";" }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Replace(" ", String.Empty).ToLower().Trim());

                return new KeyValuePair<string, int>(x.Event, parents.Count(p =>
                {
                    return tags.Any(s =>
                    {
                        // A leading '*' means a suffix match and a trailing '*' a prefix match. A
                        // bare "*" becomes empty and matches every parent.
                        if (s.StartsWith("*"))
                        {
                            return p.EndsWith(s.Replace("*", String.Empty));
                        }

                        if (s.EndsWith("*"))
                        {
                            return p.StartsWith(s.Replace("*", String.Empty));
                        }

                        return p.Contains(s);
                    });
                }));
            });

            // Ties go to the first event in module order. With no events at all, Max throws
            // InvalidOperationException.
            int max = eventResult.Max(x => x.Value);
            return eventResult.FirstOrDefault(x => x.Value == max).Key;
        }

        public List<TELLEREN_ModuleBasic> connectedModules;
    }
}
