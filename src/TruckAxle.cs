/*
 * Each frame snaps this object to positionTarget and turns it to face rotationTarget around world
 * up, with the steps each switched by a flag.
 */
using UnityEngine;

public class TruckAxle : MonoBehaviour {

public bool isBeam = false;
public bool isAxle = true;
public bool usePositionTarget = true;
Vector3 upRotation = Vector3.up;

public Transform positionTarget;
public Transform rotationTarget;


void Update()
{
if(usePositionTarget)
{
gameObject.transform.position = positionTarget.transform.position;
}

if(isAxle)
{
gameObject.transform.LookAt(rotationTarget.transform,upRotation);
}

if(isBeam)
{
Vector3 localRot = gameObject.transform.localEulerAngles;
gameObject.transform.LookAt(rotationTarget.transform,upRotation);	
// Beam mode keeps the old local y and z angles, so only local x follows the target.
gameObject.transform.localEulerAngles = new Vector3 (gameObject.transform.localEulerAngles.x, localRot.y, localRot.z);
}
}

}
