/*
 * Keeps per-session race state in static fields shared by all callers: chi, studs, boost input,
 * pickup targets, tutorials and review-prompt state. Most route values are read lazily from
 * GameDataFacade and cached behind an Init flag. ResetGameData clears those flags so the next read
 * reloads. Every data read passes the shared scratch object GlobalDefines._globalDummyValue by ref
 * to ManageGameData and reads it straight away, because the next call overwrites it. Some getters
 * have side effects: boost and HUD flags clear themselves when read, and the race-start and chi
 * setters report to tracking and statistics facades.
 */
using UnityEngine;

public class GlobalInGameData
{
    public static GlobalInGameData.ChallengeData _challengeData;
    public static GlobalDefines.CHARACTERS _currentSpeedor;
    private static GameDataFacade _gameDataFacade;
    static public bool _inChallengeZone = false;
    static public bool _hasLoadedAchis = false;

    private static bool _challengeDataSet;
    private static bool _hudShown;

    static public bool[] _tutorialsDisplayed = new bool[(int)GlobalDefines.TUTORIALS.NUM_TUTORIALS];
    static public bool _firstTimePLay = true;
    static public bool _firstTimeEntry = false;
    static public int _hintNumber = 0;

    private static bool _gameDataFacadeInit = false;

    private static GlobalDefines.CHARACTERS _variablePlayerCharacter = GlobalDefines.CHARACTERS.LION_FIRST;
    private static bool _variablePlayerCharacterInit = false;

    private static bool _showLegoAddress = true;
    private static bool _showLegoAddressInit = false;

    private static int _tournamentNum = 0;
    private static bool _tournamentNumInit = false;

    private static int _routeNum = 0;
    private static bool _routeNumInit = false;

    private static string _routeName = "Route0";
    private static bool _routeNameInit = false;

    private static string _routeResident = "NAME_CRAGGER";
    private static bool _routeResidentInit = false;

    private static float _timeGood = 0.0f;
    private static bool _timeGoodInit = false;

    private static float _timeBetter = 0.0f;
    private static bool _timeBetterInit = false;

    private static float _timeBest = 0.0f;
    private static bool _timeBestInit = false;

    private static float _ripCordProportion = 1.0f;

    private static Vector3 _chiPosWorld = Vector3.zero;
    private static Vector3 _studPosWorld = Vector3.zero;

    private static bool _raceStarted = false;

    private static Vector3 _finishPos = Vector3.zero;
    private static bool _finishPosInit = false;

    private static float _autoThrottlePercent = 0.0f;

    private static int _chiCurrent = GlobalDefines._cStartChiValue;
    private static int _chiCollected = 0;
    private static int _chiGoldCollected = 0;
    private static int _studsCurrent = 0;
    private static GlobalDefines.TUTORIALS _tutorialCurrent = GlobalDefines.TUTORIALS.BOOST;
    private static bool _helpOn = false;
    private static bool _helpInit = false;

    static private bool _boostReady = false;															
    static private bool _boostPressed = false;
    static private bool _ripPossible = false;

    private static float _raceTime = 0.0f;

    private static int _unlockedRoute = GlobalDefines._cInvalidInt;
    private static int _completedStage = GlobalDefines._cInvalidInt;

    /// <summary>
    /// NUM_CHARACTERS serves as the "nothing unlocked" marker tested by _pSpeedorUnlocked.
    /// </summary>
    private static GlobalDefines.CHARACTERS _unlockedSpeedor = GlobalDefines.CHARACTERS.NUM_CHARACTERS;

    private static bool _replayPressed = false;

    private static bool _showReviewPrompt = true;

    static public GameDataFacade _pGameDataFacade
    {
        get
        {
            // If the facade is not found, the flag stays false, so the next access tries again
            // instead of caching null.
            if (!_gameDataFacadeInit)
            {
                _gameDataFacade = Facades<GameDataFacade>.Instance;
                if (_gameDataFacade == null)
                {
                    Debug.LogError("GlobalInGameData::_pGameDataFacade::Get - cant find facade, we will have null errors!");
                }
                else
                {
                    _gameDataFacadeInit = true;
                }
            }
            return _gameDataFacade;
        }
    }

    static public GlobalDefines.CHARACTERS _pVariablePlayerCharacter
    {
        get
        {
            // Until DeepThoughtRoot exists this returns LION_FIRST and retries on the next read.
            // The config number is a legacy start code, for example 100010, which maps to
            // LION_LONGTOOTH. An unknown code falls back to LION_FIRST.
            if (!_variablePlayerCharacterInit && Facades<DeepThoughtRoot>.Instance != null)
            {
                _variablePlayerCharacterInit = true;
                _variablePlayerCharacter = GlobalDefines.LookUpPlayerStartCharacter((int)Facades<DeepThoughtRoot>.Instance.getNumber("config/playerCharacter"));
            }

            return _variablePlayerCharacter;
        }
    }

    static public bool _pShowLegoAddress
    {
        get
        {
            if (!_showLegoAddressInit && Facades<DeepThoughtRoot>.Instance != null)
            {
                _showLegoAddressInit = true;
                int retValue = (int)Facades<DeepThoughtRoot>.Instance.getNumber("config/showLegoAddress");
                // Any nonzero config value means true.
                _showLegoAddress = retValue == 0 ? false : true;
            }

            return _showLegoAddress;
        }
    }
	
	static public int _pTournamentNum
	{
		get
		{
			if (!_tournamentNumInit)
			{
				_tournamentNumInit = true;
				// but just return the default for now
			}

			// Returns what setTournamentNum stored, or 0 by default.
			return _tournamentNum;
		}
	}

    static public int _pRouteNum
    {
        get
        {
            if (!_routeNumInit)
            {
                _routeNumInit = true;
				
				// Cached after the first read; only ResetGameData makes it reload.
				_pGameDataFacade.ManageGameData(false, GameDataFacade.DATA_PARAM.GENERAL_DATA_FIRST, ref GlobalDefines._globalDummyValue);
                _routeNum = (int)GlobalDefines._globalDummyValue.getNumber();
            }
            return _routeNum;
        }
    }

    static public string _pRouteName
    {
        get
        {
            if (!_routeNameInit)
            {
                _routeNameInit = true;
				
                // Built from the cached route number without padding, so route 3 gives the base
                // name followed by "3".
                _routeName = GameDataFacade._cNodeName_RouteNameBase + _pRouteNum;
            }
            return _routeName;
        }
    }

    static public string _pRouteResident
    {
        get
        {
            if (!_routeResidentInit)
            {
                _routeResidentInit = true;
				
				_pGameDataFacade.ManageGameData(false, GameDataFacade.DATA_PARAM.RESIDENT, ref GlobalDefines._globalDummyValue);
                _routeResident = GlobalDefines._globalDummyValue.getText();
            }
            return _routeResident;
        }
    }

    static public float _pTimeGood
    {
        get
        {
            // Reads game data on every access; this getter sets the Init flag but never checks it.
            // The same holds for the better and best times.
            _timeGoodInit = true;

			_pGameDataFacade.ManageGameData(false, GameDataFacade.DATA_PARAM.ROUTE_DATA_FIRST, ref GlobalDefines._globalDummyValue);
            _timeGood = GlobalDefines._globalDummyValue.getNumber();
            return _timeGood;
        }
    }

    static public float _pTimeBetter
    {
        get
        {
            _timeBetterInit = true;
			
			_pGameDataFacade.ManageGameData(false, GameDataFacade.DATA_PARAM.TIMEBETTER, ref GlobalDefines._globalDummyValue);
			_timeBetter = GlobalDefines._globalDummyValue.getNumber();
            return _timeBetter;
        }
    }

    static public float _pTimeBest
    {
        get
        {
            _timeBestInit = true;
            
			_pGameDataFacade.ManageGameData(false, GameDataFacade.DATA_PARAM.TIMEBEST, ref GlobalDefines._globalDummyValue);
			_timeBest = GlobalDefines._globalDummyValue.getNumber();

            return _timeBest;
        }
    }

    static public float _pRipCordProportion
    {
        get
        {
            return _ripCordProportion;
        }
        set
        {
            _ripCordProportion = value;
        }
    }

    static public Vector3 _pSuckPosChiWorld
    {
        get
        {
            return _chiPosWorld;
        }
        set
        {
            _chiPosWorld = value;
        }
    }

    static public Vector3 _pSuckPosStudWorld
    {
        get
        {
            return _studPosWorld;
        }
        set
        {
            _studPosWorld = value;
        }
    }

	static public bool _pRaceStarted
    {
        get
        {
            return _raceStarted;
        }
        set
        {
			Debug.Log("Is race started? " + value.ToString ());
			// Tracking is only told about real changes. Setting the same value twice logs once.
			// Route 3 is logged as "StartRoute03" through the "D2" format, using the _routeNum
			// field as last loaded.
			if (_raceStarted != value)
			{
				if (value)
				{
					//Tracking facade
					Facades<TrackingFacade>.Instance.setMetricData("route", _routeNum.ToString("D2"));
					Facades<TrackingFacade>.Instance.LogCustomMetric("StartRoute");
					Facades<TrackingFacade>.Instance.LogCustomMetric("StartRoute" + _routeNum.ToString ("D2"));
				}
				else
				{	
					Facades<TrackingFacade>.Instance.LogCustomMetric("EndRoute");
					Facades<TrackingFacade>.Instance.LogCustomMetric("EndRoute" + _routeNum.ToString ("D2"));
				}
			}
            _raceStarted = value;
        }
    }

    static public Vector3 _pFinishPos
    {
        get
        {
            if (!_finishPosInit)
            {
                _finishPosInit = true;
				
				_pGameDataFacade.ManageGameData(false, GameDataFacade.DATA_PARAM.FINISHX, ref GlobalDefines._globalDummyValue);
				// Only x and z come from game data; y keeps its earlier value, zero unless set.
				_finishPos.x = GlobalDefines._globalDummyValue.getNumber();
				_pGameDataFacade.ManageGameData (false, GameDataFacade.DATA_PARAM.FINISHZ, ref GlobalDefines._globalDummyValue);
				_finishPos.z = GlobalDefines._globalDummyValue.getNumber();
            }
            return _finishPos;
        }
        set
        {
            _finishPos = value;
            // Marking the value as loaded stops a later read from replacing the assigned position
            // with stored data.
            _finishPosInit = true;
        }
    }

    static public float _pAutoThrottlePercent
    {
        get
        {
            // Callers see zero throttle whenever the race has not started, whatever was stored.
            if (_pRaceStarted)
            {
                return _autoThrottlePercent;
            }
            else
            {
                return 0.0f;
            }
        }
        set
        {
            _autoThrottlePercent = value;
        }
    }

    static public int _pChiCurrent
    {
        get
        {
            return _chiCurrent;
        }
        set
        {
            // Negative values are ignored and leave the count unchanged.
            if (value < 0)
            {
                return;
            }
            
			int diff = _chiCurrent;
            _chiCurrent = value;
			diff = _chiCurrent - diff;
			// Only increases count as collected. For example, 5 to 8 adds 3 to _chiCollected and
			// the chiCollected stat, while 8 to 2 adds nothing.
			if (diff > 0)
			{
				_chiCollected += diff;
				if (Facades<StatisticsFacade>.Instance != null)
				{
					Facades<StatisticsFacade>.Instance.modifyStat("game", "chiCollected", diff);
				}
			}
        }
    }

	static public int _pChiCollected
	{
		get
		{
			return _chiCollected;
		}
	}

    static public int _pChiGoldCollected
    {
        get
        {
            return _chiGoldCollected;
        }
        set
        {
            _chiGoldCollected = value;
        }
    }

    static public int _pStudsCurrent
    {
        get
        {
            return _studsCurrent;
        }
        set
        {
            // Negative values clamp to 0; for example, -5 stores 0.
            _studsCurrent = (value < 0) ? 0 : value;
        }
    }

    static public GlobalDefines.TUTORIALS _pCurrentTutorial
    {
        get
        {
            return _tutorialCurrent;
        }
        set
        {
            _tutorialCurrent = value;
        }
    }

    static public bool _pHelpOn
    {
        get
        {
            if (!_helpInit)
            {
                _helpInit = true;
				// Help is on only when the stored value is exactly 1. Because only this getter
				// sets _helpInit, a value assigned before the first read is replaced by the stored
				// one.
				_pGameDataFacade.ManageGameData(false, GameDataFacade.DATA_PARAM.HELP, ref GlobalDefines._globalDummyValue);
				_helpOn = ((int)GlobalDefines._globalDummyValue.getNumber () == 1);
            }
            return _helpOn;
        }
        set
        {
            _helpOn = value;
        }
    }

    static public bool _pBoostReady
    {
        get
        {
            return _boostReady;
        }
        set
        {
            _boostReady = value;
        }
    }

    static public bool _pRipPossible
    {
        get
        {
            return _ripPossible;
        }
        set
        {
            _ripPossible = value;
        }
    }

    static public bool _pBoostPressed
    {
        get
        {
            bool temp = _boostPressed;
            // Reading consumes the press: the flag clears even when boost was not ready, so a
            // press made before _pBoostReady is lost.
            _boostPressed = false;
            return temp && _pBoostReady;
        }
        set
        {
            _boostPressed = value;
        }
    }

    static public float _pRaceTime
    {
        get
        {
            return _raceTime;
        }
        set
        {
            _raceTime = value;
        }
    }

    static public bool _pChallengeDataSet
    {
        get
        {
            return _challengeDataSet;
        }
        set
        {
            _challengeDataSet = value;
        }
    }

    static public int _pUnlockedRoute
    {
        get
        {
            return _unlockedRoute;
        }
        set
        {
            _unlockedRoute = value;
        }
    }

    static public int _pCompletedStage
    {
        get
        {
            return _completedStage;
        }
        set
        {
            _completedStage = value;
        }
    }

    static public GlobalDefines.CHARACTERS _pUnlockedSpeedor
    {
        get
        {
            return _unlockedSpeedor;
        }
        set
        {
            _unlockedSpeedor = value;
        }
    }

    static public bool _pSpeedorUnlocked
    {
        get
        {
            // False after ResetGameData, which restores the NUM_CHARACTERS marker.
            return !(_pUnlockedSpeedor == GlobalDefines.CHARACTERS.NUM_CHARACTERS);
        }
    }
	
	static public bool _pReplayPressed
	{
		get
		{
			return _replayPressed;
		}
		set
		{
			_replayPressed = value;
		}
	}

    static public bool _pHudShown
    {
        get
        {
			bool temp = _hudShown;
			// One-shot like _pBoostPressed: the first read after it is set returns true, and later
			// reads return false.
			_hudShown = false;
			return temp;
        }
        set
        {
            _hudShown = value;
        }
    }

    static public bool _pShowReviewPrompt
    {
        get
        {
            // An accepted prompt from the save data overrides the session flag, which
            // ResetGameData sets to false.
            return (!_pHasAcceptedReviewPrompt && _showReviewPrompt);
        }
        set
        {
            _showReviewPrompt = value;
        }
    }
	
	// stored as a standalone value in the save file (parameter acceptedReviewPopup)
	static public bool _pHasAcceptedReviewPrompt
	{
		get
		{
			// Reads the save data on every access. A value above 0 means accepted, and a null
			// scratch value also counts as accepted.
			Facades<GameDataFacade>.Instance.ManageGameData(false, GameDataFacade.DATA_PARAM.EXTRA_DATA_FIRST, ref GlobalDefines._globalDummyValue);
			if (GlobalDefines._globalDummyValue != null)
			{
				return (GlobalDefines._globalDummyValue.getNumber() > 0);
			}
			return true;
		}
		set
		{
			// Only true is acted on: it stores 1 and saves the "extraData" section, while
			// assigning false does nothing.
			if (value == true)
			{
				GlobalDefines._globalDummyValue.setNumber(1);
				Facades<GameDataFacade>.Instance.ManageGameData(true, GameDataFacade.DATA_PARAM.EXTRA_DATA_FIRST, ref GlobalDefines._globalDummyValue);
				
				SaveDataFacade saveFacade = Facades<SaveDataFacade>.Instance;
				if (saveFacade != null)
				{
					saveFacade.Save("extraData");
				}
			}
		}
	}

    static public void ResetGameData()
    {
        // Clearing these flags makes the facade, route number, name, resident, times and finish
        // position reload on next read. Help, variable player character, race state, unlocked
        // route and completed stage keep their values.
        _gameDataFacadeInit = false;
        _routeNumInit = false;
        _routeNameInit = false;
        _routeResidentInit = false;
        _timeGoodInit = false;
        _timeBetterInit = false;
        _timeBestInit = false;
        _finishPosInit = false;
		_replayPressed = false;
        _showReviewPrompt = false;
		
		_tournamentNumInit = false;
		
        // Chi restarts at the start value, not zero.
        _chiCurrent = GlobalDefines._cStartChiValue;
		_chiCollected = 0;
        _chiGoldCollected = 0;
        _studsCurrent = 0;
		_chiPosWorld = Vector3.zero;
		_studPosWorld = Vector3.zero;

        _unlockedSpeedor = GlobalDefines.CHARACTERS.NUM_CHARACTERS;

	    _inChallengeZone = false;
    }

    static public Vector3 GetPickUpGoToPos(GlobalDefines.PICKUP_TYPE pickupType)
    {
        switch (pickupType)
        {
            case GlobalDefines.PICKUP_TYPE.CHI:
                {
                    return _pSuckPosChiWorld;
                }
            case GlobalDefines.PICKUP_TYPE.STUD:
                {
                    return _pSuckPosStudWorld;
                }
        }

        // DROPPED and INVALID pickups, and any other type, get Vector3.zero.
        return Vector3.zero;
    }

    static public bool ShouldShowTutorialScreen(GlobalDefines.TUTORIALS tutorialType)
    {
        // With help on, every tutorial is shown again; otherwise only those not yet marked in
        // _tutorialsDisplayed are.
        return (_pHelpOn || !_tutorialsDisplayed[(int)tutorialType]);
    }

    static public void ShowTutorialScreen(GlobalDefines.TUTORIALS tutorialType)
    {
        if (_pHelpOn || !_tutorialsDisplayed[(int)tutorialType])
        {
            // Stored before the flow link is followed, so it already holds the requested type when
            // the link is taken.
            _pCurrentTutorial = tutorialType;
            if (Facades<FlowFacade>.Instance != null)
            {
                Facades<FlowFacade>.Instance.FollowLink("Tutorial");
            }
        }
    }

    public static void setTournamentNum(int tNum)
    {
        _tournamentNum = tNum;
    }

    public struct ChallengeData
    {
        public GlobalDefines.CHALLENGES _type;
        public int _score;
        public int _numChiAwarded;
        public int _scoreMax;

    } // Struct
} // globalInGameData
