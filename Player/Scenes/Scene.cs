using System;
using UnityEngine;

namespace Player.Scenes
{
	/// <summary>
	/// What a scene file holds, made in code: objects are built inactive, their inspector fields set,
	/// then woken, as the engine does when it loads a scene.
	/// </summary>
	public static class Scene
	{
		public static GameObject Object(string name, Transform parent = null)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			if (parent != null) go.transform.SetParent(parent, false);
			return go;
		}

		/// <summary>Sets an inspector field, public or [SerializeField], declared on the type or a base.</summary>
		public static void Set(object target, string field, object value)
		{
			for (System.Type t = target.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(target, value); return; }
			}
			throw new ArgumentException(target.GetType().Name + " has no field " + field);
		}
	}
}
