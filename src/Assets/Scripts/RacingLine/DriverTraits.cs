using System;

// An AI driver's character, read by RouteFollower.
[Serializable]
public class DriverTraits
{
	public float anticipation = 0.0f;	// look-ahead along the racing line is scaled by (1 + anticipation)
	public float speed = 1.0f;			// fraction of the vehicle's top speed the driver will use
}
