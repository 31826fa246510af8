// Stand-in for Unity's Application, SystemInfo, Debug and RuntimePlatform.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }

	public static class Application
	{
		// The folder named by UNITY_PERSISTENT_DATA_PATH, else ~/.local/share/wuxia-game; created if missing.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "wuxia-game");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
	}

	public static class SystemInfo
	{
		// A random id kept in persistentDataPath/device_id, so it stays the same for that folder.
		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "device_id");
				if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				return File.ReadAllText(file).Trim();
			}
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}
}
