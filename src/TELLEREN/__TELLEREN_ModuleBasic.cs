/*
 * Defines module assets that list the analytics events they offer. The racing and hello variants
 * also implement IExtEvent and carry runtime parameters. TELLEREN_Core hands the first IExtEvent
 * module in its list to Analytics, and GetAllParams exposes that module's current fields as
 * strings.
 */
using System.Collections.Generic;
using AnalyticsPack;
using UnityEngine;

namespace TELLEREN
{
    [CreateAssetMenu(menuName = "TELLEREN/New module", fileName = "TELLEREN_Module")]
    public class TELLEREN_ModuleBasic : ScriptableObject
    {
        /// <summary>
        /// TELLEREN_Core's EventByName, ModuleByEventName and ClosestValue all search this list.
        /// </summary>
        public List<TELLEREN_Event> availableEvents;
    }


    [CreateAssetMenu(menuName = "TELLEREN/New Racing module", fileName = "TELLEREN_RacingModule")]
    public class TELLEREN_RacingModule : TELLEREN_ModuleBasic, IExtEvent
    {
        /// <summary>
        /// The NonSerialized fields are not stored in the asset, so they hold values only while the
        /// game runs and start at defaults each time the asset is loaded.
        /// </summary>
        [System.NonSerialized]
        public int auto_name;
        [System.NonSerialized]
        public int location;
        [System.NonSerialized]
        public int race_type;
        [System.NonSerialized]
        public int tires_type;
        [System.NonSerialized]
        public int money;
        [System.NonSerialized]
        public int control_type;
        [System.NonSerialized]
        public int camera_position;
        [System.NonSerialized]
        public int current_lap;
        [System.NonSerialized]
        public int current_position;
        [System.NonSerialized]
        public float top_speed;
        [System.NonSerialized]
        public float acceleration;
        [System.NonSerialized]
        public float handing;
        [System.NonSerialized]
        public float breaking;
        [System.NonSerialized]
        public float reliability;
        [System.NonSerialized]
        public float nitro;
        [System.NonSerialized]
        public float slow_motion;
        [System.NonSerialized]
        public float pass_part_of_track;
        [System.NonSerialized]
        public float damage;

        /// <summary>
        /// One dictionary is kept and reused across calls to GetAllParams.
        /// </summary>
        private Dictionary<string, string> _params = null;

        /// <summary>
        /// Each call rewrites every entry and returns the same dictionary, so a caller holding an
        /// earlier result sees the new values. Float entries use ToString with the current culture,
        /// so 1.5 may come out as "1,5".
        /// </summary>
        public Dictionary<string, string> GetAllParams()
        {
            if (_params == null)
            {
                _params = new Dictionary<string, string>();
            }

            // auto_name is an int, so its entry holds a number, e.g. "3".
            _params["auto_name"] = auto_name.ToString();
            _params["location"] = location.ToString();
            _params["race_type"] = race_type.ToString();
            _params["tires_type"] = tires_type.ToString();
            _params["money"] = money.ToString();
            _params["control_type"] = control_type.ToString();
            _params["camera_position"] = camera_position.ToString();
            _params["current_lap"] = current_lap.ToString();
            _params["current_position"] = current_position.ToString();
            _params["top_speed"] = top_speed.ToString();
            _params["acceleration"] = acceleration.ToString();
            _params["handing"] = handing.ToString();
            _params["breaking"] = breaking.ToString();
            _params["reliability"] = reliability.ToString();
            _params["nitro"] = nitro.ToString();
            _params["slow_motion"] = slow_motion.ToString();
            _params["pass_part_of_track"] = pass_part_of_track.ToString();
            _params["damage"] = damage.ToString();

            return _params;
        }
    }

    [CreateAssetMenu(menuName = "TELLEREN/New Hello module", fileName = "TELLEREN_HelloModule")]
    public class TELLEREN_HelloModule : TELLEREN_ModuleBasic, IExtEvent
    {
        [System.NonSerialized]
        public int money;
        [System.NonSerialized]
        public int double_speed;
        [System.NonSerialized]
        public int ignore_neighbor;
        [System.NonSerialized]
        public int invisibility;
        [System.NonSerialized]
        public int silent_steps;

        /// <summary>
        /// Reused in the same way as the racing module's cache.
        /// </summary>
        private Dictionary<string, string> _params = null;

        /// <summary>
        /// Refreshes all five entries on every call and returns the shared dictionary.
        /// </summary>
        public Dictionary<string, string> GetAllParams()
        {
            if (_params == null)
            {
                _params = new Dictionary<string, string>();
            }

            _params["money"] = money.ToString();
            _params["double_speed"] = double_speed.ToString();
            _params["ignore_neighbor"] = ignore_neighbor.ToString();
            _params["invisibility"] = invisibility.ToString();
            _params["silent_steps"] = silent_steps.ToString();

            return _params;
        }

    }
}
