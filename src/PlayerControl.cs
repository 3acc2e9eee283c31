/*
 * Steers the ship from the accelerometer, handles crashes and counts score. Each physics step
 * turns sideways tilt into a rotation and derives a smoothed horizontal position from it, and
 * online it also pushes the ship upward. A solo crash sets isHit, which also halts Obstacle, and
 * sets gameOver 1.5 seconds later. An online crash drops the ship back and disables its collider
 * for 1.5 seconds.
 */
using UnityEngine;
using System;

public class PlayerControl : MonoBehaviour
{
	public GameObject ForceObj;
	public GameObject RezultObj;
	public float speed;
	private float force;
	public float Fxdv; //степень свободы
	public float Rez; //степень доступности
	public float Inert = 0.7f; //  задержка
	public float DatFeel = 0.03f; // коэффециет отдачи
	public float SlowLevel = 1.2f; // коэффециент скорости
	private float PostSlow = 0.75f;
	public bool isHit;
	public bool gameOver;
	/// <summary>
	/// Obstacle reads this to scale how fast obstacles fall; it is set on each solo physics step.
	/// </summary>
	public float SpeedCorrection;
	private AudioScript audioController;
	public GameObject explosion;
	private GameObject manager;
	private GameObject textur;
	public Vector3 acc; // ускорение
	
	public bool signInOnStart = true; 
	public bool OnlineGameEnable;
	
	public int playerScore; //счетчик очков
	
	public Vector3 OnlineBang;
	
	public bool OnlineBangCall;
	
	public bool endOnline;
	public bool Finish;
	private OptionScript optionScript;
	
	private void Start()
	{
		audioController = gameObject.GetComponent<AudioScript>();
		manager = GameObject.Find ("GameManager");
		textur = GameObject.Find ("Texture");
		optionScript = GameObject.Find("Option").GetComponent<OptionScript>();
	}

	private void FixedUpdate()
	{
		if(!OnlineGameEnable)
		{			
			Vector3 dir = Vector3.zero;//направление
			acc = Vector3.zero;// ускорение
			// Only sideways tilt is used, placed on z so Rotate turns the ship about z. With one
			// component, normalizing just clamps it to -1..1.
			dir.z = Input.acceleration.x;
			if (dir.sqrMagnitude > 1) //значение вектора > 1 
				dir.Normalize();
			// Option comes from OptionScript and is 4.7 by default, so full tilt turns the ship up
			// to 4.7 degrees per physics step.
			acc = dir *( -optionScript.Option);
			Debug.Log(optionScript.Option);
			// rotation.z is the quaternion component, the sine of half the angle. A level ship
			// gives 1.2, and a 60 degree lean gives 1.2 - 0.5 = 0.7.
			SpeedCorrection = SlowLevel - Mathf.Abs(rigidbody.rotation.z);
			force = rigidbody.rotation.z *-10f;
			
			Fxdv = Mathf.Sin (90f - Mathf.Abs (rigidbody.rotation.z)) * force * 2f; //погрешность кривой касательной
			Rez = Rez + Fxdv * DatFeel; // расчет доступности кривой касательной 
			
			// speed closes Inert of the gap to Rez each step. With Inert 0.7, speed 0 and Rez 1,
			// it goes to 0.7, then 0.91.
			if (speed < Rez) {
				speed = speed + (Rez - speed) * Inert; //инерция
			}
			if (speed > Rez) {
				speed = speed - (speed - Rez) * Inert; // инерция
			}
			
			ForceObj.transform.position = new Vector3 (Fxdv * optionScript.Option*0.01f, -1.247096f, 0.0499195f); //траектория  передвижения по x
			RezultObj.transform.position = new Vector3 (Rez, -1.807744f, 0.0499195f); // точный расчет доступности по траектории x
			gameObject.transform.position = new Vector3 (speed*1.2f, 0f, 0f); // перемещения  геймобj по x относительно скорости
			gameObject.transform.Rotate (acc);// поворот корабля
		}
		
		
		if(OnlineGameEnable && !endOnline) // онлайн включен
		{
			Vector3 dir = Vector3.zero;
			dir.z = Input.acceleration.x;
			if (dir.sqrMagnitude > 1)
				dir.Normalize();
			
			// Online, the ship climbs by force with its upward speed capped at 9, and steering
			// uses a fixed 4.6 instead of Option.
			rigidbody.AddForce(new Vector3(0f, 5.5f, 0f)); // скорость взлета вверх
			
			float maxSpeed = 9f;
			if(rigidbody.velocity.y > maxSpeed) //скорость движения
			{
				rigidbody.velocity = new Vector3(rigidbody.velocity.x, maxSpeed, 0);
			}
				
			acc = Vector3.zero;
			acc = dir*(-4.6f); // расчет ускорения
			
			gameObject.transform.Rotate(acc); //поворот корабля
			
			force = rigidbody.rotation.z *-10f;
			Fxdv = Mathf.Sin (90f - Mathf.Abs (rigidbody.rotation.z)) * force * 2f; //погрешность кривой касательной
			Rez = Rez + Fxdv * DatFeel; // расчет доступности кривой касательной 
			
			if (speed < Rez) {
				speed = speed + (Rez - speed) * Inert; //инерция
			}
			if (speed > Rez) {
				speed = speed - (speed - Rez) * Inert; // инерция
			}
			
			gameObject.transform.position = new Vector3(speed,gameObject.transform.position.y,0f);	//перемещение 
			
		}										
	}
	
	public void OnCollisionEnter(Collision collision)
	{
		// isHit stops repeat hits in solo runs; online it is not set here, so the disabled
		// collider is what blocks repeats.
		if (collision.gameObject.tag =="obstacle" && !isHit) // при контакт корабля и препядствия
		{
			Debug.Log ("HIT");
			Instantiate(explosion, transform.position, Quaternion.identity); //крушение коробля
			audioController.PlaySound(audioController.explosion);
			
			if(!OnlineGameEnable)
			{
				// A solo crash hides the ship, its smoke trail and Texture, and mutes the
				// GameManager's audio before GameOver runs.
				manager.audio.mute = true;
				textur.renderer.enabled = false;
				GameObject.Find("SmokeTrail").particleEmitter.emit = false;
				
				renderer.enabled = false;
				
				isHit = true;
				Invoke ("GameOver", 1.5f);
			}
			
			if(OnlineGameEnable)
			{
				Vector3 pos = transform.position;
				// The crash point is kept in OnlineBang before the ship is moved 4 units below the
				// obstacle it hit, with its collider off.
				OnlineBang = transform.position;
				rigidbody.velocity = Vector3.zero;
				pos.y = collision.gameObject.transform.position.y - 4f;
				transform.rotation = Quaternion.identity;
				transform.position = pos;
				collider.enabled = false;
				OnlineBangCall = true;
				Invoke ("Bulletproof", 1.5f); //анти прострел
			}
		}
	}
	
	public void OnTriggerEnter(Collider wall)
	{
		if (wall.tag == "Finish")
		{
			Finish = true;
		}
		if(wall.tag == "Wall" && !isHit) // при пробитие левого и правого борта корабля
		{
			Debug.Log ("BREAKING THE WALL");
			Instantiate(explosion, transform.position, Quaternion.identity); //крушение корабля
			audioController.PlaySound(audioController.explosion);
			
			if(!OnlineGameEnable)
			{
				renderer.enabled = false;
				
				manager.audio.mute = true; //менеджер
				GameObject.Find("SmokeTrail").particleEmitter.emit = false;
				textur.renderer.enabled = false;
				
				isHit = true;
				Invoke ("GameOver", 1.5f);
			}
			
			if(OnlineGameEnable)
			{
				Vector3 pos = new Vector3(0, transform.position.y - 4f, 0);
				OnlineBang = transform.position;
				transform.position = pos;
				rigidbody.velocity = Vector3.zero;
				OnlineBangCall = true;
				collider.enabled = false;
				Debug.Log (collider.enabled);
				transform.rotation = Quaternion.identity;
				
				Invoke ("Bulletproof", 1.5f); //анти прострел
			}
		}
		if(wall.tag == "trigger") // триггер счета очков за прохождения
		{
			// Each trigger entered adds one; only the log shows half of the count.
			playerScore ++; 
			Debug.Log ("playerScore" + playerScore/2);
		}
		
		
	}
	
	private void Bulletproof()
	{
		collider.enabled = true;
		Debug.Log (collider.enabled);
	}
	
	/// <summary>
	/// Zeroes the steering state and raises gameOver, 1.5 seconds after a solo crash.
	/// </summary>
	void GameOver()
	{
		Fxdv = 0f;
		Rez = 0f;
		speed = 0f;
		gameOver = true;
	}
	
	public void PlayerUpdate(){

	}
}
