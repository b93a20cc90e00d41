using UnityEngine;

public class ChunksControl : MonoBehaviour
{
	public GameObject[] myChunks; //get the chunks from the prefab this script is attached to
	public Vector3 myStartingVelocity; //set their initial movement direction
	
	public float chunkExplosionForce; //control their explosion force
	public float chunkExplosionRadius; //control their explosion radius
	
	public float LifeSpan;
	
	void Start ()
	{
		Invoke ("Despawn", LifeSpan);
	}
	
	void Despawn ()
	{
		Destroy (gameObject);
	}
}
