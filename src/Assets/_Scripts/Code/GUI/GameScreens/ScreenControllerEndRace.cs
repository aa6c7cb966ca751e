/*
 * Drives the end-of-race results screen. When its location changes, it reads the race time, studs,
 * chi and star thresholds from global and saved game data, fills the result, time, stud, chi, star
 * and body-part elements and up to three achievement bars, saves progress, and builds a list of
 * vault codes. Each activation resets the flags and resolves editor objects into runtime GUI
 * objects. After that, every update first runs a staged intro that slides panels in and plays the
 * golden chi effect. The update then either shows each vault code for six seconds, or swaps the
 * parts and achievement panels every four seconds and returns to the vault codes after two swaps.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Each public *_Ed field is an editor-assigned object that FindGuiObjects resolves into the
/// matching private GUIObject field, and the rest of the screen works through those resolved
/// objects.
/// </summary>
public class ScreenControllerEndRace : ScreenController
{
    //===================================================================
    // PUBLIC - GUI objects.
    //===================================================================
    public GUIEd_Object _timeRace_Ed;
    public GUIEd_Object _studsThisRace_Ed;
    public GUIEd_Object _chiNormal_Ed;
    public GUIEd_Object _chiGold_Ed;
    public GUIEd_Object _resultText_Ed;
    public GUIEd_Object _starOne_Ed;
    public GUIEd_Object _partsParent_Ed;
    public GUIEd_Object _achisParent_Ed;
    public GUIEd_Object _vaultPanel_Ed;
    public GUIEd_Object _vaultCodeText_Ed;
    /// <summary>
    /// The result panel is never resolved into a GUIObject; it is only moved through its editor
    /// object's bounds x offset during the intro and on deactivation.
    /// </summary>
    public GUIEd_Object _resultPanel_Ed;

    //===================================================================
    // PUBLIC - arrays of GUI objects.
    //===================================================================
    public GUIEd_Object[] _starTwo_Ed = new GUIEd_Object[2];
    /// <summary>
    /// The two second-star images show when at least 2 stars are earned, and the three third-star
    /// images show when 3 are earned.
    /// </summary>
    public GUIEd_Object[] _starThree_Ed = new GUIEd_Object[3];
    /// <summary>
    /// The head, torso and legs image arrays are indexed by route index, and SetItemGuiElements
    /// loops from 0 to _characterIdMax inclusive, so each array needs 12 slots.
    /// </summary>
    public GUIEd_Object[] _imagesHead_Ed = new GUIEd_Object[12];
    public GUIEd_Object[] _imagesTorso_Ed = new GUIEd_Object[12];
    public GUIEd_Object[] _imagesLegs_Ed = new GUIEd_Object[12];
    /// <summary>
    /// Slot 0 shows the good time, slot 1 the better time and slot 2 the best time.
    /// </summary>
    public GUIEd_Object[] _timesToBeat_Ed = new GUIEd_Object[3];
    /// <summary>
    /// Lock icons in order: 0 for legs, 1 for torso, 2 for head, matching the 1, 2 and 3 star
    /// thresholds.
    /// </summary>
    public GUIEd_Object[] _lockedIcons_Ed = new GUIEd_Object[3];
    /// <summary>
    /// Filled by LookUpAchiData with at most three achievements completed this race; unused bars
    /// are marked with the INVALID image type.
    /// </summary>
    public AchievementBar[] _bars = new AchievementBar[3];
    /// <summary>
    /// One effect per star; effect i plays when at least i+1 stars were earned.
    /// </summary>
    public ElementFxData[] _rewardFx = new ElementFxData[3];
    /// <summary>
    /// Played once during the intro; its _dummyInt is 1 once played and is reset to 0 in
    /// FindGuiObjects.
    /// </summary>
    public ElementFxData _goldenChiFx;

    //===================================================================
    // PRIVATE - variables.
    //===================================================================
    private bool _firstPos;
    /// <summary>
    /// Inclusive upper index for the 12-slot body-part image arrays.
    /// </summary>
    private int _characterIdMax = 11;
    private int _studsCollectedThisRace;
    private int _chiCollectedThisRace;
    private int _chiGoldCollectedThisRace;
    private int _starsEarned;
    private int _raceRouteIndex;
    private int _numAchisToTake;
    private float _raceTime;
    private float _timeToBeat;
    /// <summary>
    /// Shared countdown for both the vault code phase (reloaded with _cVaultTime) and the
    /// parts/achievements rotation (reloaded with _cRotationTime).
    /// </summary>
    private float _countDownTimer;
    /// <summary>
    /// Counts rotation swaps; once it passes 1 it is reset and the vault codes are shown again if
    /// any exist.
    /// </summary>
    private int _screenCounter;
    private string[] buttonPromptArray;
    private const float _cVaultTime = 6.0f;
    private const float _cRotationTime = 4.0f;
    /// <summary>
    /// showVaultCodes marks the vault phase as currently running; showVaultCodesMaster records that
    /// codes exist, so the rotation can return to them.
    /// </summary>
    private bool showVaultCodes;
    private bool showVaultCodesMaster;
    /// <summary>
    /// Intro stage: counts down 4, 3, 2 and is then set to 0 once the intro has finished; while
    /// non-zero, the normal update is skipped.
    /// </summary>
    private int doIntro;
    private int vCodeIndex;
    private List<string> vaultCodeList = new List<string>();
    /// <summary>
    /// Stops FireRewardEffects from restarting the star effects after their first frame.
    /// </summary>
    private bool fireRewardsOnce;
    private const int _cNumBars = 3;
    /// <summary>
    /// The base x offsets are the on-screen targets for each panel; panels are parked at 1.0 until
    /// the intro moves them.
    /// </summary>
    private float _resultsBaseXOffset;
    private float _achisBaseXOffset;
    private float _partsBaseXOffset;
    private float _vaultBaseXOffset;
    /// <summary>
    /// Accumulates seconds for the intro's pauses in stages 3 and 2.
    /// </summary>
    private float _holdTimer;
    private float _tempTimer;
    /// <summary>
    /// Set once the vault code list has been built, so later location changes reuse the same list
    /// until the next activation clears it.
    /// </summary>
    private bool _vaultInit;
    /// <summary>
    /// Written straight into the result text element; WIN when the race time is within the time to
    /// beat.
    /// </summary>
    private readonly string _cTextId_Win = "WIN";
    private readonly string _cTextId_Lose = "LOSE";

    //===================================================================
    // PRIVATE - this screens GUI objects.
    //===================================================================
    private GUIObject _timeRace;
    private GUIObject _studsThisRace;
    private GUIObject _chiNormal;
    private GUIObject _chiGold;
    private GUIObject _resultText;
    private GUIObject _starOne;
    private GUIObject _partsParent;
    private GUIObject _achisParent;
    private GUIObject _vaultPanel;
    private GUIObject _vaultCodeText;
    private GUIObject[] _starTwo = new GUIObject[2];
    private GUIObject[] _starThree = new GUIObject[3];
    private GUIObject[] _imagesHead = new GUIObject[12];
    private GUIObject[] _imagesTorso = new GUIObject[12];
    private GUIObject[] _imagesLegs = new GUIObject[12];
    private GUIObject[] _timesToBeat = new GUIObject[3];
    private GUIObject[] _lockedIcons = new GUIObject[3];

    //===================================================================
    #region Screen specific overrides.
    //===================================================================
    protected override void OnInitialiseInherited()
    {
    }

    /// <summary>
    /// Runs on each showing: it clears the vault and reward flags so they are rebuilt, restarts the
    /// intro at stage 4, and resolves any GUI objects not yet found.
    /// </summary>
    protected override void OnScreenActivatedInherited()
    {
        showVaultCodesMaster = false;
        showVaultCodes = false;
        vCodeIndex = 0;
        fireRewardsOnce = false;
        _vaultInit = false;
        doIntro = 4;
        FindGuiObjects();
    }

    private void skippedToEndRace()
    {
        _raceTime = 30;
        _timeToBeat = 60;
        _chiCollectedThisRace = 10;
        _chiGoldCollectedThisRace = 1;
        _raceRouteIndex = 0;
        _starsEarned = 2;
        _studsCollectedThisRace = 100000;
    }

    /// <summary>
    /// Parks all four panels at x offset 1.0 so the next intro starts them from that position;
    /// UpdateNodeValues is called after each change to apply the new offset.
    /// </summary>
    protected override void OnScreenDeactivatedInherited()
    {
        _resultPanel_Ed._object.bounds.xoffset = 1.0f;
        _achisParent_Ed._object.bounds.xoffset = 1.0f;
        _partsParent_Ed._object.bounds.xoffset = 1.0f;
        _vaultPanel_Ed._object.bounds.xoffset = 1.0f;

        _resultPanel_Ed.UpdateNodeValues();
        _achisParent_Ed.UpdateNodeValues();
        _partsParent_Ed.UpdateNodeValues();
        _vaultPanel_Ed.UpdateNodeValues();
    }

    /// <summary>
    /// Each frame: the intro runs alone until doIntro reaches 0, then either the vault code phase
    /// runs alone, or the reward effects fire and the parts/achievements rotation advances.
    /// </summary>
    protected override void OnUpdateInherited()
    {
        if(doIntro != 0)
        {
            doIntroUpdate();
            return;
        }

        if(CheckFlag(SCREENFLAG.FirstUpdateOnShown))
        {

        }
        //We active the vaults if we have any.
        if(showVaultCodes)
        {
            // Vault phase: each code stays for _cVaultTime seconds before the index moves on.
            _countDownTimer -= Time.deltaTime;
            if(_countDownTimer <= 0)
            {
                vCodeIndex++;
                _countDownTimer = _cVaultTime;
                //We reached the end so we must go to the parts and achievements.
                if(vCodeIndex >= vaultCodeList.Count)
                {
                    // After the last code, control passes to the rotation with the parts panel
                    // showing; for example, with two codes, code 0 shows for 6 s, code 1 for 6 s,
                    // then parts.
                    _countDownTimer = _cRotationTime;
                    showVaultCodes = false;
                    _vaultPanel.active = false;
                    _partsParent.active = true;
                    SetItemGuiElements();
                }
                else
                {
                    // A further code remains, so its text replaces the current one.
                    _vaultCodeText.guiText = vaultCodeList[vCodeIndex];
                    _vaultCodeText.Refresh(true);
                }
            }

            //Block the rest execution.
            return;
        }

        // Runs after the intro and outside the vault phase; the flag makes only its first call
        // act.
        FireRewardEffects();

        _countDownTimer -= Time.deltaTime;
        if(_countDownTimer <= 0)
        {
            //We first switch the counter as we use that to decided what to do in the next bit of code.
            _screenCounter++;

            // Each timer expiry flips between parts and achievements and reloads the 4 second
            // timer.
            _firstPos = !_firstPos;
            _countDownTimer = _cRotationTime;
            if(_partsParent != null)
            {
                //We always want to turn the parts parents back on if we dont have any achievements.
                _partsParent.active = (_firstPos == true || _numAchisToTake <= 0);
                
                if(_partsParent.active)
                {
                    // The parts elements are refreshed each time the panel comes back on.
                    SetItemGuiElements();
                }
            }
            if(_achisParent != null)
            {
                //Never turn on achievements if dont have any.
                _achisParent.active = (_firstPos == false && _numAchisToTake > 0);
                if(_achisParent.active)
                {
                    // The bar elements are reapplied from the data stored by LookUpAchiData.
                    SetAchievementGuiElements();
                }
            }
        }

        // Starting from parts, the first swap shows achievements and the second shows parts again;
        // at that point the counter reaches 2, so after 8 s the vault panel takes over if codes
        // exist.
        if(_screenCounter > 1)
        {
            //Once we finish the loop we want to reset our counter.
            _screenCounter = 0;
            if(showVaultCodesMaster)
            {
                _partsParent.active = false;
                _achisParent.active = false;
                _vaultPanel.active = true;
                showVaultCodes = true;
                _countDownTimer = _cVaultTime;
                vCodeIndex = 0;
                // Index 0 is read directly because showVaultCodesMaster is only set by
                // setUpVaultCodes when the list has at least one entry.
                _vaultCodeText.guiText = vaultCodeList[vCodeIndex];
                _vaultCodeText.Refresh(true);
            }
        }
    }

    /// <summary>
    /// The order matters: race data is read before the item elements are filled, achievements are
    /// looked up before their bars are set, and vault codes are set up last because they may hide
    /// the panels and replace the timer. Unchecked uses of _achisParent here rely on FindGuiObjects
    /// having already resolved it.
    /// </summary>
    protected override void OnLocationChangeInherited(string[] info)
    {
        LookUpInitialData();
        SetItemGuiElements();

        //We set the x offset to the values we want for this race.
        _resultsBaseXOffset = 0.08f;
        _resultPanel_Ed._object.bounds.xoffset = 1.0f;
        _achisBaseXOffset = 0.25f;
        _achisParent_Ed._object.bounds.xoffset = 1.0f;
        _partsBaseXOffset = 0.257f;
        _partsParent_Ed._object.bounds.xoffset = 1.0f;
        _vaultBaseXOffset = 0.054f;
        _vaultPanel_Ed._object.bounds.xoffset = 1.0f;

        //We want to look up the achievements after we set up the other values.
        LookUpAchiData();
        SetAchievementGuiElements();

        // The achievements stay hidden until the rotation first flips _firstPos to false.
        _achisParent.active = false;

        _firstPos = true;

        //We start the rotation timer.
        _countDownTimer = _cRotationTime;

        if(_achisParent != null) _achisParent.active = false;

        // Saves money, tutorials, shop items and routes, plus statistics when that facade exists,
        // before the vault codes are worked out.
        if(_gameData != null)
        {
            _gameData.Save("money");
            _gameData.Save("tutorials");
            _gameData.Save("shopItems");
            _gameData.Save("routes");
            if(Facades<StatisticsFacade>.Instance != null)
            {
                Facades<StatisticsFacade>.Instance.Save();
            }
        }
        //We check if we need to set the vaults up again, if we do they will overwrite the previous save.
        setUpVaultCodes();
        if(_gameData != null)
        {
            // Saved after setUpVaultCodes so that any state it changed through
            // ManageSavedVaultCodes is written.
            _gameData.Save("vaultCodes");
        }

    }
    #endregion
    //===================================================================
    
    //===================================================================
    private void OnContinuePressed()
    {
        if(Facades<FlowFacade>.Instance == null) return;

        // This screen can lead to the sale screen or the tournament select screen depending on progress.
        if(GlobalInGameData._pSpeedorUnlocked)
        {
            GlobalInGameData._pReplayPressed = false;
            Facades<FlowFacade>.Instance.FollowLink("SpeedorSaleScreen");
        }
        else if(GlobalInGameData._pCompletedStage == LevelEndStage.kTournament1 || GlobalInGameData._pCompletedStage == LevelEndStage.kTournament2)
        {
            Facades<FlowFacade>.Instance.FollowLink("TournamentSelect");
        }
        else
        {
            Facades<FlowFacade>.Instance.FollowLink("LevelSelect");
        }
    }
    //===================================================================
    private void OnReplayPressed()
    {
        if(Facades<FlowFacade>.Instance == null) return;
        // This screen can lead to the speedor buy screen if it has been unlocked.
        if(GlobalInGameData._pSpeedorUnlocked)
        {
            GlobalInGameData._pReplayPressed = true;
            Facades<FlowFacade>.Instance.FollowLink("SpeedorSaleScreen");
        }
        else
        {
            Facades<FlowFacade>.Instance.FollowLink("Loading");
        }
    }
    //===================================================================
    private void LookUpInitialData()
    {
        //We check if the game data exists and if it does not we just exit.
        if(_gameData == null) return;

        //Lets set up the time for our race using the last race time saved.
        if(_gameData.ManageGameData(false, GameDataFacade.DATA_PARAM.LASTRACETIME, ref GlobalDefines._globalDummyValue))
        {
            _raceTime = GlobalDefines._globalDummyValue.getNumber();
        }
        // Because the time to beat is the good time, a WIN result, a golden chi of 1 and at least
        // one star all share the same condition.
        _timeToBeat = GlobalInGameData._pTimeGood;
        
        //Set our number of studs collected this race.
        _studsCollectedThisRace = GlobalInGameData._pStudsCurrent;
        
        //Set our chi collected and whether we beat the time to beat.
        _chiCollectedThisRace = GlobalInGameData._pChiCollected;
        _chiGoldCollectedThisRace = (_raceTime <= _timeToBeat) ? 1 : 0;

        //Work out the number of stars based on the race time.
        if(_raceTime <= GlobalInGameData._pTimeBest)
        {
            _starsEarned = 3;
        }
        else if(_raceTime <= GlobalInGameData._pTimeBetter)
        {
            _starsEarned = 2;
        }
        else if(_raceTime <= GlobalInGameData._pTimeGood)
        {
            _starsEarned = 1;
        }
        else
        {
            _starsEarned = 0;
        }

        // Route numbers start at 1, so route 1 maps to index 0; a route number of 0 gives -1,
        // which hides every body-part image.
        _raceRouteIndex = GlobalInGameData._pRouteNum-1;

        Facades<TrackingFacade>.Instance.setMetricData("stars", _starsEarned.ToString());
        // D2 zero-pads the route number, so route 3 gives the label Route03 and the metric
        // Route03Stars.
        Facades<TrackingFacade>.Instance.setMetricData("routeLabel", "Route" + GlobalInGameData._pRouteNum.ToString("D2"));
        Facades<TrackingFacade>.Instance.LogCustomMetric("Route" + GlobalInGameData._pRouteNum.ToString("D2") + "Stars");
        Facades<TrackingFacade>.Instance.LogCustomMetric("CompleteRoute");

    }
    //===================================================================
    private void LookUpAchiData()
    {
        //We want to get the achievements completed this race and the number to take up to 3.
        List<Achievement> _achis = null;

        if(Facades<GameDataFacade>.Instance != null)
        {
            _achis = Facades<GameDataFacade>.Instance.GetAchievementsCompletedThisRace();
        }

        // _numAchisToTake is 0 whenever the list is null, so the loop below never indexes a null
        // list.
        _numAchisToTake = Mathf.Min(_cNumBars, (_achis != null) ? _achis.Count : 0);

        for(int i=0; i<_cNumBars; i++)
        {
            if(i < _numAchisToTake && _bars[i] != null && _achis[i] != null)
            {
                _bars[i]._unlocked		= _achis[i].HasCompleted;
                _bars[i]._nameId		= _achis[i].NameId;
                _bars[i]._descId		= _achis[i].DescId;
                // The achievement category is turned into one of the icon types used by
                // SetAchievementGuiElements.
                _bars[i]._imageType		= GetAchiCatagoryImageType(_achis[i].Category);
            }
            else if(_bars[i] != null)
            {
                _bars[i]._unlocked		= false;
                _bars[i]._nameId		= GlobalDefines._cInvalidString;
                _bars[i]._descId		= GlobalDefines._cInvalidString;
                // INVALID is the marker SetAchievementGuiElements uses to hide every element of
                // the bar.
                _bars[i]._imageType		= IMAGE_TYPES.INVALID;
            }
        }
    }

    //===================================================================
    private void FireRewardEffects()
    {
        if(fireRewardsOnce == true) return;

        fireRewardsOnce = true;
        for (int i=0; i<3; i++)
        {
            if(_rewardFx[i] == null) continue;

            if(_starsEarned >= (i + 1))
            {
            _rewardFx[i]._pAlpha = 1.0f;
            _rewardFx[i]._speed = 0.85f;
                _rewardFx[i].Play();
            }
            else
            {
                _rewardFx[i]._pAlpha = 0.0f;
            }
        }
    }

    /// <summary>
    /// Each bar with a non-INVALID image type shows its name and description ids, either the locked
    /// or the ticked icon depending on _unlocked, and only the category icon matching its image
    /// type. An INVALID bar has all of these turned off, and the ids are still written into its
    /// hidden text.
    /// </summary>
    private void SetAchievementGuiElements()
    {
        bool _validAchievement = true;
        foreach (var tempBar in _bars)
        {
            if(tempBar == null) continue;

            _validAchievement = (!(tempBar._imageType == IMAGE_TYPES.INVALID));
            Debug.Log("IMAGE TYPE : " + _validAchievement);
            if (tempBar._descText != null)
            {
                tempBar._descText.active = _validAchievement;
                tempBar._descText.guiText = tempBar._descId;
            }
            if(tempBar._nameText != null)
            {
                tempBar._nameText.active = _validAchievement;
                tempBar._nameText.guiText = tempBar._nameId;
            }
            if(tempBar._lockedIcon != null)
            {
                tempBar._lockedIcon.active = (_validAchievement && !tempBar._unlocked);
            }
            if(tempBar._tickedIcon != null)
            {
                tempBar._tickedIcon.active = (_validAchievement && tempBar._unlocked);
            }
            if(tempBar._chi != null)
            {
                tempBar._chi.active = (_validAchievement && (tempBar._imageType == IMAGE_TYPES.CHI));
            }
            if(tempBar._flag != null)
            {
                tempBar._flag.active = (_validAchievement && (tempBar._imageType == IMAGE_TYPES.FLAG));
            }
            if(tempBar._head != null)
            {
                tempBar._head.active = (_validAchievement && (tempBar._imageType == IMAGE_TYPES.HEAD));
            }
            if(tempBar._parts != null)
            {
                tempBar._parts.active = (_validAchievement && (tempBar._imageType == IMAGE_TYPES.PARTS));
            }
            if(tempBar._stud != null)
            {
                tempBar._stud.active = (_validAchievement && (tempBar._imageType == IMAGE_TYPES.STUD));
            }
            if(tempBar._timer != null)
            {
                tempBar._timer.active = (_validAchievement && (tempBar._imageType == IMAGE_TYPES.TIMER));
            }
        }
    }

    //===================================================================
    private void FindGuiObjects()
    {
        if(_timeRace == null) FindSingleGuiObject(ref _timeRace_Ed, ref _timeRace);
        if(_studsThisRace == null) FindSingleGuiObject(ref _studsThisRace_Ed, ref _studsThisRace);
        if(_chiNormal == null) FindSingleGuiObject(ref _chiNormal_Ed, ref _chiNormal);
        if(_chiGold == null) FindSingleGuiObject(ref _chiGold_Ed, ref _chiGold);
        if(_resultText == null) FindSingleGuiObject(ref _resultText_Ed, ref _resultText);
        if(_starOne == null) FindSingleGuiObject(ref _starOne_Ed, ref _starOne);

        //We find our arrays of stars.
        int _tempLenght = _starTwo_Ed.Length;
        for(int i=0; i<_tempLenght; i++)
        {
            if(_starTwo[i] == null && _starTwo_Ed[i] != null) FindSingleGuiObject(ref _starTwo_Ed[i], ref _starTwo[i]);
        }
        _tempLenght = _starThree_Ed.Length;
        for(int i=0; i<_tempLenght; i++)
        {
            if(_starThree[i] == null && _starThree_Ed[i] != null) FindSingleGuiObject(ref _starThree_Ed[i], ref _starThree[i]);
        }

        _tempLenght = _imagesHead_Ed.Length;
        for (int i=0; i<_tempLenght; i++)
        {
            if(_imagesHead[i] == null && _imagesHead_Ed[i] != null) FindSingleGuiObject(ref _imagesHead_Ed[i], ref _imagesHead[i]);
        }
        _tempLenght = _imagesTorso_Ed.Length;
        for (int i=0; i<_tempLenght; i++)
        {
            if(_imagesTorso[i] == null && _imagesTorso_Ed[i] != null) FindSingleGuiObject(ref _imagesTorso_Ed[i], ref _imagesTorso[i]);
        }
        _tempLenght = _imagesLegs_Ed.Length;
        for (int i=0; i<_tempLenght; i++)
        {
            if(_imagesLegs[i] == null && _imagesLegs_Ed[i] != null) FindSingleGuiObject(ref _imagesLegs_Ed[i], ref _imagesLegs[i]);
        }
        _tempLenght = _timesToBeat_Ed.Length;
        for (int i=0; i<_tempLenght; i++)
        {
            if(_timesToBeat[i] == null && _timesToBeat_Ed[i] != null) FindSingleGuiObject(ref _timesToBeat_Ed[i], ref _timesToBeat[i]);
        }
        _tempLenght = _lockedIcons_Ed.Length;
        for (int i=0; i<_tempLenght; i++)
        {
            if(_lockedIcons[i] == null && _lockedIcons_Ed[i] != null) FindSingleGuiObject(ref _lockedIcons_Ed[i], ref _lockedIcons[i]);
        }

        if(_partsParent == null) FindSingleGuiObject(ref _partsParent_Ed, ref _partsParent);
        if(_achisParent == null) FindSingleGuiObject(ref _achisParent_Ed, ref _achisParent);

        //We now fetch all the achievement bar items.
        foreach (var tempBar in _bars)
        {
            if(tempBar == null) continue;

            if(tempBar._nameText == null)       FindSingleGuiObject(ref tempBar._nameText_Ed, ref tempBar._nameText);
            if(tempBar._descText == null)       FindSingleGuiObject(ref tempBar._descText_Ed, ref tempBar._descText);
            if(tempBar._lockedIcon == null)     FindSingleGuiObject(ref tempBar._lockedIcon_Ed, ref tempBar._lockedIcon);
            if(tempBar._tickedIcon == null)     FindSingleGuiObject(ref tempBar._tickedIcon_Ed, ref tempBar._tickedIcon);
            if(tempBar._chi == null)            FindSingleGuiObject(ref tempBar._chi_Ed, ref tempBar._chi);
            if(tempBar._flag == null)           FindSingleGuiObject(ref tempBar._flag_Ed, ref tempBar._flag);
            if(tempBar._head == null)           FindSingleGuiObject(ref tempBar._head_Ed, ref tempBar._head);
            if(tempBar._parts == null)          FindSingleGuiObject(ref tempBar._parts_Ed, ref tempBar._parts);
            if(tempBar._stud == null)           FindSingleGuiObject(ref tempBar._stud_Ed, ref tempBar._stud);
            if(tempBar._timer == null)          FindSingleGuiObject(ref tempBar._timer_Ed, ref tempBar._timer);
        }

        foreach (var tempData in _rewardFx)
        {
            if(tempData != null && tempData._element == null) FindSingleGuiObject(ref tempData._element_Ed, ref tempData._element);
        }
        if(_vaultPanel == null) FindSingleGuiObject(ref _vaultPanel_Ed, ref _vaultPanel);
        if(_vaultCodeText == null) FindSingleGuiObject(ref _vaultCodeText_Ed, ref _vaultCodeText);

        // Hides the golden chi element, clears its played marker and rewinds it, so that stage 3
        // of the intro can show it again and UpdateEffects replays it.
        _goldenChiFx._element_Ed.isActive = false;
        _goldenChiFx._dummyInt = 0;
        _goldenChiFx.Rewind();
    }
    //===================================================================
    private void setUpVaultCodes()
    {
        if(!_vaultInit)
        {
            //We first clear our list of codes just in case.
            vaultCodeList.Clear();
            //We grab our number of stars from the game manager.
            _gameData.ManageGameData(false, GameDataFacade.DATA_PARAM.STARS_GAINED, ref GlobalDefines._globalDummyValue);
            bool _gottenCode = false;
            //Vault Code 1 check and set up;
            //Stars not yet collected as they are saved at the wrong time, so we use our new starts gained instead.
            int _leftScore = (int)GlobalDefines._globalDummyValue.getNumber();
            _leftScore-= 21;      //We remove 21 from our star counter before working out the vault index.
            if(_leftScore >= 0)
            {
                // Integer steps: 21 stars gives 0/3+1 = 1, 26 gives 5/3+1 = 2, and 27 gives 6/3+1
                // = 3; below 21 the value is negative and no star vault is checked.
                _leftScore/=3;        //Every 3 stars beyond that move on to the next vault index.
                _leftScore++;		//We do this as our code always start at 1 not 0.
                GlobalDefines._globalDummyValue.setNumber(1.0f);
                _gottenCode = _gameData.ManageSavedVaultCodes(true, GameDataFacade.DATA_PARAM.DISPLAYED, ref GlobalDefines._globalDummyValue, _leftScore);
                if(!_gottenCode)
                {
                    _gameData.ManageSavedVaultCodes(false, GameDataFacade.DATA_PARAM.CODE, ref GlobalDefines._globalDummyValue,  _leftScore);
                    vaultCodeList.Add(GlobalDefines._globalDummyValue.getText());
                }
            }

            //Now beyond the stars we have the standard vaults.
            //Check to see if we got the perfect gates code, if we have not shown this one pf them then show it.
            //Vault Name - Perfect Gates Vault
            _gameData.ManageGameData(false, GameDataFacade.DATA_PARAM.PERFECT_GATES_VAULT, ref GlobalDefines._globalDummyValue);
            // The gates and hoops vaults are each checked only when their saved flag reads true.
            if(GlobalDefines._globalDummyValue.getBoolean())
            {
                GlobalDefines._globalDummyValue.setNumber(1.0f);
                _gottenCode = _gameData.ManageSavedVaultCodes(true, GameDataFacade.DATA_PARAM.DISPLAYED, ref GlobalDefines._globalDummyValue, 7);
                if(!_gottenCode)
                {
                    _gameData.ManageSavedVaultCodes(false, GameDataFacade.DATA_PARAM.CODE, ref GlobalDefines._globalDummyValue, 7);
                    vaultCodeList.Add(GlobalDefines._globalDummyValue.getText());
                }
            }
            _gameData.ManageGameData(false, GameDataFacade.DATA_PARAM.PERFECT_HOOPS_VAULT, ref GlobalDefines._globalDummyValue);
            if(GlobalDefines._globalDummyValue.getBoolean())
            {
                GlobalDefines._globalDummyValue.setNumber(1.0f);
                _gottenCode = _gameData.ManageSavedVaultCodes(true, GameDataFacade.DATA_PARAM.DISPLAYED, ref GlobalDefines._globalDummyValue, 8);
                if(!_gottenCode)
                {
                    _gameData.ManageSavedVaultCodes(false, GameDataFacade.DATA_PARAM.CODE, ref GlobalDefines._globalDummyValue, 8);
                    vaultCodeList.Add(GlobalDefines._globalDummyValue.getText());
                }
            }
            _gameData.ManageGameData(false, GameDataFacade.DATA_PARAM.STAGES_COMPLETE, ref GlobalDefines._globalDummyValue);

            //We only give this code one they have compleated all the stages.
            if(GlobalDefines._globalDummyValue.getNumber() == 2)
            {
                GlobalDefines._globalDummyValue.setNumber(1.0f);
                _gottenCode = _gameData.ManageSavedVaultCodes(true, GameDataFacade.DATA_PARAM.DISPLAYED, ref GlobalDefines._globalDummyValue, 9);
                if(!_gottenCode)
                {
                    _gameData.ManageSavedVaultCodes(false, GameDataFacade.DATA_PARAM.CODE, ref GlobalDefines._globalDummyValue, 9);
                    vaultCodeList.Add(GlobalDefines._globalDummyValue.getText());
                }
            }
            
            // Marks the list as built; it stays built until OnScreenActivatedInherited clears the
            // flag.
            _vaultInit = true;
        }

        //We activate the vault panel if we have a valid code to view, else turn off the panel.
        if(vaultCodeList.Count > 0)
        {
            // Starts the vault phase with the first code and resets the rotation counter; the
            // parts and achievements are hidden only when the text object has been resolved.
            _countDownTimer = _cVaultTime;
            showVaultCodes = true;
            showVaultCodesMaster = true;
            _screenCounter = 0;
            if(_vaultCodeText != null)
            {
                _vaultCodeText.guiText = vaultCodeList[0];
                _vaultCodeText.Refresh(true);
                _partsParent.active = false;
                _achisParent.active = false;
            }
        }
        else
        {
            // With no codes, the vault panel is hidden and the rotation timer starts from 4
            // seconds.
            _vaultPanel.active = false;
            _achisParent.active = false;
            _countDownTimer = _cRotationTime;
        }
    }
    //===================================================================
    private void SetItemGuiElements()
    {
        // We work out what to show on the end screen depending on what was the permutation for winning/losing
        if (_resultText != null)
        {
            _resultText.guiText = (_raceTime <= _timeToBeat)
            ? _cTextId_Win
            : _cTextId_Lose;
            _resultText.Refresh(true);
        }

        if (SoundManager.Instance != null)
        {
            if (_raceTime <= _timeToBeat)
            {
                SoundManager.Instance.PlayMusic("playfultribes_02_Race win", false);
            }
            else
            {
                SoundManager.Instance.PlayMusic("lavalthelion_02_Race results lose", false);
            }
        }

        // Set time race to previous races time
        if (_timeRace != null)
        {
            // For example, 125.7 s gives minutes 2 and seconds floor(5.7) = 5, shown as 02:05; D2
            // only sets a minimum width, so 100 minutes shows as 100:00.
            int _minutes = Mathf.FloorToInt(_raceTime/60);
            int _seconds = Mathf.FloorToInt(_raceTime - (_minutes*60));
            string minutes = _minutes.ToString("D2") + ":";  // Print as 2 significant digits
            string seconds = _seconds.ToString("D2");        // Print as 2 significant digits
            string _lastRaceTime = minutes + seconds;
            _timeRace.guiText = _lastRaceTime;
            _timeRace.Refresh(true);
        }

        // The three target times use the same minutes:seconds formatting as the race time.
        float _tempTime = GlobalInGameData._pTimeGood;
        if (_timesToBeat[0] != null)
        {
            int _minutes = Mathf.FloorToInt(_tempTime / 60);
            int _seconds = Mathf.FloorToInt(_tempTime - (_minutes*60));
            string minutes = _minutes.ToString("D2") + ":";  // Print as 2 significant digits
            string seconds = _seconds.ToString("D2");        // Print as 2 significant digits
            string _raceTimeGood = minutes + seconds;
            
            _timesToBeat[0].guiText = _raceTimeGood;
            _timesToBeat[0].Refresh(true);
        }

        _tempTime = GlobalInGameData._pTimeBetter;
        if (_timesToBeat[1] != null)
        {
            int _minutes = Mathf.FloorToInt(_tempTime / 60);
            int _seconds = Mathf.FloorToInt(_tempTime - (_minutes*60));
            string minutes = _minutes.ToString("D2") + ":";  // Print as 2 significant digits
            string seconds = _seconds.ToString("D2");        // Print as 2 significant digits
            string _raceTimeBetter = minutes + seconds;
            
            _timesToBeat[1].guiText = _raceTimeBetter;
            _timesToBeat[1].Refresh(true);
        }

        _tempTime = GlobalInGameData._pTimeBest;
        if (_timesToBeat[2] != null)
        {
            int _minutes = Mathf.FloorToInt(_tempTime / 60);
            int _seconds = Mathf.FloorToInt(_tempTime - (_minutes*60));
            string minutes = _minutes.ToString("D2") + ":";  // Print as 2 significant digits
            string seconds = _seconds.ToString("D2");        // Print as 2 significant digits
            string _raceTimeBest = minutes + seconds;
            
            _timesToBeat[2].guiText = _raceTimeBest;
            _timesToBeat[2].Refresh(true);
        }

        // Set studs collected -
        if (_studsThisRace != null)
        {
            // The invariant culture always groups with commas, so 100000 shows as 100,000 on any
            // device.
            _studsThisRace.guiText = string.Format(CultureInfo.InvariantCulture, "{0:N0}", _studsCollectedThisRace);
            _studsThisRace.Refresh(true);
        }

        // Set chi collected during the race.
        if (_chiNormal != null)
        {
            _chiNormal.guiText = _chiCollectedThisRace.ToString();
            _chiNormal.Refresh(true);
        }
        
        // Set golden chi collected during the race.
        if (_chiGold != null)
        {
            _chiGold.guiText = _chiGoldCollectedThisRace.ToString();
            _chiGold.Refresh(true);
        }

        // Handle the stars display.
        if (_starOne != null)
        {
            _starOne.visible = (_starsEarned >= 1);
            _starOne.Refresh(true);
        }

        // Legs
        for (int i=0; i <= _characterIdMax; i++)
        {
            if(_imagesLegs[i] != null)
            {
                _imagesLegs[i].active = ((_raceRouteIndex >= 0) && (i == _raceRouteIndex));
                _imagesLegs[i].Refresh(true);
            }
        }
    
        if (_lockedIcons[0] != null)
        {
            // The legs lock shows under 1 star, but once shown it stays only when ManageShopItem
            // returns 0 for the route resident's leg item.
            _lockedIcons[0].visible = (_starsEarned < 1);
            if(_lockedIcons[0].visible && _gameData != null)
            {
                int _number = 0;
                _gameData.ManageShopItem(GameDataFacade.SHOP_ITEM.LEG, GlobalDefines.NameEnum(GlobalInGameData._pRouteResident), true, false, ref _number);
                _lockedIcons[0].visible = (_number == 0);
            }
            _lockedIcons[0].Refresh(true);
        }


        for (int i=0; i<_starTwo.Length; i++)
        {
            if (_starTwo[i] != null)
            {
                // Both second-star images follow the 2-star threshold together.
                _starTwo[i].visible = (_starsEarned >= 2);
                _starTwo[i].Refresh(true);
            }
        }

        // Torso
        for (int i=0; i <= _characterIdMax; i++)
        {
            if(_imagesTorso[i] != null)
            {
                _imagesTorso[i].active = ((_raceRouteIndex >= 0) && (i == _raceRouteIndex));
                _imagesTorso[i].Refresh(true);
            }
        }
        if (_lockedIcons[1] != null)
        {
            // The torso lock uses the same check at the 2-star threshold.
            _lockedIcons[1].visible = (_starsEarned < 2);
            if(_lockedIcons[1].visible && _gameData != null)
            {
                int _number = 0;
                _gameData.ManageShopItem(GameDataFacade.SHOP_ITEM.TORSO, GlobalDefines.NameEnum(GlobalInGameData._pRouteResident), true, false, ref _number);
                _lockedIcons[1].visible = (_number == 0);
            }
            _lockedIcons[1].Refresh(true);
        }

        for (int i=0; i<_starThree.Length; i++)
        {
            if (_starThree[i] != null)
            {
                _starThree[i].visible = (_starsEarned >= 3);
                _starThree[i].Refresh(true);
            }
        }

        // Head
        for (int i=0; i <= _characterIdMax; i++)
        {
            if(_imagesHead[i] != null)
            {
                _imagesHead[i].active = ((_raceRouteIndex >= 0) && (i == _raceRouteIndex));
                _imagesHead[i].Refresh(true);
            }
        }
        if (_lockedIcons[2] != null)
        {
            // The head lock uses the same check at the 3-star threshold.
            _lockedIcons[2].visible = (_starsEarned < 3);
            if(_lockedIcons[2].visible && _gameData != null)
            {
                int _number = 0;
                _gameData.ManageShopItem(GameDataFacade.SHOP_ITEM.HEAD, GlobalDefines.NameEnum(GlobalInGameData._pRouteResident), true, false, ref _number);
                _lockedIcons[2].visible = (_number == 0);
            }
            _lockedIcons[2].Refresh(true);
        }

    }

    //===================================================================
    private void doIntroUpdate()
    {
        switch(doIntro)
        {
            case 4:
                // Stage 4 advances only when the offset drops to or below the target, which is
                // then set exactly to avoid overshoot.
                if(_resultPanel_Ed._object.bounds.xoffset > _resultsBaseXOffset)
                {
                    _resultPanel_Ed._object.bounds.xoffset -= 0.05f;
                    if(_resultPanel_Ed._object.bounds.xoffset <= (_resultsBaseXOffset))
                    {
                        _resultPanel_Ed._object.bounds.xoffset = _resultsBaseXOffset;
                        doIntro--;
                        _holdTimer = 0.0f;
                        SoundManager.Instance.PlayOneShot3DSound("Menu_Award", Vector3.zero);
                    }
                }
                break;
            case 3:
                _holdTimer += Time.deltaTime;
                if(_holdTimer < 1.0f)
                {
                    break;
                }
                // The element hidden in FindGuiObjects is shown again just before its effect
                // plays.
                _goldenChiFx._element_Ed.isActive = true;
                _holdTimer = 0.0f;
                UpdateEffects();
                doIntro--;
                break;
            case 2:
                UpdateEffects();
                _holdTimer += Time.deltaTime;
                if(_holdTimer < 1.5f)
                {
                    break;
                }
                UpdateEffects();
                doIntro = 0;
                _vaultPanel_Ed._object.bounds.xoffset = _vaultBaseXOffset;
                _partsParent_Ed._object.bounds.xoffset = _partsBaseXOffset;
                _achisParent_Ed._object.bounds.xoffset = _achisBaseXOffset;
                // If setUpVaultCodes started the vault phase, the parts panel stays hidden and the
                // codes show first.
                if(!showVaultCodes)
                {
                    _partsParent.active = true;
                    SetItemGuiElements();
                }
                break;
        }
    }

    /// <summary>
    /// Plays the golden chi effect and its sound only while _dummyInt is not 1, so the repeated
    /// calls in intro stage 2 do nothing after the first play.
    /// </summary>
    private void UpdateEffects()
    {
        if(_goldenChiFx == null) return;

        if(_goldenChiFx._dummyInt != 1)
        {
            _goldenChiFx.Play();
            _goldenChiFx._dummyInt = 1;
            SoundManager.Instance.PlayOneShot3DSound("Chi_Pickup", Vector3.zero);
        }
    }
    //===================================================================
}
//=======================================================================
//END OF FILE
//=======================================================================
