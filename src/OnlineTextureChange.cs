/*
 * Sets this object's material from a ship index. 0 to 3 give Bronze to Platinum, 4 and 5 give
 * Diamond, 6 gives the default, and other values leave the material unchanged.
 */
using UnityEngine;

public class OnlineTextureChange : MonoBehaviour {
	public Material defaultMat;
	public Material Bronze;
	public Material Silver;
	public Material Gold;
	public Material Platinum;
	public Material Diamond;

	public void Change(byte ship)
	{
		switch (ship) 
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
		case 6:
			{
				// 6 is the no-skin index TextureChoose starts with.
				renderer.material = defaultMat;
				break;
			}
		}
	}
}
