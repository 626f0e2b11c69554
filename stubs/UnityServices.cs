// Stand-in for the Unity engine's services: Time, Input, PlayerPrefs, Application, QualitySettings,
// Resources and Debug. They keep what is set on them; the host sets Input. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		internal static float frameTime;
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float fixedTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
	}

	/// <summary>Holds what the host set for this frame; a key is down or up for the one frame it changed.</summary>
	public static class Input
	{
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly HashSet<string> keys = new HashSet<string>(), lastKeys = new HashSet<string>();
		public static Vector3 acceleration { get; set; }

		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
		public static void SetKey(string keyName, bool down)
		{
			if (down) keys.Add(keyName);
			else keys.Remove(keyName);
		}

		public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
		public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
		public static bool GetKeyDown(string keyName) { return keys.Contains(keyName) && !lastKeys.Contains(keyName); }
		public static bool GetKeyUp(string keyName) { return !keys.Contains(keyName) && lastKeys.Contains(keyName); }

		internal static void endFrame()
		{
			lastKeys.Clear();
			lastKeys.UnionWith(keys);
		}

		internal static void clear()
		{
			axes.Clear();
			keys.Clear();
			lastKeys.Clear();
			acceleration = Vector3.zero;
		}
	}

	/// <summary>Kept in memory; Save writes them to a file beside the program that a later run reads back.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, int> values;
		static string path { get { return Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt"); } }
		static Dictionary<string, int> all { get { if (values == null) load(); return values; } }

		internal static void load()
		{
			values = new Dictionary<string, int>();
			if (File.Exists(path))
				foreach (string line in File.ReadAllLines(path))
				{
					int split = line.LastIndexOf('=');
					values[line.Substring(0, split)] = int.Parse(line.Substring(split + 1));
				}
		}

		public static int GetInt(string key, int defaultValue = 0) { return all.TryGetValue(key, out int v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { all[key] = value; }
		public static void DeleteAll() { all.Clear(); }
		public static void Save() { File.WriteAllLines(path, all.Select(kv => kv.Key + "=" + kv.Value)); }
	}

	public enum RuntimePlatform { WindowsEditor, WindowsPlayer, LinuxPlayer }

	public static class Application
	{
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static bool isPlaying { get; set; } = true;
		public static int targetFrameRate { get; set; } = -1;
	}

	public static class QualitySettings
	{
		static int level;
		public static void SetQualityLevel(int index) { level = index; }
		public static int GetQualityLevel() { return level; }
		public static int masterTextureLimit { get; set; }
		public static int vSyncCount { get; set; } = 1;
	}

	public static class Resources
	{
		/// <summary>Nothing here holds assets, so this only collects what the game let go of.</summary>
		public static void UnloadUnusedAssets() { GC.Collect(); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
	}
}
