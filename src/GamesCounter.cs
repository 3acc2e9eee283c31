/*
 * Counts finished games in PlayerPrefs "gamesPlayed"; the main menu offers the rate dialog from it.
 */
using UnityEngine;

public class GamesCounter : MonoBehaviour {

	public int gamesPlayed;

	void Start () {
		gamesPlayed = PlayerPrefs.GetInt("gamesPlayed");
	}

	public void GamesPlayedIncrement()
	{
		gamesPlayed++;
		PlayerPrefs.SetInt("gamesPlayed", gamesPlayed);
	}
}
