/*
 * Draws two mirrored laser beams with muzzle flashes from Owner to Target, updated every frame
 * while both are set and hidden otherwise.
 */
using UnityEngine;

public class LaserBeamEffect : MonoBehaviour
{
	//Knobs
	public Transform Target;
	public Transform Owner;
	public Vector3 BeamOffset;
	public LineRenderer Beam1;
	public Transform Flash1;
	public LineRenderer Beam2;
	public Transform Flash2;

	//Unity
	void Start()
	{
		Beam1.gameObject.SetActive(false);
		Flash1.gameObject.SetActive(false);
		Beam2.gameObject.SetActive(false);
		Flash2.gameObject.SetActive(false);
	}
	
	void Update()
	{
		if (Target != null && Owner != null)
		{
			PositionBeam(Beam1, Flash1, true);
			PositionBeam(Beam2, Flash2, false);
		}
		else
		{
			Beam1.gameObject.SetActive(false);
			Flash1.gameObject.SetActive(false);
			Beam2.gameObject.SetActive(false);
			Flash2.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the beam and flash if hidden, then anchors them at BeamOffset in Owner's space. The
	/// left beam negates x, so an offset of (0.5, 1, 0) puts it at (-0.5, 1, 0). The flash aims at
	/// Target and the line runs from that anchor to Target's position.
	/// </summary>
	private void PositionBeam(LineRenderer beam, Transform flash, bool right)
	{
		if (!beam.gameObject.activeInHierarchy)
		{
			beam.gameObject.SetActive(true);
		}
		if (!flash.gameObject.activeInHierarchy)
		{
			flash.gameObject.SetActive(true);
		}
		Vector3 localOffset = BeamOffset;
		if(!right)
		{
			localOffset.x = -localOffset.x;
		}
		Vector3 ownerPosition = Owner.TransformPoint(localOffset);
		flash.transform.position = ownerPosition;
		flash.transform.LookAt(Target);
		beam.SetPosition(0, ownerPosition);
		beam.SetPosition(1, Target.position);
	}
}
