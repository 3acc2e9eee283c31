/*
 * Shows the ship skin chosen in cloudConnected.ships. Choose takes the first of entries 0 to 5
 * that equals 2 and sets the matching material, with 4 and 5 both giving Diamond.
 */
using UnityEngine;

public class TextureChoose : MonoBehaviour {
	public Material defaultMat;
	public Material Bronze;
	public Material Silver;
	public Material Gold;
	public Material Platinum;
	public Material Diamond;
	public CloudConnected cloudConnected;
	public byte chosenShip;
	// Use this for initialization
	void Start () {
		renderer.material = defaultMat;
		chosenShip = 6;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	public  void Choose()
	{
		for (int i = 0; i<=5; i++)
		{
			// If no entry equals 2, chosenShip keeps its old value, and the starting 6 matches no case
			// and leaves the default material.
			if(cloudConnected.ships[i] == 2){
				chosenShip = (byte)i;
				break;
			}
		}
		switch (chosenShip) 
		{
		case 0: 
		{
				renderer.material = Bronze;
				break;
		}
		case 1:
		{
				renderer.material = Silver;
				break;
		}
		case 2:
		{
				renderer.material = Gold;
				break;
		}
		case 3:
		{
				renderer.material = Platinum;
				break;
		}
		case 4:
		{
				renderer.material = Diamond;
				break;
		}
		case 5:
		{
				renderer.material = Diamond;
				break;
		}
		}
	}
}
