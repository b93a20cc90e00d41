/*
 * The level's powerup prefabs, handed out in turn to the PowerupHolders.
 */
using UnityEngine;

public class Level : MonoBehaviour
{
	public GameObject[] Powerups;
	int nextPowerup;

	public GameObject GetNextPowerup()
	{
		GameObject powerup = Powerups[nextPowerup];
		nextPowerup = (nextPowerup + 1) % Powerups.Length;
		return powerup;
	}
}
