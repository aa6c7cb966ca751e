using UnityEngine;

// The checkpoint that BaseCheckpointManager puts, by name, on each of its checkpoint colliders.
public class Checkpoint : BaseCheckpoint
{
}
