/*
 * Locates and unpacks an Android main expansion file through Java calls. The path is built from
 * the external storage directory, the package name and the version code, then cached in a static
 * field after the first call. Decompress runs a Java decompressor on a path and, on success,
 * stores 1 in PlayerPrefs under that path, which IsPackageDecompressed checks later.
 */
using UnityEngine;

public class ExpansionPackageUtility
{
	private const string EXP_PATH = "/Android/obb/";
	private const string EXP_TYPE = "main";
	private const string SEPARATOR_DIRECTORY = "/";
	private const string SEPARATOR_PACKAGE = ".";
	
	private static string expPathFile = string.Empty;
	
	public static string GetExternalResourceLocation()
	{
		//return the cached location if it exists
		if(expPathFile != string.Empty)
		{
			return expPathFile;
		}
		
		int              version     = -1;
		string           packageName = string.Empty, versionName = string.Empty;
		string           path        = string.Empty, normal         = string.Empty;
		
		AndroidJavaClass       environment         = new AndroidJavaClass("android.os.Environment");
		AndroidJavaObject       directory           = environment.CallStatic<AndroidJavaObject>("getExternalStorageDirectory");
		normal = directory.Call<string>("toString");
		
		AndroidJavaClass       jc                  = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject       jo                  = jc.GetStatic<AndroidJavaObject>("currentActivity");
		packageName = jo.Call<string>("getPackageName");
		
		AndroidJavaClass  application       = new AndroidJavaClass("lanroto.util.ApplicationUtility");
		// versionName is never used; only versionCode appears in the file name.
		versionName     = application.CallStatic<string>("versionName", new object[] { jo, packageName });
		version         = application.CallStatic<int>   ("versionCode", new object[] { jo, packageName });
		
		path	= normal + EXP_PATH + packageName + SEPARATOR_DIRECTORY;
		// With version code 12 and package com.example.game, this gives
		// main.12.com.example.game.obb inside <storage>/Android/obb/com.example.game/.
		normal	= EXP_TYPE +  SEPARATOR_PACKAGE + version + SEPARATOR_PACKAGE + packageName + ".obb";

		expPathFile = path + normal;
		return expPathFile;
	}
	
	public static bool IsPackageDecompressed(string expansionPackageLocation)
	{
		// PlayerPrefs returns 0 for a missing key, so a path that was never decompressed reads as
		// false.
		return PlayerPrefs.GetInt(expansionPackageLocation) == 1 ? true : false;
	}
	
	public static bool Decompress(string path)
	{
		AndroidJavaClass decompressor = new AndroidJavaClass("lanroto.util.Compression");
		bool answer = decompressor.CallStatic<bool>("decompress", new object[] { path });

		if(answer)
		{
			// Only success is recorded, so a failed attempt can be retried.
			PlayerPrefs.SetInt(path, 1);
		}
		return answer;
	}
	
	public static bool FileExists(string fileLocation)
	{
		AndroidJavaClass application = new AndroidJavaClass("lanroto.util.ApplicationUtility");
		return application.CallStatic<bool>("fileExists", new object[] { fileLocation });
	}
}
