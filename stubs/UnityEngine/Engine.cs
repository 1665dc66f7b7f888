// Host hook of the engine stand-in (not a Unity type): registers scenes, runs frames, resets; keeps the live objects,
// sends the lifecycle messages and runs coroutines and pending destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<DestroyEntry> s_DestroyQueue = new List<DestroyEntry>();
		static readonly List<Component> s_Buffer = new List<Component>();

		internal static bool InFrame { get; private set; }
		internal static bool Resetting { get; private set; }

		// All live GameObjects in creation order (a snapshot).
		public static IEnumerable<GameObject> Objects => s_Objects.FindAll(go => !go.m_Destroyed);

		public static void RegisterScene(int buildIndex, string name, Action build) => SceneManager.Register(buildIndex, name, build);

		internal static void Register(GameObject go) => s_Objects.Add(go);

		// ---- The frame ----

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++) Frame();
		}

		public static void Frame()
		{
			if (InFrame) throw new InvalidOperationException("Engine.Frame() called during a frame.");
			InFrame = true;
			try
			{
				Time.BeginFrame();
				RunPendingStarts();
				while (Time.BeginFixedStep())
				{
					try
					{
						CallAll("FixedUpdate");
						try { Physics.Simulate(Time.fixedDeltaTime); }
						catch (Exception e) { Debug.LogException(e); }
						ResumeCoroutines(Phase.FixedUpdate);
					}
					finally
					{
						Time.EndFixedStep();
					}
				}
				RunPendingStarts();
				CallAll("Update");
				ResumeCoroutines(Phase.Update);
				CallAll("LateUpdate");
				ResumeCoroutines(Phase.EndOfFrame);
				// Destroy calls take effect only here, after WaitForEndOfFrame coroutines have
				// run. Unity destroys before rendering, so its end-of-frame coroutines no longer
				// see an object destroyed that frame, while here they still do.
				ProcessDestroyQueue();
				SceneManager.ProcessPendingLoads();
				s_Objects.RemoveAll(go => go.m_Destroyed);
			}
			finally
			{
				InFrame = false;
				Input.EndFrame();
			}
		}

		// Destroys every object at once (DontDestroyOnLoad ones too, with OnDisable/OnDestroy as on quitting) and clears
		// timers, coroutines, pending loads, time and input; registered scenes and Resources stay.
		public static void Reset()
		{
			Resetting = true;
			try
			{
				for (int pass = 0; pass < 10; pass++)
				{
					var roots = s_Objects.FindAll(go => !go.m_Destroyed && !go.m_Dying && (go.m_Transform.m_Parent == null || go.m_Transform.m_Parent.m_Destroyed));
					if (roots.Count == 0) break;
					foreach (var go in roots) DestroyGameObject(go);
				}
				foreach (var go in s_Objects)
				{
					foreach (var c in go.m_Components) c.MarkDestroyed();
					go.MarkDestroyed();
				}
				s_Objects.Clear();
				s_PendingStart.Clear();
				s_Coroutines.Clear();
				s_DestroyQueue.Clear();
				SceneManager.ResetState();
				Time.Reset();
				Input.ResetAll();
				UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.ResetAll();
				Physics.ResetState();
			}
			finally
			{
				Resetting = false;
			}
		}

		static void CallAll(string message)
		{
			foreach (var go in s_Objects.ToArray())
			{
				if (go.m_Destroyed || go.m_Components.Count < 2 || !go.activeInHierarchy) continue;
				s_Buffer.Clear();
				s_Buffer.AddRange(go.m_Components);
				foreach (var c in s_Buffer)
				{
					if (!(c is MonoBehaviour mb) || !mb.m_Started || !mb.m_EnabledCalled || mb.m_Destroyed) continue;
					var method = Lookup(mb.GetType(), message).none;
					if (method != null) Call(mb, method, null);
				}
			}
		}

		static void RunPendingStarts()
		{
			for (int pass = 0; pass < 100 && s_PendingStart.Count > 0; pass++)
			{
				var list = s_PendingStart.ToArray();
				s_PendingStart.Clear();
				foreach (var mb in list)
				{
					mb.m_StartQueued = false;
					if (mb.m_Destroyed || mb.m_Started || !mb.m_EnabledCalled) continue;
					mb.m_Started = true;
					CallMessage(mb, "Start");
				}
			}
		}

		// ---- Lifecycle ----

		// Brings a script's messages in line with its object's active state and its enabled flag:
		// Awake once when first active, OnEnable/OnDisable on changes, Start queued, coroutines stopped when inactive.
		internal static void SyncComponent(Component c)
		{
			if (!(c is MonoBehaviour mb) || mb.m_Destroyed || mb.m_Dying) return;
			GameObject go = mb.m_GameObject;
			if (go == null || go.m_Dying) return;
			bool active = go.activeInHierarchy;
			if (active && !mb.m_Awoken)
			{
				mb.m_Awoken = true;
				CallMessage(mb, "Awake");
				if (mb.m_Destroyed || mb.m_Dying) return;
				active = go.activeInHierarchy;
			}
			bool run = active && mb.m_Enabled;
			if (run && !mb.m_EnabledCalled)
			{
				mb.m_EnabledCalled = true;
				CallMessage(mb, "OnEnable");
				if (!mb.m_Started && !mb.m_StartQueued)
				{
					mb.m_StartQueued = true;
					s_PendingStart.Add(mb);
				}
			}
			else if (!run && mb.m_EnabledCalled)
			{
				mb.m_EnabledCalled = false;
				CallMessage(mb, "OnDisable");
			}
			if (!active) StopCoroutines(mb, co => true);
		}

		internal static void SyncHierarchy(GameObject go)
		{
			if (go.m_Destroyed || go.m_Dying) return;
			foreach (var c in go.m_Components.ToArray()) SyncComponent(c);
			foreach (var child in go.m_Transform.m_Children.ToArray()) SyncHierarchy(child.m_GameObject);
		}

		internal static void WakeAsset(ScriptableObject so)
		{
			CallMessage(so, "Awake");
			so.m_EnabledCalled = true;
			CallMessage(so, "OnEnable");
		}

		// ---- Messages by name (reflection, any access, inherited; cached per type) ----

		static readonly Dictionary<(Type, string), (MethodInfo none, MethodInfo one)> s_Methods = new Dictionary<(Type, string), (MethodInfo, MethodInfo)>();

		static (MethodInfo none, MethodInfo one) Lookup(Type type, string name)
		{
			if (s_Methods.TryGetValue((type, name), out var found)) return found;
			MethodInfo none = null, one = null;
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n == 0 && none == null) none = m;
					else if (n == 1 && one == null) one = m;
				}
			return s_Methods[(type, name)] = (none, one);
		}

		internal static void CallMessage(Object target, string name)
		{
			var method = Lookup(target.GetType(), name).none;
			if (method != null) Call(target, method, null);
		}

		// A game callback that throws is logged (as Unity does) and the frame goes on. A returned IEnumerator is run as a coroutine.
		static object Call(Object target, MethodInfo method, object[] args)
		{
			try
			{
				object result = method.Invoke(target, args);
				if (result is IEnumerator routine && target is MonoBehaviour mb && !mb.m_Destroyed)
					StartCoroutine(mb, routine);
				return result;
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		// Calls `name` on every script of an active object (one parameter taking `value`, or none). True if any had it.
		internal static bool SendMessageTo(GameObject go, string name, object value)
		{
			if (Object.IsNull(go) || !go.activeInHierarchy) return false;
			bool received = false;
			foreach (var c in go.m_Components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
				var (none, one) = Lookup(mb.GetType(), name);
				if (one != null && (value != null || none == null))
				{
					if (value == null || one.GetParameters()[0].ParameterType.IsInstanceOfType(value))
					{
						received = true;
						Call(mb, one, new[] { value });
						continue;
					}
					if (none == null)
					{
						received = true;
						Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + ": the parameter does not match.");
						continue;
					}
				}
				if (none != null)
				{
					received = true;
					Call(mb, none, null);
				}
			}
			return received;
		}

		// ---- Finding ----

		internal static List<Object> FindAll(Type type, bool includeInactive, bool firstOnly)
		{
			var list = new List<Object>();
			bool gameObjects = type.IsAssignableFrom(typeof(GameObject));
			bool components = type.IsInterface || typeof(Component).IsAssignableFrom(type) || type.IsAssignableFrom(typeof(Component));
			foreach (var go in s_Objects)
			{
				if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
				if (gameObjects)
				{
					list.Add(go);
					if (firstOnly) return list;
				}
				if (!components) continue;
				foreach (var c in go.m_Components)
					if (!c.m_Destroyed && type.IsInstanceOfType(c))
					{
						list.Add(c);
						if (firstOnly) return list;
					}
			}
			if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
				foreach (var asset in Object.LiveAssets())
					if (type.IsInstanceOfType(asset))
					{
						list.Add(asset);
						if (firstOnly) return list;
					}
			return list;
		}

		// ---- Destroy ----

		sealed class DestroyEntry
		{
			public Object target;
			public double at;
		}

		internal static void QueueDestroy(Object obj, float delay) =>
			s_DestroyQueue.Add(new DestroyEntry { target = obj, at = Time.timeAsDouble + Math.Max(0f, delay) });

		static void ProcessDestroyQueue()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				var due = new List<DestroyEntry>();
				s_DestroyQueue.RemoveAll(e =>
				{
					if (Object.IsNull(e.target)) return true;
					if (e.at > Time.timeAsDouble + 1e-6) return false;
					due.Add(e);
					return true;
				});
				if (due.Count == 0) return;
				foreach (var e in due) DestroyNow(e.target);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj)) return;
			switch (obj)
			{
				case GameObject go:
					DestroyGameObject(go);
					break;
				case Transform t:
					Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
					break;
				case Component c:
					DestroyComponent(c);
					break;
				case ScriptableObject so:
					if (so.m_EnabledCalled)
					{
						so.m_EnabledCalled = false;
						CallMessage(so, "OnDisable");
					}
					CallMessage(so, "OnDestroy");
					so.MarkDestroyed();
					break;
				default:
					obj.MarkDestroyed();
					break;
			}
		}

		// OnDisable on the whole hierarchy, then OnDestroy (scripts that were awake), then everything is gone.
		static void DestroyGameObject(GameObject go)
		{
			if (go.m_Dying) return;
			var all = new List<GameObject>();
			CollectHierarchy(go, all);
			foreach (var g in all) g.m_Dying = true;
			foreach (var g in all)
				foreach (var c in g.m_Components.ToArray())
					if (c is MonoBehaviour mb) Disable(mb);
			foreach (var g in all)
				foreach (var c in g.m_Components.ToArray())
					if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed)
						CallMessage(mb, "OnDestroy");
			go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
			foreach (var g in all)
			{
				foreach (var c in g.m_Components) c.MarkDestroyed();
				g.MarkDestroyed();
			}
		}

		static void CollectHierarchy(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (var child in go.m_Transform.m_Children) CollectHierarchy(child.m_GameObject, all);
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_Dying) return;
			c.m_Dying = true;
			if (c is MonoBehaviour mb)
			{
				Disable(mb);
				if (mb.m_Awoken) CallMessage(mb, "OnDestroy");
			}
			c.m_GameObject?.m_Components.Remove(c);
			c.MarkDestroyed();
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb.m_EnabledCalled) return;
			mb.m_EnabledCalled = false;
			CallMessage(mb, "OnDisable");
		}

		// A single-mode scene load: every root object not marked DontDestroyOnLoad goes at once.
		internal static void DestroySceneObjects()
		{
			foreach (var go in s_Objects.ToArray())
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad)
					DestroyGameObject(go);
			s_Objects.RemoveAll(go => go.m_Destroyed);
		}

		// ---- Coroutines ----

		enum Phase { FixedUpdate, Update, EndOfFrame }

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
			{
				Debug.LogError("Coroutine couldn't be started: the routine is null.");
				return null;
			}
			if (Object.IsNull(owner) || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner?.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { m_Owner = owner };
			co.m_Stack.Push(routine);
			s_Coroutines.Add(co);
			Step(co);
			return co;
		}

		// Runs the coroutine until it yields something to wait for; a yielded IEnumerator (also a CustomYieldInstruction) runs nested.
		static void Step(Coroutine co)
		{
			while (!co.m_Done)
			{
				if (co.m_Stack.Count == 0)
				{
					co.m_Done = true;
					return;
				}
				IEnumerator top = co.m_Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					co.m_Done = true;
					return;
				}
				if (co.m_Done) return;
				if (!more)
				{
					co.m_Stack.Pop();
					continue;
				}
				object yielded = top.Current;
				if (yielded is IEnumerator nested)
				{
					co.m_Stack.Push(nested);
					continue;
				}
				co.m_Wait = yielded;
				co.m_YieldFrame = Time.frameCount;
				if (yielded is WaitForSeconds wait) co.m_WaitUntil = Time.timeAsDouble + wait.m_Seconds;
				return;
			}
		}

		static void ResumeCoroutines(Phase phase)
		{
			foreach (var co in s_Coroutines.ToArray())
			{
				if (co.m_Done) continue;
				if (Object.IsNull(co.m_Owner))
				{
					co.m_Done = true;
					continue;
				}
				if (IsReady(co, phase)) Step(co);
			}
			s_Coroutines.RemoveAll(co => co.m_Done);
		}

		static bool IsReady(Coroutine co, Phase phase)
		{
			object wait = co.m_Wait;
			if (wait is WaitForFixedUpdate) return phase == Phase.FixedUpdate;
			if (wait is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
			if (phase != Phase.Update || co.m_YieldFrame >= Time.frameCount) return false;
			switch (wait)
			{
				case WaitForSeconds _: return Time.timeAsDouble + 1e-6 >= co.m_WaitUntil;
				case Coroutine other: return other.m_Done;
				case AsyncOperation operation: return operation.isDone;
				default: return true;
			}
		}

		internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> which)
		{
			foreach (var co in s_Coroutines)
				if (ReferenceEquals(co.m_Owner, mb) && !co.m_Done && which(co)) co.m_Done = true;
		}
	}
}
