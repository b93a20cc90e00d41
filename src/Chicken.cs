/*
 * A chicken on the track: a missile, TNT or seed that hits it sends "Die", and it explodes.
 */
using UnityEngine;

public class Chicken : Damageable
{
	void Die()
	{
		Statistics.Submit(Statistics.StatType.ChickensExploded);
		Explode();
	}
}
