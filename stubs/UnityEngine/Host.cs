// Stand-in of the Unity engine (4.x API): what Unity's player does and no script calls. The host (the
// example, the tests) runs frames, clears the scene, registers the levels that Application.LoadLevel
// builds, keeps prefabs out of the scene and sets input, screen and Application values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Host
	{
		static Host() { Defaults(); }

		// Runs one frame of the given length (unscaled seconds).
		public static void Step(float seconds) { Runtime.Step(seconds); }
		public static void Step() { Runtime.Step(1f / 60f); }

		// Clears the scene and the engine's static state.
		public static void Reset()
		{
			Runtime.Clear();
			Runtime.levels.Clear();
			Defaults();
		}

		static void Defaults()
		{
			Time.time = 0f;
			Time.deltaTime = 0f;
			Time.timeScale = 1f;
			Screen.width = 1024;
			Screen.height = 768;
			Input.Clear();
			Application.platform = RuntimePlatform.WindowsPlayer;
			Application.isWebPlayer = false;
			Application.absoluteURL = "";
			Application.srcValue = "";
			Application.genuineCheckAvailable = false;
			Application.genuine = true;
			Application.loadedLevelName = null;
			Application.streamProgress = 1f;
			Application.quit = false;
			Application.pageCalls.Clear();
			AudioListener.volume = 1f;
			Physics.Clear();
			GUI.entered.Clear();
			GUI.skin = null;
		}

		public static void RegisterLevel(string name, Action build) { Runtime.levels[name] = build; }
		public static void LoadLevel(string name) { Application.LoadLevel(name); Step(0f); }
		public static string LoadedLevel { get { return Application.loadedLevelName; } }

		// Takes the object and its children out of the scene: it never runs, Instantiate makes live copies.
		public static GameObject MakePrefab(GameObject go)
		{
			Runtime.MarkPrefab(go);
			return go;
		}

		public static void SetKey(KeyCode key, bool held)
		{
			if (held) Input.keys.Add(key);
			else Input.keys.Remove(key);
		}
		public static void MoveMouse(Vector3 position) { Input.mousePosition = position; }
		// Presses (down) or releases (up) a mouse button; each lasts one frame.
		public static void MouseButton(int button, bool down)
		{
			if (down) Input.mouseDown[button] = true;
			else Input.mouseUp[button] = true;
		}
		public static void SetTouches(params Touch[] touches) { Input.touches = touches; }
		public static void Tilt(Vector3 acceleration) { Input.acceleration = acceleration; }
		public static void SetAxis(string name, float value) { Input.axes[name] = value; }

		// Enters a value into the GUI control of that name, once: text typed into a text field, a
		// slider's value (named by the label before it) or a toggle's state (named by its text).
		public static void EnterGUI(string control, object value) { GUI.entered[control] = value; }
		public static Vector3[] LinePositions(LineRenderer line) { return (Vector3[])line.positions.Clone(); }

		public static void SetScreen(int width, int height)
		{
			Screen.width = width;
			Screen.height = height;
		}

		public static void SetPlatform(RuntimePlatform platform, bool webPlayer)
		{
			Application.platform = platform;
			Application.isWebPlayer = webPlayer;
		}
		public static void SetPage(string absoluteURL, string srcValue)
		{
			Application.absoluteURL = absoluteURL;
			Application.srcValue = srcValue;
		}
		public static void SetGenuine(bool checkAvailable, bool genuine)
		{
			Application.genuineCheckAvailable = checkAvailable;
			Application.genuine = genuine;
		}
		public static void SetStreamProgress(float progress) { Application.streamProgress = progress; }
		// What the page or browser received: ExternalEval, ExternalCall and OpenURL, in order.
		public static List<string> PageCalls { get { return Application.pageCalls; } }
		public static bool QuitRequested { get { return Application.quit; } }
	}
}
