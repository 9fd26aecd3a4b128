using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class HostTests : Play
{
	/// <summary>A typed session: Play reaches level 1, a touch fires, show prints the game, pause and home return to the menu.</summary>
	[Fact]
	public void TypedSessionPlaysAndReturns()
	{
		Scenes.Start();
		Engine.Run(1f);
		int mark = 0;
		Type("click Button_PLAY", "wait 6", "show");
		string shown = Since(ref mark);
		Assert.Contains("scene: Game\n", shown);
		Assert.Contains("level: normal 0", shown);
		Assert.Contains("score: 0\nlives: 3/3", shown);
		Assert.Matches(new Regex(@"path: [1-9]\d* balls: c\d@0\.\d{3}"), shown);
		Type("press 0 2", "release");
		Assert.Contains("Play sfx_ingame_launch", Since(ref mark));
		Type("click Button_PAUSE", "show");
		Assert.Contains("scene: Game (paused)", Since(ref mark));
		Type("click Button_HOME_MAIN_MENU", "wait 6", "show");
		Assert.Contains("scene: Menu\npanels: Panel_00_MainMenu", Since(ref mark));
	}
}
