/*
 * Drives the menu's plug-in features from the start through typed commands and direct calls, then
 * checks the engine log and changed values. Most tests first call Menu to bring up the main menu,
 * and Google reads the sign-in state off the Google panel's icon and label. The cloud test writes
 * a snapshot file into the test's own data folder before launch, so the launch merges it into
 * Memory. The last two tests call a triangulator and a noise sprite directly, with no scene.
 */
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

public class PluginTests : Play
{
	static void Menu()
	{
		Scenes.Start();
		// One second of frames lets the menu scene finish coming up before any click.
		Engine.Run(1f);
	}

	static void Google(bool p_on)
	{
		MainMenuUIEventHandler menu = MainMenuUIEventHandler.Instance;
		Assert.Equal(p_on ? "icn_googleplay_on" : "icn_googleplay_off", menu.gamecenter_button_sprite.spriteName);
		Assert.Equal(p_on ? "Sign out" : "Sign in", menu.label_google_connection.text);
	}

	/// <summary>Signing out and in from the Google panel: icon and label follow; achievements and leaderboards only when signed in.</summary>
	[Fact]
	public void GooglePanelFollowsSignIn()
	{
		Menu();
		// The panel opens already signed in; the wait lets it finish opening.
		Type("click Button_GAMECENTER", "wait 0.5");
		Google(true);
		// The first connection click signs out, so the next two clicks must log no show call.
		Type("click Button_GOOGLE_CONNECTION", "click Button_GOOGLE_ACHIEVEMENTS", "click Button_GOOGLE_LEADERBOARDS");
		Google(false);
		Assert.DoesNotContain("GameServices: show", Log.ToString());
		Type("click Button_GOOGLE_CONNECTION", "click Button_GOOGLE_ACHIEVEMENTS", "click Button_GOOGLE_LEADERBOARDS");
		Google(true);
		Assert.Contains("show achievements", Log.ToString());
		Assert.Contains("show all leaderboards", Log.ToString());
	}

	/// <summary>The cloud snapshot merges with the device both ways; a native onCloudChange merges one value.</summary>
	[Fact]
	public void CloudSaveMergesWithDevice()
	{
		string snapshot = Path.Combine(DataPath, "snapshot-SNAPSHOT.bytes");
		// The fields are slash-separated in Unicode: bubbles destroyed, last level unlocked, high
		// score, stars.
		File.WriteAllBytes(snapshot, Encoding.Unicode.GetBytes("40/7/100/3201"));
		Menu();
		Memory memory = Memory.Instance;
		Assert.Equal(new[] { 40, 7, 100 }, new[] { memory.BubblesDestroyed, memory.LastLevelUnlocked, memory.HighScore });
		// Loading pads the stars string with '0' to 75 characters.
		Assert.Equal("3201".PadRight(75, '0'), memory.Stars);
		memory.HighScore = 900;
		// Signing out and back in writes the device values back into the snapshot, so the new high
		// score of 900 reaches the file.
		Type("click Button_GAMECENTER", "wait 0.5", "click Button_GOOGLE_CONNECTION", "click Button_GOOGLE_CONNECTION");
		Assert.Equal("40/7/900/" + memory.Stars, Encoding.Unicode.GetString(File.ReadAllBytes(snapshot)));
		Type("send CloudManager onCloudChange LastLevel/12", "send CloudManager onCloudChange HighScore/5");
		// The cloud's 12 replaces the device's 7, but its high score of 5 does not replace 900.
		Assert.Equal(12, memory.LastLevelUnlocked);
		Assert.Equal(900, memory.HighScore);
	}

	/// <summary>Share, Facebook, more games, newsletter, news, privacy and other games reach the plug-in.</summary>
	[Fact]
	public void MenuLinksReachPlugin()
	{
		Menu();
		Type("click Button_SHARE", "click Button_FACEBOOK", "click Button_MORE_GAMES", "click Button_NEWSLETTER",
			"click Button_SETTINGS", "wait 0.5", "click Button_NEWS", "click Button_PRIVACY_POLICY",
			"click Button_BACK", "wait 0.5", "key escape", "wait 0.5", "click Button_OTHER_GAMES");
		string log = Log.ToString();
		// Each line must appear somewhere in the log; their order is not checked.
		foreach (string line in new[] { "share \"I'm playing Marble Shooter, come and pop some marbles with me! https://store.example/app\"",
			"show Facebook page", "show more games", "OpenURL https://newsletter.example.com/", "show news", "show privacy policy", "show other games" })
			Assert.Contains(line, log);
	}

	/// <summary>Remove ads asks the billing stand-in, which answers unpaid: ads stay.</summary>
	[Fact]
	public void RemoveAdsStaysUnpaid()
	{
		Menu();
		MainMenuUIEventHandler.Instance.ClickGameobject(Engine.Find("Button_REMOVE_ADS", true));
		InAppManager.Instance.checkL();
		Type("click Button_SETTINGS");
		// The purchase reports unpaid, so the ad flag stays on and opening settings still shows ad
		// 0.
		Assert.Contains("buy removeads (Remove ads): not paid", Log.ToString());
		Assert.True(PluginScript.Instance.pub);
		Assert.Contains("PubsManager: show ad 0", Log.ToString());
	}

	/// <summary>The app-of-the-day button reaches AppOfTheDayU5 with the app the plug-in made ready.</summary>
	[Fact]
	public void AppOfTheDayClick()
	{
		Menu();
		// The app id has to be delivered before the click, because the click logs it.
		Type("send MyEventHandler Mmusia_AppOfTheDayReady app42", "click Button_GOTD");
		Assert.Contains("AppOfTheDay: clicked (app42)", Log.ToString());
	}

	/// <summary>FarseerTriangulator cuts an L-shaped hexagon into four triangles over its own vertices.</summary>
	[Fact]
	public void TriangulatesLShape()
	{
		Vector2[] v = { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 1), new Vector2(1, 1), new Vector2(1, 2), new Vector2(0, 2) };
		IRageTriangulator triangulator = ScriptableObject.CreateInstance<FarseerTriangulator>();
		int[] t = triangulator.Triangulate(v);
		// Six vertices give four triangles, so twelve indices.
		Assert.Equal(12, t.Length);
		Assert.Equal(6, t.Distinct().Count(i => i >= 0 && i < 6));
		float area = 0f;
		for (int i = 0; i < t.Length; i += 3)
			area += Mathf.Abs((v[t[i + 1]] - v[t[i]]).x * (v[t[i + 2]] - v[t[i]]).y - (v[t[i + 1]] - v[t[i]]).y * (v[t[i + 2]] - v[t[i]]).x) / 2f;
		// The L is a 2×2 square less a 1×1 corner, so the triangles must add up to 3.
		Assert.Equal(3f, area, 3);
	}

	/// <summary>PerlinSprite draws a 400×200 grey noise map.</summary>
	[Fact]
	public void PerlinSpriteIsNoise()
	{
		Texture2D texture = PerlinSprite.GetSprite().texture;
		Assert.Equal(new[] { 400, 200 }, new[] { texture.width, texture.height });
		Color[] pixels = texture.GetPixels();
		// Equal red, green and alpha channels make each pixel grey.
		Assert.All(pixels, c => Assert.True(c.r >= 0f && c.r <= 1f && c.r == c.g && c.r == c.a));
		// More than 1000 distinct values among the 80,000 pixels shows real noise rather than a
		// few flat levels.
		Assert.True(pixels.Select(c => c.r).Distinct().Count() > 1000);
	}
}
