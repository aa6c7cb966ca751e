using UnityEngine;

public class ScreenControllerLogin : ScreenController
{
    /// <summary>
    /// -1 means inactive. While the screen is shown the counter counts down to 0 and stops there.
    /// </summary>
    private int         _checkSignIn                    = -1;            // number of frames before user status is checked

    //==================================================================
    // NOTE: Attempting to login or push data to Open-Feint prior to gameplay
    //       proved problematic for a number of reasons including button responsiveness,
    //       potential for stalling, and most importantly - color depth issues.
    //
    //       The system has been abandoned for now, to be revisited when the platform behaviour
    //       is further defined
    //==================================================================


    //==================================================================
    // Protected Virtual Functions
    //==================================================================
    protected override void OnScreenActivatedInherited()
    {
        UnityIOS.ShowSpinner();
        // Three update frames before the sign-in status is due.
        _checkSignIn                    = 3;
    }

    //==================================================================
    protected override void OnScreenDeactivatedInherited()
    {
        _checkSignIn = -1;
        UnityIOS.HideSpinner();
    }

    //==================================================================
    protected override void OnInitialiseInherited()
    {
    }

    //==================================================================
    protected override void OnUpdateInherited()
    {
        if( _checkSignIn > 0 )
        {
            _checkSignIn--;
        }
    }

    //==================================================================
    protected override void OnLocationChangeInherited(string[] info)
    {
    }
}
