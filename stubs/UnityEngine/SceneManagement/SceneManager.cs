// Stand-in for UnityEngine.SceneManagement.SceneManager (engine): scenes are builders registered by the host (Engine.RegisterScene);
// a load destroys what isn't kept, runs the builder, makes the scene active and raises sceneLoaded.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		sealed class Entry
		{
			public int index;
			public string name;
			public Action build;
		}

		sealed class Pending
		{
			public Entry entry;
			public LoadSceneMode mode;
			public AsyncOperation operation;
		}

		static readonly List<Entry> s_Scenes = new List<Entry>();
		static readonly List<Pending> s_Pending = new List<Pending>();
		static Scene s_Active;
		static bool s_Loading;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() => s_Active;

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Request(Find(sceneBuildIndex, null), mode, null, sceneBuildIndex.ToString());
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Request(Find(-1, sceneName), mode, null, sceneName);

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Request(Find(sceneBuildIndex, null), mode, new AsyncOperation(), sceneBuildIndex.ToString());

		internal static void Register(int buildIndex, string name, Action build)
		{
			s_Scenes.RemoveAll(e => e.index == buildIndex);
			s_Scenes.Add(new Entry { index = buildIndex, name = name, build = build });
		}

		// A scene is found by build index, or by name or path ending in "/name".
		static Entry Find(int index, string name)
		{
			foreach (var e in s_Scenes)
				if (name == null ? e.index == index : e.name == name || name.EndsWith("/" + e.name) || name == e.name + ".unity")
					return e;
			return null;
		}

		// Outside a frame (the host starting) a plain load happens at once; otherwise at the end of the frame.
		static AsyncOperation Request(Entry entry, LoadSceneMode mode, AsyncOperation operation, string asked)
		{
			if (entry == null)
			{
				Debug.LogError("Scene '" + asked + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return null;
			}
			if (operation == null && !Engine.InFrame && !s_Loading && !Engine.Resetting)
				Load(entry, mode);
			else
				s_Pending.Add(new Pending { entry = entry, mode = mode, operation = operation });
			return operation;
		}

		internal static void ProcessPendingLoads()
		{
			if (s_Pending.Count == 0) return;
			var list = s_Pending.ToArray();
			s_Pending.Clear();
			foreach (var p in list)
			{
				if (p.operation != null && !p.operation.allowSceneActivation)
				{
					s_Pending.Add(p);
					continue;
				}
				Load(p.entry, p.mode);
				p.operation?.Complete();
			}
		}

		static void Load(Entry entry, LoadSceneMode mode)
		{
			s_Loading = true;
			try
			{
				var scene = new Scene(entry.index, entry.name);
				if (mode == LoadSceneMode.Single)
				{
					Engine.DestroySceneObjects();
					s_Active = scene;
					Time.LevelLoaded();
				}
				try { entry.build?.Invoke(); }
				catch (Exception e) { Debug.LogException(e); }
				var handlers = sceneLoaded;
				if (handlers == null) return;
				foreach (UnityAction<Scene, LoadSceneMode> handler in handlers.GetInvocationList())
				{
					try { handler(scene, mode); }
					catch (Exception e) { Debug.LogException(e); }
				}
			}
			finally
			{
				s_Loading = false;
			}
		}

		// Engine.Reset: no scene loaded or pending, no handler left from the old objects; registered scenes stay.
		internal static void ResetState()
		{
			s_Pending.Clear();
			s_Active = default;
			s_Loading = false;
			sceneLoaded = null;
		}
	}
}
