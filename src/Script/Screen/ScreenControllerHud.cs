/*
 * Drives the in-race HUD each frame from values in GlobalInGameData: the race timer, the throttle
 * fill, two progress pointers, the rip cord gauge, the chi and stud counters, a sliding challenge
 * panel and several effect elements. On activation it resolves its GUI objects, either by name or
 * from editor-assigned GUIEd_Object fields. While the screen is visible, OnUpdateInherited then
 * calls the Update helpers in a fixed order. The two pointer helpers leave raw offsets in shared
 * fields that UpdatePosIndicatorBoth separates and applies. FixedUpdate works the other way: it
 * projects the stud and chi icon centres into world space and stores them back in
 * GlobalInGameData.
 */
using UnityEngine;
using System.Globalization;

/// <summary>
/// This class drives the elements of the in-race HUD
/// </summary>
public class ScreenControllerHud : ScreenController
{
    /// <summary>
    /// Distance in front of the vehicle camera at which FixedUpdate projects the icon centres into
    /// the world.
    /// </summary>
    private const    float      _cStudZ                    = 1.0f;
    /// <summary>
    /// Length of the reward countdown once the player leaves the challenge zone; it is also the
    /// divisor for the chi mover's lerp and the flash phase.
    /// </summary>
    private const    float      _cChallengeDisplayTime     = 3.0f; // seconds
    private const    float      _cChallengeInfoFadeTime    = 0.5f; // seconds
    private const    float      _cStudInfoFadeTime         = 0.4f; // seconds
    /// <summary>
    /// Multiplies elapsed countdown seconds inside Mathf.Cos, which takes radians, so one flash
    /// cycle lasts about 1.05 s.
    /// </summary>
    private const    float      _cChallengeInfoFlashRate   = 6f;
    /// <summary>
    /// Horizontal offset of the challenge backdrop while it is hidden; BOX_IN slides it to the max
    /// value, 0.265 further on.
    /// </summary>
    private const    float      _cChallengeInfoOffsetMin   = -0.25f;
    private const    float      _cChallengeInfoOffsetMax   = 0.015f;
    /// <summary>
    /// A pointer that lags the other by more than this fraction of the other's offset is pulled up;
    /// with theirs at 0.5, ours is held at no less than 0.4.
    /// </summary>
    private const    float      _cMaxPosIndicatorAhead     = 0.2f;
    /// <summary>
    /// The boost hint plays only while the rip cord proportion is at or below this value and chi is
    /// above zero.
    /// </summary>
    private const    float      _cBoostHintPlayProp        = 0.15f;
    /// <summary>
    /// Alpha change per second, so a full fade in or out takes 0.75 s.
    /// </summary>
    private const    float      _cBoostHintFadeRate        = 1f / 0.75f;
    /// <summary>
    /// Below this throttle value the rip wheel effect is stopped and zeroed.
    /// </summary>
    private const    float      _cRipWheelFxMin            = 0.1f;
    /// <summary>
    /// The rip wheel effect is replayed only after the throttle has moved by at least this much
    /// since the last Play.
    /// </summary>
    private const    float      _cRipWheelFxSpeedStep      = 0.1f;
    private const    float      _cChiBallFadeRate          = 1f / 0.75f;

    public GUIEd_Object _imageStud_Ed                       = null;
    public GUIEd_Object _challengeBackDrop_Ed               = null;
    public GUIEd_Object _challengeChiText_Ed                = null;
    public GUIEd_Object _challengeResultText_Ed             = null;
    public GUIEd_Object _timerText_Ed                       = null;
    public GUIEd_Object _textStuds_Ed                       = null;
    public GUIEd_Object chiNumber                           = null;
    public GUIEd_Object _position1_Ed                       = null;
    public GUIEd_Object _position2_Ed                       = null;
    public GUIEd_Object _chiMover_Ed                        = null;
    public GUIEd_Object _chiMoverEndPos_Ed                  = null;
    public ScreenController.ElementFxData _boostHintFx      = null;
    public ScreenController.ElementFxData _ripWheelFx       = null;
    public ScreenController.ElementFxData _chiBallFx        = null;
    public ScreenController.ElementFxData _chiUseFx         = null;


    /// <summary>
    /// Editor references, one per challenge type; each slot pairs by index with _challengeIcons,
    /// and that index is compared with the challenge type.
    /// </summary>
    public GUIEd_Object[]           _challengeIcons_Ed      = new GUIEd_Object[6] { null, null, null, null, null, null };

    /// <summary>
    /// Element names searched for on the HUD screen by FindGuiObjects.
    /// </summary>
    private readonly string         _cImageElementNameChi           = "SpeedGauge_";
    private readonly string         _cImageElementNamePosParent     = "posIndicator";
    private readonly string         _cImageElementNamePosUs         = "OurPos";
    private readonly string         _cImageElementNamePosThem       = "ThierPos";
    private readonly string         _cImageElementNameRipParent     = "RipArea";
    private readonly string         _cImageElementNameRipBase       = "RipCordBase";
    
    /// <summary>
    /// Runtime objects filled in by FindGuiObjects; any still null is looked up again on the next
    /// activation.
    /// </summary>
    GUIObject                       _autoThrottleBar                = null;
    GUIObject                       _challengeBackDrop              = null;
    GUIObject                       _challengeChiText               = null;
    GUIObject                       _challengeResultText            = null;
    GUIObject                      _timerText                      = null;


    GUIObject[]                     _challengeIcons                 = new GUIObject[6] { null, null, null, null, null, null };
    GUIObject                       _imageStud                      = null;
    GUIObject                       _imageChi                       = null;
    GUIObject                       _posIndicatorParent             = null;
    GUIObject                       _posIndicatorUs                 = null;
    GUIObject                       _posIndicatorThem               = null;
    GUIObject                       _ripCordParent                  = null;
    GUIObject                       _ripCordBase                    = null;
    GUIObject                       _textStuds                      = null;
    GUIObject                       _position1                      = null;
    GUIObject                       _position2                      = null;

    /// <summary>
    /// World positions between which the chi mover slides during a reward; only x and y are used.
    /// </summary>
    Vector3           _chiMoverInitialPos               = new Vector3(0, 0, 0);
    Vector3           _chiMoverEndPos                   = new Vector3(0, 0, 0);

    public bool       _hudDebugRendering                = true;
    
    /// <summary>
    /// Seconds value last written to the timer; -1 forces the next UpdateTimer to redraw.
    /// </summary>
    private int                     _prevSeconds                    = 0;
    /// <summary>
    /// Chi count last written to chiNumber, so the text is only rewritten when the count changes.
    /// </summary>
    private int                     _chiDisplay                     = -1;
    /// <summary>
    /// Vehicle position with y zeroed, so progress is measured on the ground plane.
    /// </summary>
    Vector3                         _flatPos                        = Vector3.zero;

    /// <summary>
    /// Pointer travel as fractions of the parent's width, set once the parent is found.
    /// </summary>
    private float                   _posIndicatorBaseX              = 0f;
    private float                   _posIndicatorRange              = 0f;
    /// <summary>
    /// Squared start-to-finish distance, captured every frame until the race starts.
    /// </summary>
    private float                   _raceDistSqrd                   = 0f;
    /// <summary>
    /// Rip cord travel as fractions of the parent's height.
    /// </summary>
    private float                   _ripBaseY                       = 0f;
    private float                   _ripRange                       = 0f;

    private Vector3                 _posWorldStud                   = new Vector3();
    private Vector3                 _posWorldChi                    = new Vector3();

    /// <summary>
    /// Counts down from the display time to zero during CHI_ON.
    /// </summary>
    private float                   _challengeRewardCountDown       = 0f;
    /// <summary>
    /// Icon alpha in every state except CHI_ON.
    /// </summary>
    private float                   _challengeInfoAlpha             = 0f;
    private float                   _flashInfoAlpha                 = 0f;
    /// <summary>
    /// Current horizontal offset of the challenge backdrop.
    /// </summary>
    private float                   _challengeInfoOffsetH           = 0f;

    /// <summary>
    /// Latch that limits the HUD_Chi sound to one play per challenge display; it is cleared
    /// whenever the state machine sits in its default branch.
    /// </summary>
    private bool                    _chi_UI_SFX                     = false;
    
    FADE_STATE                      _fadeState                      = FADE_STATE.NONE;



    /// <summary>
    /// The switch in UpdateChallengeInfo has cases only for BOX_IN, CHI_ON and BOX_OUT; every other
    /// value, CHI_IN and CHI_OUT included, goes to its default branch, as NONE does.
    /// </summary>
    private enum                    FADE_STATE
    {
        BOX_IN,
        CHI_IN,
        CHI_ON,
        CHI_OUT,
        BOX_OUT,
        NONE
    }

    /// <summary>
    /// Finish position with y zeroed, recorded until the race starts.
    /// </summary>
    Vector3         _finishPos              = Vector3.zero;

    /// <summary>
    /// Raw pointer offsets from the Us and Them helpers, adjusted afterwards by
    /// UpdatePosIndicatorBoth.
    /// </summary>
    float       _ourIndicatorOffset             = 0f;
    float       _thierPosIndicatorOffset        = 0f;

    /// <summary>
    /// Resolves GUI objects, hides both position labels until UpdatePosIndicatorBoth picks one,
    /// parks the challenge panel in its hidden state and syncs the chi counter.
    /// </summary>
    protected override void OnScreenActivatedInherited()
    {
        FindGuiObjects();

        if(_position1 != null)
        {
            _position1.active = false;
        }

        if(_position2 != null)
        {
            _position2.active = false;
        }

        _challengeInfoAlpha = 0f;
        _fadeState          = FADE_STATE.NONE;
        _challengeRewardCountDown = 0f;
        _challengeInfoOffsetH = _cChallengeInfoOffsetMin;

        // Seeding _chiDisplay here keeps UpdatePickUpNumbers from rewriting the text until the
        // count actually changes.
        _chiDisplay = GlobalInGameData._pChiCurrent;
        if (chiNumber != null)
        {
            chiNumber.textid = _chiDisplay.ToString();
        }

        if(VehicleRipCordController.Instance != null)
        {
            VehicleRipCordController.Instance.initialise();
        }
    }


    Camera      _vehicleCamera = null;


    /// <summary>
    /// Runs before anything else is drawn each fixed step, and returns early while the HUD is
    /// hidden or no vehicle exists.
    /// </summary>
    void FixedUpdate()
    {
        if (!CheckFlag(SCREENFLAG.IsVisible))
            return;

        if (VehicleEngine.Instance == null)
            return;

        // Fetched on every fixed step, so whichever camera is currently under the vehicle is used.
        _vehicleCamera = VehicleEngine.Instance.gameObject.GetComponentInChildren<Camera>();
        if(_vehicleCamera != null)
        { 
            if(_imageStud != null)
            {
                // Y is flipped with Screen.height because ScreenToWorldPoint takes screen
                // coordinates with a bottom-left origin; z sets the depth in front of the camera.
                _posWorldStud.Set(_imageStud.screenBounds.center.x, Screen.height - _imageStud.screenBounds.center.y, _cStudZ);
                _posWorldStud = _vehicleCamera.ScreenToWorldPoint(_posWorldStud);
            }

            // Written even when _imageStud is missing, in which case the last computed position,
            // or zero, is published.
            GlobalInGameData._pSuckPosStudWorld = _posWorldStud;

            if(_imageChi != null)
            {
                _posWorldChi.Set(_imageChi.screenBounds.center.x, Screen.height - _imageChi.screenBounds.center.y, _cStudZ);
                _posWorldChi = _vehicleCamera.ScreenToWorldPoint(_posWorldChi);
            }

            GlobalInGameData._pSuckPosChiWorld = _posWorldChi;
        }
    }


    /// <summary>
    /// UpdatePosIndicatorUs and UpdatePosIndicatorThem must run before UpdatePosIndicatorBoth,
    /// which reads and rewrites their results.
    /// </summary>
    protected override void OnUpdateInherited()
    {
        if (!CheckFlag(SCREENFLAG.IsVisible))
            return;

        GlobalInGameData._pHudShown = true;

        UpdateThrottleBar();
        UpdateTimer();
        UpdatePosIndicatorUs();
        UpdatePosIndicatorThem();
        UpdatePosIndicatorBoth();
        UpdateRipChord();
        UpdatePickUpNumbers();
        UpdateChallengeInfo();

        UpdateBoostFx();
        UpdateRipWheelFx();
        UpdateChiBallFx();
        UpdateChiUseFx();
    }

    /// <summary>
    /// Splits race time into mm:ss, for example 125.7 s gives 2 and 5, shown as "02:05"; the text
    /// is rebuilt only when the seconds value changes.
    /// </summary>
    void UpdateTimer()
    {
        if (_timerText == null)
        {
            return;
        }

        int mins = (int)Mathf.Floor(GlobalInGameData._pRaceTime / 60f);
        int secs = (int)Mathf.Floor(GlobalInGameData._pRaceTime - mins * 60f);
        
        if (secs != _prevSeconds)
        {
            string timeString = mins.ToString("D2") + ":";
            timeString += secs.ToString("D2");
            _timerText.guiText = timeString;
        }

        _prevSeconds = secs;
    }

    /// <summary>
    /// Feeds the throttle value into the material's _Cutoff property, so the alpha-test threshold
    /// of the gauge fill follows the throttle every frame.
    /// </summary>
    void UpdateThrottleBar()
    {
        if (_autoThrottleBar == null)
        {
            return;
        }
        _autoThrottleBar.imageData._imageGameObject.renderer.material.SetFloat("_Cutoff", GlobalInGameData._pAutoThrottlePercent);
    }

    /// <summary>
    /// Before the start it records the finish point and the squared race length; afterwards
    /// progress is 1 minus the squared-distance ratio, so being halfway by distance gives 0.75.
    /// </summary>
    void UpdatePosIndicatorUs()
    {
        if (VehicleEngine.Instance == null)
        {
            return;
        }

        float prop = 0f;
        _flatPos = VehicleEngine.Instance.transform.position;
        _flatPos.y = 0f;
        if (GlobalInGameData._pRaceStarted)
        {
            float dist = (_finishPos - _flatPos).sqrMagnitude;
            prop = 1 - dist / _raceDistSqrd;
        }
        else
        {
            _finishPos = GlobalInGameData._pFinishPos;
            _finishPos.y = 0;
            _raceDistSqrd = (_flatPos - _finishPos).sqrMagnitude;
        }
        // Maps progress onto the bar and clamps it, so overshoot or a start behind the line stays
        // inside the bar.
        _ourIndicatorOffset = Mathf.Clamp(_posIndicatorBaseX + _posIndicatorRange * prop, _posIndicatorBaseX, _posIndicatorBaseX + _posIndicatorRange);

        // account for ease of touch base size
        _ourIndicatorOffset = Mathf.Max(_posIndicatorUs.bounds.xoffset, _ourIndicatorOffset);
    }

    /// <summary>
    /// Their pointer moves on a time basis: progress is race time divided by _pTimeGood, so 30 s
    /// against a 60 s target places it halfway; it stays at 0 before the start.
    /// </summary>
    void UpdatePosIndicatorThem()
    {
        if (VehicleEngine.Instance == null)
        {
            return;
        }

        float prop = 0f;
        if (GlobalInGameData._pRaceStarted)
        {
            prop = GlobalInGameData._pRaceTime / GlobalInGameData._pTimeGood;
        }
        _thierPosIndicatorOffset = Mathf.Clamp(_posIndicatorBaseX + _posIndicatorRange * prop, _posIndicatorBaseX, _posIndicatorBaseX + _posIndicatorRange);
    }

    /// <summary>
    /// Only one pointer is pulled up per frame because of the else-if; for example theirs at 0.5
    /// and ours at 0.3 sets ours to 0.4.
    /// </summary>
    void UpdatePosIndicatorBoth()
    {
        // adjust pointers so we don't get indicator overlap
        if (_ourIndicatorOffset <= _thierPosIndicatorOffset - _cMaxPosIndicatorAhead * _thierPosIndicatorOffset)
        {
            _ourIndicatorOffset = _thierPosIndicatorOffset - _cMaxPosIndicatorAhead * _thierPosIndicatorOffset;
            _ourIndicatorOffset = Mathf.Clamp01(_ourIndicatorOffset);
        }
        else if (_thierPosIndicatorOffset <= _ourIndicatorOffset - _cMaxPosIndicatorAhead * _ourIndicatorOffset)
        {
            _thierPosIndicatorOffset = _ourIndicatorOffset - _cMaxPosIndicatorAhead * _ourIndicatorOffset;
            _thierPosIndicatorOffset = Mathf.Clamp01(_thierPosIndicatorOffset);
        }

        if (_posIndicatorUs != null)
        {
            _posIndicatorUs.bounds.xoffset = _ourIndicatorOffset;

            // if we are behind, make the pointer flash as it goes away
            if(_ourIndicatorOffset < _thierPosIndicatorOffset)
            { 
                // Alpha oscillates between 0 and 1 about 1.6 times per second.
                _posIndicatorUs.alphaInShader = (Mathf.Sin(Time.time * 10) + 1) / 2;
            }
            else
            {
                _posIndicatorUs.alphaInShader = 1.0f;
            }
        }

        if (_posIndicatorThem != null)
        {
            // Their pointer is drawn shifted left by 0.007 of the bar.
            _posIndicatorThem.bounds.xoffset = _thierPosIndicatorOffset - 7e-3f;
        }

        // Position1 is shown while we are level or ahead, position2 while we are behind.
        if(_ourIndicatorOffset < _thierPosIndicatorOffset)
        {
            if(_position1 != null)
            {
                _position1.active = false;
            }
            if(_position2 != null)
            {
                _position2.active = true;
            }
        }
        else
        {
            if(_position1 != null)
            {
                _position1.active = true;
            }
            if(_position2 != null)
            {
                _position2.active = false;
            }
        }
    }

    /// <summary>
    /// Moves the rip cord base up by the rip cord proportion; the range is 1 minus the base's
    /// height, so it stays within its parent.
    /// </summary>
    void UpdateRipChord()
    {
        if (_ripCordBase == null)
        {
            return;
        }

        if (VehicleEngine.Instance == null)
        {
            return;
        }

        float prop = GlobalInGameData._pRipCordProportion;
        _ripCordBase.bounds.yoffset = Mathf.Clamp(_ripBaseY + _ripRange * prop, _ripBaseY, _ripBaseY + _ripRange);
    }

    /// <summary>
    /// Challenge panel state machine: NONE, then BOX_IN (slide in), CHI_ON (countdown and
    /// flashing), then BOX_OUT (slide out) and back to NONE.
    /// </summary>
    void UpdateChallengeInfo()
    {
        // The panel text is refreshed every frame while the panel is anywhere but NONE.
        if (_fadeState != FADE_STATE.NONE)
        {
            if(_challengeChiText != null)
            { 
                _challengeChiText.guiText = GlobalInGameData._challengeData._numChiAwarded.ToString();
            }
            if(_challengeResultText != null)
            { 
                _challengeResultText.guiText = GlobalInGameData._challengeData._score.ToString() + " / " + GlobalInGameData._challengeData._scoreMax.ToString();
            }
        }

        switch (_fadeState)
        {
            case FADE_STATE.BOX_IN:
                {
                    // The step is scaled by deltaTime so the 0.265 slide always takes 0.5 s,
                    // whatever the frame rate.
                    _challengeInfoOffsetH += ((_cChallengeInfoOffsetMax - _cChallengeInfoOffsetMin) * (Time.deltaTime / _cChallengeInfoFadeTime));
                    _challengeInfoOffsetH = Mathf.Clamp(_challengeInfoOffsetH, _cChallengeInfoOffsetMin, _cChallengeInfoOffsetMax);

                        // On arrival the chi mover is snapped back to its start x and y, so each
                        // reward animates from the beginning.
                        if (_challengeInfoOffsetH >= _cChallengeInfoOffsetMax)
                        {
			    if (_chiMover_Ed != null)
                            {
			        var _moverPos = _chiMover_Ed.transform.position;
			        _moverPos.x = _chiMoverInitialPos.x;
			        _moverPos.y = _chiMoverInitialPos.y;
			        _chiMover_Ed.transform.position = _moverPos;
			    }


                            _challengeInfoOffsetH = _cChallengeInfoOffsetMax;

                            // Starts the reward countdown; it only runs after the player leaves
                            // the zone.
                            _challengeRewardCountDown = _cChallengeDisplayTime;

                            _flashInfoAlpha = 1.0f;
                            _challengeInfoAlpha = 1.0f;
                            _fadeState = FADE_STATE.CHI_ON;
                        }
                }
                break;
            case FADE_STATE.CHI_ON:
                {
                    // While the player remains in the challenge zone the countdown is paused and
                    // the panel stays shown.
                    if (!GlobalInGameData._inChallengeZone)
                    {
                        _challengeRewardCountDown = Mathf.Clamp(_challengeRewardCountDown - Time.deltaTime, 0f, _cChallengeDisplayTime);

                        doChallengeChiEffect();

                        // Alpha is 1 at the start of the countdown; after 0.5 s, cos(3) gives
                        // about 0.005.
                        _flashInfoAlpha = (1f + Mathf.Cos((_cChallengeDisplayTime - _challengeRewardCountDown) * _cChallengeInfoFlashRate)) * 0.5f;
                        if (_challengeRewardCountDown <= 0.0f)
                        {
                            _challengeRewardCountDown = 0.0f;
                            _fadeState = FADE_STATE.BOX_OUT;
                        }
                    }
                }
                break;
            case FADE_STATE.BOX_OUT:
                {
                    // Mirror of BOX_IN: slides the panel back to the hidden offset in 0.5 s.
                    _challengeInfoOffsetH -= ((_cChallengeInfoOffsetMax - _cChallengeInfoOffsetMin) * (Time.deltaTime / _cChallengeInfoFadeTime));
                    _challengeInfoOffsetH = Mathf.Clamp(_challengeInfoOffsetH, _cChallengeInfoOffsetMin, _cChallengeInfoOffsetMax);
                    if (_challengeInfoOffsetH <= _cChallengeInfoOffsetMin)
                    {
                            _challengeInfoOffsetH = _cChallengeInfoOffsetMin;
                            _fadeState = FADE_STATE.NONE;
                    }

                }
                break;
                
            // Starts a new display when the player is in a challenge zone or new challenge data
            // was flagged; the flag is consumed here so it triggers once.
            default:
                {
                    _chi_UI_SFX = false;
                    if (GlobalInGameData._inChallengeZone || GlobalInGameData._pChallengeDataSet)
                    {
                        GlobalInGameData._pChallengeDataSet = false;
                        _challengeInfoAlpha = 1f;
                        _fadeState = FADE_STATE.BOX_IN;
                        _challengeInfoOffsetH = _cChallengeInfoOffsetMin;
                    }
                }
                break;
        }

        // display the challenge UI with the appropriate icon etc.
        if (_challengeBackDrop != null)
        {
            _challengeBackDrop.bounds.xoffset = _challengeInfoOffsetH;
        }

        // Only the icon whose index equals the challenge type is visible; during CHI_ON the icons
        // flash, otherwise they use _challengeInfoAlpha.
        int index = 0;
        foreach (GUIObject icon in _challengeIcons)
        {
            if (icon != null)
            {
                icon.visible = (index == (int)GlobalInGameData._challengeData._type);
                icon.alphaInShader = (_fadeState == FADE_STATE.CHI_ON) ? _flashInfoAlpha : _challengeInfoAlpha;
            }
            index++;
        }
    }


    /// <summary>
    /// The chi text is rewritten only on change. The stud text is formatted every frame with N0 in
    /// the invariant culture, so 12345 shows as "12,345".
    /// </summary>
    void UpdatePickUpNumbers()
    {
        if (_chiDisplay != GlobalInGameData._pChiCurrent)
        {
            if (chiNumber != null)
            {
                chiNumber.textid = GlobalInGameData._pChiCurrent.ToString();
            }
            _chiDisplay = GlobalInGameData._pChiCurrent;
        }


        if (_textStuds != null)
        {
            _textStuds.guiText = string.Format(CultureInfo.InvariantCulture,"{0:N0}", GlobalInGameData._pStudsCurrent);
        }
    }

    /// <summary>
    /// Fades the boost hint in over 0.75 s while chi is available and the rip cord is low, and
    /// fades it out otherwise; Play and Stop are called only on state changes.
    /// </summary>
    void UpdateBoostFx()
    {
        if (_boostHintFx == null)
        {
            return;
        }

        if (_boostHintFx._element_Ed == null)
        {
            return;
        }

        if (_boostHintFx._element == null)
        {
            return;
        }

        // The effect's spare fields hold this frame's chi count and rip cord proportion for the
        // test below.
        _boostHintFx._dummyInt  = GlobalInGameData._pChiCurrent;
        _boostHintFx._dummyFloat = GlobalInGameData._pRipCordProportion;

        if ((_boostHintFx._dummyInt > 0) && (_boostHintFx._dummyFloat <= _cBoostHintPlayProp))
        {
            if (!_boostHintFx._pPlaying)
            {
                _boostHintFx.Play();
            }

            if (_boostHintFx._pAlpha < 1f)
            {
                _boostHintFx._pAlpha = Mathf.Clamp(_boostHintFx._pAlpha + _cBoostHintFadeRate * Time.deltaTime, 0f, 1f);
            }
        }
        else
        {
            if (_boostHintFx._pPlaying)
            {
                _boostHintFx.Stop();
            }

            if (_boostHintFx._pAlpha > 0f)
            {
                _boostHintFx._pAlpha = Mathf.Clamp(_boostHintFx._pAlpha - _cBoostHintFadeRate * Time.deltaTime, 0f, 1f);
            }
        }
    }

    /// <summary>
    /// The first update after showing resets the effect. Below 0.1 throttle it is stopped;
    /// otherwise speed and alpha follow the throttle.
    /// </summary>
    void UpdateRipWheelFx()
    {
        if (_ripWheelFx == null)
        {
            return;
        }

        if (_ripWheelFx._element_Ed == null)
        {
            return;
        }

        if (_ripWheelFx._element == null)
        {
            return;
        }

        float autoThrottleProp = GlobalInGameData._pAutoThrottlePercent;
        if (CheckFlag(SCREENFLAG.FirstUpdateOnShown))
        {
            _ripWheelFx._pAlpha = 0f;
            _ripWheelFx._speed = 0f;
            _ripWheelFx._dummyFloat = 0f;
            _ripWheelFx.Stop();
        }
        else if (autoThrottleProp < _cRipWheelFxMin)
        {
            if (_ripWheelFx._pPlaying)
            {
                _ripWheelFx.Stop();
                _ripWheelFx._pAlpha = 0f;
                _ripWheelFx._speed = 0f;
                _ripWheelFx._dummyFloat = 0f;
            }
        }
        else
        {
            _ripWheelFx._speed  = autoThrottleProp;
            _ripWheelFx._pAlpha = autoThrottleProp;

            // The effect is replayed only after a step of at least 0.1: a last value of 0.3 with
            // the throttle now at 0.38 gives no replay, while 0.41 does.
            if (Mathf.Abs(_ripWheelFx._dummyFloat - _ripWheelFx._speed) >= _cRipWheelFxSpeedStep)
            {
                _ripWheelFx.Play();
                _ripWheelFx._dummyFloat = _ripWheelFx._speed;
            }
        }
    }

    /// <summary>
    /// With no chi, the ball fades out over 0.75 s, then stops and clears its _dummyInt latch; with
    /// chi, it snaps to full alpha and Play runs once per latch.
    /// </summary>
    void UpdateChiBallFx()
    {
        if (_chiBallFx == null)
        {
            return;
        }

        if (_chiBallFx._element_Ed == null)
        {
            return;
        }

        if (_chiBallFx._element == null)
        {
            return;
        }

        if (GlobalInGameData._pChiCurrent <= 0)
        {
            if (_chiBallFx._pAlpha > 0f)
            {
                _chiBallFx._pAlpha = Mathf.Clamp(_chiBallFx._pAlpha - _cChiBallFadeRate * Time.deltaTime, 0f, 1f);
                if (_chiBallFx._pAlpha <= 0f)
                {
                    _chiBallFx.Stop();
                    _chiBallFx._dummyInt = 0;
                }
            }
        }
        else
        {
            _chiBallFx._pAlpha = 1f;
            if (_chiBallFx._dummyInt == 0)
            {
                _chiBallFx.Play();
                _chiBallFx._dummyInt = 1;
            }
        }
    }

    /// <summary>
    /// Plays whenever the chi count differs from the last frame's; resetting to 0 on the first
    /// update makes a non-zero starting count play once.
    /// </summary>
    void UpdateChiUseFx()
    {
        if (_chiUseFx == null)
        {
            return;
        }

        if (_chiUseFx._element_Ed == null)
        {
            return;
        }

        if (_chiUseFx._element == null)
        {
            return;
        }

        if (CheckFlag(SCREENFLAG.FirstUpdateOnShown))
        {
            _chiUseFx._dummyInt = 0;
        }
        if (_chiUseFx._dummyInt != GlobalInGameData._pChiCurrent)
        {
            _chiUseFx.Play();
        }
        _chiUseFx._dummyInt = GlobalInGameData._pChiCurrent;
    }

    protected override void OnScreenDeactivatedInherited()
    {
    }

    protected override void OnInitialiseInherited()
    {
        _posWorldStud = new Vector3();
    }


    /// <summary>
    /// Puts both pointers back at the left edge and sets _prevSeconds to -1 so the timer redraws on
    /// the next update.
    /// </summary>
    protected override void OnLocationChangeInherited(string[] info)
    {
        // HAS TO BE HERE OTHERWISE NOTHING ELSE GETS RENDERED!!
        UnityIOS.HideSpinner();

        if (_posIndicatorUs != null)
        {
            _posIndicatorUs.bounds.xoffset = 0f;
            _ourIndicatorOffset = 0f;
        }

        if (_posIndicatorThem != null)
        {
            _posIndicatorThem.bounds.xoffset = 0f;
            _thierPosIndicatorOffset = 0f;
        }

        _prevSeconds = -1;
    }

    /// <summary>
    /// Each lookup is guarded by a null check, so repeated activations only fill in objects still
    /// missing.
    /// </summary>
    void FindGuiObjects()
    {
        if (_imageChi == null)
        {
            GUIObject.SearchAndAssign(_cImageElementNameChi, ref _imageChi, GlobalDefines._cGuiScreenNameHud);
        }

        // Get position indicator stuff
        if (_posIndicatorParent == null)
        {
            if (GUIObject.SearchAndAssign(_cImageElementNamePosParent, ref _posIndicatorParent, GlobalDefines._cGuiScreenNameHud))
            {
                _posIndicatorUs = _posIndicatorParent.tryFind(_cImageElementNamePosUs) as GUIObject;
                _posIndicatorThem = _posIndicatorParent.tryFind(_cImageElementNamePosThem) as GUIObject;
                _posIndicatorBaseX = 0f;
                // Travel is 1 minus the pointer width so the pointer stays inside the bar; a width
                // of 0.1 gives a range of 0.9.
                _posIndicatorRange = 1f - _posIndicatorUs.bounds.width;
            }
        }

        if (_ripCordParent == null)
        {
            if (GUIObject.SearchAndAssign(_cImageElementNameRipParent, ref _ripCordParent, GlobalDefines._cGuiScreenNameHud))
            {
                _ripCordBase = _ripCordParent.tryFind(_cImageElementNameRipBase) as GUIObject;
                _ripBaseY = 0f;
                _ripRange = 1f - _ripCordBase.bounds.height;
            }
        }

        if (_autoThrottleBar == null)
        {
            // The fill is found by a path under the speed gauge on the HUD screen.
            _autoThrottleBar = GUIObject.Find("SpeedGauge_/SpeedGauge_DynamicFill" , GlobalDefines._cGuiScreenNameHud);
        }

        if (_textStuds == null)
        {
            FindSingleGuiObject(ref _textStuds_Ed, ref _textStuds);
        }

        if (_challengeBackDrop == null)
        {
            FindSingleGuiObject(ref _challengeBackDrop_Ed, ref _challengeBackDrop);
        }

        if (_challengeChiText == null)
        {
            FindSingleGuiObject(ref _challengeChiText_Ed, ref _challengeChiText);
        }

        if (_challengeResultText == null)
        {
            FindSingleGuiObject(ref _challengeResultText_Ed, ref _challengeResultText);
        }

        if (_imageStud == null)
        {
            FindSingleGuiObject(ref _imageStud_Ed, ref _imageStud);
        }

        if (_timerText == null)
        {
            FindSingleGuiObject(ref _timerText_Ed, ref _timerText);
            
        }

        // The editor array's length drives the loop; both arrays are sized 6 and paired by index.
        int count = _challengeIcons_Ed.Length;
        for (int index = 0; index < count; index++)
        {
            if (_challengeIcons[index] == null)
            {
                FindSingleGuiObject(ref _challengeIcons_Ed[index], ref _challengeIcons[index]);
            }
        }
        // Effect elements are resolved only for effects assigned in the editor.
        if (_boostHintFx != null)
        {
            if (_boostHintFx._element == null)
            {
                FindSingleGuiObject(ref _boostHintFx._element_Ed, ref _boostHintFx._element);
            }
        }
        if (_ripWheelFx != null)
        {
            if (_ripWheelFx._element == null)
            {
                FindSingleGuiObject(ref _ripWheelFx._element_Ed, ref _ripWheelFx._element);
            }
        }
        if (_chiBallFx != null)
        {
            if (_chiBallFx._element == null)
            {
                FindSingleGuiObject(ref _chiBallFx._element_Ed, ref _chiBallFx._element);
            }
        }
        if (_chiUseFx != null)
        {
            if (_chiUseFx._element == null)
            {
                FindSingleGuiObject(ref _chiUseFx._element_Ed, ref _chiUseFx._element);
            }
        }
	if (_position1 == null)
	    FindSingleGuiObject(ref _position1_Ed, ref _position1);
	if (_position2 == null)
	    FindSingleGuiObject(ref _position2_Ed, ref _position2);

	// The chi mover's start point is re-read from its transform on every activation.
	if (_chiMover_Ed != null)
        {
	    _chiMoverInitialPos = new Vector3(_chiMover_Ed.transform.position.x, _chiMover_Ed.transform.position.y, _chiMover_Ed.transform.position.z);
	}

	if (_chiMoverEndPos_Ed != null)
	{
	    _chiMoverEndPos = _chiMoverEndPos_Ed.transform.position;
	}

    }

    /// <summary>
    /// Runs each CHI_ON frame once the player is out of the zone; it does nothing when no chi was
    /// awarded. Lerp t is 1 minus the remaining fraction, so with 1.5 s of 3 left the mover is
    /// halfway.
    /// </summary>
    void doChallengeChiEffect()
    {
        if (GlobalInGameData._challengeData._numChiAwarded <= 0)
        {
            return;
        }

        if(!_chi_UI_SFX)
        {
            // The _chi_UI_SFX latch limits this sound to once per challenge display.
            SoundManager.Instance.PlayOneShot3DSound("HUD_Chi",VehicleEngine.Instance.transform.position);
            _chi_UI_SFX = true;
        }

        if (_chiMover_Ed != null)
        {
            Vector3 _moverPos = _chiMover_Ed.transform.position;
            _moverPos.x = Mathf.Lerp(_chiMoverInitialPos.x, _chiMoverEndPos.x, 1f - (_challengeRewardCountDown / _cChallengeDisplayTime));
            _moverPos.y = Mathf.Lerp(_chiMoverInitialPos.y, _chiMoverEndPos.y, 1f - (_challengeRewardCountDown / _cChallengeDisplayTime));
            _chiMover_Ed.transform.position = _moverPos;
        }
    }

    void OnDrawGizmos()
    {
    }
}
