// Stand-in for the Unity engine: Application, Resources, PlayerPrefs, Time, Screen and Debug.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Application
	{
		internal static string levelName = "";

		public static string persistentDataPath { get { return Host.DataFolder(); } }

		public static string dataPath { get { return Host.DataFolder(); } }

		public static NetworkReachability internetReachability
		{
			get { return Host.Reachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
		}

		public static string loadedLevelName { get { return levelName; } }

		public static void LoadLevel(string name)
		{
			Host.RequestScene(name);
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			return Host.RequestScene(name);
		}
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		private static readonly string[] textExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv" };

		public static Object Load(string path)
		{
			return Load(path, null);
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			GameObject template = Host.Template(path);
			if (template != null)
			{
				return template;
			}
			string folder = path.Contains("/") ? path.Substring(0, path.IndexOf('/')) : "";
			string last = path.Substring(path.LastIndexOf('/') + 1);
			if (systemTypeInstance == typeof(TextAsset) || (systemTypeInstance == null && folder == "Text"))
			{
				return LoadText(path, last);
			}
			Type type = systemTypeInstance;
			if (type == null)
			{
				if (folder == "Texture" || folder == "UI")
				{
					type = typeof(Texture2D);
				}
				else if (folder == "mp3")
				{
					type = typeof(AudioClip);
				}
				else
				{
					type = typeof(GameObject);
				}
			}
			string key = type.FullName + ":" + path;
			Object cached;
			if (cache.TryGetValue(key, out cached) && Object.Alive(cached))
			{
				return cached;
			}
			// A path with no template that is not text always gets a blank object, cached per type
			// and path, whereas Unity's Resources.Load returns null for an asset it cannot find.
			Object blank = type == typeof(GameObject) || type == typeof(Object) ? Host.BlankPrefab(path, last) : Host.BlankAsset(type, last);
			cache[key] = blank;
			return blank;
		}

		private static TextAsset LoadText(string path, string last)
		{
			string dir = Host.ResourcesDir ?? "";
			foreach (string ext in textExtensions)
			{
				string file = Path.Combine(dir, path + ext);
				if (File.Exists(file))
				{
					return new TextAsset(last, File.ReadAllText(file, Encoding.UTF8));
				}
			}
			return null;
		}

		/// <summary>
		/// Finishes at once and unloads nothing, unlike Unity, which frees unreferenced assets.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.done = true;
			return op;
		}
	}

	public static class PlayerPrefs
	{
		private static Dictionary<string, string> values;
		private static string loadedFrom;

		private static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		}

		private static Dictionary<string, string> Values
		{
			get
			{
				string file = FilePath;
				if (values == null || loadedFrom != file)
				{
					values = new Dictionary<string, string>();
					loadedFrom = file;
					if (File.Exists(file))
					{
						foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0)
							{
								values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
							}
						}
					}
				}
				return values;
			}
		}

		internal static void Forget()
		{
			values = null;
			loadedFrom = null;
		}

		private static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		private static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else
				{
					b.Append(s[i]);
				}
			}
			return b.ToString();
		}

		public static string GetString(string key)
		{
			string v;
			return Values.TryGetValue(key, out v) ? v : "";
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value ?? "";
			// Each SetString and DeleteKey rewrites the whole file at once, whereas Unity keeps
			// changes in memory until Save or quit.
			Save();
		}

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
			Save();
		}

		public static void Save()
		{
			StringBuilder b = new StringBuilder();
			foreach (KeyValuePair<string, string> kv in Values)
			{
				b.Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value)).Append('\n');
			}
			File.WriteAllText(FilePath, b.ToString(), new UTF8Encoding(false));
		}
	}

	public static class Time
	{
		internal static float now;
		internal static int frames;

		public static float time { get { return now; } }

		/// <summary>
		/// A fixed 1/30 second, unlike Unity's measured duration of the last frame.
		/// </summary>
		public static float deltaTime { get { return 1f / 30f; } }

		public static int frameCount { get { return frames; } }
	}

	public static class Screen
	{
		/// <summary>
		/// The screen is fixed at 960 by 640, unlike Unity, which reports the real screen size.
		/// </summary>
		public static int width { get { return 960; } }

		internal static int height { get { return 640; } }
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
		}
	}
}
