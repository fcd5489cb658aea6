// Stands in for Unity's device classes (Screen, Input, SystemInfo, Handheld, the Android bridge): a desktop with a fixed screen, no sensors and no Java.
using System;

namespace UnityEngine
{
	public enum FullScreenMovieControlMode
	{
		Hidden
	}

	public enum FullScreenMovieScalingMode
	{
		AspectFill
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed here at 1080 by 1920. Unity gives the real screen's size.
		/// </summary>
		public static int width
		{
			get { return 1080; }
		}

		public static int height
		{
			get { return 1920; }
		}

		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public class Gyroscope
	{
		public Vector3 rotationRate
		{
			get { return Vector3.zero; }
		}
	}

	public static class Input
	{
		public static Vector3 acceleration
		{
			get { return Vector3.zero; }
		}

		public static Gyroscope gyro { get; } = new Gyroscope();
	}

	public static class SystemInfo
	{
		public static string deviceModel
		{
			get { return Environment.MachineName; }
		}

		// One data folder stands for one device: its id is made once and kept there.
		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = System.IO.Path.Combine(Application.persistentDataPath, "deviceUniqueIdentifier");
				if (!System.IO.File.Exists(file))
				{
					System.IO.File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				}
				return System.IO.File.ReadAllText(file);
			}
		}
	}

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			return false;
		}
	}

	public static class AndroidJNIHelper
	{
		public static bool debug { get; set; }
	}

	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args)
		{
		}

		/// <summary>
		/// No Java runs here. Each typed call or field read gets this default, or an empty object
		/// where an AndroidJavaObject is asked for. Unity calls into Java through JNI.
		/// </summary>
		static T Default<T>()
		{
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(null) : default(T);
		}

		public void Call(string methodName, params object[] args)
		{
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return Default<T>();
		}

		public void CallStatic(string methodName, params object[] args)
		{
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return Default<T>();
		}

		public T Get<T>(string fieldName)
		{
			return Default<T>();
		}

		public T GetStatic<T>(string fieldName)
		{
			return Default<T>();
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
