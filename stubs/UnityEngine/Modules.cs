// Stands in for Unity's modules that the game calls: UnityEngine.Events, UI, EventSystems, SceneManagement,
// Audio, Serialization and Cinemachine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<in T0>(T0 arg0);
	public delegate void UnityAction<in T0, in T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<in T0, in T1, in T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<in T0, in T1, in T2, in T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	public abstract class UnityEventBase { }

	public abstract class UnityEventBase<TAction> : UnityEventBase where TAction : Delegate
	{
		protected readonly List<TAction> calls = new();
		public void AddListener(TAction call) => calls.Add(call);
	}

	public class UnityEvent : UnityEventBase<UnityAction>
	{
		public void Invoke() => calls.ToList().ForEach(c => c());
	}

	public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
	{
		public void Invoke(T0 a0) => calls.ToList().ForEach(c => c(a0));
	}

	public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>>
	{
		public void Invoke(T0 a0, T1 a1) => calls.ToList().ForEach(c => c(a0, a1));
	}

	public class UnityEvent<T0, T1, T2> : UnityEventBase<UnityAction<T0, T1, T2>>
	{
		public void Invoke(T0 a0, T1 a1, T2 a2) => calls.ToList().ForEach(c => c(a0, a1, a2));
	}

	public class UnityEvent<T0, T1, T2, T3> : UnityEventBase<UnityAction<T0, T1, T2, T3>>
	{
		public void Invoke(T0 a0, T1 a1, T2 a2, T3 a3) => calls.ToList().ForEach(c => c(a0, a1, a2, a3));
	}
}

namespace UnityEngine.UI
{
	public class CanvasRenderer
	{
		private float _alpha = 1f;
		public float GetAlpha() => _alpha;
		public void SetAlpha(float alpha) => _alpha = alpha;
	}

	public class Image : MonoBehaviour
	{
		public float fillAmount = 1f;
		public CanvasRenderer canvasRenderer { get; } = new();

		// The fade itself is not drawn: the alpha it fades to is kept.
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => canvasRenderer.SetAlpha(alpha);
	}

	public class Button : MonoBehaviour
	{
		public Events.UnityEvent onClick = new();
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; private set; }
		public GameObject currentSelectedGameObject { get; private set; }

		public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

		private void OnEnable() => current = this;
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		internal static readonly List<GameObject> objects = new();
		internal static bool loading;
		private static readonly Dictionary<string, Action> Scenes = new();
		private static string _pending;
		private static Scene _active;

		// The host registers each scene as a builder under its name, as the build settings list the scene files.
		public static void Register(string sceneName, Action build) => Scenes[sceneName] = build;
		public static void LoadScene(string sceneName) => _pending = sceneName;
		public static Scene GetActiveScene() => _active;

		// At the end of the frame: the loaded objects go, the scene is built, then its active objects wake in creation order.
		internal static void EndFrame()
		{
			if (_pending == null) return;
			var sceneName = _pending;
			_pending = null;
			if (!Scenes.TryGetValue(sceneName, out var build))
			{
				Debug.LogError($"Scene '{sceneName}' couldn't be loaded");
				return;
			}
			foreach (var g in objects.Where(g => g.activeInHierarchy))
			foreach (var b in g.components.OfType<Behaviour>().Where(b => b.live))
			{
				b.live = false;
				Messages.Send(b, "OnDisable");
			}
			// Components are only flagged as destroyed here and get no OnDestroy message, unlike
			// Unity, which calls OnDestroy on the scripts of a scene it unloads.
			foreach (var c in objects.SelectMany(g => g.components.Append<Object>(g))) c.destroyed = true;
			objects.Clear();
			Physics2D.contacts.Clear();
			_active = new Scene { name = sceneName };
			loading = true;
			build();
			loading = false;
			foreach (var g in objects.ToArray().Where(g => g.activeInHierarchy)) g.Refresh();
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		// What the last transition was given.
		public AudioMixerSnapshot[] snapshots;
		public float[] weights;
		public float timeToReach;

		public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
		{
			this.snapshots = snapshots;
			this.weights = weights;
			this.timeToReach = timeToReach;
		}
	}

	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer;
	}

	public class AudioMixerSnapshot : Object
	{
		public AudioMixer audioMixer;
		public void TransitionTo(float timeToReach) => audioMixer.TransitionToSnapshots(new[] { this }, new[] { 1f }, timeToReach);
	}
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class FormerlySerializedAs : Attribute
	{
		/// <summary>
		/// The old name is dropped here, unlike Unity, whose attribute keeps it in its oldName
		/// property.
		/// </summary>
		public FormerlySerializedAs(string oldName) { }
	}
}

namespace Cinemachine
{
	public class CinemachineVirtualCamera : UnityEngine.MonoBehaviour
	{
		/// <summary>
		/// Setting Follow only stores the transform here and no camera moves, unlike Cinemachine,
		/// where the virtual camera tracks its Follow target.
		/// </summary>
		public UnityEngine.Transform Follow { get; set; }
	}
}
