// Stand-in for UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager (Standard Assets): named virtual axes set by code or the host.
// A registered virtual axis answers GetAxis; any other name falls through to UnityEngine.Input.GetAxis.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
	public static class CrossPlatformInputManager
	{
		static readonly Dictionary<string, VirtualAxis> axes = new Dictionary<string, VirtualAxis>();

		// A fresh start (Engine.Reset) has no virtual axes.
		internal static void ResetAll() => axes.Clear();

		public static bool AxisExists(string name)
		{
			return axes.ContainsKey(name);
		}

		public static void RegisterVirtualAxis(VirtualAxis axis)
		{
			if (axes.ContainsKey(axis.name))
			{
				Debug.LogError("There is already a virtual axis named " + axis.name + " registered.");
				return;
			}
			axes.Add(axis.name, axis);
		}

		public static void UnRegisterVirtualAxis(string name)
		{
			if (name == null)
				throw new ArgumentNullException(nameof(name));
			axes.Remove(name);
		}

		public static float GetAxis(string name)
		{
			return axes.TryGetValue(name, out var axis) ? axis.GetValue : Input.GetAxis(name);
		}

		// Registers a virtual axis under the name first when there is none.
		public static void SetAxis(string name, float value)
		{
			if (!axes.TryGetValue(name, out var axis))
			{
				axis = new VirtualAxis(name);
				axes.Add(name, axis);
			}
			axis.Update(value);
		}

		public class VirtualAxis
		{
			float m_Value;

			public string name { get; private set; }

			public VirtualAxis(string name)
			{
				this.name = name;
			}

			public void Remove()
			{
				UnRegisterVirtualAxis(name);
			}

			public void Update(float value)
			{
				m_Value = value;
			}

			public float GetValue => m_Value;
		}
	}
}
