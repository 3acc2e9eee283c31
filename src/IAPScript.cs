/*
 * The hangar: six ships bought with coins and flown, all kept in CloudConnected's cloud save.
 * HangarState calls HangarUpdate each frame and ShowGUI on each GUI pass.
 */
using UnityEngine;

public class IAPScript : MonoBehaviour {

	private static readonly string[] shipKeys = { "Bronze.Key", "Silver.Key", "Gold.Key", "Platinum.Key", "Diamond.Key", "Superior.Key" };
	private static readonly int[] prices = { 10, 20, 40, 60, 100, 150 };
	private CloudConnected cloudConnected;
	private GameObject bgCamera;
	private GameObject bgTexture;
	private LanguageManager thisLanguageManager;
	private GUIStyle style;
	private GUIStyle buttonStyle;
	private int balance;
	private bool notEnoughCoins;

	void Start () {
		cloudConnected = GameObject.Find("Cloud").GetComponent<CloudConnected>();
		bgCamera = GameObject.Find("BackgroundCamera");
		bgTexture = GameObject.Find("BackgroundSpace");
		thisLanguageManager = LanguageManager.Instance;
		style = new GUIStyle();
		style.fontSize = 40;
		style.normal.textColor = Color.white;
		style.alignment = TextAnchor.MiddleCenter;
		buttonStyle = new GUIStyle();
		buttonStyle.normal.background = Resources.Load("buttonTextureNormal") as Texture2D;
		buttonStyle.fontSize = 40;
		buttonStyle.normal.textColor = Color.white;
		buttonStyle.alignment = TextAnchor.MiddleCenter;
	}

	// amount is added to the balance; a negative amount spends. Four digits hold 0 to 9999.
	public void UseCoins(int amount)
	{
		balance = System.Math.Max(0, System.Math.Min(9999, cloudConnected.coins + amount));
		cloudConnected.SaveState(6, 0, (byte)(balance / 1000));
		cloudConnected.SaveState(7, 0, (byte)(balance / 100 % 10));
		cloudConnected.SaveState(8, 0, (byte)(balance / 10 % 10));
		cloudConnected.SaveState(9, 0, (byte)(balance % 10));
		cloudConnected.LoadShips();
	}

	public void HangarUpdate()
	{
		balance = cloudConnected.coins;
		bgCamera.SetActive(false);
		bgTexture.SetActive(false);
	}

	public void ShowGUI()
	{
		GUI.Label(new Rect(0, 150, 1080, 100), balance + " " + thisLanguageManager.GetTextValue("Coins.Key"), style);
		for (int i = 0; i < 6; i++)
		{
			float y = 300 + i * 230;
			GUI.Label(new Rect(50, y, 550, 200), thisLanguageManager.GetTextValue(shipKeys[i]) + "\n" + prices[i] + " " + thisLanguageManager.GetTextValue("Coins.Key"), style);
			if (cloudConnected.ships[i] == 0)
			{
				if (GUI.Button(new Rect(650, y, 380, 200), thisLanguageManager.GetTextValue("Buy.Key"), buttonStyle))
					Buy(i);
			}
			else if (cloudConnected.ships[i] == 1)
			{
				if (GUI.Button(new Rect(650, y, 380, 200), thisLanguageManager.GetTextValue("Fly.Key"), buttonStyle))
					Fly(i);
			}
			else
			{
				GUI.Label(new Rect(650, y, 380, 200), thisLanguageManager.GetTextValue("Flown.Key"), style);
			}
		}
		if (notEnoughCoins)
			GUI.Label(new Rect(0, 1680, 1080, 80), thisLanguageManager.GetTextValue("NotEnoughCoins.Key"), style);
	}

	void Buy(int ship)
	{
		notEnoughCoins = balance < prices[ship];
		if (notEnoughCoins)
			return;
		UseCoins(-prices[ship]);
		cloudConnected.SaveState(ship, 0, 1);
		cloudConnected.LoadShips();
	}

	// At most one ship is flown: the one flown before goes back to owned.
	void Fly(int ship)
	{
		for (int i = 0; i < 6; i++)
			if (cloudConnected.ships[i] == 2)
				cloudConnected.SaveState(i, 0, 1);
		cloudConnected.SaveState(ship, 0, 2);
		cloudConnected.LoadShips();
	}
}
