/*
 * Keeps one scene-wide pool of challenge objects and hands them out to placement points. Awake
 * drops empty entries, records which entries may be chosen, and switches every challenge object
 * off so it stays hidden until a caller places it. GetRandomChallenge marks the least-used free
 * entry as in use and returns its object. FreeChallenge clears that flag and, when the challenge
 * was actually played, raises its use count, so play spreads over the pool. ChallengeLocation
 * makes both calls.
 */
using System.Collections.Generic;
using UnityEngine;

// Singleton.
public class ChallengeChooser : MonoBehaviour
{
    private static ChallengeChooser _instance = null;

    /// <summary>
    /// Falls back to a scene search when no instance is stored yet, and returns null when the scene
    /// has no ChallengeChooser.
    /// </summary>
    public static ChallengeChooser _pInstance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (ChallengeChooser)FindObjectOfType(typeof(ChallengeChooser));

            }
            return _instance;
        }
    }
    
    [System.Serializable]
    public class ChallengeChild
    {
        public bool _useThis;
        public bool _inUse;
        public int _useCount;
        public GameObject _gameObject;
        
    }

    /// <summary>
    /// Indices into _childList of the entries with _useThis set, valid only once the null entries
    /// have been removed in Awake.
    /// </summary>
    private List<int> _childrenToUse;
    public List<ChallengeChild> _childList = new List<ChallengeChild>();
    public int _pNumChildren
    {
        get
        {
            return _childList.Count;
        }
    }
    
    void Awake()
    {
        // This is a singleton class there must only be one.
        if (_instance == null)
        {
            _instance = this;
        }
        // The instance is not this game object which implies that
        // there is already another instance for some reason.
        else if (_instance != this)
        {
            Debug.LogError("ChallengeChooser::Awake - we already have an instance of the challenge chooser,it should be a singleton so this is being destroyed, are there two placed in a scene somewhere?");
            Destroy(gameObject);
            return;
        }

        // Indices are inserted at the front, so this list ends up in descending order. Removing
        // from the highest index down keeps the lower indices pointing at the right entries.
        List<int> indicesToRemove = new List<int>(_childList.Count);
        _childrenToUse = new List<int>(_childList.Count);

        int childIndex = 0;
        foreach (ChallengeChild child in _childList)
        {
            if (child == null || child._gameObject == null)
            {
                indicesToRemove.Insert(0, childIndex);
            }
            else
            {
                if(child._useThis == true)
                    _childrenToUse.Add(childIndex - indicesToRemove.Count);

                if (child._gameObject.active == true)
                    child._gameObject.SetActive(false);
            }
            childIndex++;  
        }

        foreach (int index in indicesToRemove)
        {
            RemoveChildFromList(index);
        }

        // With no usable entries the chooser still runs, and every GetRandomChallenge call then
        // returns null.
        if (_childrenToUse.Count <= 0)
        {
            Debug.LogWarning("ChallengeChooser::Start - there are no usable challenge children set");
            return;
        }
    }

    /// <summary>
    /// Matches by object reference and stops at the first hit, so an object not in the list changes
    /// nothing. Passing used as false leaves the use count alone.
    /// </summary>
    public void FreeChallenge(GameObject objToFree, bool used)
    {
        foreach(ChallengeChild child in _childList)
        {
            if(child._gameObject == objToFree)
            {
                child._inUse = false;
                if (used)
                    child._useCount++;

                break;
            }
        }
    }

    /// <summary>
    /// Starts at a random usable entry and walks once round the list, wrapping at the end, keeping
    /// the free entry with the lowest use count. Because the test is strict, ties go to the first
    /// entry met. For use counts [2, 0, 0] starting at position 2, position 2 is kept, position 0
    /// is higher and position 1 only ties.
    /// </summary>
    public GameObject GetRandomChallenge()
    {
        int count = _childrenToUse.Count;
        
        int index = Random.Range(0, count);
        
        int checkCount = 0;
        int indexUse = -1;
        int challengeUseCount = int.MaxValue; // above any use count.
        while (checkCount != count)
        {
            int listIndex = _childrenToUse[index];

            if (!_childList[listIndex]._inUse)
            {
                if (_childList[listIndex]._useCount < challengeUseCount)
                {
                    indexUse = index;
                    challengeUseCount = _childList[listIndex]._useCount;
                }
            }
            index = index + 1 >= count ? 0 : index + 1;
            checkCount++;
        }

        if (indexUse >= 0)
        {
            // The in-use flag keeps this entry from being handed out again until FreeChallenge
            // clears it.
            _childList[_childrenToUse[indexUse]]._inUse = true;
            return _childList[_childrenToUse[indexUse]]._gameObject;
        }
        Debug.LogWarning("ChallengeChooser::GetRandomChallenge - no usable challenges were found, returning null");
        return null;

    }

    // Start at the current index + 1.
    // - If it is at the end then go back to zero.
    // - Just keep going until we get back to the current index.

    #region AddChild
    public void AddNewChildToList()
    {
        ChallengeChild challengeChild = new ChallengeChild();
        challengeChild._useThis = true;
        challengeChild._inUse = false;
        challengeChild._useCount = 0;
        challengeChild._gameObject = null;
        _childList.Add(challengeChild);
    }
    #endregion
   
    #region RemoveChild
    public void RemoveChildFromList(int index)
    {
        if (_childList == null)
            return;

        if (index >= _childList.Count)
            return;

        _childList.RemoveAt(index);

    }
    #endregion

    #region Accessors
    /// <summary>
    /// A uint index rules out negative values, and an index past the end gives null instead of
    /// throwing.
    /// </summary>
    public ChallengeChild GetChallengeChildAtIndex(uint index)
    {
        if (_childList == null)
            return null;

        if (index >= _childList.Count)
            return null;

        return _childList[(int)index];
    }
    #endregion
}
