// Stand-in for UnityEngine.UI.Slider (engine): a value kept within min/max; a change invokes onValueChanged.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		float current;

		/// <summary>
		/// Setting minValue or maxValue leaves the value unclamped here; Unity clamps it again.
		/// </summary>
		public float minValue { get; set; } = 0f;
		public float maxValue { get; set; } = 1f;
		public bool wholeNumbers { get; set; }
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();

		public virtual float value
		{
			get => wholeNumbers ? Mathf.Round(current) : current;
			set
			{
				float v = Mathf.Clamp(value, minValue, maxValue);
				if (wholeNumbers)
					v = Mathf.Round(v);
				if (v == current)
					return;
				current = v;
				onValueChanged.Invoke(v);
			}
		}
	}
}
