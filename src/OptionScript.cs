/*
 * Loads the saved Option factor; GetFloat gives 0 for a missing key, which becomes 4.7.
 */
using UnityEngine;

public class OptionScript : MonoBehaviour {

	public float Option;
	// Use this for initialization
	void Start () {
		Option = PlayerPrefs.GetFloat("Option");
		if(Option == 0)
		    {
			    Option = 4.7f;
		    }
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
