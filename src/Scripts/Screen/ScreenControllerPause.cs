/*
 * Pauses the race by setting Time.timeScale to zero on each location change and shows help on/off
 * indicators from a global flag. Its buttons restore the saved time scale before following links
 * back to the race, to a restart through Loading, or to the Intro menu after removing the vehicle
 * and stopping the music.
 */
using UnityEngine;

public class ScreenControllerPause : ScreenController
{
	public GUIEd_Object _helpOn_Ed      = null;
	public GUIEd_Object _helpOff_Ed     = null;
    public GUIEd_Object _versText_Ed    = null;

    private GUIObject   _helpOn         = null;
    private GUIObject   _helpOff        = null;
    /// <summary>
    /// Time scale in force before pausing, restored when leaving.
    /// </summary>
    private float _originalTimeScale    = 1.0f;


    //==================================================================
    // Protected Virtual Functions
    //==================================================================
    protected override void OnScreenActivatedInherited()
    {
        FindGuiObjects();
    }

    //==================================================================
    protected override void OnScreenDeactivatedInherited()
    {
    }

    //==================================================================
    protected override void OnInitialiseInherited()
    {
    }

    //==================================================================
    protected override void OnUpdateInherited()
    {
    }

    //==================================================================
    protected override void OnLocationChangeInherited(string[] info)
    {
        // Saved before it is zeroed. If the game was already paused, zero is stored and restored.
        _originalTimeScale = Time.timeScale;
        Time.timeScale = 0.0f;

        SetGuiObjects();
    }

    //==================================================================
    void OnHelp()
    {
        // Toggles the global help flag, then refreshes the on and off indicators to match.
        GlobalInGameData._pHelpOn = !GlobalInGameData._pHelpOn;
        SetGuiObjects();
    }

    //==================================================================
    void OnScreenLeave()
    {
        // Restores the scale only while still paused, so a scale changed elsewhere meanwhile is
        // left alone.
        if( Time.timeScale == 0.0f )
        {
            Time.timeScale = _originalTimeScale;
        }
    }

    //==================================================================
    void OnMainMenuPressed()
    {
        // Rip cords, vehicle and music are shut down before going to the menu.
        VehicleRipCordController.Instance.turnOffRips();

        if( VehicleEngine.Instance != null )
        {
            Destroy( VehicleEngine.Instance.gameObject );
        }

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.StopMusic();
            SoundManager.Instance.UseManagedAudioListener(true);
        }

        // Time scale is restored before following any link.
        OnScreenLeave();
        Facades<FlowFacade>.Instance.FollowLink("Intro");
    }

    //==================================================================
    void OnButtonReleaseRestart()
    {
        OnScreenLeave();
        VehicleRipCordController.Instance.turnOffRips();
        Facades<FlowFacade>.Instance.FollowLink("Loading");
    }

    //==================================================================
    void OnButtonReleaseReturn()
    {
        OnScreenLeave();
        Facades<FlowFacade>.Instance.FollowLink("Game");
    }

    //==================================================================
    private void SetGuiObjects()
    {
        if( _helpOn != null )
        {
            _helpOn.active = GlobalInGameData._pHelpOn;
        }

        if( _helpOff != null )
        {
            _helpOff.active = !GlobalInGameData._pHelpOn;
        }

        // Sets the version text on every refresh, and UpdateNodeValues applies it to the display.
        _versText_Ed.textid =   "84 TTGLOC Web 2013-05-03T17:12:36.120+01:00";
        _versText_Ed.UpdateNodeValues();

    }

    //==================================================================
    private void FindGuiObjects()
    {
        // Each indicator is looked up only once; SetGuiObjects skips any that are still null.
        if( _helpOn == null )                                               
        {
            FindSingleGuiObject( ref _helpOn_Ed, ref _helpOn );
        }

        if( _helpOff == null )                                              
        {
            FindSingleGuiObject( ref _helpOff_Ed, ref _helpOff );
        }
    }
}
