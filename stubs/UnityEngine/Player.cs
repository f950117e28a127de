// Stand-in for the Unity player's services: Time, WaitForSeconds, Input, Application, Screen, Camera, Physics,
// PlayerPrefs (kept in a JSON file named by the PLUMBER_PREFS setting), Debug, Resources and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }

		internal static void Advance(float frameTime)
		{
			unscaledDeltaTime = frameTime;
			deltaTime = frameTime * timeScale;
			time += deltaTime;
			unscaledTime += frameTime;
		}

		internal static void Reset()
		{
			timeScale = 1f;
			deltaTime = unscaledDeltaTime = time = unscaledTime = 0f;
		}
	}

	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public enum KeyCode
	{
		/// <summary>
		/// These members are numbered 0 to 3, not with Unity's values (Escape is 27 and Space 32
		/// there), and all other keys are absent.
		/// </summary>
		None, Escape, Space, Keypad5
	}

	public static class Input
	{
		public static Vector3 mousePosition;
		public static bool GetKeyDown(KeyCode key) { return EngineLoop.keysDown.Contains(key); }
		/// <summary>
		/// Only button 0 can read as down; any other button always gives false, unlike Unity.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && EngineLoop.mouseDown; }
		public static bool GetMouseButton(int button) { return button == 0 && EngineLoop.mouseHeld; }
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
	}

	public class AsyncOperation : YieldInstruction { }

	public static class Application
	{
		public static string loadedLevelName = "";

		static readonly Dictionary<string, SystemLanguage> languages = new Dictionary<string, SystemLanguage>
		{
			{ "zh", SystemLanguage.Chinese }, { "cs", SystemLanguage.Czech }, { "da", SystemLanguage.Danish },
			{ "en", SystemLanguage.English }, { "fi", SystemLanguage.Finnish }, { "fr", SystemLanguage.French },
			{ "de", SystemLanguage.German }, { "el", SystemLanguage.Greek }, { "id", SystemLanguage.Indonesian },
			{ "it", SystemLanguage.Italian }, { "ja", SystemLanguage.Japanese }, { "ko", SystemLanguage.Korean },
			{ "lt", SystemLanguage.Lithuanian }, { "nb", SystemLanguage.Norwegian }, { "no", SystemLanguage.Norwegian },
			{ "pl", SystemLanguage.Polish }, { "pt", SystemLanguage.Portuguese }, { "ro", SystemLanguage.Romanian },
			{ "ru", SystemLanguage.Russian }, { "sr", SystemLanguage.SerboCroatian }, { "hr", SystemLanguage.SerboCroatian },
			{ "es", SystemLanguage.Spanish }, { "sv", SystemLanguage.Swedish }, { "th", SystemLanguage.Thai },
			{ "tr", SystemLanguage.Turkish }
		};

		// The device language, from the system's locale settings (LANGUAGE, LC_ALL, LANG).
		public static SystemLanguage systemLanguage
		{
			get
			{
				// The first variable that is set and is neither C nor POSIX decides: a code
				// missing from the table gives Unknown without trying the next variable, and with
				// none set the result is English.
				foreach (string variable in new[] { "LANGUAGE", "LC_ALL", "LANG" })
				{
					string value = Environment.GetEnvironmentVariable(variable);
					if (string.IsNullOrEmpty(value) || value == "C" || value == "POSIX")
						continue;
					string code = value.Split('_', '.', ':', '-')[0].ToLowerInvariant();
					SystemLanguage language;
					return languages.TryGetValue(code, out language) ? language : SystemLanguage.Unknown;
				}
				return SystemLanguage.English;
			}
		}

		public static void LoadLevel(string name) { EngineLoop.RequestScene(name); }

		public static AsyncOperation LoadLevelAsync(string name)
		{
			EngineLoop.RequestScene(name);
			// The returned operation has none of Unity's isDone, progress or allowSceneActivation
			// members.
			return new AsyncOperation();
		}

		public static void OpenURL(string url)
		{
			// The URL is logged and recorded rather than opened, as Unity would do.
			Debug.Log("[device] open " + url);
			EngineLoop.OpenedURLs.Add(url);
		}

		public static void Quit()
		{
			Debug.Log("[device] quit");
			EngineLoop.QuitRequested = true;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// These are fixed at 720 by 1280, whereas Unity reports the real screen size.
		/// </summary>
		public static int width = 720;
		public static int height = 1280;
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	// No physics world: a ray hits nothing.
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit();
			return false;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = new RaycastHit();
			return false;
		}
	}

	// An orthographic camera: orthographicSize is half the height it sees, in world units.
	public class Camera : Behaviour
	{
		public float orthographicSize = 1f;

		public static Camera main
		{
			get
			{
				foreach (Component c in EngineLoop.LiveComponents())
					if (c is Camera && c.gameObject.tag == "MainCamera" && ((Camera)c).isActiveAndEnabled)
						return (Camera)c;
				return null;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 screen)
		{
			// The camera's rotation is ignored, unlike in Unity: only its position, its
			// orthographicSize and the fixed Screen size shape the result.
			float aspect = Screen.width / (float)Screen.height;
			Vector3 p = transform.position;
			return new Vector3(p.x + (screen.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect,
				p.y + (screen.y / Screen.height - 0.5f) * 2f * orthographicSize, p.z + screen.z);
		}

		public Ray ScreenPointToRay(Vector3 screen) { return new Ray(ScreenToWorldPoint(screen), Vector3.forward); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;
		static string loadedPath;
		static bool dirty;

		static string FilePath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PLUMBER_PREFS");
				return string.IsNullOrEmpty(path) ? Path.Combine(Path.GetTempPath(), "plumber2", "prefs.json") : path;
			}
		}

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				string path = FilePath;
				if (values == null || path != loadedPath)
				{
					loadedPath = path;
					values = File.Exists(path)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
						: new Dictionary<string, JsonElement>();
					dirty = false;
				}
				return values;
			}
		}

		static void Set(string key, object value)
		{
			Values[key] = JsonSerializer.SerializeToElement(value);
			dirty = true;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			JsonElement e;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? e.GetInt32() : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			JsonElement e;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }

		// Writes the file; the frame loop calls it at the end of every frame, as the device keeps prefs on quit.
		public static void Save()
		{
			if (!dirty || values == null)
				return;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(loadedPath)));
			File.WriteAllText(loadedPath, JsonSerializer.Serialize(values));
			dirty = false;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public static class Resources
	{
		// Loads a text file shipped in the Resources folder beside the game's assemblies.
		public static T Load<T>(string path) where T : Object
		{
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			// Any type but TextAsset gives null here, whereas Unity loads assets of any type.
			if (typeof(T) != typeof(TextAsset) || !Directory.Exists(folder))
				return null;
			foreach (string file in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
				return (T)(Object)new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
			return null;
		}
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute
	{
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute
	{
		public readonly float min, max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}
}
