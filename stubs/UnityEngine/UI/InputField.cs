// Stand-in for UnityEngine.UI.InputField (engine), for the host's typing: setting text shows it and invokes onValueChanged.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		string value = "";

		public Text textComponent { get; set; }
		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

		public string text
		{
			get => value;
			set
			{
				string v = value ?? "";
				if (v == this.value)
					return;
				this.value = v;
				if (textComponent != null)
					textComponent.text = v;
				onValueChanged.Invoke(v);
			}
		}
	}
}
