/*
 * Spawns a pickup at its own position from the level's sequence and keeps it spinning. When the
 * pickup is taken, it plays its own sound and spawns the next one after RespawnDelay seconds. It
 * finds the level through the object named "Level" at start.
 */
using UnityEngine;
using System.Collections;

public class PowerupHolder : MonoBehaviour 
{
	public float RespawnDelay;
	public GameObject CurrentPowerup;
	Level level;

	void Start () 
	{
		level = GameObject.Find("Level").GetComponent<Level>();
		GeneratePowerup();
	}

	void GeneratePowerup()
	{
		GameObject newPowerup = level.GetNextPowerup();
		GameObject instance = Instantiate(newPowerup, transform.position, transform.rotation) as GameObject;
		instance.GetComponent<Powerup>().PickedUp += OnPowerupPickedUp;
		instance.transform.parent = transform;
		CurrentPowerup = instance;
	}

	void OnPowerupPickedUp(object sender, System.EventArgs e)
	{
		CurrentPowerup = null;
		StartCoroutine("GeneratePowerupDelayed");
		audio.Play();
	}

	IEnumerator GeneratePowerupDelayed()
	{
		yield return new WaitForSeconds(RespawnDelay);
		GeneratePowerup();
	}

	void Update () 
	{
		if(CurrentPowerup != null)
		{
			CurrentPowerup.transform.RotateAroundLocal(Vector3.up, 1 * Time.deltaTime);
		}
	}
}
