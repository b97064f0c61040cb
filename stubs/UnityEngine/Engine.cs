// Stands in for the rest of Unity's UnityEngine namespace that the game calls: time, input, logging, rendering,
// sound and animation components, attributes and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float timeScale { get; set; } = 1f;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Error.WriteLine(message);
		public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
		public static void LogException(Exception e) => Console.Error.WriteLine(e);
	}

	public static class Application
	{
		public static event Action quitting;
		/// <summary>
		/// This only raises quitting; Unity's player also exits.
		/// </summary>
		public static void Quit() => quitting?.Invoke();
	}

	public enum KeyCode { Escape }

	public static class Input
	{
		internal static readonly HashSet<KeyCode> down = new();

		// The host's keyboard: the key counts as pressed down for the next frame.
		public static void Press(KeyCode key) => down.Add(key);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
	}

	public class StateMachineBehaviour : ScriptableObject { }

	public class Camera : Behaviour { }

	public class Canvas : Behaviour { }

	public class SpriteRenderer : Component
	{
		public bool enabled = true;
		public Color color = new(1f, 1f, 1f);
	}

	// Particles are not drawn.
	public class ParticleSystem : Component
	{
		public void Play() { }
	}

	public class AudioSource : Behaviour
	{
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true until Stop; in Unity it turns false when a clip that does not loop
		/// reaches its end.
		/// </summary>
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	public class Animator : Behaviour
	{
		private Dictionary<int, bool> _bools = new();
		private readonly Dictionary<int, string> _events = new();

		public static int StringToHash(string name) => name.Aggregate(17, (h, c) => h * 31 + c);

		public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
		public bool GetBool(string name) => GetBool(StringToHash(name));
		/// <summary>
		/// A parameter never set reads false silently here; Unity's Animator logs a warning for a
		/// parameter it does not have.
		/// </summary>
		public bool GetBool(int id) => _bools.TryGetValue(id, out var v) && v;

		public void SetBool(int id, bool value)
		{
			var was = GetBool(id);
			_bools[id] = value;
			if (value && !was && _events.TryGetValue(id, out var message)) gameObject.SendMessage(message);
		}

		// A clip's animation event: when the bool turns true, the message goes to the Animator's GameObject.
		public void AddEvent(string parameter, string message) => _events[StringToHash(parameter)] = message;

		internal override Component Clone()
		{
			var a = (Animator)base.Clone();
			a._bools = new Dictionary<int, bool>(_bools);
			return a;
		}
	}

	public static class JsonUtility
	{
		// Public and [SerializeField] fields; a reference to a Unity object is written as its instanceID.
		private static IEnumerable<FieldInfo> Serialized(Type t) =>
			Object.Fields(t).Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField)));

		public static string ToJson(object obj, bool prettyPrint = false) =>
			Node(obj, true).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });

		private static JsonNode Node(object v, bool top = false)
		{
			switch (v)
			{
				case null: return null;
				case Object o when !top: return new JsonObject { ["instanceID"] = o.GetInstanceID() };
				case string or Enum: return JsonSerializer.SerializeToNode(v);
				case IEnumerable list: return new JsonArray(list.Cast<object>().Select(x => Node(x)).ToArray());
			}
			if (v.GetType().IsPrimitive) return JsonSerializer.SerializeToNode(v);
			var node = new JsonObject();
			foreach (var f in Serialized(v.GetType())) node[f.Name] = Node(f.GetValue(v));
			return node;
		}

		public static T FromJson<T>(string json)
		{
			var obj = RuntimeHelpers.GetUninitializedObject(typeof(T));
			var node = JsonNode.Parse(json)!.AsObject();
			foreach (var f in Serialized(typeof(T)))
				if (node[f.Name] is { } n && !typeof(Object).IsAssignableFrom(f.FieldType))
					f.SetValue(obj, n.Deserialize(f.FieldType, new JsonSerializerOptions { IncludeFields = true }));
			return (T)obj;
		}
	}
}
