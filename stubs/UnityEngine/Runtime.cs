// Stand-in of the Unity engine (4.x API): the player loop (Start, FixedUpdate, physics, Update,
// invokes and coroutines, LateUpdate, OnGUI, destruction and level loads at the end of the frame),
// time, input, screen, application and log. Not the engine itself; the host drives it through Host.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Runtime keeps the scene's objects, coroutines, invokes and timed destroys in static lists,
	/// and Step walks snapshots of them once per frame, so an entry added during a pass is not
	/// visited by that pass. A coroutine resumes when its yielded value is ready: a WaitForSeconds
	/// by Time.time, another Coroutine once it is done, a WWW once isDone, and anything else on the
	/// next frame.
	/// </summary>
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal object waitingOn;
		internal float resumeTime;
		internal int resumeFrame;
	}

	internal static class Runtime
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		internal static readonly Dictionary<string, Action> levels = new Dictionary<string, Action>();
		internal static string levelToLoad;

		internal class InvokeEntry
		{
			internal MonoBehaviour owner;
			internal string methodName;
			internal float due;
			internal float rate;
		}

		internal static void Clear()
		{
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null) DestroyNow(go);
			objects.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroys.Clear();
			levelToLoad = null;
		}

		internal static void Wake(Behaviour b)
		{
			if (!b.awoken)
			{
				b.awoken = true;
				if (b is MonoBehaviour) Messages.Call(b, "Awake");
			}
			if (b.enabled && b.owner.activeInHierarchy) Messages.Call(b, "OnEnable");
		}

		internal static void WakeHierarchy(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
				if (c is Behaviour && !c.isDestroyed) Wake((Behaviour)c);
			foreach (Transform child in go.transform)
				WakeHierarchy(child.gameObject);
		}

		internal static void MarkPrefab(GameObject go)
		{
			go.isPrefab = true;
			objects.Remove(go);
			foreach (Transform child in go.transform) MarkPrefab(child.gameObject);
		}

		static List<Behaviour> Running()
		{
			List<Behaviour> list = new List<Behaviour>();
			foreach (GameObject go in objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is Behaviour && ((Behaviour)c).Running) list.Add((Behaviour)c);
			return list;
		}

		static void Send(string message, bool startedOnly)
		{
			foreach (Behaviour b in Running())
				if (b.Running && (b.started || !startedOnly) && b is MonoBehaviour) Messages.Call(b, message);
		}

		internal static void Step(float seconds)
		{
			Time.deltaTime = seconds * Time.timeScale;
			Time.time += Time.deltaTime;
			foreach (Behaviour b in Running())
				if (!b.started && b.Running)
				{
					b.started = true;
					if (b is MonoBehaviour) Messages.Call(b, "Start");
				}
			// FixedUpdate runs exactly once per step with the same deltaTime as Update, while
			// Unity runs it zero or more times per frame at a fixed timestep.
			Send("FixedUpdate", true);
			Physics.Simulate();
			Send("Update", true);
			RunInvokes();
			RunCoroutines();
			Send("LateUpdate", true);
			Send("OnGUI", true);
			EndFrame();
		}

		static void EndFrame()
		{
			foreach (KeyValuePair<Object, float> d in destroys.ToArray())
				if (d.Value <= Time.time)
				{
					destroys.Remove(d);
					DestroyNow(d.Key);
				}
			Input.EndFrame();
			if (levelToLoad != null)
			{
				string level = levelToLoad;
				levelToLoad = null;
				Application.loadedLevelName = level;
				Clear();
				Action build;
				// A level name with no registered builder leaves an empty scene here, while Unity
				// logs that the level is not in the build settings and keeps the current level.
				if (levels.TryGetValue(level, out build)) build();
			}
			Time.frameCount++;
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void DestroyNow(Object obj)
		{
			if (obj.isDestroyed) return;
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if (go != null)
			{
				foreach (Transform child in go.transform) DestroyNow(child.gameObject);
				foreach (Component comp in go.components.ToArray()) DestroyNow(comp);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				objects.Remove(go);
			}
			else if (c != null)
			{
				Behaviour b = c as Behaviour;
				if (b != null)
				{
					if (b.Running && b.awoken) Messages.Call(b, "OnDisable");
					if (b.awoken) Messages.Call(b, "OnDestroy");
					StopCoroutines(b, null);
					CancelInvokes(b, null);
				}
				if (!(c is Transform)) c.owner.components.Remove(c);
			}
			obj.isDestroyed = true;
		}

		internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float rate)
		{
			invokes.Add(new InvokeEntry { owner = owner, methodName = methodName, due = Time.time + time, rate = rate });
		}

		internal static void CancelInvokes(Behaviour owner, string methodName)
		{
			invokes.RemoveAll(i => i.owner == (object)owner && (methodName == null || i.methodName == methodName));
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry i in invokes.ToArray())
			{
				while (invokes.Contains(i) && i.due <= Time.time)
				{
					if (i.rate > 0) i.due += i.rate;
					else invokes.Remove(i);
					if (!Messages.Call(i.owner, i.methodName))
						Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.methodName + " couldn't be called.");
				}
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(Behaviour owner, string methodName)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (c.owner == (object)owner && (methodName == null || c.methodName == methodName))
				{
					c.done = true;
					coroutines.Remove(c);
				}
		}

		static void Advance(Coroutine c)
		{
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
				more = false;
			}
			if (!more || c.done)
			{
				c.done = true;
				coroutines.Remove(c);
				return;
			}
			c.waitingOn = c.routine.Current;
			c.resumeFrame = Time.frameCount + 1;
			WaitForSeconds wait = c.waitingOn as WaitForSeconds;
			if (wait != null) c.resumeTime = Time.time + wait.seconds;
		}

		static bool Ready(Coroutine c)
		{
			if (c.waitingOn is WaitForSeconds) return Time.time >= c.resumeTime;
			if (c.waitingOn is Coroutine) return ((Coroutine)c.waitingOn).done;
			if (c.waitingOn is WWW) return ((WWW)c.waitingOn).isDone;
			return Time.frameCount >= c.resumeFrame;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && c.owner && Ready(c)) Advance(c);
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1f;
		internal static int frameCount;
	}

	public static class Debug
	{
		/// <summary>
		/// Output goes to the process console, with errors prefixed "Error: ", rather than to
		/// Unity's log and console window.
		/// </summary>
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public static class Screen
	{
		public static int width { get; internal set; }
		public static int height { get; internal set; }
	}

	public enum KeyCode { None, Space, LeftArrow, RightArrow, UpArrow, DownArrow, LeftShift, RightShift, Escape, Return }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		internal static readonly bool[] mouseDown = new bool[3], mouseUp = new bool[3];
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static Vector3 mousePosition { get; internal set; }
		public static Touch[] touches { get; internal set; }
		public static Vector3 acceleration { get; internal set; }

		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKey(string name) { return keys.Contains((KeyCode)Enum.Parse(typeof(KeyCode), name.Replace(" ", ""), true)); }
		public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
		public static bool GetMouseButtonUp(int button) { return mouseUp[button]; }
		public static float GetAxis(string axisName)
		{
			float value;
			// An unknown axis name gives 0 here, while Unity throws an ArgumentException saying
			// the axis is not set up.
			return axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		internal static void EndFrame()
		{
			Array.Clear(mouseDown, 0, 3);
			Array.Clear(mouseUp, 0, 3);
		}

		internal static void Clear()
		{
			keys.Clear();
			axes.Clear();
			EndFrame();
			mousePosition = Vector3.zero;
			touches = new Touch[0];
			acceleration = Vector3.zero;
		}
	}

	public enum RuntimePlatform { WindowsPlayer, OSXPlayer, WindowsWebPlayer, OSXWebPlayer, IPhonePlayer, Android }

	public static class Application
	{
		internal static readonly List<string> pageCalls = new List<string>();

		public static RuntimePlatform platform { get; internal set; }
		public static bool isWebPlayer { get; internal set; }
		/// <summary>
		/// Always true here, while Unity reports false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static string absoluteURL { get; internal set; }
		public static string srcValue { get; internal set; }
		public static bool genuineCheckAvailable { get; internal set; }
		public static bool genuine { get; internal set; }
		internal static string loadedLevelName;
		internal static float streamProgress;
		internal static bool quit;

		/// <summary>
		/// These three calls only record the call in pageCalls and log it: no page script runs and
		/// no URL opens, unlike in Unity's players.
		/// </summary>
		public static void ExternalEval(string script) { Page("ExternalEval: " + script); }
		public static void ExternalCall(string functionName, params object[] args) { Page("ExternalCall: " + functionName + "(" + string.Join(", ", args) + ")"); }
		public static void OpenURL(string url) { Page("OpenURL: " + url); }
		static void Page(string call)
		{
			pageCalls.Add(call);
			Debug.Log(call);
		}

		public static void LoadLevel(string name) { Runtime.levelToLoad = name; }
		public static void Quit() { quit = true; }
		public static float GetStreamProgressForLevel(string levelName) { return Runtime.levels.ContainsKey(levelName) ? streamProgress : 0f; }
		public static bool CanStreamedLevelBeLoaded(string levelName) { return GetStreamProgressForLevel(levelName) >= 1f; }
	}
}
