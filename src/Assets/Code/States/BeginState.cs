/*
 * Runs the main menu. Its constructor resets the player to a stopped, unscored start and freezes
 * game time. It also picks the UI language, loads the menu art and the rate-prompt counters from
 * PlayerPrefs, and may start a Google Play Games sign-in. StateUpdate polls for the cloud ship
 * data, retries authentication and applies the ship texture once the data is loaded, while ShowIt
 * draws the menu on each GUI pass. The two share the signedIn, showBoxToSignIn and rate-prompt
 * flags. Each menu button leaves through a SwitchTo method, which hands a new state to the shared
 * StateManager.
 */
using System;
using UnityEngine;

using Random = UnityEngine.Random; 
using GooglePlayGames;                    
using GooglePlayGames.BasicApi;
using Assets.Code.States;
using Assets.Code.Interfaces;
using GoogleMobileAds.Api;

namespace Assets.Code.States
{
	public class BeginState :IStateBase
	{
		StateManager manager;
		
		GameObject player;
		PlayerControl controller; 
		AudioScript audioController;
		GUISkin gameSkin;
		
		GUIStyle mainMenuStyle;
		Texture2D backButtonTexture;
		GUIStyle backButtonStyle;
		GUIStyle soundButtonStyle;
		GUIStyle rateAppStyle;
		Texture2D logoTexture;
		Texture2D settingsTexture;
		
		GameObject cloud;
		CloudConnected cloudConnected;
		
		LanguageManager thisLanguageManager; 
		Font ruFont;
		
		GameObject storeManager;
		IAPScript store;
		
		GameObject textureChoser;
		TextureChoose textureController;
		
		/// <summary>
		/// Set only by the authentication callbacks; it gates the cloud retry loop and the sign-in
		/// and loading messages.
		/// </summary>
		bool signedIn = false;
		bool shipTextureChosen = false;
		/// <summary>
		/// Counts frames between authentication retries in StateUpdate and goes back to 0 on
		/// reaching 30.
		/// </summary>
		int counter = 0;
		/// <summary>
		/// Set when Hangar is pressed before the cloud data is loaded. It swaps the Hangar button
		/// for a sign-in or loading box until Back or Escape clears it.
		/// </summary>
		bool showBoxToSignIn;
		/// <summary>
		/// Makes the reset of the cloud data in ShowIt happen at most once per BeginState.
		/// </summary>
		bool isCloudArrayCreated;
		
		GameObject camera;
		
		Texture2D ginsengLogo;
		
		/// <summary>
		/// Cleared by StateUpdate once real time since startup passes 6 seconds. While true, ShowIt
		/// hides the menu and covers the screen with the splash texture.
		/// </summary>
		bool showLogoOnStart = true;
		
		/// <summary>
		/// Recomputed on every ShowIt pass from gamesPlayed and the threshold; while true, the menu
		/// buttons are not drawn.
		/// </summary>
		bool isOfferengToRate;
		Texture2D rateBorder;
		/// <summary>
		/// Number of played games the rate prompt waits for. It is kept in PlayerPrefs and raised
		/// by 25 on each Later.
		/// </summary>
		int gamesToShowRateApp;
		GamesCounter gamesCounter;
		
		bool remindLater = true;
		bool neverShowToRate;
		
		InterstitialScript interstitialScript;
		
		/// <summary>
		/// Sets timeScale to 0, so scaled time and physics stop while the menu is up.
		/// </summary>
		public BeginState(StateManager managerRef)
		{
			manager = managerRef;
			manager.DrawBorder();
			
			interstitialScript = manager.GetComponent<InterstitialScript>();

			// Shows an interstitial ad first when the shared InterstitialScript flags one as
			// pending.
			if(interstitialScript.showInterstitial)
			{
				interstitialScript.ShowInterstitialAD();
			}
			
			Time.timeScale = 0;
			
			ginsengLogo = Resources.Load("ginsengLogo") as Texture2D;
			
			gameSkin = Resources.Load("GameSkin") as GUISkin;
			backButtonTexture = Resources.Load("buttonTextureNormal") as Texture2D;
			
			logoTexture = Resources.Load("logo9") as Texture2D;
			settingsTexture = Resources.Load("settingsButton") as Texture2D;
			
			rateBorder = Resources.Load("rateBorder") as Texture2D;
			
			// Puts the player at the origin with no velocity or rotation and clears its hit,
			// game-over and score state, so every menu visit starts from the same pose.
			player = GameObject.Find("Player");
			player.rigidbody.velocity = Vector3.zero;
			player.rigidbody.transform.position = Vector3.zero;
			player.rigidbody.transform.rotation = Quaternion.identity;
			
			controller = player.GetComponent<PlayerControl>();
			audioController = player.GetComponent<AudioScript>();
			
			controller.isHit = false;
			controller.gameOver = false;
			controller.playerScore= 0;
			
			GameObject.Find("SmokeTrail").particleEmitter.emit = true;
			GameObject.Find("Texture").renderer.enabled = true;
			
			// Makes Google Play Games the Social implementation before
			// Social.localUser.Authenticate is called below.
			PlayGamesPlatform.Activate();
			
			thisLanguageManager = LanguageManager.Instance;
			string systemLanguage = thisLanguageManager.GetSystemLanguage();
			
			// The system language is applied only if it is supported; otherwise the manager keeps
			// its current language.
			if (thisLanguageManager.IsLanguageSupported(systemLanguage))
			{
				thisLanguageManager.ChangeLanguage (systemLanguage);
			}
			
			// The font is loaded only for this language, and ShowIt assigns it to the skin under
			// the same test.
			if (thisLanguageManager.language == "ru")
			{
				ruFont = Resources.Load("PressStart2P") as Font;
			}
	
			cloud = GameObject.Find("Cloud");
			cloudConnected = cloud.GetComponent<CloudConnected>();
			
			textureChoser = GameObject.Find("Texture");
			textureController = textureChoser.GetComponent<TextureChoose>();
			
			storeManager = GameObject.Find ("StoreManager");
			store = storeManager.GetComponent<IAPScript>();
			
			// ShowIt swaps this style's background for the rate border and restores it afterwards,
			// so this texture is the resting value.
			backButtonStyle = new GUIStyle();
			backButtonStyle.normal.background = backButtonTexture;
			backButtonStyle.fontSize  = 32;
			backButtonStyle.normal.textColor= Color.white;
			backButtonStyle.alignment = TextAnchor.MiddleCenter;
			
			mainMenuStyle = new GUIStyle();
		    mainMenuStyle.fontSize  = 40;
			mainMenuStyle.normal.textColor= Color.white;
			mainMenuStyle.alignment = TextAnchor.MiddleCenter;
			
			soundButtonStyle = new GUIStyle();
		    soundButtonStyle.fontSize  = 200;
			soundButtonStyle.normal.textColor= Color.white;
			soundButtonStyle.alignment = TextAnchor.MiddleCenter;
			
			rateAppStyle = new GUIStyle();
		    rateAppStyle.fontSize  = 32;
			rateAppStyle.normal.textColor= Color.white;
			rateAppStyle.alignment = TextAnchor.MiddleCenter;
			
			camera = GameObject.Find("Main Camera");
			camera.audio.volume = 0.13f;
			
			manager.audio.mute = true;
			
			gamesCounter = GameObject.Find("GameManager").GetComponent<GamesCounter>();
			
			// A stored 0, which is also what GetInt returns for a missing key, is treated as a
			// first run: the threshold starts at 25 and is saved.
			if (PlayerPrefs.GetInt("gamesToShowRateApp")== 0)
			{
				PlayerPrefs.SetInt ("gamesToShowRateApp", 25);
				gamesToShowRateApp = 25;
			} 
			else
			{
				gamesToShowRateApp= PlayerPrefs.GetInt("gamesToShowRateApp");
			}
			
			if (PlayerPrefs.GetInt("neverShowToRate")== 1)
			{
				neverShowToRate = true;
			} 
			else
			{
				neverShowToRate = false;
			}
			
			// Sign-in runs only when signInOnStart is set. The play, online and hangar transitions
			// clear it, so a later return to the menu does not authenticate again.
			if (!signedIn && controller.signInOnStart)
			{
				// The callback runs when authentication finishes. On success it requests the ship
				// data and marks the state signed in.
				Social.localUser.Authenticate((bool success) => {
				  	if (success) 
					{
						cloudConnected.LoadShips();
						signedIn = true;
				  	}
				});
			}
		}
		
		public void StateUpdate()
		{
			if (Time.realtimeSinceStartup > 6)
			{
				showLogoOnStart = false;
			}
			
			// While signed in but the data is still missing, this re-authenticates every 30
			// frames: counter rises from 1 to 30, the call fires, and counter goes back to 0.
			if(signedIn && !cloudConnected.dataLoaded && controller.signInOnStart)
			{
				counter++;
				if (counter == 30)	
				{
					Social.localUser.Authenticate((bool success) => {
					  	if (success) 
						{
							signedIn = true;
					  	}
					});
					counter = 0;
				}
			}
			
			// Runs on every frame once the data is loaded, so the texture choice is reapplied on
			// each update.
			if (cloudConnected.dataLoaded)
			{
				textureController.Choose();
				shipTextureChosen = true;
			}
		}
		
		public void ShowIt()
		{
			// The skin and the language font are set before any control is drawn on this pass.
			GUI.skin = gameSkin;
			
			if (thisLanguageManager.language == "ru")
			{
				gameSkin.font = ruFont;
			}
			
			// Menu controls appear only after the splash and while no rate prompt is shown.
			// Coordinates are fixed inside the 1080 by 1920 area the splash fills.
			if (!showLogoOnStart && !isOfferengToRate)
			{
				if  (GUI.Button(new Rect(850,30,200,200), settingsTexture))
				{
					audioController.PlaySound(audioController.click);
					SwitchToOptions();
				}
				
				// The settings caption sits over the gear button at a temporary size of 24, then
				// goes back to 32 for the rate prompt.
				rateAppStyle.fontSize = 24;
				GUI.Label(new Rect(850,30,200,200), thisLanguageManager.GetTextValue("Settings.Key"), rateAppStyle);
				rateAppStyle.fontSize = 32;
				
				if (GUI.Button(new Rect(284,940,512,256), thisLanguageManager.GetTexture("OnlineButton.Key"), mainMenuStyle))
				{
					audioController.PlaySound(audioController.click);
					SwitchToOnlinePlay();
				}
				
				if (GUI.Button(new Rect(432,1248,216,384), thisLanguageManager.GetTextValue("TapToStart.Key"), mainMenuStyle))
				{
					audioController.PlaySound(audioController.click);
					// Local play clears the online flag before switching.
					controller.OnlineGameEnable = false;
					SwitchToPlay();
				}
				
				if (GUI.Button(new Rect(0, 1770, 400, 150), thisLanguageManager.GetTexture("ButtonExit.Key")))
				{
					audioController.PlaySound(audioController.click);
					Application.Quit();
				}
				
				GUI.DrawTexture(new Rect(140,50,800,800), logoTexture);
				
				if(signedIn && !cloudConnected.dataLoaded)
				{
					GUI.Label(new Rect(0,0,1080,50), thisLanguageManager.GetTextValue("Loading.Key"), mainMenuStyle);
				}
				
				// When CloudConnected reports the string "null", the cloud data is zeroed and the
				// ships are loaded again.
				if (cloudConnected.Out == "null" && !isCloudArrayCreated)
				{
					cloudConnected.Zeroed();
					isCloudArrayCreated = true;
					cloudConnected.LoadShips();
				}
				
				// The Hangar button opens the hangar only once the data is loaded; otherwise it
				// opens the sign-in box.
				if (!showBoxToSignIn)
				{
					if (GUI.Button(new Rect(680, 1770, 400, 150), thisLanguageManager.GetTexture("ButtonHangar.Key")))
					{
						audioController.PlaySound(audioController.click);
						if (cloudConnected.dataLoaded)
						{
							SwitchToHangar();
						}
						else
						{
							showBoxToSignIn = true;
						}
					}
				}
				else
				{
					// Not signed in shows a request to sign in, while signed in without data shows
					// loading. Back or a held Escape closes either box.
					if (!signedIn)
					{
						GUI.Box( new Rect(20, 710, 1040, 300), thisLanguageManager.GetTextValue ("SignInForHangar.Key"), backButtonStyle);
						if (GUI.Button(new Rect(780, 1770, 250, 100), thisLanguageManager.GetTextValue("Back.Key"), backButtonStyle)|| Input.GetKey(KeyCode.Escape))
						{
							audioController.PlaySound(audioController.click);
							showBoxToSignIn = false;
						}
					}
				
					if (signedIn && !cloudConnected.dataLoaded)
					{
						GUI.Box( new Rect(20, 710, 1040, 300), thisLanguageManager.GetTextValue ("Loading.Key"), backButtonStyle);
						if (GUI.Button(new Rect(780, 1770, 250, 100), thisLanguageManager.GetTextValue("Back.Key"), backButtonStyle)|| Input.GetKey(KeyCode.Escape))
						{
							audioController.PlaySound(audioController.click);
							showBoxToSignIn = false;
						}
					}
				}
			}
			
			// Example: with a threshold of 25, the prompt appears once gamesPlayed reaches 26.
			// Later raises the threshold to 50, so the prompt returns once gamesPlayed reaches 51.
			if (gamesCounter.gamesPlayed > gamesToShowRateApp && !neverShowToRate)
			{
				isOfferengToRate = true;
			}
			else
			{
				isOfferengToRate = false;
			}
			
			if (isOfferengToRate && !neverShowToRate)
			{
				// Borrows the back-button style with the rate border as its background; it is
				// restored at the end of this block.
				backButtonStyle.normal.background = rateBorder;
				GUI.Box( new Rect(90, 500, 900, 1000), string.Empty, backButtonStyle);
				GUI.Label( new Rect(100, 510, 880, 530), 
					thisLanguageManager.GetTextValue ("IfYouEnjoy.Key") + "\n \n"
					+ thisLanguageManager.GetTextValue ("PlayingHardRocket.Key") + "\n \n"
					+ thisLanguageManager.GetTextValue ("PleaseTakeAMoment.Key") + "\n \n"
					+ thisLanguageManager.GetTextValue ("ToRateTheApp.Key") + "\n \n"
					+ thisLanguageManager.GetTextValue ("ThankYouFor.Key") + "\n \n"
					+ thisLanguageManager.GetTextValue ("YourSupport.Key")
				, mainMenuStyle);
				
				// No thanks and Rate now both save neverShowToRate as 1, so the prompt stays away
				// in later sessions too.
				if ( GUI.Button(new Rect(90, 1025, 900, 125), thisLanguageManager.GetTextValue ("NoThanks.Key"), backButtonStyle))
				{
					isOfferengToRate = false;
					neverShowToRate = true;
					PlayerPrefs.SetInt ("neverShowToRate", 1);
				}
				
				// Later only raises and saves the threshold; the next pass recomputes
				// isOfferengToRate from it.
				if ( GUI.Button(new Rect(90, 1175, 900, 125), thisLanguageManager.GetTextValue ("Later.Key"), backButtonStyle)
					|| Input.GetKeyDown(KeyCode.Escape))
				{
					gamesToShowRateApp += 25;
					PlayerPrefs.SetInt ("gamesToShowRateApp", gamesToShowRateApp);
				}
				
				if ( GUI.Button(new Rect(90, 1325, 900, 125), thisLanguageManager.GetTextValue ("RateNow.Key"), backButtonStyle))
				{
					isOfferengToRate = false;
					neverShowToRate = true;
					PlayerPrefs.SetInt ("neverShowToRate", 1);
					Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.game");
				}
				
				backButtonStyle.normal.background = backButtonTexture;
			}
			
			// Drawn last, so the splash covers everything else during the first 6 seconds.
			if (showLogoOnStart)
			{
				GUI.DrawTexture(new Rect(0, 0, 1080, 1920), ginsengLogo);
			}
		}
		
		/// <summary>
		/// Asks InterstitialScript to prepare an ad, with a value that differs for each
		/// destination, then loads the scene and clears signInOnStart before switching states.
		/// </summary>
		void SwitchToPlay()
		{
			interstitialScript.GetReadyToShowIntertitialAd(1);
			Application.LoadLevel(1);
			controller.signInOnStart = false;
			manager.SwitchState (new PlayState(manager));
		}
		
		/// <summary>
		/// Loads scene 2 instead of 1 and enters the online state.
		/// </summary>
		void SwitchToOnlinePlay()
		{
			interstitialScript.GetReadyToShowIntertitialAd(16);
			Application.LoadLevel(2);
			controller.signInOnStart = false;
			
			manager.SwitchState (new OnlineGameState(manager));
		}
		
		void SwitchToHelp()
		{
			manager.SwitchState (new HelpState(manager));
		}
		
		/// <summary>
		/// Loads no scene, so the hangar runs in the current one.
		/// </summary>
		void SwitchToHangar()
		{
			interstitialScript.GetReadyToShowIntertitialAd(14);
			controller.signInOnStart = false;
			manager.SwitchState (new HangarState(manager));
		}
		
		/// <summary>
		/// Leaves signInOnStart as it is.
		/// </summary>
		void SwitchToOptions()
		{
			manager.SwitchState (new OptionState(manager));
		}
	}
}
