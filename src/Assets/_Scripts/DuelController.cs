/*
 * Runs the end of a race. On the first OnPlayerEnter it stops the vehicle and the race, compares
 * the recorded race time with the target time, plays a randomly chosen win or lose cutscene and
 * schedules result music. Once 2.5 seconds have passed, a fresh key press ends the cutscene
 * through OnCutSceneComplete, which the cutscene can also call; that method destroys the cutscene
 * and ends the level. _finished then blocks further updates and completions.
 */
using UnityEngine;
using System.Collections;


public class DuelController : MonoBehaviour
{
    /// <summary>
    /// This is the number of seconds after the player enters before a key press may skip the
    /// cutscene.
    /// </summary>
    const float _cSkipDelay = 2.5f;
	
    public GameObject[]	_winCutscenePrefabs;
    public GameObject[]	_looseCutscenePrefabs;


	private bool 		_waitingForInput;

    bool    _playerHasEntered;
    bool    _finished;

    float   _raceFinishTime;

    float   _timer;

    GameObject _currentCutSceneInstance;


    void Update()
    {
        if (_finished)
            return;


        if (_playerHasEntered)
        {
            _timer += Time.deltaTime;
        }

        if ((_timer >= _cSkipDelay) && _waitingForInput && Input.anyKey && _currentCutSceneInstance != null)
        {
            OnCutSceneComplete();
        }

		// Recording whether no key is held means a skip needs a press that starts after a frame
		// with no key down, so a key still held from racing does not skip at once.
		_waitingForInput = !Input.anyKey;
    }

    void OnPlayerEnter()
    {
        // Only the first entry counts; later calls return at once.
        if (_playerHasEntered)
            return;

        _playerHasEntered = true;

        _timer = 0;

        VehicleEngine.Instance.gameObject.SetActive(false);
        
        _raceFinishTime = GlobalInGameData._pRaceTime;

        GlobalInGameData._pRaceStarted = false;

        bool won = WeWonTheRace();
        if (won)
        {
            if (Facades<StatisticsFacade>.Instance != null)
                Facades<StatisticsFacade>.Instance.modifyStat("game", "racesWon", 1);

            // Random.Range with int bounds excludes the upper bound, so indexes 0 to Length-1 can
            // be picked; the array must hold at least one prefab.
            StartCutscene(_winCutscenePrefabs[Random.Range(0, _winCutscenePrefabs.Length)]);
        }
        else
            StartCutscene(_looseCutscenePrefabs[Random.Range(0, _looseCutscenePrefabs.Length)]);

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.UseManagedAudioListener(true);
            SoundManager.Instance.PlayMusic("MusicVeh_EnterArena", false, false);
            StartCoroutine(FinalMusic(won));
        }
        RenderSettings.fogDensity = 0;
	}

    private IEnumerator FinalMusic(bool won)
    {
        // After 12 seconds the result track plays, but only if neither the other result track nor
        // the main menu track is current.
        yield return new WaitForSeconds(12);

        if (won)
        {
            if (SoundManager.Instance.CurrentMusic != "lavalthelion_02_Race results lose" && SoundManager.Instance.CurrentMusic != "lavalthelion_01_Main menu")
                SoundManager.Instance.PlayMusic("playfultribes_02_Race win", false);
        }
        else
        {
            if (SoundManager.Instance.CurrentMusic != "playfultribes_02_Race win" && SoundManager.Instance.CurrentMusic != "lavalthelion_01_Main menu")
                SoundManager.Instance.PlayMusic("lavalthelion_02_Race results lose", false);
        }
    }

    bool WeWonTheRace()
    {
        // A tie counts as a win: finishing at 60 with a target of 60 returns true.
        return _raceFinishTime <= GlobalInGameData._pTimeGood;
    }

    public void OnCutSceneComplete()
    {
        if (_finished)
            return;

        Debug.Log("DuelController: Cutscene [" + _currentCutSceneInstance.name.Replace("(Clone)", string.Empty) + "] finished.");

        if (_currentCutSceneInstance != null)
            Destroy(_currentCutSceneInstance);

        // Setting this before ending the level makes later calls from Update or a cutscene return
        // early.
        _finished = true;

        Facades<GameDataFacade>.Instance.EndLevel();
    }

    private void StartCutscene(GameObject cutScenePrefab)
    {
        _currentCutSceneInstance = Instantiate(cutScenePrefab, transform.position, transform.rotation) as GameObject;


        // If instantiation returned nothing, the level ends right away instead of waiting on a
        // cutscene.
        if (_currentCutSceneInstance != null)
        {
            CutsceneHandler handler = _currentCutSceneInstance.GetComponent<CutsceneHandler>();
            // A handler on the cutscene, if there is one, gets a reference back to this
            // controller.
            if (handler != null)
                handler.duelController = this;
        }
        else
            OnCutSceneComplete();
    }
}
