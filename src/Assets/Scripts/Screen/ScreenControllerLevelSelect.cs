/*
 * Drives the route select map. On each location change it reads which routes of the current
 * tournament are unlocked and how many stars each has earned. It makes the last unlocked route the
 * current one and shows the matching character, lock, name, highlight and star sprites. Route
 * buttons move the selection and set a target vertical offset, and OnUpdateInherited eases the map
 * toward that offset every frame. When the current route's star count reads zero, a delayed
 * sequence swaps its locked character for the unlocked one and then chains a gold chi effect into
 * an unlock effect.
 */
using UnityEngine;

//==================================================================
/// Screen controller for the level (route) select map
//==================================================================
public class ScreenControllerLevelSelect : ScreenController
{
    /// <summary>
    /// Pairs editor-assigned descriptions (the _Ed fields) for one route's button with runtime
    /// GUIObject fields that FindGuiObjects fills from them. The plain, _T1 and _T2 variants hold
    /// art for each tournament, but SetGuiElements switches only the plain and _T1 sets.
    /// </summary>
    [System.Serializable]
    public class RouteGuiElements
    {
        public GUIEd_Object              _charUnLocked_Ed            = null;
        public GUIEd_Object              _charLocked_Ed              = null;
        public GUIEd_Object              _charUnLocked_Ed_T1         = null;
        public GUIEd_Object              _charLocked_Ed_T1           = null;
        public GUIEd_Object              _charUnLocked_Ed_T2         = null;
        public GUIEd_Object              _charLocked_Ed_T2           = null;
        public GUIEd_Object              _charName_Ed                = null;
        public GUIEd_Object              _charName_Ed_T1             = null;
        public GUIEd_Object              _charName_Ed_T2             = null;
        public GUIEd_Object              _lockIcon_Ed                = null;
        public GUIEd_Object              _highlight_Ed               = null;
        /// <summary>
        /// One slot per star. Star j+1 is lit when the route's _starsEarned is at least j+1.
        /// </summary>
        public GUIEd_Object[]            _starsOn_Ed                 = new GUIEd_Object[_cNumStars]{null,null,null};
        public GUIEd_Object[]            _starsOff_Ed                = new GUIEd_Object[_cNumStars]{null,null,null};
                       
        internal GUIObject              _charUnLocked               = null;
        internal GUIObject              _charLocked                 = null;
        internal GUIObject              _charUnLocked_T1            = null;
        internal GUIObject              _charLocked_T1              = null;
        internal GUIObject              _charUnLocked_T2            = null;
        internal GUIObject              _charLocked_T2              = null;
        internal GUIObject              _charName                   = null;
        internal GUIObject              _charName_T1                = null;
        internal GUIObject              _charName_T2                = null;
        internal GUIObject              _lockIcon                   = null;
        internal GUIObject              _highlight                  = null;
        /// <summary>
        /// These are filled only while a slot is still null, so repeated FindGuiObjects calls keep
        /// the first lookup.
        /// </summary>
        internal GUIObject[]            _starsOn                    = new GUIObject[_cNumStars];
        internal GUIObject[]            _starsOff                   = new GUIObject[_cNumStars];
    }

    /// <summary>
    /// Per-route map data for one tournament. _yPercent is the map offset scrolled to when the
    /// route is selected, and _path is that route's drawn path, visible only while the route is
    /// current.
    /// </summary>
    [System.Serializable]
    public class RouteMapElements
    {
        public float                    _yPercent                   = 0.0f;
        public GUIEd_Object             _path_Ed                    = null;
        /// <summary>
        /// Refreshed by LookUpInitalData from saved data and left at zero for locked routes.
        /// </summary>
        internal int                   _starsEarned                = 0;
        /// <summary>
        /// Starts locked and only becomes unlocked when the saved route value reads exactly 1.
        /// </summary>
        internal bool                   _locked                     = true;
        internal GUIObject              _path                       = null;
    }

    [System.Serializable]
    public class RouteMapElementList
    {
        public GUIEd_Object             tournamentTitle             = null;
        /// <summary>
        /// The initializer lists six entries, so this only compiles while
        /// GlobalDefines._cNumberOfRoutes is six.
        /// </summary>
        public RouteMapElements[]       _maps                       = new RouteMapElements[GlobalDefines._cNumberOfRoutes]{null,null,null,null,null,null};
    }

    /// <summary>
    /// Indexed by GlobalInGameData._pTournamentNum. SetGuiElements shows the title at that index
    /// and hides the other, checking indices 0 and 1.
    /// </summary>
    public GUIEd_Object[]               TournamentNames             = new GUIEd_Object[3];
    /// <summary>
    /// One map per tournament. FindGuiObjects hides all of them, then shows only the current
    /// tournament's map.
    /// </summary>
    public GUIEd_Object[]               _map_Ed                     = null;
    public GUIEd_Object[]               _partnerSigns_Ed            = new GUIEd_Object[4]{ null, null, null, null };

    /// <summary>
    /// Indexed by zero-based route and shared by all tournaments; the tournament decides which art
    /// variant inside each entry is shown.
    /// </summary>
    public RouteGuiElements[]           _routeElements              = new RouteGuiElements[GlobalDefines._cNumberOfRoutes]{null, null, null, null, null, null};
    /// <summary>
    /// Each route has its own effect slot, but only the route in _currentEffectId is primed to
    /// play.
    /// </summary>
    public ScreenController.ElementFxData[]           _routeUnlockFx             = new ScreenController.ElementFxData[GlobalDefines._cNumberOfRoutes]{null, null, null, null, null, null};
    public ScreenController.ElementFxData[]           _routeGoldChiFx            = new ScreenController.ElementFxData[GlobalDefines._cNumberOfRoutes]{null, null, null, null, null, null};

    /// <summary>
    /// One entry per tournament, indexed by GlobalInGameData._pTournamentNum.
    /// </summary>
    public RouteMapElementList[]        _mapElements                = new RouteMapElementList[3];
    private GUIObject[]                 _partnerSigns               = new GUIObject[4]{null,null,null,null};
    
    /// <summary>
    /// Zero-based index of the selected route. It is saved one-based, as _currentRouteIndex+1.
    /// </summary>
    private int                         _currentRouteIndex          = 0;
    /// <summary>
    /// Route whose unlock sequence should play, or GlobalDefines._cInvalidInt when none should
    /// play.
    /// </summary>
    private int                         _currentEffectId            = 0;

    /// <summary>
    /// _actualYOffset moves toward _desiredYOffset at _cScrollSpeed per second. For example, going
    /// from 0.0 to 0.5 takes 0.5 / 0.25 = 2 seconds.
    /// </summary>
    private float                       _desiredYOffset             = 0.0f;
    private float                       _actualYOffset              = 0.0f;
    private const float                 _cScrollSpeed               = 0.25f;
    private const int                   _cNumStars                  = 3;

    private GUIObject                   _map                        = null;

    /// <summary>
    /// Seconds after a location change before the unlock sequence starts. _effectOnce makes the
    /// character swap and setupEffects run only once per visit.
    /// </summary>
    private const float                 _effectDelay                = 2.0f;
    private float                       _effectTimer                = 0.0f;
    private bool                        _effectOnce                 = false;

    /// <summary>
    /// Button handlers OnRoute1 to OnRoute6 map one-based buttons to zero-based route indices.
    /// </summary>
    public void OnRoute1()
    {
        OnRoute(0);
    }

    public void OnRoute2()
    {
        OnRoute(1);
    }

    public void OnRoute3()
    {
        OnRoute(2);
    }

    public void OnRoute4()
    {
        OnRoute(3);
    }

    public void OnRoute5()
    {
        OnRoute(4);
    }

    public void OnRoute6()
    {
        OnRoute(5);
    }

    //==================================================================
    // Protected Virtual Functions
    //==================================================================
    protected override void OnInitialiseInherited()
    {

    }

    //==================================================================
    protected override void OnScreenActivatedInherited()
    {

        // clear completed stage flag
        // tracking system
        GlobalInGameData._pCompletedStage               = 0;

        // Runs on every activation, but each lookup inside is skipped once its GUIObject has been
        // found.
        FindGuiObjects();
    }

    //==================================================================
    protected override void OnScreenDeactivatedInherited()
    {
    }

    //==================================================================
    protected override void OnLocationChangeInherited(string[] info)
    {
        // change music
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlayMusic("lavalthelion_01_Main menu", false);
        }

        // do achievements
        if ((_gameData!=null) && (!GlobalInGameData._hasLoadedAchis))
        {
            // The flag is set before the transfer, so loaded stat data is transferred only once
            // while the flag stays set.
            GlobalInGameData._hasLoadedAchis = true;
            _gameData.TransferLoadedStatData();
        }

        // LookUpInitalData must run first: SetGuiElements relies on the _locked,
        // _currentRouteIndex and _currentEffectId values it fills in.
        LookUpInitalData();
        clearEffects();
        SetGuiElements();
        // Resetting these lets the unlock sequence wait out the delay again and replay on each
        // visit.
        _effectOnce                                         = false;
        _effectTimer                                        = 0.0f;
    }

    //==================================================================
    protected override void OnUpdateInherited()
    {
        if (_desiredYOffset != _actualYOffset)
        {
            // MoveTowards never overshoots, so the offsets end exactly equal and the scrolling
            // branch stops. SetGuiElements(true) only refreshes paths, highlights, titles, map
            // offset and signs.
            _actualYOffset = Mathf.MoveTowards( _actualYOffset, _desiredYOffset, (_cScrollSpeed * Time.deltaTime) );
            SetGuiElements(true);
        }

        if(_currentEffectId!=GlobalDefines._cInvalidInt)
        {
            if (_effectTimer >= _effectDelay)
            {
                if (!_effectOnce)
                {
                    // Swaps the locked character for the unlocked one for tournaments 0 and 1.
                    // SetGuiElements kept this route showing as locked until now.
                    if (GlobalInGameData._pTournamentNum == 0)
                    {
                        _routeElements[_currentEffectId]._charLocked.visible                = false;
                        _routeElements[_currentEffectId]._charLocked_Ed.isVisible           = false;
                        _routeElements[_currentEffectId]._charUnLocked.visible              = true;
                        _routeElements[_currentEffectId]._charUnLocked_Ed.isVisible         = true;
                    }
                    else if (GlobalInGameData._pTournamentNum == 1)
                    {
                        _routeElements[_currentEffectId]._charLocked_T1.visible             = false;
                        _routeElements[_currentEffectId]._charLocked_Ed_T1.isVisible        = false;
                        _routeElements[_currentEffectId]._charUnLocked_T1.visible           = true;
                        _routeElements[_currentEffectId]._charUnLocked_Ed_T1.isVisible      = true;       
                    }
                    // setupEffects sets _effectOnce, so this swap block runs only on the first
                    // frame past the delay.
                    setupEffects();
                }
                // Called every frame once the delay has passed; each call advances the effect
                // chain at most one step.
                UpdateEffects();
            }
            else
            {
                // Accumulates frame time. At 60 fps, for example, about 120 frames pass before 2.0
                // seconds is reached.
                _effectTimer += Time.deltaTime;
            }
        }
    }

    //==================================================================
    private void UpdateEffects()
    {
        // Uses each effect's _dummyInt as a played flag. The first call plays gold chi with a
        // sound and marks it 1; later calls wait until gold chi reports not playing, then start
        // the unlock effect once. setupEffects primes only the current route's flags to 0.
        if( _currentEffectId == GlobalDefines._cInvalidInt ) return;

        if (_routeGoldChiFx[_currentEffectId] == null )                     return;
        if (_routeUnlockFx[_currentEffectId] == null)                       return;
     
        if (_routeGoldChiFx[_currentEffectId]._dummyInt != 1)
        {
            _routeGoldChiFx[_currentEffectId].Play();
            _routeGoldChiFx[_currentEffectId]._dummyInt = 1;
            SoundManager.Instance.PlayOneShot3DSound("Chi_Pickup", Vector3.zero);
        }
        else if (!_routeGoldChiFx[_currentEffectId]._pPlaying && (_routeUnlockFx[_currentEffectId]._dummyInt != 1) )
        {
            // Marking the unlock effect 1 leaves both branches false, so nothing replays on later
            // frames.
            _routeUnlockFx[_currentEffectId].Play();
            _routeUnlockFx[_currentEffectId]._dummyInt = 1;
        }
    }

    //==================================================================
    public void OnRacePressed()
    {
        if( _gameData == null )                                             return;

        SoundManager.Instance.PlayOneShot3DSound("Menu_Select_02", Vector3.zero);
        // SaveLevelData stores LASTROUTE with the tournament-local number. Both calls reuse
        // GlobalDefines._globalDummyValue, so each setNumber must directly precede its own
        // ManageGameData call.
        SaveLevelData();
        // Builds a global one-based route number. For example, tournament 1 and route index 2 with
        // six routes per tournament give 2+1+6 = 9.
        int offset = (GlobalInGameData._pTournamentNum * GlobalDefines._cNumberOfRoutes);
        GlobalDefines._globalDummyValue.setNumber( _currentRouteIndex+1+offset);                                               // load last route values
        _gameData.ManageGameData(true, GameDataFacade.DATA_PARAM.GENERAL_DATA_FIRST, ref GlobalDefines._globalDummyValue );
        
        if (Facades<GameDataFacade>.Instance != null)
        {
            // Load these tutorials to display on the next loading screen - user has not seen these yet
            Facades<GameDataFacade>.Instance.LoadTutorialsDisplayed();
        }

        if ( Facades<FlowFacade>.Instance != null )
        {
            Facades<FlowFacade>.Instance.FollowLink("Loading");
        }
    }

    public void OnPageLeave()
    {
        // Keeps the last selected route when leaving the page without racing.
        SaveLevelData();
    }

    //==================================================================
    // Private Functions
    //==================================================================
    private void OnRoute(int routeIndex)
    {
        int tourNum = GlobalInGameData._pTournamentNum;

        // Both arrays are checked because route GUI elements and map data are sized separately. A
        // bad index or null entry is logged and ignored.
        if( routeIndex >= _routeElements.Length || routeIndex >= _mapElements[tourNum]._maps.Length )
        {
            Debug.LogError("ScreenControllerLevelSelect::OnRoute - the route index passes in is not valid: " + routeIndex);
            return;
        }

        if( _routeElements[routeIndex] == null ||  _mapElements[tourNum]._maps[routeIndex] == null )
        {
            Debug.LogError("ScreenControllerLevelSelect::OnRoute - no map or route data for index passed: " + routeIndex);
            return;
        }

        // Locked routes are only logged; the selection and map offset stay unchanged.
        if( !_mapElements[tourNum]._maps[routeIndex]._locked )
        {
            Debug.Log("ScreenControllerLevelSelect::OnRoute - Selction of Route " + (routeIndex+1).ToString()+" ALLOWED");
            _currentRouteIndex          = routeIndex;
            _desiredYOffset             = _mapElements[tourNum]._maps[routeIndex]._yPercent;
            // The path and highlight switch at once, while the map only reaches _desiredYOffset
            // over the following frames.
            SetGuiElements(true);
        }
        else
        {
            Debug.Log("ScreenControllerLevelSelect::OnRoute - Selction of Route " + (routeIndex+1).ToString()+" DISALLOWED");
        }
    }

    //==================================================================
    private void SaveLevelData()
    {
        if( _gameData == null )                                             return;

        // Stored one-based and without the tournament offset, unlike the global number built in
        // OnRacePressed.
        GlobalDefines._globalDummyValue.setNumber( _currentRouteIndex+1 );                                               // load last route values
        _gameData.ManageGameData(true, GameDataFacade.DATA_PARAM.LASTROUTE, ref GlobalDefines._globalDummyValue );
    }

    //==================================================================
    private void SetMapOffset (float offset)
    {
        // Does nothing until FindGuiObjects has found the map. onChange("bounds") is sent even
        // when the offset was already equal.
        if( _map == null )                                                  return;
        if( _map.bounds.yoffset != offset )                                 { _map.bounds.yoffset = offset; } 
        _map.onChange("bounds");
    }

    //==================================================================
    private void LookUpInitalData()
    {
        if( _gameData == null )                                             return;
        
        int tourNum         = GlobalInGameData._pTournamentNum;
        int numRoutes       = _mapElements[tourNum]._maps.Length;
        // Save data uses global one-based route ids, for example route index 0 of tournament 1 is
        // id 1+6 = 7 with six routes.
        int tourOffset      = GlobalInGameData._pTournamentNum * GlobalDefines._cNumberOfRoutes;

        for( int i = 0; i < numRoutes; i++ )
        {
            //if route is null then cont
            if( _mapElements[tourNum]._maps[i] == null )                  continue;

            // get data. if route is not 1, then locked
            _gameData.ManageSavedRouteData( false, GameDataFacade.DATA_PARAM.SAVED_ROUTE_DATA_FIRST, ref GlobalDefines._globalDummyValue, (i+1+tourOffset) );
            // Only a saved value of exactly 1 unlocks the route; 0 or any other value keeps it
            // locked.
            _mapElements[tourNum]._maps[i]._locked          = (GlobalDefines._globalDummyValue.getNumber()==1)?false:true;
            _mapElements[tourNum]._maps[i]._starsEarned     = 0;

            // if the route is unlocked, look up the stars earned on it
            if( !_mapElements[tourNum]._maps[i]._locked )
            {
                // Overwritten for each unlocked route, so the last unlocked route wins. If no
                // route is unlocked, the previous index is kept.
                _currentRouteIndex = i;

                _gameData.ManageRouteData( false, GameDataFacade.DATA_PARAM.STARS_EARNED, ref GlobalDefines._globalDummyValue, (i+1+tourOffset) );
                _mapElements[tourNum]._maps[i]._starsEarned = (int)GlobalDefines._globalDummyValue.getNumber();
            }
        }

        if( _map != null && _mapElements[tourNum]._maps[_currentRouteIndex] != null )
        {
            _desiredYOffset = _mapElements[tourNum]._maps[_currentRouteIndex]._yPercent;
            // Starting from the map's current offset lets OnUpdateInherited scroll smoothly from
            // where the map actually is.
            _actualYOffset = _map.bounds.yoffset;
        }

        // do lookup for the unlock effect falg
        _gameData.ManageRouteData( false, GameDataFacade.DATA_PARAM.STARS_EARNED, ref GlobalDefines._globalDummyValue, (_currentRouteIndex+1+tourOffset) );
        // Reads the current route's star count as the unlock effect flag.
        int showFxState                         = (int)GlobalDefines._globalDummyValue.getNumber();

        // Any earned stars suppress the effect and clear GlobalInGameData._pUnlockedRoute. Zero
        // stars, such as on a route just unlocked, make that route the effect target.
        if (showFxState!=0)
        {
            _currentEffectId        = GlobalDefines._cInvalidInt;
            GlobalInGameData._pUnlockedRoute    = GlobalDefines._cInvalidInt;
        }
        else
        {
            _currentEffectId        = _currentRouteIndex;
        }
    }

    //==================================================================
    private void SetGuiElements(bool justMap=false)
    {
        // With justMap set, only paths, highlights, tournament titles, map offset and partner
        // signs are refreshed; the per-route character, lock, name and star state is skipped.
        int tourNum = GlobalInGameData._pTournamentNum;
        int count = _mapElements[tourNum]._maps.Length;
        for( int i=0; i < count; ++i )
        {
            if( _mapElements[tourNum]._maps[i] == null )          continue;
            _mapElements[tourNum]._maps[i]._path.visible  = ( i == _currentRouteIndex );

            if( _routeElements[i] != null && _routeElements[i]._highlight != null )
            {
                _routeElements[i]._highlight.visible    = ( i == _currentRouteIndex ) ;
            }
        }

        // Only indices 0 and 1 of TournamentNames are switched here.
        for( int i =0; i<2; ++i)
        {
            if( tourNum == i )
            {
                TournamentNames[i].isVisible            = true;
                TournamentNames[i].isActive             = true;
            }
            else
            {
                TournamentNames[i].isVisible            = false;
                TournamentNames[i].isActive             = false;
            }
        }

        // Applies the eased offset rather than the target, so scrolling is driven by
        // OnUpdateInherited.
        SetMapOffset (_actualYOffset);

        // hide all partner signs
        GUIObject partnerSignChild              = null;
        bool showLegoAddress                    = GlobalInGameData._pShowLegoAddress;
        // Each sign is deactivated and refreshed. The label is emptied and hidden only for signs
        // that still report active after Refresh, and only when the global address flag is off.
        foreach( GUIObject partnerSign in _partnerSigns ) 
        {
            if( partnerSign == null )                                       continue;
            partnerSign.active = false;
            partnerSign.Refresh(true);

            if( partnerSign.active && !showLegoAddress )
            {
                partnerSignChild              = null;
                partnerSignChild              = partnerSign.tryGetChild("label") as GUIObject;
                if( partnerSignChild != null )
                {
                    partnerSignChild.guiText        = string.Empty;
                    partnerSignChild.active         = false;
                    partnerSignChild.Refresh(true);
                }
            }
        }

        if( justMap )                                                       return;

        count = _routeElements.Length;
        for( int i=0; i < count; ++i )
        {
            if( _routeElements[i] == null )                                 continue;
            if( _mapElements[tourNum]._maps[i] == null )                    continue;

            // set character status
            if( _routeElements[i]._charLocked != null )
            {
                if (tourNum == 0)
                {
                    _routeElements[i]._charLocked_T1.visible    = false;
                    _routeElements[i]._charLocked_Ed_T1.isVisible = false;

                    // The effect route is forced to show its locked character, so the delayed swap
                    // in OnUpdateInherited can reveal the unlocked one.
                    if (i != _currentEffectId)
                    {
                        _routeElements[i]._charLocked.visible       = _mapElements[tourNum]._maps[i]._locked;
                        _routeElements[i]._charLocked_Ed.isVisible  = _mapElements[tourNum]._maps[i]._locked;
                    }
                    else
                    {
                        _routeElements[i]._charLocked.visible       = true;
                        _routeElements[i]._charLocked_Ed.isVisible  = true;
                    }

                }
                else if (tourNum == 1)
                {
                    // Tournament 1 hides the plain art and drives the _T1 set with the same rules.
                    _routeElements[i]._charLocked.visible       = false;
                    _routeElements[i]._charLocked_Ed.isVisible  = false;
                    if (i != _currentEffectId)
                    {
                        _routeElements[i]._charLocked_T1.visible = _mapElements[tourNum]._maps[i]._locked;
                        _routeElements[i]._charLocked_Ed_T1.isVisible = _mapElements[tourNum]._maps[i]._locked;
                    }
                    else
                    {
                        _routeElements[i]._charLocked_T1.visible = true;
                        _routeElements[i]._charLocked_Ed_T1.isVisible = true;
                    }
                 }
            }

            // also hide lock icon if character is blasted out
            if( _routeElements[i]._lockIcon != null )
            {
                // The lock icon follows _locked directly and ignores the pending effect.
                _routeElements[i]._lockIcon.visible         = _mapElements[tourNum]._maps[i]._locked;
            }

            // and unlocked character
            if( _routeElements[i]._charUnLocked != null )
            {
                if (tourNum == 0)
                {
                    // The unlocked character of the effect route stays hidden until the swap in
                    // OnUpdateInherited.
                    if (i != _currentEffectId)
                    {
                        _routeElements[i]._charUnLocked.visible         = !_mapElements[tourNum]._maps[i]._locked;
                        _routeElements[i]._charUnLocked_Ed.isVisible    = !_mapElements[tourNum]._maps[i]._locked;
                    }
                    else
                    {
                        _routeElements[i]._charUnLocked.visible         = false;
                        _routeElements[i]._charUnLocked_Ed.isVisible    = false;
                    }

                    _routeElements[i]._charUnLocked_T1.visible      = false;
                    _routeElements[i]._charUnLocked_Ed_T1.isVisible = false;
                }
                else if (tourNum == 1)
                {
                    _routeElements[i]._charUnLocked.visible = false;
                    _routeElements[i]._charUnLocked_Ed.isVisible = false;
                    if (i != _currentEffectId)
                    {
                        _routeElements[i]._charUnLocked_T1.visible = !_mapElements[tourNum]._maps[i]._locked;
                        _routeElements[i]._charUnLocked_Ed_T1.isVisible = !_mapElements[tourNum]._maps[i]._locked;
                    }
                    else
                    {
                        _routeElements[i]._charUnLocked_T1.visible = false;
                        _routeElements[i]._charUnLocked_Ed_T1.isVisible = false;
                    }
                } 
            }


            // Name labels switch both visibility and activity to the current tournament's variant.
            if (tourNum == 0)
            {
                _routeElements[i]._charName_T1.visible          = false;
                _routeElements[i]._charName_Ed_T1.isVisible     = false;
                _routeElements[i]._charName_Ed_T1.isActive      = false;
                _routeElements[i]._charName.visible             = true;
                _routeElements[i]._charName_Ed.isVisible        = true;
                _routeElements[i]._charName_Ed.isActive         = true;
            }
            else if (tourNum == 1)
            {
                _routeElements[i]._charName.visible             = false;
                _routeElements[i]._charName_Ed.isVisible        = false;
                _routeElements[i]._charName_Ed.isActive         = false;
                _routeElements[i]._charName_T1.visible          = true;
                _routeElements[i]._charName_Ed_T1.isVisible     = true;
                _routeElements[i]._charName_Ed_T1.isActive      = true;
            }

            // highlight the selection
            if( _routeElements[i]._highlight != null )
            {
                _routeElements[i]._highlight.visible    = ( i == _currentRouteIndex ) ;
            }

            // then the stars
            int loopMax = _routeElements[i]._starsOn.Length;
            for( int j=0; j < loopMax; ++j )
            {
                if( _routeElements[i]._starsOn[j] == null )                 continue;
                // For example, with 2 stars earned, stars 1 and 2 are lit and star 3 is not.
                _routeElements[i]._starsOn[j].visible       = ( _mapElements[tourNum]._maps[i]._starsEarned >= (j+1) );
            }

            loopMax = _routeElements[i]._starsOff.Length;
            for( int k=0; k < loopMax; ++k )
            {
                if( _routeElements[i]._starsOff[k] == null )                 continue;
                // The exact complement of the lit stars, so star 3 shows its off image when 2
                // stars are earned.
                _routeElements[i]._starsOff[k].visible       = ( _mapElements[tourNum]._maps[i]._starsEarned < k+1 );
            }
        }
    }

    //==================================================================
    void FindGuiObjects()
    {
        //==============================================================
        // note this function only needs to be run once (but it works 
        // so doesnt matter about the checks and multiple runs through
        // this function)
        int tourNum = 0;
        // Hides every tournament map and its route paths' editor objects. tourNum counts positions
        // in _map_Ed and indexes _mapElements with the same number.
        foreach (GUIEd_Object m in _map_Ed)
        {
            if (m != null)
            {
                m.isVisible = false;
                int numRoutes = GlobalDefines._cNumberOfRoutes;

                for (int i = 0; i < numRoutes; ++i)
                {
                    _mapElements[tourNum]._maps[i]._path_Ed.isVisible = false;
                }
            }
            tourNum++;
        }

        tourNum = GlobalInGameData._pTournamentNum;

        // Only the current tournament's map is looked up and shown; SetMapOffset works on this
        // object.
        FindSingleGuiObject(ref _map_Ed[tourNum], ref _map);
        _map_Ed[tourNum].isVisible = true;
        _map.visible = true;

        // find route elements
        foreach (RouteGuiElements routeElement in _routeElements) 
        {
            if( routeElement == null )                                      continue;
            // The _T1 lookups happen only together with the plain ones, so they are skipped once
            // the plain object has been found.
            if( routeElement._charLocked == null  )
            {
                FindSingleGuiObject( ref routeElement._charLocked_Ed, ref routeElement._charLocked );
                FindSingleGuiObject(ref routeElement._charLocked_Ed_T1, ref routeElement._charLocked_T1);
            }

            if( routeElement._charUnLocked == null )
            {
                FindSingleGuiObject( ref routeElement._charUnLocked_Ed, ref routeElement._charUnLocked );
                FindSingleGuiObject(ref routeElement._charUnLocked_Ed_T1, ref routeElement._charUnLocked_T1);
            }

            if( routeElement._charName == null )
            {
                FindSingleGuiObject( ref routeElement._charName_Ed, ref routeElement._charName );
                FindSingleGuiObject(ref routeElement._charName_Ed_T1, ref routeElement._charName_T1);
            }

            if( routeElement._lockIcon == null )
            {
                FindSingleGuiObject( ref routeElement._lockIcon_Ed, ref routeElement._lockIcon );
            } 

            if( routeElement._highlight == null )
            {
                FindSingleGuiObject( ref routeElement._highlight_Ed, ref routeElement._highlight );
            }

            int loopMax = routeElement._starsOn.Length;
            for( int j=0; j < loopMax; ++j )
            {
                if( routeElement._starsOn[j] == null )
                {
                    FindSingleGuiObject( ref routeElement._starsOn_Ed[j], ref routeElement._starsOn[j] );
                }
            }

            loopMax = routeElement._starsOff.Length;
            for( int k=0; k < loopMax; ++k )
            {
                if( routeElement._starsOff[k] == null )
                {
                    FindSingleGuiObject( ref routeElement._starsOff_Ed[k], ref routeElement._starsOff[k] );
                }
            }
        }

        int tournNum = GlobalInGameData._pTournamentNum;
        // Paths are looked up only for the current tournament and start hidden until
        // SetGuiElements shows the selected one.
        foreach (RouteMapElements mapElement in _mapElements[tournNum]._maps)
        {
            if( mapElement == null )                                        continue;
            if (mapElement._path == null)
            {
                FindSingleGuiObject( ref mapElement._path_Ed, ref mapElement._path );
                mapElement._path.visible = false;
            }
        }

        // Effect elements are looked up here, before setupEffects and clearEffects check _element
        // for null.
        foreach (ElementFxData _fxData in _routeGoldChiFx)
        {
            if (_fxData != null && _fxData._element == null)
            {
                FindSingleGuiObject(ref _fxData._element_Ed, ref _fxData._element);
            }
        }

        foreach (ElementFxData _fxData in _routeUnlockFx)
        {
            if (_fxData != null && _fxData._element == null)
            {
                FindSingleGuiObject(ref _fxData._element_Ed, ref _fxData._element);
            }
        }

        // find partner signs
        int loopCount = _partnerSigns_Ed.Length;
        // _partnerSigns has four slots, so this loop relies on _partnerSigns_Ed having at most
        // four entries.
        for( int i=0; i < loopCount; ++i )
        {
            if( _partnerSigns[i] == null )
            {
                FindSingleGuiObject( ref _partnerSigns_Ed[i], ref _partnerSigns[i] );
            }
        }
        //==============================================================
    }

    //==================================================================
    private void setupEffects()
    {
        // Primes every route: the current effect route gets alpha 1 and flag 0 so UpdateEffects
        // will play it, and every other route gets alpha 0 and flag 1. All effects are stopped
        // first. The unlock effect is touched only when that route's gold chi entry is complete.
        for (int i = 0; i < GlobalDefines._cNumberOfRoutes; i++)
        {
            if (_routeGoldChiFx[i] != null)
            {
                if (_routeGoldChiFx[i]._element != null)
                {
                    if (_routeGoldChiFx[i]._element_Ed != null)
                    {
                        if (i != _currentEffectId)
                        {
                            _routeGoldChiFx[i]._pAlpha              = 0.0f;
                            _routeGoldChiFx[i]._dummyInt            = 1;
                        }
                        else
                        {
                            _routeGoldChiFx[i]._pAlpha              = 1.0f;
                            _routeGoldChiFx[i]._dummyInt            = 0;
                        }
                        _routeGoldChiFx[i].Stop();

                        if (_routeUnlockFx[i] != null)
                        {
                            if (_routeUnlockFx[i]._element != null)
                            {
                                if (_routeUnlockFx[i]._element_Ed != null)
                                {
                                    if (i != _currentEffectId)
                                    {
                                        _routeUnlockFx[i]._pAlpha = 0.0f;
                                        _routeUnlockFx[i]._dummyInt = 1;
                                    }
                                    else
                                    {
                                        _routeUnlockFx[i]._pAlpha = 1.0f;
                                        _routeUnlockFx[i]._dummyInt = 0;
                                    }
                                    _routeUnlockFx[i].Stop();
                                }
                            }
                        }
                    }
                }
            }
        }
        // Stops OnUpdateInherited from repeating the swap and setup on later frames.
        _effectOnce = true;
    }

    //==================================================================
    private void clearEffects()
    {
        // Hides and stops every complete effect and marks it played, so UpdateEffects plays
        // nothing until setupEffects primes a route.
        for (int i = 0; i < GlobalDefines._cNumberOfRoutes; i++)
        {
            if (_routeGoldChiFx[i] != null)
            {
                if (_routeGoldChiFx[i]._element != null)
                {
                    if (_routeGoldChiFx[i]._element_Ed != null)
                    {
                        _routeGoldChiFx[i]._pAlpha                  = 0.0f;
                        _routeGoldChiFx[i]._dummyInt                = 1;
                        _routeGoldChiFx[i].Stop();

                        if (_routeUnlockFx[i] != null)
                        {
                            if (_routeUnlockFx[i]._element != null)
                            {
                                if (_routeUnlockFx[i]._element_Ed != null)
                                {
                                    _routeUnlockFx[i]._pAlpha               = 0.0f;
                                    _routeUnlockFx[i]._dummyInt             = 1;
                                    _routeUnlockFx[i].Stop();
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
