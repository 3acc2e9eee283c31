/*
 * Spawns obstacles from a prefab and moves them down while the player is unhit. Start schedules
 * the first spawn. Update shifts every spawned obstacle by a step scaled with
 * PlayerControl.SpeedCorrection and schedules more until numberOfObstacles exist. The object
 * carrying this script goes back to the top with a random asteroid material when it drops below
 * respawnPosition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Obstacle : MonoBehaviour
{
	public GameObject player;
	public GameObject obstacle;
	public int numberOfObstacles = 5;
	private Vector3 obstaclePos;
	private int totalNumberOfObstacles;
	public float respawnPosition = -2f;
	public GameObject obstaclePrefab;
	public float spawnDelay;
	public float obstacleSpeed = 100f;
	public PlayerControl playerControl;
	private List<GameObject> obstacles = new List<GameObject>();
	private Material asteroidsIce;
	private Material asteroidsRock;
	private Material asteroidsSand;
	private Material asteroidsLight;
	private GameObject obstaclePart1;
	private GameObject obstaclePart2;
	
	private void Start()
	{
		player = GameObject.Find("Player");
		playerControl = player.GetComponent<PlayerControl>();
		Invoke("CreateObstacles", spawnDelay);
		asteroidsIce = Resources.Load("AsteroidsIce") as Material;
		asteroidsRock = Resources.Load("AsteroidsRock") as Material;
		asteroidsSand = Resources.Load("AsteroidsSand") as Material;
		asteroidsLight = Resources.Load("AsteroidsLight") as Material;
	}
	
	private void Update()
	{
		if (!playerControl.isHit) {
			foreach (GameObject o in obstacles) {
				// The step is fixed per frame, not per second: at SpeedCorrection 1.2, each frame
				// moves an obstacle 0.1176 down.
				o.transform.position = new Vector3 (o.transform.position.x, o.transform.position.y - 0.098f * playerControl.SpeedCorrection, o.transform.position.z);
			}
		}
		if (transform.position.y < respawnPosition) {
			this.RespawnObstacle();
			Debug.Log ("obstacle respawmed = " + Time.timeSinceLevelLoad);
		}
		foreach (GameObject o in obstacles) {
			// Once any obstacle is below y 3.05, another spawn is scheduled, one at a time, until
			// numberOfObstacles have been made.
			if (o.transform.position.y < 3.05f && totalNumberOfObstacles < numberOfObstacles && !IsInvoking ("CreateObstacles"))
				Invoke ("CreateObstacles", spawnDelay);
		}
	}
	
	private void CreateObstacles()
	{
		// Float Random.Range includes both ends, so x lies from 6 to 10.1, and y 8 is the start
		// height.
		obstaclePos = new Vector3(UnityEngine.Random.Range(6f, 10.1f), 8f, 0f);
		obstacle =  Instantiate(obstaclePrefab, obstaclePos, Quaternion.identity) as GameObject;
		obstacles.Add(obstacle);	
		// Names follow the count before it rises (Obstacle0, Obstacle1 and so on), and obstacle is
		// left holding the newest one.
		obstacle.name = "Obstacle" + totalNumberOfObstacles.ToString();
		totalNumberOfObstacles ++;

		Debug.Log ("obstacle created = " + Time.timeSinceLevelLoad);
		

	}
	
	private void RespawnObstacle()
	{
		// Parts come from Obstacle0 only when the newest obstacle is Obstacle0; otherwise they
		// come from Obstacle1.
		if (obstacle.name == "Obstacle0") {
			obstaclePart1 = GameObject.Find ("Obstacle0/ObstaclePart 1");
			obstaclePart2 = GameObject.Find ("Obstacle0/ObstaclePart 2");
		}
		else {
			obstaclePart1 = GameObject.Find ("Obstacle1/ObstaclePart 1");
			obstaclePart2 = GameObject.Find ("Obstacle1/ObstaclePart 2");
		}

		// The int range gives 1 to 5, and cases 2 and 3 both pick rock, so rock comes up two times
		// in five.
		switch (UnityEngine.Random.Range (1,6)) {
		case 1: 
			{
				obstaclePart1.renderer.material = asteroidsIce;
				obstaclePart2.renderer.material = asteroidsIce;
				Debug.Log ("1");
				break;
			}
		case 2: 
			{
				obstaclePart1.renderer.material = asteroidsRock;
				obstaclePart2.renderer.material = asteroidsRock;
				Debug.Log ("2");
				break;
			}
		case 3:
			{
				obstaclePart1.renderer.material = asteroidsRock;
				obstaclePart2.renderer.material = asteroidsRock;
				Debug.Log ("3");
				break;
			}
		case 4:
			{
				obstaclePart1.renderer.material = asteroidsSand;
				obstaclePart2.renderer.material = asteroidsSand;
				Debug.Log ("4");
				break;
			}
		case 5:
			{
				obstaclePart1.renderer.material = asteroidsLight;
				obstaclePart2.renderer.material = asteroidsLight;
				Debug.Log ("5");
				break;
			}
		}


		rigidbody.velocity = Vector3.zero;
		obstaclePos = new Vector3(UnityEngine.Random.Range(6f, 10.1f), 8f, 0f);
		transform.position = obstaclePos;
	}
}
