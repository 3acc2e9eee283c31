/*
 * The cloud save of slot 0, 13 bytes: [0..5] the ships Bronze, Silver, Gold, Platinum, Diamond,
 * Superior (0 not owned, 1 owned, 2 flown), [6..9] the coins as four decimal digits, [10..12] the
 * online wins as three digits. Out is "null" when the slot was never written.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class CloudConnected : MonoBehaviour, OnStateLoadedListener {

	public byte[] ships = new byte[6];
	public int coins;
	public int onlineWinsCount;
	public bool dataLoaded;
	public string Out;
	private byte[] state = new byte[13];

	public void LoadShips()
	{
		PlayGamesPlatform.Instance.LoadState(0, this);
	}

	public void Zeroed()
	{
		state = new byte[13];
		PlayGamesPlatform.Instance.UpdateState(0, state, this);
	}

	public void SaveState(int index, int slot, byte value)
	{
		state[index] = value;
		PlayGamesPlatform.Instance.UpdateState(slot, state, this);
	}

	public void OnStateLoaded(bool success, int slot, byte[] data)
	{
		if (!success)
			return;
		if (data == null)
		{
			Out = "null";
			return;
		}
		state = data;
		Out = string.Join("", data);
		for (int i = 0; i < 6; i++)
			ships[i] = data[i];
		coins = data[6] * 1000 + data[7] * 100 + data[8] * 10 + data[9];
		onlineWinsCount = data[10] * 100 + data[11] * 10 + data[12];
		dataLoaded = true;
	}

	public void OnStateSaved(bool success, int slot)
	{
	}
}
