// Stand-in for the Unity engine's object model: UnityEngine.Object, GameObject, Component, Behaviour
// and MonoBehaviour, with what the game's scripts call. Not Unity's code; see README.md.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string _name = "";
		public virtual string name { get { return _name; } set { _name = value; } }

		static bool isNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		// A destroyed object equals null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = isNull(a), bNull = isNull(b);
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !isNull(o); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && isNull(this); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// <summary>Destroyed at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			if (obj) Engine.pendingDestroy.Add(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj) obj.destroyNow();
		}

		internal virtual void destroyNow() { destroyed = true; }
	}

	public enum PrimitiveType { Cube }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		bool active = true;
		public string tag = "Untagged";
		public Transform transform { get; }

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			// Unity's cube also gets a mesh filter and a mesh renderer; this stub adds only the
			// BoxCollider.
			go.AddComponent<BoxCollider>();
			return go;
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			// No OnEnable is sent here or by Behaviour.enabled, unlike Unity; coming active sends
			// only Awake, and only to behaviours that have not had it yet.
			bool was = activeInHierarchy;
			active = value;
			if (!was && activeInHierarchy)
				Engine.awaken(this);
			else if (was && !activeInHierarchy)
				Engine.disable(this);
		}

		/// <summary>Awake runs at once when the object is active, as in Unity.</summary>
		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			if (activeInHierarchy && c is MonoBehaviour mb)
				Engine.awake(mb);
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components)
				if (c is T t && !c.destroyed) return t;
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
				if (c is T t && !c.destroyed) found.Add(t);
			return found.ToArray();
		}

		/// <summary>Calls the named method, private ones too, on every MonoBehaviour of an active object.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			// By default, Unity's SendMessage logs an error when no component has the method; here
			// a method that is not found is passed over silently.
			if (!activeInHierarchy) return;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed)
					Engine.send(c, methodName, value);
		}

		internal override void destroyNow()
		{
			// Unity also sends OnDestroy to the behaviours it destroys; this stub never sends
			// OnDestroy.
			foreach (Transform child in transform)
				child.gameObject.destroyNow();
			if (activeInHierarchy)
				Engine.disable(this);
			foreach (Component c in components)
				c.destroyed = true;
			transform.SetParent(null, false);
			Engine.objects.Remove(this);
			destroyed = true;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public bool CompareTag(string inTag) { return gameObject.tag == inTag; }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return gameObject.GetComponents<T>(); }

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>(GetComponents<T>());
			foreach (Transform child in transform)
				if (child.gameObject.activeInHierarchy)
					found.AddRange(child.GetComponentsInChildren<T>());
			return found.ToArray();
		}

		public T GetComponentInParent<T>() where T : Component
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T found = t.GetComponent<T>();
				if (found != null) return found;
			}
			return null;
		}

		internal override void destroyNow()
		{
			if (this is Behaviour b && b.enabled && gameObject.activeInHierarchy)
				Engine.send(this, "OnDisable");
			gameObject.components.Remove(this);
			destroyed = true;
		}
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				bool was = _enabled;
				_enabled = value;
				if (was && !value && gameObject.activeInHierarchy)
					Engine.send(this, "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		/// <summary>Runs the routine up to its first yield; the frame resumes it after Update.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			// Whatever the routine yields, it is resumed in the pass after Update. A yielded
			// WaitForEndOfFrame or Coroutine is not waited for, as it would be in Unity.
			if (routine.MoveNext())
				Engine.coroutines.Add(new KeyValuePair<MonoBehaviour, IEnumerator>(this, routine));
			return new Coroutine();
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class Coroutine : YieldInstruction { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }
}

namespace UnityEngine.UI
{
	// The game's scripts name this namespace without using anything in it.
	internal static class Placeholder { }
}
