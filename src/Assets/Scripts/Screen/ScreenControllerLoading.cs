/*
 * Shows a loading screen with a spinning icon and one hint page, then loads the race route's scene
 * asynchronously and follows the Game link once it has loaded. Hints are shown in order, two pages
 * per screen element, until all have been seen; after that a random element and page are picked.
 * Each location change also saves displayed tutorials and resets race data before the load starts.
 */
using UnityEngine;

public class ScreenControllerLoading : ScreenController
{
    // Elemetns

    [System.Serializable] 
    public class screensElements
    {
        /// <summary>
        /// Holds two hint pages, each an image with its text. Hint number n maps to element n/2 and
        /// to page 1 when n is even, page 2 when n is odd.
        /// </summary>
        public GUIEd_Object  _screen1_Ed                        = null;
        public GUIEd_Object  _screen2_Ed                        = null;
        public GUIEd_Object  _text1_Ed                          = null;
        public GUIEd_Object  _text2_Ed                          = null;
        internal GUIObject   _screen1                           = null;
        internal GUIObject   _screen2                           = null;
        internal GUIObject   _text1                             = null;
        internal GUIObject   _text2                             = null;

    }
    public GUIEd_Object _spinner_Ed                             = null;
    internal GUIObject _spinner                                 = null;

    public screensElements[] _screensElements;
    private int _currentScreenElement;

    //==================================================================
    // Protected Virtual Functions
    //==================================================================
    protected override void OnInitialiseInherited()
    {
        FindGuiObjects();
    }

    //==================================================================
    protected override void OnScreenActivatedInherited()
    {
    }
    
    //==================================================================
    protected override void OnScreenDeactivatedInherited()
    {
    }

    //==================================================================
    protected override void OnUpdateInherited()
    {
        // update spinner's rotation
        _spinner_Ed.imagerot -= (360.0f / 15.0f );
        // The rotation steps a fixed 360/15 = 24 degrees per frame, one full turn every 15 frames
        // whatever the frame time. PollImageProperties applies the new angle.
        _spinner_Ed.PollImageProperties();
    }

    //==================================================================
    protected override void OnLocationChangeInherited(string[] info)
    {
        // Picks and advances the hint before the race state below is reset.
        SetGuiElements();

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.StopMusic();
        }

        // Updates the displayed-tutorials record, which the following Save("tutorials") writes
        // out.
        _gameData.SaveTutorialsDisplayed();

        // Save the tutorials here (triggers on the
        // loading screen) for the most robust event
        _gameData.Save("tutorials");

        // a race starts here (LevelSelect's Race, EndOfRace's Replay, Pause's Restart): its own state, then its scene
        GlobalInGameData.ResetGameData();
        _gameData.ResetRaceAchievments();
        GlobalInGameData._pCompletedStage = 0;
        // The scene loads in the coroutine so the screen and spinner keep updating meanwhile.
        StartCoroutine(LoadRace());
    }

    //==================================================================
    // loads the scene of the race's route and goes into the race once it has loaded
    private System.Collections.IEnumerator LoadRace()
    {
        // The scene name is the route prefab base plus the route number; the yield resumes only
        // once loading completes.
        yield return Application.LoadLevelAsync(GlobalDefines._cRoutePrefabNameBase + GlobalInGameData._pRouteNum);
        Facades<FlowFacade>.Instance.FollowLink("Game");
    }

    //==================================================================
    private void SetGuiElements()
    {
        int screenCount                     = _screensElements.Length;

        _gameData.LoadTutorialsDisplayed();
        int hintNumber                      = GlobalInGameData._hintNumber;

        // Every page is hidden first, so exactly one page ends up active.
        for( int i=0; i< screenCount; i++ )
        {
            _screensElements[i]._screen1.active = false;
            _screensElements[i]._screen2.active = false;
            _screensElements[i]._text1.active   = false;
            _screensElements[i]._text2.active   = false;
        }


        // For example, with 3 elements, hints 0 to 5 are shown in order (hint 3 is element 1, page
        // 2), and from hint 6 on the choice is random.
        if( hintNumber >= (screenCount*2))
        {
            _currentScreenElement = UnityEngine.Random.Range(0, screenCount );
            // Re-rolls until the element has at least one page image.
            while (_screensElements[_currentScreenElement]._screen1 == null && _screensElements[_currentScreenElement]._screen2 == null)
            {
                _currentScreenElement = UnityEngine.Random.Range(0, screenCount);
            }
            hintNumber = UnityEngine.Random.Range(0, 2);
        }
        else
        {
            _currentScreenElement = hintNumber/2;
            // The counter advances only while hints are shown in order.
            GlobalInGameData._hintNumber++;
        }


        if( (hintNumber&1)==0 )
        {
            _screensElements[_currentScreenElement]._screen1.active = true;
            _screensElements[_currentScreenElement]._text1.active   = true;
        }
        else
        {
            _screensElements[_currentScreenElement]._screen2.active = true;
            _screensElements[_currentScreenElement]._text2.active   = true;
        }
    }


    //==================================================================
    private void FindGuiObjects()
    {
        // Looked up once, then activated on every initialisation.
        if (_spinner == null)
        {
            FindSingleGuiObject(ref _spinner_Ed, ref _spinner);
            _spinner.active = false;
        }
        _spinner.active = true;

        int loopCount = _screensElements.Length;
        for( int i=0; i< loopCount; i++ )
        {
            // Each page is looked up only while its slot is still null.
            if (_screensElements[i]._screen1 == null)
            {
                FindSingleGuiObject(ref _screensElements[i]._screen1_Ed,    ref _screensElements[i]._screen1 );
            }
            if (_screensElements[i]._screen2 == null)
            {
                FindSingleGuiObject(ref _screensElements[i]._screen2_Ed, ref _screensElements[i]._screen2);
            }
            if (_screensElements[i]._text1 == null)
            {
                FindSingleGuiObject(ref _screensElements[i]._text1_Ed, ref _screensElements[i]._text1);
            }
            if (_screensElements[i]._text2 == null)
            {
                FindSingleGuiObject(ref _screensElements[i]._text2_Ed, ref _screensElements[i]._text2);
            }
        }
    }
}
