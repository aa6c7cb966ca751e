using UnityEngine;

// This is for an instance of the board that has been placed in a scene.
public class ChallengeLocation : MonoBehaviour
{
    private bool _successfulInitialise;
    private GameObject     _challengeObj;
    private ChallengeManager _manager;
    private ChallengeChooser _chooser;


    /// <summary>
    /// Claims one challenge from the chooser. On any failure _successfulInitialise stays false, so
    /// Finish does nothing.
    /// </summary>
    private void Start()
    {
        _successfulInitialise = false;
        _chooser = ChallengeChooser._pInstance;

        if(_chooser == null)
        {
            Debug.LogWarning("ChallengeLocation::Start - the challenge chooser cant be found, no challenge will be placed at this location.");
            return;
        }

        _challengeObj = _chooser.GetRandomChallenge();
        

        if(_challengeObj == null)
        {
            Debug.LogWarning("ChallengeLocation::Start - no value challenge was returned from the challenge chooser no challenge will be places at this location.");
            return;
        }
        _manager = _challengeObj.GetComponent<ChallengeManager>();

        if(_manager == null)
        {
            Debug.LogWarning("ChallengeLocation::Start - the challenge manager cant be found, no challenge will be placed at this location.");
            return;
        }

       

        // The pooled object is moved onto this location before it is activated.
        _challengeObj.transform.position = transform.position;
        _challengeObj.transform.rotation = transform.rotation;

        _challengeObj.SetActive(true);

        // Links the manager back to this location so its Finished can call Finish here.
        _manager._pChallengeLocation = this;
        _manager.OnMoveChallengeToLocation();
        _successfulInitialise = true;
    }

    private void OnDestroy()
    {
        // Frees without counting a use. This also runs after Finish destroys this object, where it
        // only clears _inUse again.
        if(_chooser != null)
            _chooser.FreeChallenge(_challengeObj, false); 
    }

    void OnTriggerEnter(Collider other)
    {
        // Only colliders tagged "Sweeper" finish the challenge from here.
        if (other.gameObject.tag != "Sweeper")
            return;

        Finish();
    }

    public void Finish()
    {
        // The communication with the challenge will have been when
        // we instantiated the location.
        if (!_successfulInitialise)
            return;

        // Turn the challenge obj off it will either be recycled or have
        // location removed anyway.
        _challengeObj.SetActive(false);
        // Parks the inactive object at the chooser's transform until it is handed out again.
        _challengeObj.transform.position = _chooser.transform.position;
        _challengeObj.transform.rotation = _chooser.transform.rotation;
        _chooser.FreeChallenge(_challengeObj, true);

        // We should never have more than one of these and we always want 
        // to destroy the current challenge when we finish it.
        Destroy(gameObject);
    }
}
