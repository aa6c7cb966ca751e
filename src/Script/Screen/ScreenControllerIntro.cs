using UnityEngine;

[AddComponentMenu("UI/Screens/Lobby")]
public class ScreenControllerIntro : ScreenController
{
    public GUIEd_Object _username_Ed;
    public GUIEd_Object _loginButton_Ed;

    protected override void OnInitialiseInherited()
    {
    }

    protected override void OnScreenActivatedInherited()
    {
    }

    protected override void OnScreenDeactivatedInherited()
    {
    }

    protected override void OnUpdateInherited()
    {
    }

    /// <summary>
    /// On first play, goes to CharacterShop with _firstTimeEntry set; otherwise goes to
    /// TournamentSelect with it cleared.
    /// </summary>
    void OnButtonReleaseStart()
    {
        SoundManager.Instance.PlayOneShot3DSound("Menu_Select_02", Vector3.zero);


        if(GlobalInGameData._firstTimePLay)
        {
            GlobalInGameData._firstTimeEntry = true;
            Facades<FlowFacade>.Instance.FollowLink("CharacterShop");  
        }
        else
        {
            GlobalInGameData._firstTimeEntry = false;
            Facades<FlowFacade>.Instance.FollowLink("TournamentSelect");      
        }     
        
    }
    protected override void OnLocationChangeInherited(string[] info)
    {
        if (SoundManager.Instance != null) 
           SoundManager.Instance.PlayMusic("lavalthelion_01_Main menu",false);

        FindGuiObjects();

        // The screen id comes from the location info array.
        string screenName = info[(int)INFO_ID.SCREEN_ID];
        if (screenName == "copyrightInfo")
        {
            Facades<SaveDataFacade>.Instance.LoadAll();
        }
        else
        {
            Facades<FlowFacade>.Instance.ClearHistory();
        }
        // Username text is blanked and hidden, and the login button deactivated, on every arrival.
        _username_Ed.textid = " ";
        _username_Ed._object.visible = false;
        _loginButton_Ed._object.active = false;
    }


    void FindGuiObjects()
    {
    }

    /// <summary>
    /// Plays the select sound and opens the bio page.
    /// </summary>
    void OnButtonReleaseCoolStuff()
    {
        SoundManager.Instance.PlayOneShot3DSound("Menu_Select_02", Vector3.zero);
        Facades<FlowFacade>.Instance.FollowLink("CoolStuff_Bio");
    }
}
