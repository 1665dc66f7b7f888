// Stand-in for UnityEngine.Resources (engine): the host registers assets by path (Register); Load finds them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly List<KeyValuePair<string, Object>> s_Assets = new List<KeyValuePair<string, Object>>();

		// Host hook: makes `asset` loadable at `path` (a path under a Resources folder, without extension).
		public static void Register(string path, Object asset)
		{
			path = Normalize(path);
			s_Assets.RemoveAll(p => string.Equals(p.Key, path, StringComparison.OrdinalIgnoreCase));
			s_Assets.Add(new KeyValuePair<string, Object>(path, asset));
		}

		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

		public static Object Load(string path, Type systemTypeInstance)
		{
			path = Normalize(path);
			foreach (var pair in s_Assets)
				if (string.Equals(pair.Key, path, StringComparison.OrdinalIgnoreCase))
				{
					var found = Match(pair.Value, systemTypeInstance);
					if (found != null) return found;
				}
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}

		// A component type asked of a registered GameObject gives that component, as Unity does for prefabs.
		static Object Match(Object asset, Type type)
		{
			if (Object.IsNull(asset)) return null;
			if (type.IsInstanceOfType(asset)) return asset;
			if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return null;
		}

		static string Normalize(string path) => (path ?? "").Replace('\\', '/').Trim('/');
	}
}
