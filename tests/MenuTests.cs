using System.Globalization;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	[Fact]
	public void StartShowsTheLogoThenTheMenuAndCreatesTheCloudSave()
	{
		Scenes.Load();
		Frames(5 * 60);
		Assert.True(Drawn("texture 0,0 1080x1920 [ginsengLogo]"));
		Frames(2 * 60);
		Assert.False(Drawn("[ginsengLogo]"));
		foreach (string item in new[] { "button 850,30 200x200 [settingsButton]", "\"Settings\"", "[OnlineButtonEn]", "\"Tap to start\"", "[ButtonExitEn]", "[ButtonHangarEn]", "[logo9]" })
			Assert.True(Drawn(item), item);
		Assert.Equal(new byte[13], Cloud);
		Assert.True(Find<CloudConnected>("Cloud").dataLoaded);

		byte[] saved = { 2, 0, 0, 0, 0, 0, 0, 0, 1, 5, 0, 0, 3 };
		Cloud = saved;
		Start();
		CloudConnected cloud = Find<CloudConnected>("Cloud");
		Assert.Equal(15, cloud.coins);
		Assert.Equal(3, cloud.onlineWinsCount);
		Assert.Equal(saved, Cloud);
	}

	[Fact]
	public void TheBorderFollowsTheBestScore()
	{
		string[] borders = { null, "BorderBronze", "BorderSilver", "BorderGold", "BorderPlatinum", "BorderDiamond", "BorderSuperior", "BorderDiamond" };
		for (int best = 0; best < borders.Length; best++)
		{
			SetPrefs("bestScore=" + best);
			Start();
			Assert.Equal(borders[best] != null, Drawn("texture 0,0 1080x1920 [Border"));
			if (borders[best] != null) Assert.True(Drawn("[" + borders[best] + "]"), borders[best]);
		}
	}

	[Fact]
	public void ExitEndsTheProgram()
	{
		Start();
		Tap(200, 1845);
		Assert.True(Engine.quit);
	}

	[Fact]
	public void OptionsMoveThePercentWithinBoundsAndKeepIt()
	{
		Start();
		Tap(950, 130);
		Assert.True(Drawn("\"Sensitivity\""));
		Assert.True(Drawn("\"0%\""));
		for (int i = 0; i < 11; i++) Tap(900, 1080);
		Assert.True(Drawn("\"100%\""));
		Assert.Equal(4.8f, Find<OptionScript>("Option").Option, 3);

		Start();
		Assert.Equal(4.8f, Find<OptionScript>("Option").Option, 3);
		Tap(950, 130);
		Assert.True(Drawn("\"100%\""));
		for (int i = 0; i < 21; i++) Tap(900, 1390);
		Assert.True(Drawn("\"-100%\""));
		Assert.Equal(4.6f, Find<OptionScript>("Option").Option, 3);
		Assert.Equal(-100, PlayerPrefs.GetInt("sensePersent"));
	}

	[Fact]
	public void TheSoundButtonMutesAndUnmutesAndBackReturns()
	{
		Start();
		Tap(950, 130);
		Tap(900, 600);
		Assert.True(Drawn("label 805,505 200x200 \"/\""));
		Printed();
		Tap(900, 1080);
		Assert.DoesNotContain("sound:", Printed());
		Tap(900, 600);
		Assert.False(Drawn("\"/\""));
		Tap(900, 1080);
		Assert.Contains("sound: click", Printed());

		Tap(175, 1820);
		Assert.True(Drawn("\"Tap to start\""));
		Tap(950, 130);
		Back();
		Assert.True(Drawn("\"Tap to start\""));
	}

	[Fact]
	public void RussianShowsTheRussianTexts()
	{
		CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
		Start();
		Assert.True(Drawn("\"Нажмите, чтобы начать\""));
		Assert.True(Drawn("[ButtonExitRu]"));
		Tap(950, 130);
		Assert.True(Drawn("\"Чувствительность\""));
	}

	[Fact]
	public void AdsPrintWhatTheScriptsAsk()
	{
		Start();
		Assert.Contains("ad: interstitial YOUR_AD_UNIT_ID loaded", Printed());
		Tap(880, 1845);
		Assert.Contains("ad: banner YOUR_AD_UNIT_ID loaded and shown at Top", Printed());
		Back();
		Assert.Contains("ad: banner hidden\nad: banner destroyed", Printed());
	}
}
