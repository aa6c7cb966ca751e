using UnityEngine;

// A stud or chi pickup on the track.
public class Pickup : MonoBehaviour
{
}
