// Plain stand-in for UnityEngine's static helpers the scripts call: Debug (writes to the console),
// Application.persistentDataPath (a folder under the temp folder), SystemInfo, Random and Time.deltaTime
// (the frame runner's frame length).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Out.WriteLine(message);
		}

		public static void Log(object message, Object context)
		{
			Log(message);
		}

		public static void LogWarning(object message)
		{
			Console.Error.WriteLine("Warning: " + message);
		}

		public static void LogWarning(object message, Object context)
		{
			LogWarning(message);
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine("Error: " + message);
		}

		public static void LogError(object message, Object context)
		{
			LogError(message);
		}
	}

	public static class Application
	{
		private static string persistentPath = Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistentData");

		// The folder is created on first use, as Unity's is always there. Settable so a test can
		// point the game's saved files at a folder of its own.
		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(persistentPath);
				return persistentPath;
			}
			set
			{
				persistentPath = value;
			}
		}
	}

	public static class Time
	{
		// The frame's length: the runner's clock moves by FrameTime each frame.
		public static float deltaTime
		{
			get { return FrameRunner.FrameTime; }
		}
	}

	public static class SystemInfo
	{
		public static string deviceModel
		{
			get { return ".NET " + RuntimeInformation.ProcessArchitecture; }
		}

		public static string operatingSystem
		{
			get { return RuntimeInformation.OSDescription; }
		}
	}

	public static class Random
	{
		private static System.Random random = new System.Random();

		// Seeds the generator so a test can replay the same draws.
		public static void InitState(int seed)
		{
			random = new System.Random(seed);
		}

		// As Unity's int overload: max is exclusive, and max <= min gives min.
		public static int Range(int min, int max)
		{
			if (max <= min)
			{
				return min;
			}
			return random.Next(min, max);
		}

		// As Unity's float overload: both ends inclusive.
		public static float Range(float min, float max)
		{
			return min + (float)random.NextDouble() * (max - min);
		}
	}
}
