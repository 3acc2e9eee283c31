/*
 * Stand-in for the Unity engine's built-in components and assets (physics bodies and colliders,
 * renderers, audio, particles, textures, fonts, skins, text assets). Not the engine itself.
 */
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		/// <summary>A force on a body of mass 1 over one physics step.</summary>
		public void AddForce(Vector3 force) { velocity = velocity + force * Time.fixedDeltaTime; }
	}

	public class Collider : Behaviour
	{
		public bool isTrigger;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1, 1, 1);
	}

	public class Collision
	{
		public Collider collider;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public class Renderer : Behaviour
	{
		public Material material;
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
	}

	public class AudioSource : Component
	{
		public bool mute;
		public float volume = 1;
		public void PlayOneShot(AudioClip clip)
		{
			if (!mute && AudioListener.volume != 0) Engine.Print("sound: " + clip.name);
		}
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public class AudioClip : Object { public AudioClip(string name) { this.name = name; } }
	public class Material : Object { public Material(string name) { this.name = name; } }
	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class Font : Object { }
	public class GUISkin : Object { public Font font; }
	public class TextAsset : Object { public string text; }
}
