// Stand-in for Unity's engine (stubs/UnityEngine): time, screen, input, GUI, saved values, resources
// and the device's application, movie player and keyboard.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime;
		public static float timeScale = 1;

		public static float time
		{
			get { return (float)Host.now; }
		}

		public static float timeSinceLevelLoad
		{
			get { return (float)(Host.now - Host.levelStart); }
		}
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1280;
		public static int height { get; internal set; } = 720;
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public Touch(int fingerId, Vector2 position, Vector2 deltaPosition, float deltaTime, TouchPhase phase)
		{
			this.fingerId = fingerId;
			this.position = position;
			this.deltaPosition = deltaPosition;
			this.deltaTime = deltaTime;
			this.phase = phase;
		}

		public int fingerId { get; }
		public Vector2 position { get; }
		public Vector2 deltaPosition { get; }
		public float deltaTime { get; }
		public TouchPhase phase { get; }
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Return = 13,
		Escape = 27,
		Space = 32,
		KeypadEnter = 271,
		End = 279
	}

	public enum DeviceOrientation
	{
		Unknown,
		Portrait,
		PortraitUpsideDown,
		LandscapeLeft,
		LandscapeRight,
		FaceUp,
		FaceDown
	}

	public static class Input
	{
		static Touch[] touches = new Touch[0];
		static List<KeyCode> keys = new List<KeyCode>();
		static Vector3 lastMouse;
		internal static string typed = string.Empty;

		internal static void BeginFrame(Touch[] frameTouches, List<KeyCode> frameKeys, string text)
		{
			touches = frameTouches;
			keys = frameKeys;
			typed = text;
			if (touches.Length > 0)
				lastMouse = touches[0].position;
		}

		public static int touchCount
		{
			get { return touches.Length; }
		}

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= touches.Length)
				throw new ArgumentException("Index out of bounds.");
			return touches[index];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && touches.Length > 0 && touches[0].phase == TouchPhase.Began;
		}

		public static bool GetMouseButton(int button)
		{
			return button == 0 && touches.Length > 0 && touches[0].phase != TouchPhase.Ended && touches[0].phase != TouchPhase.Canceled;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && touches.Length > 0 && touches[0].phase == TouchPhase.Ended;
		}

		public static Vector3 mousePosition
		{
			get { return lastMouse; }
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return keys.Contains(key);
		}

		internal static KeyCode firstKey
		{
			get { return keys.Count > 0 ? keys[0] : KeyCode.None; }
		}

		public static DeviceOrientation deviceOrientation
		{
			// Always LandscapeLeft in this stub; Unity reports the device's actual orientation.
			get { return DeviceOrientation.LandscapeLeft; }
		}

		internal static string Edit(string text)
		{
			foreach (char ch in typed)
			{
				if (ch == '\b')
					text = text.Length > 0 ? text.Substring(0, text.Length - 1) : text;
				else
					text += ch;
			}
			return text;
		}
	}

	public class GUISkin : Object
	{
	}

	public sealed class Event
	{
		public KeyCode keyCode;

		public static Event current
		{
			get { return new Event { keyCode = Input.firstKey }; }
		}
	}

	public static class GUI
	{
		public static GUISkin skin;

		public static bool Button(Rect position, string text)
		{
			if (!Input.GetMouseButtonUp(0))
				return false;
			Vector3 p = Input.mousePosition;
			return position.Contains(new Vector2(p.x, Screen.height - p.y));
		}

		public static string TextField(Rect position, string text, int maxLength)
		{
			text = Input.Edit(text);
			return text.Length > maxLength ? text.Substring(0, maxLength) : text;
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> values = new Dictionary<string, object>();

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return values.TryGetValue(key, out v) && v is int i ? i : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			values[key] = value;
		}

		public static string GetString(string key)
		{
			return GetString(key, string.Empty);
		}

		public static string GetString(string key, string defaultValue)
		{
			object v;
			return values.TryGetValue(key, out v) && v is string s ? s : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			values[key] = value;
		}

		public static bool HasKey(string key)
		{
			return values.ContainsKey(key);
		}

		public static void DeleteAll()
		{
			values.Clear();
		}

		/// <summary>
		/// Does nothing, so values live only in memory; Unity writes them to persistent storage.
		/// </summary>
		public static void Save()
		{
		}
	}

	public static class Resources
	{
		internal static Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			Object found;
			if (cache.TryGetValue(path, out found))
				return found;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string name = Path.GetFileName(path);
			if (File.Exists(file + ".png"))
			{
				byte[] png = File.ReadAllBytes(file + ".png");
				found = new Texture2D(ReadInt(png, 16), ReadInt(png, 20)) { name = name };
			}
			else if (File.Exists(file + ".wav"))
				found = new AudioClip { name = name };
			else if (File.Exists(file + ".mat"))
				found = new Material(name);
			if (found != null)
				cache[path] = found;
			return found;
		}

		static int ReadInt(byte[] data, int at)
		{
			return data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3];
		}

		/// <summary>
		/// Does nothing in this stub; Unity frees assets that are no longer referenced.
		/// </summary>
		public static void UnloadUnusedAssets()
		{
		}

		public static void UnloadAsset(Object assetToUnload)
		{
		}
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public static class Application
	{
		public static int targetFrameRate = -1;

		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; } = string.Empty;

		public static void LoadLevel(string name)
		{
			Host.pendingLevel = name;
		}

		public static void LoadLevel(int index)
		{
			Host.pendingLevel = Host.levels[index];
		}

		public static void OpenURL(string url)
		{
			Host.openedURL = url;
		}

		public static void Quit()
		{
			Host.quit = true;
		}

		public static NetworkReachability internetReachability
		{
			get { return Host.reachability; }
		}
	}

	public enum FullScreenMovieControlMode
	{
		Full,
		Minimal,
		CancelOnInput,
		Hidden
	}

	public enum FullScreenMovieScalingMode
	{
		None,
		AspectFit,
		AspectFill,
		Fill
	}

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			// Only records the path and returns true; Unity plays the movie full screen.
			Host.moviePlayed = path;
			return true;
		}
	}

	public enum TouchScreenKeyboardType
	{
		Default,
		ASCIICapable,
		NumbersAndPunctuation,
		URL,
		NumberPad,
		PhonePad,
		NamePhonePad,
		EmailAddress
	}

	public sealed class TouchScreenKeyboard
	{
		internal static List<TouchScreenKeyboard> open = new List<TouchScreenKeyboard>();

		public string text;
		public bool done;

		public bool active
		{
			get { return !done; }
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			TouchScreenKeyboard kb = new TouchScreenKeyboard { text = text };
			open.Add(kb);
			return kb;
		}

		internal static void TakeInput()
		{
			foreach (TouchScreenKeyboard kb in open.ToArray())
			{
				kb.text = Input.Edit(kb.text);
				if (Input.GetKeyDown(KeyCode.Return))
				{
					kb.done = true;
					open.Remove(kb);
				}
			}
		}
	}
}
