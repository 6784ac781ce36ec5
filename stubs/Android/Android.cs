// Stand-in for the Java side that the game reaches through AndroidJavaClass: small C# classes
// named by their Java names. Settings, read from the environment:
//   EXTERNAL_STORAGE  the external storage folder (default: <temp>/sdcard)
//   PACKAGE_NAME      the application's package (default: com.example.game)
//   VERSION_NAME, VERSION_CODE  the application's version (default: 1.0, 1)
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;

namespace java.util
{
	public class Locale
	{
		readonly CultureInfo culture;
		Locale(CultureInfo culture) { this.culture = culture; }

		public static Locale getDefault() { return new Locale(CultureInfo.CurrentCulture); }

		/// <summary>The machine culture's two-letter language; "en" for the invariant culture, as Java's default.</summary>
		public string getLanguage() { return culture.Name == "" ? "en" : culture.TwoLetterISOLanguageName; }
	}
}

namespace java.io
{
	public class File
	{
		readonly string path;
		public File(string path) { this.path = path; }
		public string toString() { return path; }
	}
}

namespace android.os
{
	public class Environment
	{
		public static java.io.File getExternalStorageDirectory()
		{
			return new java.io.File(System.Environment.GetEnvironmentVariable("EXTERNAL_STORAGE") ?? Path.Combine(Path.GetTempPath(), "sdcard"));
		}
	}
}

namespace com.unity3d.player
{
	public class UnityPlayer
	{
		public static Activity currentActivity { get { return new Activity(); } }
	}

	public class Activity
	{
		public string getPackageName() { return System.Environment.GetEnvironmentVariable("PACKAGE_NAME") ?? "com.example.game"; }
	}
}

namespace lanroto.util
{
	public class ApplicationUtility
	{
		public static string versionName(object activity, string packageName)
		{
			return System.Environment.GetEnvironmentVariable("VERSION_NAME") ?? "1.0";
		}

		public static int versionCode(object activity, string packageName)
		{
			int code;
			return int.TryParse(System.Environment.GetEnvironmentVariable("VERSION_CODE"), out code) ? code : 1;
		}

		public static bool fileExists(string path) { return File.Exists(path); }
	}

	public class Compression
	{
		/// <summary>Unpacks the package (a zip) into the folder that holds it; false when that fails.</summary>
		public static bool decompress(string path)
		{
			try
			{
				ZipFile.ExtractToDirectory(path, Path.GetDirectoryName(path), true);
				return true;
			}
			catch(Exception e) when(e is IOException || e is InvalidDataException || e is UnauthorizedAccessException)
			{
				UnityEngine.Debug.LogWarning("Compression: " + e.Message);
				return false;
			}
		}
	}
}
