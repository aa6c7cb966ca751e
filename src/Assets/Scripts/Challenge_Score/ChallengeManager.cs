/*
 * Runs one challenge course. It counts chi collected against chi possible and publishes progress
 * to GlobalInGameData while active. When the player reaches its trigger it awards chi, records
 * perfect-run statistics and resets the course. Awake snapshots the local transform of every
 * descendant so Reset can restore the course for reuse, and OnMoveChallengeToLocation puts its
 * rigidbodies to sleep after ChallengeLocation moves it. Finished hands control back to that
 * location, which deactivates the object and returns it to ChallengeChooser.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class ChallengeManager : MonoBehaviour
{
    [SerializeField]
    protected bool _challengeDebugRendering = false;
    public bool _pDebugRendering
    {
        get
        {
            return _challengeDebugRendering;
        }
    }

    // Should just have a get method for these, don't know why i made the in unity.
    // we also want them to persist through editor modifications.
    public GlobalDefines.CHALLENGES _type;
    /// <summary>
    /// Set once the finish trigger has been handled, so the award runs only once per run; Reset
    /// clears it.
    /// </summary>
    protected bool _awarded;
    protected bool _active;
    
    [SerializeField] protected float _chiCount;
    [SerializeField] protected float _possibleNumberOfChi;

    [SerializeField] protected float _chiCount1;
    /// <summary>
    /// Secondary counter pair, read in UpdateAchievements only by the slalom cases for the vault
    /// statistics.
    /// </summary>
    [SerializeField] protected float _possibleNumberOfChi1;

    /// <summary>
    /// Maximum chi for one challenge; the collected/possible ratio is scaled by this.
    /// </summary>
    protected readonly float _cNumChiPerChallenge = 3.0f;
    
    private ChallengeLocation _challengeLocation;
    public ChallengeLocation _pChallengeLocation
    {
        get 
        {
            return _challengeLocation;
        }
        set
        {
            _challengeLocation = value;
        }
    }

    private List<ChildResetInfo> _childResetData;
    
    // Store the current parent transform,
    // we must always have an empty gameobject at the top to
    // reset all values if we want the challenge to work.
	public virtual void Awake()
    {
        _awarded = false;


        // Clear the list if already setup.
        if (_childResetData == null)
            _childResetData = new List<ChildResetInfo>();
        else
            _childResetData.Clear();

        // Recording starts at the children, so Reset never restores the root's own transform.
        RecordChildResetData(transform);
    }

    public void RegisterChallengeType(GlobalDefines.CHALLENGES type)
    {
        _type = type;
    }

    public void RegisterPossibleChi(float numChis = 1)
    {
        _possibleNumberOfChi += numChis;
    }

    public void RegisterChiAwarded(float numChis = 1)
    {
        _chiCount += numChis;
    }

    private void Update()
    {
        if (_active)
        {
            SetInGameData();

        }
    }

    public void OnStart()
    {
        _active = true;
    }

    public void OnStop()
    {
        _active = false;
    }

    /// <summary>
    /// Order matters here: the award, the published data and the statistics all read _chiCount
    /// before Finished calls Reset, which zeroes it.
    /// </summary>
    protected virtual void OnTriggerEnter(Collider other)
    {
        if(_awarded == true)
            return;

        if (other.gameObject.layer != LayerMask.NameToLayer("Player"))
            return;

        if (!other.gameObject.name.Contains(GlobalDefines._cPlayerName))
            return;

        OnStop();

        if(VehicleChiHandler._pInstance != null)
            VehicleChiHandler._pInstance.AwardChallengeChi((int)((_chiCount / _possibleNumberOfChi) * _cNumChiPerChallenge));

        _awarded = true;

        VehicleEngine engine = VehicleEngine.Instance;
        if(engine != null && engine._pAnimHandler != null)
        {
            // The animation handler receives the raw ratio between 0 and 1, not the chi count.
            engine._pAnimHandler.OnFinishChallenge(_chiCount / _possibleNumberOfChi);
        }

        SetInGameData();

        UpdateAchievements();

        Finished();
    }
    protected virtual void UpdateAchievements()
    {
        // Only a perfect run, where the collected count exactly equals the possible count, updates
        // any statistic.
        if (_chiCount != _possibleNumberOfChi) return;
        if (Facades<StatisticsFacade>.Instance == null) return;

        switch (_type)
        {
            case GlobalDefines.CHALLENGES.ENDURANCE_BOULDERS:
                Facades<StatisticsFacade>.Instance.modifyStat(
                    "game",
                    "perfectBoulder",
                    1);
                break;

            case GlobalDefines.CHALLENGES.ENDURANCE_TOWERS:
                Facades<StatisticsFacade>.Instance.modifyStat(
                    "game",
                    "perfectTower",
                    1);
                break;

            case GlobalDefines.CHALLENGES.SLALOM_GATES:
                Debug.Log("WENT THROUGH 6 GATES");
                Facades<StatisticsFacade>.Instance.modifyStat(
                    "game",
                    "perfectGates",
                    1);
                // In the slalom manager, OnCollectedChi raises _chiCount1 alongside _chiCount;
                // reaching that second maximum adds the vault statistic on top of the standard
                // one.
                if (_chiCount1 >= _possibleNumberOfChi1)
                {
                    Debug.Log("WENT THROUGH 7 GATES " + _chiCount1 + " " + _possibleNumberOfChi1);
                    Facades<StatisticsFacade>.Instance.modifyStat(
                    "game",
                    "perfectGatesVault",
                    1);
                }
                break;

            case GlobalDefines.CHALLENGES.SLALOM_HOOPS:
                Debug.Log("WENT THROUGH 6 HOOPS");
                Facades<StatisticsFacade>.Instance.modifyStat(
                    "game",
                    "perfectHoops",
                    1);
                if (_chiCount1 >= _possibleNumberOfChi1)
                {
                    Debug.Log("WENT THROUGH 7 HOOPS " + _chiCount1 + " " + _possibleNumberOfChi1);
                    Facades<StatisticsFacade>.Instance.modifyStat(
                    "game",
                    "perfectHoopsVault",
                    1);
                }
                break;

            case GlobalDefines.CHALLENGES.TARGET_CROWS:
                Facades<StatisticsFacade>.Instance.modifyStat(
                    "game",
                    "perfectCrows",
                    1);
                break;
            case GlobalDefines.CHALLENGES.TARGET_HAMMERS:
                Facades<StatisticsFacade>.Instance.modifyStat(
                    "game",
                    "perfectHammers",
                    1);
                break;

            default: break;
        }
    }

    /// <summary>
    /// Called every frame while active and once more on finish, so the shared challenge data tracks
    /// live progress. FloorToInt matches the cast used for the award for non-negative ratios.
    /// </summary>
    protected virtual void SetInGameData()
    {
        GlobalInGameData._challengeData._numChiAwarded = Mathf.FloorToInt((_chiCount / _possibleNumberOfChi) * _cNumChiPerChallenge);
        GlobalInGameData._challengeData._score = (int)_chiCount;
        GlobalInGameData._challengeData._scoreMax = (int)_possibleNumberOfChi;
        GlobalInGameData._challengeData._type = _type;
    }

    protected virtual void Finished()
    {
        // Reset must come first, because Finish deactivates this object and destroys the location.
        Reset();

        // This will destroy the obj so if anything else is done it should have been done by here.
        if (_challengeLocation != null)
            _challengeLocation.Finish();
    }
    /// <summary>
    /// Entries whose object has since been destroyed are skipped. Only _awarded and _chiCount are
    /// cleared; the possible counts and _chiCount1 keep their values.
    /// </summary>
    private void Reset()
    {
        foreach(ChildResetInfo info in _childResetData)
        {
            if (info._obj == null)
                continue;

            // If it has a rigidbody then set it's forces to zero,
            // need to call on it before transform.
            if (info._obj.rigidbody != null)
            {
                info._obj.rigidbody.velocity = Vector3.zero;
                info._obj.rigidbody.angularVelocity = Vector3.zero;
            }

            // Set the transform values to the record values.
            info._obj.transform.localPosition = info._localPos;
            info._obj.transform.localEulerAngles = info._localRot;
            info._obj.transform.localScale = info._localScale;

            // Send a signal to the object.
            info._obj.SendMessage("OnReset", SendMessageOptions.DontRequireReceiver);
        }
        _awarded = false;
        _chiCount = 0.0f;
    }

    /// <summary>
    /// Depth first: each child is added before its own children, so the list covers the whole
    /// hierarchy below the starting transform.
    /// </summary>
    private void RecordChildResetData(Transform parentTransform)
    {
        foreach (Transform childTransform in parentTransform)
        {
            ChildResetInfo info = new ChildResetInfo();

            info._obj = childTransform.gameObject;
            info._localPos = childTransform.localPosition;
            info._localRot = childTransform.localEulerAngles;
            info._localScale = childTransform.localScale;

            _childResetData.Add(info);
            RecordChildResetData(childTransform);
        }
    }

    /// <summary>
    /// Only descendants with a rigidbody are put to sleep and sent OnMoveToLocation; objects
    /// without one get no message.
    /// </summary>
    public void OnMoveChallengeToLocation()
    {
        foreach (ChildResetInfo info in _childResetData)
        {
            if (info == null)
                continue;

            if (info._obj == null)
                continue;

            if (info._obj.rigidbody == null)
                continue;

            info._obj.rigidbody.Sleep();
            info._obj.SendMessage("OnMoveToLocation", SendMessageOptions.DontRequireReceiver);

        }
    }

    internal class ChildResetInfo
    {
        internal Vector3 _localPos;
        internal Vector3 _localRot;
        internal Vector3 _localScale;
        internal GameObject _obj;
    }

}
