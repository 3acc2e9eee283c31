/*
 * Runs the hangar screen. The constructor loads a top banner ad, restores normal time, hides the
 * player's trail and ship texture, and finds the store, cloud and texture components. Each update
 * lets the store script advance and pins the player at the origin. Each GUI pass draws the store
 * and then a Back button, which removes the banner, reapplies the ship texture and returns to a
 * new BeginState.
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
	public class HangarState : IStateBase
	{
		StateManager manager;
		
		GUIStyle mainMenuStyle;
		
		GameObject player;
		AudioScript audioController;
		GameObject mainCamera;
		GameObject bgCamera;
		GameObject bgTexture;
		LanguageManager thisLanguageManager; 
		GameObject storeManager;
		IAPScript store;
		
		GameObject cloud;
		CloudConnected cloudConnected;
		
		bool callLoadState;
		
		GameObject textureChoser;
		TextureChoose textureController;

		BannerView bannerView;
		
		InterstitialScript interstitialScript;
		
		public HangarState(StateManager managerRef)
		{
			bannerView = new BannerView ("YOUR_AD_UNIT_ID", AdSize.Banner, AdPosition.Top);
			AdRequest request = new AdRequest.Builder().AddTestDevice("SIMULATOR").AddTestDevice("YOUR_TEST_DEVICE_ID").Build();
			bannerView.LoadAd (request);
			// Time resumes here, since BeginState sets timeScale to 0.
			Time.timeScale = 1;
			manager = managerRef;
			Debug.Log("HANGAR");
	
			player = GameObject.Find("Player");
			audioController = player.GetComponent<AudioScript>();
			interstitialScript = manager.GetComponent<InterstitialScript>();
			
			mainCamera = GameObject.Find ("Main Camera");
			bgCamera = GameObject.Find ("BackgroundCamera");
			bgTexture = GameObject.Find ("BackgroundSpace");
			
			// BeginState's constructor re-enables both the trail and the ship texture.
			GameObject.Find("SmokeTrail").particleEmitter.emit = false;
			GameObject.Find("Texture").renderer.enabled = false;
			
			thisLanguageManager = LanguageManager.Instance;
			
			storeManager = GameObject.Find ("StoreManager");
			store = storeManager.GetComponent<IAPScript>();
			
			cloud = GameObject.Find("Cloud");
			cloudConnected = cloud.GetComponent<CloudConnected>();
			
			textureChoser = GameObject.Find("Texture");
			textureController = textureChoser.GetComponent<TextureChoose>();
		}
		
		
		public void StateUpdate()
		{
			store.HangarUpdate();

			// Reset on every frame so physics cannot move the player while the hangar is shown.
			player.rigidbody.velocity = Vector3.zero;
			player.rigidbody.transform.position = Vector3.zero;
			player.rigidbody.transform.rotation = Quaternion.identity;
		}
		
		public void ShowIt()
		{
			store.ShowGUI();
			// Escape is read with GetKey, so it counts on any pass where the key is held down.
			if ( GUI.Button(new Rect(50, 1770, 250, 100), thisLanguageManager.GetTextValue ("Back.Key")) || Input.GetKey(KeyCode.Escape))
			{
				audioController.PlaySound(audioController.click);
				bannerView.Hide();
				// Each HangarState creates its own banner, so this one is hidden and destroyed
				// before leaving.
				bannerView.Destroy();
				SwitchToMainMenu();
			}
		}
		
		void SwitchToMainMenu()
		{
			// Reapplies the ship texture before the menu state takes over, then reactivates the
			// background camera and the space backdrop.
			textureController.Choose();
			manager.SwitchState (new BeginState(manager));
			bgCamera.SetActive (true);
			bgTexture.SetActive (true);
		}
	}
}
