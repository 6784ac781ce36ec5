using UnityEngine;

public class ole_playMovie : MonoBehaviour
{
	public string fileName = string.Empty;

	public void Start()
	{
		Screen.sleepTimeout = 0f;
		string language;
		
		string languageCode = string.Empty;
		// Reads the default Java locale's language and keeps the empty string if it is null.
		using (AndroidJavaClass javaClass = new AndroidJavaClass("java.util.Locale"))
		{
			using (AndroidJavaObject localeObject = javaClass.CallStatic<AndroidJavaObject>("getDefault"))
			{
				string temp = localeObject.Call<string>("getLanguage");
				if (temp != null)
					languageCode = temp;
			}
		// Now dispose of the java class
		}
		PlayerPrefs.SetString("language", languageCode);
		string packageLocation = ExpansionPackageUtility.GetExternalResourceLocation();
		// The package is unpacked only when it is not already decompressed.
		if (!ExpansionPackageUtility.IsPackageDecompressed(packageLocation))
		{
			ExpansionPackageUtility.Decompress(packageLocation);
		}
			
		language = Language.GetLanguage();
		// The package unpacks into the folder that holds it. With fileName "intro" and language
		// "en", the path ends in "intro_en.mp4". Nothing plays if that file is missing, and any
		// input cancels playback.
		string path = System.IO.Path.GetDirectoryName(packageLocation) + "/" + fileName + "_" + language + ".mp4";
		if (ExpansionPackageUtility.FileExists(path))
			iPhoneUtils.PlayMovieURL(path, Color.black, iPhoneMovieControlMode.CancelOnInput);

	}
}
