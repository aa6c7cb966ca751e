/*
 * Trigger volume that starts a slalom when the player passes through it. It sets the shared
 * in-challenge flag and activates the linked manager so it starts publishing progress.
 */
using UnityEngine;


// Stop players from going backwards, so use this to start the challenge.
[RequireComponent(typeof(BoxCollider))]
public class ChallengeStarterSlalom : MonoBehaviour
{
    public ChallengeManagerSlalom _manager;
	
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject == null)
            return;

        if (other.gameObject.layer != LayerMask.NameToLayer("Player"))
            return;

        if (!other.gameObject.name.Contains(GlobalDefines._cPlayerName))
            return;

        if (_manager == null)
            return;

        GlobalInGameData._inChallengeZone = true;
        _manager.OnStart();
    }

}
