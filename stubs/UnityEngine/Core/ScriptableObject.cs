// Stand-in for Unity's engine: ScriptableObject, a data asset made by CreateInstance or registered by the host as a resource.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			var m = EngineLoop.FindMethod(type, "Awake");
			if (m != null && m.GetParameters().Length == 0) m.Invoke(so, null);
			m = EngineLoop.FindMethod(type, "OnEnable");
			if (m != null && m.GetParameters().Length == 0) m.Invoke(so, null);
			return so;
		}
		public static ScriptableObject CreateInstance(string className) { return CreateInstance(EngineLoop.FindType(className, typeof(ScriptableObject))); }
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}
}
