/*
 * Serializable set of switches and limits for respawning, leaving the track, racing-line distance
 * and drifting time.
 */
using UnityEngine;

[System.Serializable]
public class MachineLearningConstraints
{
	public bool allowRespawn = false;
	public bool allowOutOfTrack = false;
	public bool maxRacingLineDistance = true;
	public float maxDistance = 5.0f;
	public bool maxDriftingTime = true;
	public float maxTime = 4.0f;
}
