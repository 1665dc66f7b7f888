// Stand-in for UnityEngine.ScriptableObject (engine): a data object; CreateInstance sends Awake and OnEnable, Destroy sends OnDisable and OnDestroy.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		internal bool m_EnabledCalled;

		public static ScriptableObject CreateInstance(Type type)
		{
			if (type == null || type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type))
			{
				Debug.LogError("Instance of " + type + " couldn't be created because it is not a non-abstract ScriptableObject type.");
				return null;
			}
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			ObjectCopier.FillSerializedDefaults(so);
			Engine.WakeAsset(so);
			return so;
		}

		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
	}
}
