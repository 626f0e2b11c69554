using UnityEngine;

/// <summary>Marks a place for an AI car to drive to.</summary>
public class MissionTarget : MonoBehaviour
{
}
