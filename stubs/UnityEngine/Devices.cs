// Stand-in for the engine's device access (UnityEngine): the Java bridge reaches the C# classes
// in stubs/Android by their Java names; the phone's settings and movie player are plain records.
using System;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal object instance;
		internal Type type;

		internal AndroidJavaObject(object instance, Type type) { this.instance = instance; this.type = type; }

		public T Call<T>(string methodName, params object[] args) { return Convert<T>(Invoke(instance, methodName, args)); }

		internal object Invoke(object target, string methodName, object[] args)
		{
			foreach(MethodInfo m in type.GetMethods(BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance)))
				if(m.Name == methodName && m.GetParameters().Length == args.Length)
					return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, Unwrap(args), null);
			throw new MissingMethodException(type.FullName, methodName);
		}

		static object[] Unwrap(object[] args)
		{
			object[] plain = new object[args.Length];
			for(int i = 0; i < args.Length; i++)
				plain[i] = args[i] is AndroidJavaObject ? ((AndroidJavaObject)args[i]).instance : args[i];
			return plain;
		}

		internal static T Convert<T>(object value)
		{
			if(typeof(T) == typeof(AndroidJavaObject))
				return value == null ? default(T) : (T)(object)new AndroidJavaObject(value, value.GetType());
			return (T)value;
		}

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		/// <summary>The class of that full Java name among the loaded C# classes.</summary>
		public AndroidJavaClass(string className) : base(null, Host.FindType(className))
		{
			if(type == null)
				throw new TypeLoadException("Java class not found: " + className);
		}

		public T CallStatic<T>(string methodName, params object[] args) { return Convert<T>(Invoke(null, methodName, args)); }

		public T GetStatic<T>(string fieldName)
		{
			FieldInfo f = type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static);
			return Convert<T>(f != null ? f.GetValue(null) : type.GetProperty(fieldName, BindingFlags.Public | BindingFlags.Static).GetValue(null));
		}
	}

	public static class iPhoneSettings
	{
		public static bool screenCanDarken = true;
	}

	public enum iPhoneMovieControlMode { CancelOnInput }

	public static class iPhoneUtils
	{
		/// <summary>The last movie handed to the player; nothing plays.</summary>
		public static string lastMovieURL;

		public static void PlayMovieURL(string url, Color bgColor, iPhoneMovieControlMode controlMode)
		{
			lastMovieURL = url;
			Debug.Log("Playing movie " + url + " (" + controlMode + ")");
		}
	}
}
