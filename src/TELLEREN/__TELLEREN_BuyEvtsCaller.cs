/*
 * Fills a values template with item, type and level numbers, then runs a CallEvent action at once.
 */
using TELLEREN;
using System;
using System.Globalization;
using UnityEngine;

namespace TELLEREN
{
    [Serializable]
    public class TELLEREN_BuyEvtsCaller
    {
        [SerializeField]
        private TELLEREN_ActionQueueCaller.CallAction m_callAction = new TELLEREN_ActionQueueCaller.CallAction
        {
            aType = TELLEREN_ActionQueueCaller.ActionType.CallEvent,
            evtName = "Buy Item"
        };

        [SerializeField]
        private string m_valuesTemplate = "%type%; %item%";

        public void CallWithParams(int item, int? type = null, float? level = null)
        {
            string evtValues = m_valuesTemplate;
            // With the default template, item 3 and type 2 give "2; 3". Placeholders that are not
            // supplied stay as literal text.
            evtValues = evtValues.Replace("%item%", item.ToString());

            if (type != null)
                evtValues = evtValues.Replace("%type%", type.Value.ToString());

            if (level != null)
                evtValues = evtValues.Replace("%level%", level.Value.ToString(CultureInfo.InvariantCulture));

            m_callAction.evtValues = evtValues;

            // A CallEvent action never yields, so the first MoveNext sends the event
            // synchronously.
            var cEnumerator = m_callAction.Execute();

            while (cEnumerator.MoveNext()) ;

        }
    }
}
