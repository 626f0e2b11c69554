// Stand-in for the Unity engine's player loop: the host (the example or a test) calls
// Engine.RunFrame to run one frame, as Unity would. Not Unity's code; see README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<KeyValuePair<MonoBehaviour, IEnumerator>> coroutines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static float fixedPending;

		/// <summary>
		/// One frame: Start for new behaviours, FixedUpdate in steps of Time.fixedDeltaTime as they
		/// fall due (Rigidbody velocity moves each step), Update, coroutines, then deferred destroys.
		/// </summary>
		public static void RunFrame(float deltaTime = 1f / 60f)
		{
			Time.frameTime += deltaTime;
			Time.time = Time.frameTime;
			Time.deltaTime = Time.unscaledDeltaTime = deltaTime;
			foreach (MonoBehaviour b in behaviours())
				if (live(b)) start(b);

			fixedPending += deltaTime;
			while (fixedPending >= Time.fixedDeltaTime - 0.00001f)
			{
				fixedPending -= Time.fixedDeltaTime;
				Time.fixedTime += Time.fixedDeltaTime;
				Time.time = Time.fixedTime;
				Time.deltaTime = Time.fixedDeltaTime;
				foreach (MonoBehaviour b in behaviours())
					tick(b, "FixedUpdate");
				foreach (GameObject go in objects.ToArray())
					if (go.activeInHierarchy)
						foreach (Rigidbody body in go.GetComponents<Rigidbody>())
							go.transform.position += body.velocity * Time.fixedDeltaTime;
			}
			Time.time = Time.frameTime;
			Time.deltaTime = deltaTime;

			foreach (MonoBehaviour b in behaviours())
				tick(b, "Update");

			foreach (KeyValuePair<MonoBehaviour, IEnumerator> c in coroutines.ToArray())
				if (!c.Key || !c.Value.MoveNext())
					coroutines.Remove(c);

			foreach (Object o in pendingDestroy.ToArray())
				Object.DestroyImmediate(o);
			pendingDestroy.Clear();
			Input.endFrame();
		}

		/// <summary>
		/// Quits and starts again: PlayerPrefs are saved as Unity does on quit and read back, every
		/// object is gone, and the clocks and input start from zero.
		/// </summary>
		public static void Restart()
		{
			PlayerPrefs.Save();
			PlayerPrefs.load();
			foreach (GameObject go in objects.ToArray())
				Object.DestroyImmediate(go);
			pendingDestroy.Clear();
			coroutines.Clear();
			fixedPending = 0f;
			Time.frameTime = Time.time = Time.fixedTime = 0f;
			Input.clear();
		}

		static List<MonoBehaviour> behaviours()
		{
			List<MonoBehaviour> all = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components)
					if (c is MonoBehaviour mb) all.Add(mb);
			return all;
		}

		static bool live(MonoBehaviour b)
		{
			return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
		}

		static void start(MonoBehaviour b)
		{
			if (b.started) return;
			b.started = true;
			send(b, "Start");
		}

		static void tick(MonoBehaviour b, string method)
		{
			if (!live(b)) return;
			start(b);
			if (live(b)) send(b, method);
		}

		internal static void awake(MonoBehaviour b)
		{
			if (b.awoken) return;
			b.awoken = true;
			send(b, "Awake");
		}

		internal static void awaken(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && !c.destroyed && go.activeInHierarchy) awake(mb);
			foreach (Transform child in go.transform)
				if (child.gameObject.activeInHierarchy) awaken(child.gameObject);
		}

		internal static void disable(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is Behaviour b && b.enabled && !c.destroyed) send(b, "OnDisable");
			foreach (Transform child in go.transform)
				if (child.gameObject.activeSelf) disable(child.gameObject);
		}

		/// <summary>
		/// Calls the method of that name with no parameter or one, private ones and base classes'
		/// too; a derived class's method hides the base one. An exception is logged, as Unity does.
		/// </summary>
		internal static void send(Component target, string method, object value = null)
		{
			MethodInfo m = find(target.GetType(), method);
			if (m == null) return;
			try
			{
				m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		static MethodInfo find(Type type, string method)
		{
			if (methods.TryGetValue((type, method), out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == method && m.GetParameters().Length <= 1) { found = m; break; }
			methods[(type, method)] = found;
			return found;
		}
	}
}
