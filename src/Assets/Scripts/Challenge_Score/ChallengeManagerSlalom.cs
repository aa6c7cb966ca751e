/*
 * Slalom form of the challenge manager. It stays inactive until ChallengeStarterSlalom calls
 * OnStart, counts gates through OnCollectedChi, and broadcasts SlalomFinished before the base
 * finish resets the course.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class ChallengeManagerSlalom : ChallengeManager
{
    private SlalomMonitor _prevGate;

    public override void Awake()
    {
        base.Awake();
        _active = false;
        _prevGate = null;
    }

    public void OnCollectedChi(SlalomMonitor gate)
    {
        if (gate == null)
            return;

        // Only a repeat of the immediately preceding gate is ignored, so passing one gate twice in
        // a row counts once.
        if (_prevGate == gate)
            return;
        Debug.Log("CHI_MAX = " + _possibleNumberOfChi + " CHI_MAX1 = " + _possibleNumberOfChi1);

        if (_chiCount < _possibleNumberOfChi)
            _chiCount++;

        if (_chiCount1 < _possibleNumberOfChi1)
            _chiCount1++;

        _prevGate = gate;
    }


    protected override void Finished()
    {
        GlobalInGameData._inChallengeZone = false;
        BroadcastMessage("SlalomFinished", this, SendMessageOptions.DontRequireReceiver);
        base.Finished();
    }

}
