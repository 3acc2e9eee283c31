/*
 * Game-over screen state: the constructor requests a top banner ad, checks the final score against
 * the elapsed level time, updates the stored best score and picks a medal, and awards coins if
 * cloud data has loaded. StateUpdate slides the results box up into place. ShowIt draws the
 * results each GUI pass, and its buttons become active only once the box has stopped. From there
 * the player can tweet the score, open the leaderboard, or return to the main menu. Leaving hides
 * and destroys the banner, resets player motion values, counts the game and switches to
 * BeginState.
 */
using UnityEngine;
using Assets.Code.Interfaces;
using GoogleMobileAds;
using GoogleMobileAds.Api;

using GooglePlayGames;
using UnityEngine.SocialPlatforms;
namespace Assets.Code.States

{
	public class LostState : IStateBase

	{

		/// <summary>
		/// Base intent URL; ShowIt appends the escaped text and lang query parameters.
		/// </summary>
		const string TWITTER_ADDRESS = "http://twitter.com/intent/tweet";

		private StateManager manager;
		private GUISkin gameSkin;
		private GUIStyle resultStyle;
		private GUIStyle coinsEarnedStyle;
		private GUIStyle pointsNeededStyle;
		private GameObject player;
		private PlayerControl controller;
		private AudioScript audioController;
		private int bestScore;
		private Texture2D medal;
		private Texture2D resultsBorder;
		/// <summary>
		/// Level time captured once at construction; CheckMedal compares it with the score.
		/// </summary>
		private float endTime;
		private float boxMoveSpeed;
		/// <summary>
		/// Vertical screen position of the results box, animated from 1920 down to 882.
		/// </summary>
		private float boxPosition;
		private bool boxStopped;
		private LanguageManager thisLanguageManager;
		private GameObject cloud;
		private CloudConnected cloudConnected;
		private GameObject storeManager;
		private IAPScript store;
		private Texture2D endGameButton;
		private Texture2D leaderboardsButton;
		private Texture2D twitterButton;
		private Texture2D hint;
		private BannerView bannerView;
		private InterstitialScript interstitialScript;
		private bool isCoinsEarnedShowing;
		private int coinsEarned;
		private int pointsNeeded;
		private bool isShowingPointsNeeded;
		private bool isShareScoreShowing;
		/// <summary>
		/// Copied from playerScore at the end of the constructor, after CheckMedal may have set the
		/// score to zero.
		/// </summary>
		private int scoreToShow;
		private Texture2D coins;
		private GamesCounter gamesCounter;
		private string textToDisplay;
		/// <summary>
		/// Overwritten on each tweet press with the tag sent as the lang parameter.
		/// </summary>
		private string TWEET_LANGUAGE = "en";

		public LostState(StateManager managerRef)

		{
			bannerView = new BannerView("YOUR_AD_UNIT_ID", AdSize.Banner, AdPosition.Top);
			AdRequest request = new AdRequest.Builder().AddTestDevice("SIMULATOR")  
				.AddTestDevice("YOUR_TEST_DEVICE_ID").Build();
			bannerView.LoadAd(request);

			manager = managerRef;
			// Must be set before CheckMedal runs, because the medal check depends on it.
			endTime = Time.timeSinceLevelLoad;
			Debug.Log("endtime = " + endTime);
			gameSkin = Resources.Load("GameSkin") as GUISkin;
			resultsBorder = Resources.Load("Results") as Texture2D;
			endGameButton = Resources.Load("ButtonEndGameArrow") as Texture2D;
			twitterButton = Resources.Load("twitterButton") as Texture2D;
			hint = Resources.Load("hint") as Texture2D;
			boxStopped = false;
			player = GameObject.Find("Player");
			controller = player.GetComponent<PlayerControl>();
			audioController = player.GetComponent<AudioScript>();
			Debug.Log("LOST STATE");
			PlayGamesPlatform.Activate();
			// CheckMedal may reset playerScore to 0, so it has to run before GiveCoins and before
			// scoreToShow is captured. Both then see the checked score.
			CheckMedal();
			coins = Resources.Load("coins") as Texture2D;
			boxMoveSpeed = 40000f;
			boxStopped = false;
			boxPosition = 1920f;
			thisLanguageManager = LanguageManager.Instance;
			leaderboardsButton = Resources.Load("ButtonShowBest") as Texture2D;
			cloud = GameObject.Find("Cloud");
			cloudConnected = cloud.GetComponent<CloudConnected>();
			storeManager = GameObject.Find("StoreManager");
			store = storeManager.GetComponent<IAPScript>();
			// Coins are awarded only when cloud data has loaded, since GiveCoins reads
			// cloudConnected.ships. Otherwise no earned or needed message is shown.
			if(cloudConnected.dataLoaded == true)
			{
				GiveCoins();
			}
			coinsEarnedStyle = new GUIStyle();
			coinsEarnedStyle.alignment = TextAnchor.MiddleCenter;
			coinsEarnedStyle.fontSize = 40;
			coinsEarnedStyle.normal.textColor = Color.white;
			pointsNeededStyle = new GUIStyle();
			pointsNeededStyle.alignment = TextAnchor.MiddleCenter;
			pointsNeededStyle.fontSize = 24;
			pointsNeededStyle.normal.textColor = Color.white;
			gamesCounter = GameObject.Find("GameManager").GetComponent<GamesCounter>();
			scoreToShow = controller.playerScore;

			interstitialScript = manager.GetComponent<InterstitialScript>();
		}

		public void StateUpdate()

		{
			AnimateBox();
		}

		private void AnimateBox()

		{
			// The box moves 40000 * 0.1 = 4000 units per second, so it travels from 1920 to 882 in
			// about 0.26 s.
			boxPosition -= boxMoveSpeed * Time.deltaTime * 0.1f;
			// Clamping to 882 keeps frame-time overshoot from pushing the box past its resting
			// place. Setting boxStopped here enables the buttons in ShowIt.
			if(boxPosition <= 882f)
			{
				boxStopped = true;
				boxPosition = 882f;
			}
		}

		/// <summary>
		/// The reward depends on the first ship index, scanning 0 to 5, whose ships value is 2.
		/// Each lower index with another value is counted and skipped. If no index holds 2, the
		/// counter reaches 6 and a flat 1 coin is given for a score of at least 30.
		/// </summary>
		private void GiveCoins()

		{
			int somethingNotAquiredCounter = 0;
			for(int i = 0; i < 6; ++i)
			{
				if(cloudConnected.ships[i] != 2)
				{
					somethingNotAquiredCounter++;
					continue;
				}

				// Each case grants a tiered amount through store.UseCoins, or reports the points
				// missing to reach the lowest tier. For example, index 3 with a score of 45 gives
				// 10 coins.
				switch(i)
				{
					case 0:
						if(controller.playerScore >= 25)
						{
							ShowCoinsEarned(2);
							store.UseCoins(2);
						}
						else
						{
							ShowPointsNeeded(25);
						}
						break;
					case 1:
						if(controller.playerScore >= 50)
						{
							ShowCoinsEarned(6);
							store.UseCoins(6);
						}
						else if(controller.playerScore >= 25)
						{
							ShowCoinsEarned(3);
							store.UseCoins(3);
						}
						else
						{
							ShowPointsNeeded(25);
						}
						break;
					case 2:
						if(controller.playerScore >= 40)
						{
							ShowCoinsEarned(8);
							store.UseCoins(8);
						}
						else if(controller.playerScore >= 20)
						{
							ShowCoinsEarned(4);
							store.UseCoins(4);
						}
						else
						{
							ShowPointsNeeded(20);
						}
						break;
					case 3:
						if(controller.playerScore >= 60)
						{
							ShowCoinsEarned(15);
							store.UseCoins(15);
						}
						else if(controller.playerScore >= 40)
						{
							ShowCoinsEarned(10);
							store.UseCoins(10);
						}
						else if(controller.playerScore >= 20)
						{
							ShowCoinsEarned(5);
							store.UseCoins(5);
						}
						else
						{
							ShowPointsNeeded(20);
						}
						break;
					case 4:
						if(controller.playerScore >= 100)
						{
							ShowCoinsEarned(30);
							store.UseCoins(30);
						}
						else if(controller.playerScore >= 80)
						{
							ShowCoinsEarned(24);
							store.UseCoins(24);
						}
						else if(controller.playerScore >= 60)
						{
							ShowCoinsEarned(18);
							store.UseCoins(18);
						}
						else if(controller.playerScore >= 40)
						{
							ShowCoinsEarned(12);
							store.UseCoins(12);
						}
						else if(controller.playerScore >= 20)
						{
							ShowCoinsEarned(6);
							store.UseCoins(6);
						}
						else
						{
							ShowPointsNeeded(20);
						}
						break;
					case 5:
						if(controller.playerScore >= 45)
						{
							ShowCoinsEarned(30);
							store.UseCoins(30);
						}
						else if(controller.playerScore >= 30)
						{
							ShowCoinsEarned(20);
							store.UseCoins(20);
						}
						else if(controller.playerScore >= 15)
						{
							ShowCoinsEarned(10);
							store.UseCoins(10);
						}
						else
						{
							ShowPointsNeeded(15);
						}
						break;
				}
				// This break leaves the for loop rather than the switch, so only the first
				// matching ship is rewarded.
				break;
			}

			if(somethingNotAquiredCounter == 6)
			{
				if(controller.playerScore >= 30)
				{
					ShowCoinsEarned(1);
					store.UseCoins(1);
				}
				else
				{
					ShowPointsNeeded(30);
				}
			}
		}

		private void CheckMedal()

		{
			Debug.Log ("check");
			// The score passes only if the level time is at most 4 seconds per point, or the score
			// is 0. For example, score 20 after 100 s gives 80 < 100, which fails and resets the
			// score to 0. Score 30 after 100 s gives 120, which passes.
			if(endTime <= controller.playerScore * 4f || controller.playerScore == 0)
			{
				bestScore = PlayerPrefs.GetInt("bestScore");
				// A new best is saved to PlayerPrefs, shows the share hint and is reported to the
				// leaderboard. Equal scores change nothing.
				if(controller.playerScore > bestScore)
				{
					PlayerPrefs.SetInt("bestScore", controller.playerScore);
					bestScore = controller.playerScore;
					isShareScoreShowing = true;
					Social.ReportScore(controller.playerScore, 
						"YOUR_LEADERBOARD_ID", success => {});
				}
				Debug.Log(bestScore);
				// The ranges do not overlap, so at most one medal loads. Scores below 5 leave
				// medal null, and ShowResults then draws no medal.
				if(controller.playerScore >= 50)
				{
					medal = Resources.Load("MedalSuperior") as Texture2D;
				}
				if(controller.playerScore >= 40 && controller.playerScore < 50)
				{
					medal = Resources.Load("MedalDiamond") as Texture2D;
				}
				if(controller.playerScore >= 30 && controller.playerScore < 40)
				{
					medal = Resources.Load("MedalPlatinum") as Texture2D;
				}
				if(controller.playerScore >= 20 && controller.playerScore < 30)
				{
					medal = Resources.Load("MedalGold") as Texture2D;
				}
				if(controller.playerScore >= 10 && controller.playerScore < 20)
				{
					medal = Resources.Load("MedalSilver") as Texture2D;
				}
				if(controller.playerScore >= 5 && controller.playerScore < 10)
				{
					medal = Resources.Load("MedalBronze") as Texture2D;
				}
			}
			else
			{
				bestScore = PlayerPrefs.GetInt("bestScore");
				// A rejected score is zeroed on the controller, so later reads see 0. These
				// include the coin reward, the shown score and the tweet text.
				controller.playerScore = 0;
				Debug.Log ("AZAZA CHITAK");
			}
		}

		/// <summary>
		/// Rects use fixed pixel coordinates. The results box is 900 wide at x 90, and the buttons
		/// sit side by side in 360-wide slots at y 1520.
		/// </summary>
		public void ShowIt()

		{
			GUI.skin = gameSkin;
			if(isShareScoreShowing == true)
			{
				GUI.DrawTexture(new Rect(200f, 1720f, 680f, 180f), hint);
				GUI.Label(new Rect(200f, 1740f, 680f, 180f), thisLanguageManager.GetTextValue("ShareYourBestScore.Key"), pointsNeededStyle);
			}
			GUI.Box(new Rect(90f,boxPosition,900f,487f), resultsBorder);

			if(boxStopped == true)
			{
				ShowResults();
				if(GUI.Button(new Rect(360f, 1520f, 360f, 260f), twitterButton))
				{
					// The tweet reads controller.playerScore at the moment of the press. Only "ru"
					// and "en" build text; any other language sends the "en" tag.
					switch(thisLanguageManager.language)
					{
					case "ru":
						TWEET_LANGUAGE="ru";
						textToDisplay = "Я набрал " + controller.playerScore + " в RocketHard, слабо побить мой рекорд?  Попробуй здесь;) http://game.example/";
						break;
					case "en":
						TWEET_LANGUAGE="en";
						textToDisplay = "I scored " + controller.playerScore + " in RocketHard, can you beat it?  Try it here;) http://game.example/";
						break;
					default:
						TWEET_LANGUAGE="en";
						break;
					}
					Application.OpenURL(TWITTER_ADDRESS +
						"?text=" + WWW.EscapeURL(textToDisplay) +
						"&lang=" + WWW.EscapeURL(TWEET_LANGUAGE));
				}
				// The Escape key triggers the same exit as the button, but only after the box has
				// stopped. The banner is hidden and destroyed before the state changes.
				if(GUI.Button(new Rect(720f, 1520f, 360f, 260f), endGameButton) || Input.GetKey(KeyCode.Escape))
				{
					audioController.PlaySound(audioController.click);
					bannerView.Hide();
					bannerView.Destroy();
					SwitchToMainMenu();
				}
				if(GUI.Button(new Rect(0f, 1520f, 360f, 260f), leaderboardsButton))
				{
					audioController.PlaySound(audioController.click);
					Social.ShowLeaderboardUI();
				}
			}


			// These flags are set only by ShowCoinsEarned and ShowPointsNeeded during
			// construction, so the messages stay fixed for the life of the state.
			if(isCoinsEarnedShowing == true)
			{
				GUI.Label(new Rect(150f, 500f, 540, 100), thisLanguageManager.GetTextValue("Earned.Key"), coinsEarnedStyle);
				GUI.Label(new Rect(450f, 500f, 540, 100), new GUIContent(coinsEarned.ToString(), coins), coinsEarnedStyle);
			}

			if(isShowingPointsNeeded == true)
			{
				GUI.Label(new Rect(0f, 600f, 1080, 100), thisLanguageManager.GetTextValue("GetCoins.Key") + " " + pointsNeeded.ToString() + " " + thisLanguageManager.GetTextValue("ToEarnCoins.Key"), pointsNeededStyle);
			}
		}

		private void ShowResults()

		{
			GUI.skin = gameSkin;
			// A fresh 72-point white style is built on every call, not cached in the field.
			resultStyle = new GUIStyle();
			resultStyle.normal.textColor = Color.white;
			resultStyle.alignment = TextAnchor.UpperLeft;
			resultStyle.fontSize = 72;
			GUI.Label(new Rect(130f, 940f, 550f, 100f), thisLanguageManager.GetTextValue("Score.Key"), resultStyle);
			GUI.Label(new Rect(130f, 1030f, 550f, 100f), scoreToShow.ToString(), resultStyle);
			GUI.Label(new Rect(130f, 1140f, 550f, 100f), thisLanguageManager.GetTextValue("BestScore.Key"), resultStyle);
			GUI.Label(new Rect(130f, 1230f, 550f, 100f), bestScore.ToString(), resultStyle);
			if(medal != null)
			{
				GUI.DrawTexture(new Rect(690f, 1020f, 240f, 224f), medal);
			}
		}

		private void ShowCoinsEarned(int amount)

		{
			isCoinsEarnedShowing = true;
			coinsEarned = amount;
		}

		private void ShowPointsNeeded(int amount)

		{
			isShowingPointsNeeded = true;
			// Stores the shortfall, not the threshold. For example, a threshold of 25 with a score
			// of 18 shows 7.
			pointsNeeded = amount - controller.playerScore;
		}

		private void SwitchToMainMenu()

		{
			// Player motion values are zeroed before the scene reloads. Then scene 0 is loaded and
			// the manager moves to a new BeginState.
			controller.Fxdv = 0f;
			controller.Rez = 0f;
			controller.speed = 0f;
			gamesCounter.GamesPlayedIncrement();
			Application.LoadLevel(0);
			manager.SwitchState(new BeginState(manager));
		}
	}
}
