// Small helpers the scene builders use to make objects and interface elements in code, as the
// Unity editor would hold them in a scene.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
	static class Build
	{
		// Roots made inactive while a scene is built, switched on together at the end as a scene
		// load wakes its objects.
		static readonly List<GameObject> roots = new List<GameObject>();

		public static GameObject Root(string name)
		{
			var go = new GameObject(name);
			go.SetActive(false);
			roots.Add(go);
			return go;
		}

		public static void Wake()
		{
			var list = roots.ToArray();
			roots.Clear();
			foreach (var go in list)
				if (go != null) go.SetActive(true);
		}

		// Prefabs are kept under an inactive holder of the scene; a copy of one is active.
		static GameObject prefabs;

		public static GameObject Prefab(string name)
		{
			if (prefabs == null)
			{
				prefabs = new GameObject("Prefabs");
				prefabs.SetActive(false);
				prefabs.m_PrefabHolder = true;
			}
			return Child(name, prefabs.transform);
		}

		// A private [SerializeField] as the inspector sets it.
		public static void Set(object target, string field, object value)
		{
			for (var t = target.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(target, value); return; }
			}
			throw new ArgumentException(target.GetType().Name + " has no field " + field);
		}

		public static GameObject Child(string name, Transform parent, Vector3 localPosition = default)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent, false);
			go.transform.localPosition = localPosition;
			return go;
		}

		public static T Add<T>(GameObject go, Action<T> set = null) where T : Component
		{
			var c = go.AddComponent<T>();
			set?.Invoke(c);
			return c;
		}

		// Interface elements.
		public static GameObject Canvas(string name)
		{
			var go = Root(name);
			// A screen-space overlay: it covers the screen, whose corner is its point (0, 0).
			var rect = go.AddComponent<RectTransform>();
			rect.sizeDelta = new Vector2(Screen.width, Screen.height);
			rect.localPosition = rect.sizeDelta / 2;
			go.AddComponent<Canvas>();
			return go;
		}

		public static GameObject Panel(string name, Transform parent, bool active = true)
		{
			var go = new GameObject(name, typeof(RectTransform));
			go.transform.SetParent(parent, false);
			go.SetActive(active);
			return go;
		}

		public static Text Text(string name, Transform parent, string text = "")
		{
			var t = Panel(name, parent).AddComponent<Text>();
			t.text = text;
			return t;
		}

		public static Button Button(string name, Transform parent, UnityAction onClick)
		{
			var go = Panel(name, parent);
			go.AddComponent<Image>();
			var b = go.AddComponent<Button>();
			if (onClick != null) b.onClick.AddListener(onClick);
			return b;
		}

		public static Image Image(string name, Transform parent, bool filled = false)
		{
			var image = Panel(name, parent).AddComponent<Image>();
			if (filled) image.type = UnityEngine.UI.Image.Type.Filled;
			return image;
		}

		// A stat bar: a filled bar image and its icon.
		public static StatBar StatBar(string name, Transform parent)
		{
			var go = Panel(name, parent);
			var bar = Image("Fill", go.transform, true);
			var icon = Image("Icon", go.transform);
			return Add<StatBar>(go, s => { s.bar = bar; s.icon = icon; });
		}

		// An overlay that fills its parent and takes the touches meant for what lies under it.
		public static GameObject Overlay(string name, Transform parent)
		{
			var go = Panel(name, parent);
			var rect = (RectTransform)go.transform;
			rect.anchorMin = Vector2.zero;
			rect.anchorMax = Vector2.one;
			go.AddComponent<Image>();
			return go;
		}
	}
}
