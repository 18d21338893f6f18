// Stand-in for the Unity engine (SleepTimeout and the Android JNI bridge): this player is not
// Android, so every JNI call fails with an exception, as the callers expect off Android.
using System;

namespace UnityEngine
{
	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public struct jvalue
	{
	}

	public class AndroidJNI
	{
		private static Exception NotAndroid() { return new UnityException("AndroidJNI is only available on Android."); }

		public static IntPtr FindClass(string name) { throw NotAndroid(); }
		public static IntPtr GetStaticMethodID(IntPtr clazz, string name, string sig) { throw NotAndroid(); }
		public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { throw NotAndroid(); }
		public static IntPtr CallStaticObjectMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) { throw NotAndroid(); }
		public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { throw NotAndroid(); }
	}

	public class AndroidJNIHelper
	{
		public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature)
		{
			throw new UnityException("AndroidJNIHelper is only available on Android.");
		}
	}

	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args)
		{
			throw new UnityException("AndroidJavaObject is only available on Android (" + className + ").");
		}

		/// <summary>
		/// Gives a zero pointer, and GetStatic gives a default value, where Unity on Android
		/// reaches the Java object; no instance can exist, since the constructor always throws.
		/// </summary>
		public IntPtr GetRawObject() { return IntPtr.Zero; }

		public T GetStatic<T>(string fieldName) { return default(T); }

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
