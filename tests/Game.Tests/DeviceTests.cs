/*
 * Exercises the device start-up components against the temporary data folder that SceneTest sets
 * up. The intro movie unpacks an expansion package from simulated external storage and picks its
 * clip by the current culture. A corrupt package is not marked as unpacked, the splash loads the
 * next level after a wait, and Android init stops the screen from dimming. Each test steps frames
 * and then reads static hooks such as iPhoneUtils.lastMovieURL, PlayerPrefs and Screen.
 */
using System.Globalization;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using Xunit;

public class DeviceTests : SceneTest
{
	/// <summary>
	/// This is the same folder that SceneTest's constructor puts in EXTERNAL_STORAGE, and the first
	/// test asserts that the package location resolves under it.
	/// </summary>
	static readonly string Storage = Path.Combine(DataPath, "sdcard");
	static readonly string Package = Path.Combine(Storage, "Android", "obb", "com.example.game", "main.1.com.example.game.obb");

	static void PlayIntro()
	{
		// The hook is cleared first so that a URL left by an earlier call cannot satisfy the null
		// checks.
		iPhoneUtils.lastMovieURL = null;
		new GameObject("Intro").AddComponent<ole_playMovie>().fileName = "intro";
		Frames(1);
	}

	[Fact]
	public void IntroUnpacksThePackageOnceAndPlaysTheMovieInTheLanguage()
	{
		Assert.Equal(Storage + "/Android/obb/com.example.game/main.1.com.example.game.obb", ExpansionPackageUtility.GetExternalResourceLocation());
		string folder = Path.GetDirectoryName(Package);
		Directory.CreateDirectory(folder);
		// Builds a real zip that holds one English clip, which the first intro run is expected to
		// extract beside the package.
		using(ZipArchive zip = ZipFile.Open(Package, ZipArchiveMode.Create))
			using(StreamWriter entry = new StreamWriter(zip.CreateEntry("intro_en.mp4").Open()))
				entry.Write("movie");
		// CurrentCulture is process-wide, so it is restored in finally to keep later tests on the
		// same thread unaffected.
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			CultureInfo.CurrentCulture = new CultureInfo("en-GB");
			PlayIntro();
			Assert.Equal("en", PlayerPrefs.GetString("language"));
			Assert.Equal(folder + "/intro_en.mp4", iPhoneUtils.lastMovieURL);
			Assert.Equal(0f, Screen.sleepTimeout);

			// Once the clip is deleted, a second run must neither extract it again nor point at
			// it, because the package already counts as unpacked.
			File.Delete(Path.Combine(folder, "intro_en.mp4"));
			PlayIntro();
			Assert.False(File.Exists(Path.Combine(folder, "intro_en.mp4")));
			Assert.Null(iPhoneUtils.lastMovieURL);

			// The files are restored by hand. With a French culture the language becomes fr, but
			// no fr clip exists, so no movie URL is set.
			ZipFile.ExtractToDirectory(Package, folder);
			CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
			PlayIntro();
			Assert.Equal("fr", Language.GetLanguage());
			Assert.Null(iPhoneUtils.lastMovieURL);
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void AFailedUnpackIsNotMarkedDone()
	{
		string bad = Path.Combine(DataPath, "bad.obb");
		Directory.CreateDirectory(DataPath);
		File.WriteAllText(bad, "not a zip");
		// A plain text file fails as a zip, so Decompress returns false and the package is not
		// recorded as decompressed.
		Assert.False(ExpansionPackageUtility.Decompress(bad));
		Assert.False(ExpansionPackageUtility.IsPackageDecompressed(bad));
	}

	[Fact]
	public void SplashLoadsTheNextLevelAfterItsWait()
	{
		ole_loadLevelSplash splash = new GameObject("Splash").AddComponent<ole_loadLevelSplash>();
		splash.waitTime = 1f;
		// With waitTime 1, 60 frames are not yet enough and 63 are. The splash is destroyed by the
		// level change, and Unity's overloaded == reports a destroyed component as null.
		Frames(60);
		Assert.Equal(0, Application.loadedLevel);
		Frames(3);
		Assert.Equal(1, Application.loadedLevel);
		Assert.True(splash == null);
	}

	[Fact]
	public void AndroidInitKeepsTheScreenFromDimming()
	{
		// Set to true first so the assertion proves that AndroidInit turned it off.
		iPhoneSettings.screenCanDarken = true;
		new GameObject("Init").AddComponent<AndroidInit>();
		Frames(1);
		Assert.False(iPhoneSettings.screenCanDarken);
	}
}
