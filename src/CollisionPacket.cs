/*
 * Pairs a world collider with a player-vehicle flag; cleanup drops the collider reference.
 */
using UnityEngine;

public class CollisionPacket{
public Collider worldCollider=null;
public bool isPlayerVehicle=false;
public CollisionPacket(Collider inCollider,bool inPlayerVehicle=false){
	worldCollider=inCollider;
	isPlayerVehicle = inPlayerVehicle;
}
public void cleanup()
{

	worldCollider=null;
}

}
