/*
 * Holds the Player's sound clips and plays one on the object's AudioSource.
 */
using UnityEngine;

public class AudioScript : MonoBehaviour {

	public AudioClip click;
	public AudioClip explosion;

	public void PlaySound(AudioClip clip)
	{
		audio.PlayOneShot(clip);
	}
}
