/*
 * Serializable per-sector settings for a racing line. percentageEndOfSector marks where the sector
 * ends along the line, and color tints that stretch in debug path drawing.
 */
using UnityEngine;

[System.Serializable]
public class TrackSector
{
	public GameObject particleSystem;
	public float lookAheadDistance = 0.01f;
	public float gripModifier = 0.5f;
	public float decelerationModifier = 0.1f;
	public float percentageEndOfSector = 1.0f;
	public Color color = Color.cyan;
	public float influenceWeightRight = 0.5f;
	public float influenceWeightLeft = 0.5f;
	public bool usePreviousParticleSystem = true;
}
