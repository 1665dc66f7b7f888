/*
 * Pairs analytics keys with values and sends them through Analytics.Instance.events.
 */
using System;
using AnalyticsPack;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace TELLEREN
{
    [Serializable]
    public class TELLEREN_Event
    {
        public string Event;
        public string Keys;
        public string GameObjSearchName;

        public void Call(params string[] values)
        {
            var keysSplit = Keys.Replace("%", String.Empty).Split(';');

            // Extra keys or values are dropped. For example, Keys "%type%;%item%" with the single
            // value "2" sends only type:2.
            int l = Mathf.Min(keysSplit.Length, values.Length);

            Call(Event, keysSplit.Take(l), values.Take(l));
        }

        public static void Call(string evtName, IEnumerable<string> keys, IEnumerable<string> values)
        {
            Dictionary<string, string> vals = new Dictionary<string, string>();

            IEnumerator<string> enumKeys = keys.GetEnumerator();
            IEnumerator<string> enumValues = values.GetEnumerator();

            string log = string.Empty;

            while (enumKeys.MoveNext() && enumValues.MoveNext())
            {
                var key = enumKeys.Current.Trim();
                var value = enumValues.Current.Trim();
                log += key + ":" + value + "; ";

                // Keys and values are trimmed, and a repeated key keeps its last value.
                vals[key] = value;
            }

            if (vals.Count < 1)
            {
                // The dictionary sent is never empty: with no pairs, it holds a single empty key
                // mapped to an empty value.
                vals[string.Empty] = string.Empty;
            }

            Debug.Log("TELLEREN Call: " + evtName + " -> " + log);

            Analytics.Instance.events.SendEvent(evtName, vals);
        }
    }
}
