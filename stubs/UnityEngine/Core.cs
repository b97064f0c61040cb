// Stands in for Unity's core (UnityEngine): objects, components, the lifecycle, coroutines and the frame loop.
// Unity is not here; this is a plain stand-in with only what the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum FindObjectsInactive { Exclude, Include }
	public enum FindObjectsSortMode { None }

	public class Object
	{
		private static int _next;
		private readonly int _id = ++_next;
		private string _name;
		internal bool destroyed;

		public virtual string name { get => _name; set => _name = value; }
		public int GetInstanceID() => _id;

		// As in Unity, a destroyed object equals null.
		public static implicit operator bool(Object o) => o != null;
		public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => _id;

		internal static IEnumerable<T> All<T>(bool inactive) =>
			SceneManager.objects.Where(g => inactive || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
		public static T FindFirstObjectByType<T>() where T : Object => All<T>(false).FirstOrDefault();
		public static T FindObjectOfType<T>() where T : Object => FindFirstObjectByType<T>();
		public static T[] FindObjectsByType<T>(FindObjectsInactive inactive, FindObjectsSortMode mode) where T : Object =>
			All<T>(inactive == FindObjectsInactive.Include).ToArray();

		internal static IEnumerable<FieldInfo> Fields(Type t)
		{
			for (; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		public static GameObject Instantiate(GameObject original)
		{
			var map = new Dictionary<Object, Object>();
			var copy = Copy(original, null, map);
			copy.name += "(Clone)";
			foreach (var c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
				foreach (var f in Fields(c.GetType()))
				{
					var v = f.GetValue(c);
					// Event fields in the copy start empty here; Unity's Instantiate keeps
					// listeners set in the Inspector and drops only those added with AddListener.
					if (v is Object o && map.TryGetValue(o, out var mapped)) f.SetValue(c, mapped);
					else if (v is UnityEventBase) f.SetValue(c, Activator.CreateInstance(f.FieldType));
				}
			foreach (var g in copy.Tree(false)) g.Refresh();
			return copy;
		}

		private static GameObject Copy(GameObject o, Transform parent, Dictionary<Object, Object> map)
		{
			var g = new GameObject(o.name) { tag = o.tag, layer = o.layer, activeSelf = o.activeSelf };
			map[o] = g;
			map[o.transform] = g.transform;
			g.transform.SetParent(parent);
			// Only local position and scale are copied here, so the clone's rotation is identity;
			// Unity copies rotation as well.
			g.transform.localPosition = o.transform.localPosition;
			g.transform.localScale = o.transform.localScale;
			foreach (var c in o.components.Where(c => !(c is Transform)))
			{
				var k = c.Clone();
				k.gameObject = g;
				g.components.Add(k);
				map[c] = k;
			}
			foreach (var child in o.transform.children) Copy(child.gameObject, g.transform, map);
			return g;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new();
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			SceneManager.objects.Add(this);
		}

		public Transform transform { get; }
		public bool activeSelf { get; internal set; } = true;
		public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public T AddComponent<T>() where T : Component
		{
			var c = (T)Activator.CreateInstance(typeof(T), true);
			c.gameObject = this;
			components.Add(c);
			// Unity's serializer never leaves a UnityEvent field null.
			foreach (var f in Fields(typeof(T)))
				if (typeof(UnityEventBase).IsAssignableFrom(f.FieldType) && f.GetValue(c) == null)
					f.SetValue(c, Activator.CreateInstance(f.FieldType));
			(c as Behaviour)?.Refresh();
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
			Tree(includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();
		public bool CompareTag(string t) => tag == t;
		/// <summary>
		/// A tag that is not defined gives null here; Unity throws for it.
		/// </summary>
		public static GameObject FindWithTag(string t) => SceneManager.objects.FirstOrDefault(g => g.activeInHierarchy && g.tag == t);

		/// <summary>
		/// A method name that no component has is ignored here; Unity's SendMessage logs an error
		/// by default.
		/// </summary>
		public void SendMessage(string methodName)
		{
			foreach (var c in components.ToArray()) Messages.Send(c, methodName);
		}

		public void SetActive(bool value)
		{
			if (activeSelf == value) return;
			var was = activeInHierarchy;
			activeSelf = value;
			if (was == activeInHierarchy) return;
			foreach (var g in Tree(false).ToArray()) g.Refresh();
		}

		internal void Refresh()
		{
			foreach (var b in components.OfType<Behaviour>().ToArray()) b.Refresh();
		}

		internal IEnumerable<GameObject> Tree(bool inactive)
		{
			yield return this;
			foreach (var child in transform.children.ToArray())
				if (inactive || child.gameObject.activeSelf)
					foreach (var g in child.gameObject.Tree(inactive)) yield return g;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public bool CompareTag(string t) => gameObject.CompareTag(t);
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
		public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
		/// <summary>
		/// MemberwiseClone copies every field, including private unserialized ones; Unity's
		/// Instantiate copies serialized fields only.
		/// </summary>
		internal virtual Component Clone() => (Component)MemberwiseClone();
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion rotation = Quaternion.identity;
		public Transform parent { get; private set; }
		public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

		// Children follow their parent's position and scale.
		public Vector3 position
		{
			// Rotation plays no part here; in Unity a parent's rotation also moves its children.
			get => parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition);
			set
			{
				if (parent == null) { localPosition = value; return; }
				var d = value - parent.position;
				var s = parent.lossyScale;
				localPosition = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
			}
		}

		/// <summary>
		/// World position is kept but localScale is not, so world scale changes under a scaled
		/// parent; Unity's SetParent keeps world rotation and scale too.
		/// </summary>
		public void SetParent(Transform p)
		{
			var pos = position;
			parent?.children.Remove(this);
			parent = p;
			p?.children.Add(this);
			position = pos;
		}
	}

	public class RectTransform : Transform { }

	public class Behaviour : Component
	{
		private bool _enabled = true;
		internal bool awake, live, started;

		public bool enabled { get => _enabled; set { _enabled = value; Refresh(); } }

		// Awake when the object first becomes active; OnEnable/OnDisable with activation and enabled.
		internal void Refresh()
		{
			if (SceneManager.loading || destroyed) return;
			if (gameObject.activeInHierarchy && !awake)
			{
				awake = true;
				Messages.Send(this, "Awake");
			}
			if (!gameObject.activeInHierarchy) (this as MonoBehaviour)?.StopAllCoroutines();
			var on = awake && _enabled && gameObject.activeInHierarchy;
			if (on == live) return;
			live = on;
			Messages.Send(this, on ? "OnEnable" : "OnDisable");
		}

		internal override Component Clone()
		{
			var b = (Behaviour)base.Clone();
			b.awake = b.live = b.started = false;
			return b;
		}
	}

	public class MonoBehaviour : Behaviour
	{
		private List<Coroutine> _routines = new();

		/// <summary>
		/// The coroutine starts even on an inactive object here; Unity refuses and logs an error.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine(routine);
			_routines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null) routine.done = true;
		}

		public void StopAllCoroutines()
		{
			_routines.ForEach(c => c.done = true);
			_routines.Clear();
		}

		internal void Tick()
		{
			foreach (var c in _routines.ToArray())
				if (!c.done && c.Ready()) c.Step();
			_routines.RemoveAll(c => c.done);
		}

		internal override Component Clone()
		{
			var m = (MonoBehaviour)base.Clone();
			m._routines = new List<Coroutine>();
			return m;
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public sealed class WaitUntil
	{
		internal readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
	}

	public sealed class Coroutine
	{
		private readonly Stack<IEnumerator> _stack = new();
		private object _wait;
		private float _until;
		internal bool done;

		internal Coroutine(IEnumerator routine) => _stack.Push(routine);

		/// <summary>
		/// Any other yielded object, including a Coroutine, resumes next frame here; Unity waits
		/// for a yielded Coroutine to finish.
		/// </summary>
		internal bool Ready() => _wait switch
		{
			WaitForSeconds => Time.time >= _until,
			WaitUntil w => w.predicate(),
			_ => true
		};

		// Runs to the next yield; a nested IEnumerator runs to its end first.
		internal void Step()
		{
			try
			{
				while (!done && _stack.Count > 0)
				{
					var top = _stack.Peek();
					if (!top.MoveNext()) { _stack.Pop(); continue; }
					if (top.Current is IEnumerator inner) { _stack.Push(inner); continue; }
					_wait = top.Current;
					if (_wait is WaitForSeconds w) _until = Time.time + w.seconds;
					return;
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			done = true;
		}
	}

	internal static class Messages
	{
		private static readonly Dictionary<(Type, string), MethodInfo> Cache = new();

		// Unity's messages: found by name, private ones too, the most derived declaration.
		internal static void Send(object target, string message, object arg = null)
		{
			var type = target.GetType();
			if (!Cache.TryGetValue((type, message), out var m))
			{
				for (var t = type; m == null && t != null; t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == message && x.GetParameters().Length < 2);
				Cache[(type, message)] = m;
			}
			if (m == null) return;
			try
			{
				m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}
	}

	// The frame loop that the Unity player runs; the host calls it.
	public static class Engine
	{
		public const float FixedStep = 0.02f;
		private static float _accumulator;

		public static void Frame(float dt = FixedStep)
		{
			_accumulator += dt * Time.timeScale;
			while (_accumulator >= FixedStep - 1e-5f)
			{
				_accumulator -= FixedStep;
				Time.deltaTime = FixedStep;
				Each("FixedUpdate");
				Physics2D.Simulate(FixedStep);
			}
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			// No LateUpdate is sent here, unlike Unity.
			Each("Update");
			foreach (var b in Behaviours(false)) b.Tick();
			Input.down.Clear();
			SceneManager.EndFrame();
			// Start once, before the behaviour's first update.
			foreach (var b in Behaviours(true).Where(b => !b.started))
			{
				b.started = true;
				Messages.Send(b, "Start");
			}
		}

		public static void Run(float seconds)
		{
			for (var t = 0f; t < seconds - 1e-4f; t += FixedStep) Frame();
		}

		private static MonoBehaviour[] Behaviours(bool enabledOnly) =>
			Object.All<MonoBehaviour>(false).Where(b => b.awake && (!enabledOnly || b.live)).ToArray();

		private static void Each(string message)
		{
			foreach (var b in Behaviours(true))
				if (b.live) Messages.Send(b, message);
		}
	}
}
