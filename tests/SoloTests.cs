/*
 * Drives the solo game end to end through the GameTest harness. Each test starts the scene with
 * Start, taps screen points, advances frames and then checks what was drawn, printed or stored in
 * PlayerPrefs. Tests call Printed once before the step they examine and inspect the text of the
 * next call. The tests cover scoring and steering, crashes, the results screen, medals, coins, the
 * share text by culture, the rate dialog and ads.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class SoloTests : GameTest
{
	/// <summary>
	/// Calls Find on every access instead of keeping the first result.
	/// </summary>
	static PlayerControl Ship { get { return Find<PlayerControl>("Player"); } }

	[Fact]
	public void ASoloRunScoresSteersAndCrashes()
	{
		Start();
		// The tap starts the run. The tilt hint is drawn at first and is gone 120 frames later.
		Tap(540, 1400);
		Assert.True(Drawn("texture 390,1648 300x300 [phonetilt]"));
		Assert.True(Drawn("\"Tilt the phone to steer\""));
		// A gap at 0 lets the ship pass and score 1 within 30 frames, while the later gap at 5 is
		// hit within 2 frames.
		PlaceGap("Obstacle0", 0, 2);
		Frames(30);
		Assert.Equal(1, Ship.playerScore);
		Assert.True(Drawn("label 0,150 1080x200 \"1\""));
		Frames(90);
		Assert.False(Drawn("[phonetilt]"));

		// A positive x tilt moves the ship right and rolls it to a z angle between 180 and 359.
		// Acceleration is reset so the tilt does not carry into the rest of the test.
		Input.acceleration = new Vector3(0.5f, 0, 0);
		Frames(20);
		Assert.True(Ship.transform.position.x > 0.1f);
		Assert.InRange(Ship.transform.eulerAngles.z, 180, 359);
		Input.acceleration = Vector3.zero;

		Printed();
		PlaceGap("Obstacle1", 5, 0.3f);
		Frames(2);
		Assert.Contains("log: HIT\nsound: explosion", Printed());
		Assert.False(Ship.renderer.enabled);
		Assert.False(GameObject.Find("Texture").renderer.enabled);
		// The results box appears between 85 and 95 frames after the hit, not at once.
		Frames(85);
		Assert.False(Drawn("[Results]"));
		Frames(10);
		Assert.True(Drawn("[Results]"));
	}

	[Fact]
	public void ASpawnDelayStillMakesOnlyTheGivenNumberOfObstacles()
	{
		Start();
		Tap(540, 1400);
		// Even with a 0.5 second delay, three seconds of frames give Obstacle1 but no Obstacle2.
		Find<Obstacle>("Obstacles").spawnDelay = 0.5f;
		Frames(3 * 60);
		Assert.NotNull(GameObject.Find("Obstacle1"));
		Assert.Null(GameObject.Find("Obstacle2"));
	}

	[Fact]
	public void TheWallsCrashTheShip()
	{
		Start();
		Tap(540, 1400);
		// With the spawner inactive, a full tilt held for 600 frames can only end at a wall.
		GameObject.Find("Obstacles").SetActive(false);
		Input.acceleration = new Vector3(1, 0, 0);
		Printed();
		Frames(600);
		Assert.Contains("log: BREAKING THE WALL\nsound: explosion", Printed());
		Assert.True(Ship.gameOver);
	}

	[Fact]
	public void TheResultsShowScoreBestAndMedalAndReturnToTheMenu()
	{
		Start();
		GameObject player = GameObject.Find("Player");
		// PlayFor ends on the results screen. A score of 12 sets both the score and the best and
		// earns silver.
		PlayFor(12);
		Assert.True(Drawn("box 90,882 900x487 [Results]"));
		Assert.True(Drawn("label 130,1030 550x100 \"12\""));
		Assert.True(Drawn("label 130,1230 550x100 \"12\""));
		Assert.True(Drawn("[MedalSilver]"));
		Assert.True(Drawn("\"Share your best score!\""));
		Assert.Equal(12, PlayerPrefs.GetInt("bestScore"));

		Printed();
		// On row 1650, x 540 and x 180 share and post to the leaderboard. Then x 900 returns to
		// the menu with the same Player object and one game counted.
		Tap(540, 1650);
		Tap(180, 1650);
		string printed = Printed();
		Assert.Contains("url: http://twitter.com/intent/tweet?text=I+scored+12+in+RocketHard", printed);
		Assert.Contains("leaderboard: YOUR_LEADERBOARD_ID best 12", printed);

		Tap(900, 1650);
		Assert.True(Drawn("\"Tap to start\""));
		Assert.True(Drawn("[BorderDiamond]"));
		Assert.Same(player, GameObject.Find("Player"));
		Assert.Equal(1, PlayerPrefs.GetInt("gamesPlayed"));

		// A lower second score keeps the best at 12, gives bronze and drops the share prompt. Back
		// also counts a game.
		PlayFor(5);
		Assert.True(Drawn("label 130,1030 550x100 \"5\""));
		Assert.True(Drawn("label 130,1230 550x100 \"12\""));
		Assert.True(Drawn("[MedalBronze]"));
		Assert.False(Drawn("Share your best score!"));
		Back();
		Assert.True(Drawn("\"Tap to start\""));
		Assert.Equal(2, PlayerPrefs.GetInt("gamesPlayed"));
	}

	[Fact]
	public void MedalsFollowTheScore()
	{
		Start();
		// Each score pairs with the medal at the same index, so 4 draws no medal and 5 draws
		// bronze.
		int[] scores = { 4, 5, 10, 20, 30, 40, 50 };
		string[] medals = { null, "MedalBronze", "MedalSilver", "MedalGold", "MedalPlatinum", "MedalDiamond", "MedalSuperior" };
		for (int i = 0; i < scores.Length; i++)
		{
			PlayFor(scores[i]);
			Assert.Equal(medals[i] != null, Drawn("[Medal"));
			if (medals[i] != null) Assert.True(Drawn("[" + medals[i] + "]"), medals[i]);
			Back();
		}
	}

	[Fact]
	public void AScoreTooSlowForItsPointsIsZeroed()
	{
		Start();
		Tap(540, 1400);
		GameObject spawner = GameObject.Find("Obstacles");
		spawner.SetActive(false);
		// The score is set without passing a gap and then left for five seconds, so the next crash
		// logs the message and zeroes both the shown score and the stored best.
		Ship.playerScore = 1;
		Frames(5 * 60);
		Printed();
		spawner.SetActive(true);
		PlaceGap("Obstacle0", 5, 0.3f);
		Frames(120);
		Assert.Contains("log: AZAZA CHITAK", Printed());
		Assert.True(Drawn("label 130,1030 550x100 \"0\""));
		Assert.Equal(0, PlayerPrefs.GetInt("bestScore"));
	}

	[Fact]
	public void CoinsFollowTheFlownShip()
	{
		Start();
		PlayFor(10);
		// Below 20 points the results show how many points remain, and 30 points earn one coin.
		Assert.True(Drawn("\"Get 20 more points to earn coins\""));
		Back();
		PlayFor(30);
		Assert.True(Drawn("label 450,500 540x100 \"1\" [coins]"));
		Assert.Equal(1, Find<CloudConnected>("Cloud").coins);
		Back();

		// Cloud is set before Start. After 25 points four coins show, and bytes 6 to 9 become 0,
		// 0, 0, 5.
		Cloud = new byte[] { 1, 1, 2, 0, 0, 0, 0, 0, 0, 1, 0, 0, 0 };
		Start();
		PlayFor(25);
		Assert.True(Drawn("label 450,500 540x100 \"4\" [coins]"));
		Assert.Equal(new byte[] { 0, 0, 0, 5 }, Cloud[6..10]);
		Back();
		// With this saved state, 12 points leave 8 to go, where a fresh start at 10 points left
		// 20.
		PlayFor(12);
		Assert.True(Drawn("\"Get 8 more points to earn coins\""));
	}

	[Fact]
	public void ShareTextIsRussianInRussian()
	{
		// The culture is set before Start so that the share text is built in Russian.
		CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
		Start();
		PlayFor(3);
		Printed();
		Tap(540, 1650);
		Assert.Contains("url: http://twitter.com/intent/tweet?text=%D0%AF+%D0%BD%D0%B0%D0%B1%D1%80%D0%B0%D0%BB+3", Printed());
	}

	[Fact]
	public void TheRateDialogAnswersAreKept()
	{
		// At 26 games the rate dialog replaces the menu. The tap at y 1237 closes it and stores 50
		// in gamesToShowRateApp.
		SetPrefs("gamesPlayed=26");
		Start();
		Assert.True(Drawn("\"No, thanks\""));
		Assert.False(Drawn("Tap to start"));
		Tap(540, 1237);
		Frames(1);
		Assert.True(Drawn("\"Tap to start\""));
		Assert.Equal(50, PlayerPrefs.GetInt("gamesToShowRateApp"));

		Start();
		Assert.False(Drawn("No, thanks"));
		// At 51 games the dialog returns. The tap at y 1387 opens the store page, and after that
		// the dialog stays hidden.
		PlayerPrefs.SetInt("gamesPlayed", 51);
		Start();
		Assert.True(Drawn("\"Rate now\""));
		Printed();
		Tap(540, 1387);
		Assert.Contains("url: https://play.google.com/store/apps/details?id=com.example.game", Printed());

		Start();
		Assert.False(Drawn("Rate now"));
		// Clearing neverShowToRate brings the dialog back. After the tap at y 1087, the next Start
		// shows no dialog.
		PlayerPrefs.SetInt("neverShowToRate", 0);
		Start();
		Tap(540, 1087);
		Frames(1);
		Assert.True(Drawn("\"Tap to start\""));
		Start();
		Assert.False(Drawn("No, thanks"));
	}

	[Fact]
	public void AFlaggedInterstitialShowsOnTheNextMenu()
	{
		Start();
		// The fixed seed makes the ad outcome repeatable, so the interstitial flagged during the
		// run shows on returning to the menu.
		UnityEngine.Random.seed = 14;
		PlayFor(0);
		Printed();
		Back();
		Assert.Contains("ad: interstitial shown", Printed());
	}
}
