/*
 * Appends each car restore, with its mode, pose and who asked for it, to a shared static list.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>Records each restore of the car.</summary>
public class CrashLogger
{
	public struct Restore
	{
		public int mode;
		public Vector3 position, forward, up;
		public bool byPlayer;
	}

	public static List<Restore> restores = new List<Restore>();

	public static void registerRestore(int mode, Vector3 position, Vector3 forward, Vector3 up, bool byPlayer)
	{
		restores.Add(new Restore { mode = mode, position = position, forward = forward, up = up, byPlayer = byPlayer });
	}
}
