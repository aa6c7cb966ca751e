/*
 * Drives what follows a sign-in check. When signed in, it asks UserAccountFacade to load the
 * online state at the end of the frame. When not signed in, it leaves the current screen and loads
 * local save data. A load reply, whether it succeeds or fails, leaves the Login screen if that is
 * the current location; a successful reply with savedata first syncs it into SaveDataFacade.
 * Coroutines run on a hidden GameObject created in the constructor, because this facade is a
 * Neuron and cannot start them itself.
 */
using System.Collections;
using System.Collections.Generic;

using DeepThought;

using UnityEngine;

public class ChimaUserAccountFacade : Neuron
{
    private bool _signedIn;
    private bool _savingAfterLoad;
	private MonoBehaviour _mono;

    public ChimaUserAccountFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters)
    {
        Facades<ChimaUserAccountFacade>.Register(this);

		// This object is hidden from the hierarchy, and its DontDestroyOnLoad component hosts the
		// coroutines started by HandleSignedIn and HandleNotSignedIn.
		GameObject go = new GameObject();
		_mono = go.AddComponent<DontDestroyOnLoad>();
		go.hideFlags = HideFlags.HideInHierarchy;
    }

    /// <summary>
    /// In the editor the answer is the local flag, which stays false until USER_SIGNED_IN arrives;
    /// on a device it defers to UserAccountFacade.
    /// </summary>
    public bool isSignedIn
    {
        get
        {
            if (Application.isEditor)
            {
                return _signedIn;
            }
            else
            {
                return Facades<UserAccountFacade>.Instance.isSignedIn;
            }
        }
    }

    public override void onMessage(Neuron messageItem, Neuron resultItem)
    {
        base.onMessage(messageItem, resultItem);
        string id = messageItem.getName();

        switch (id)
        {
            case "USER_NOT_SIGNED_IN":
                HandleNotSignedIn();
                break;
            case "USER_SIGNED_IN":
                HandleSignedIn();
                break;
            case "SIGNIN_SUCCESS":
                // We don't care, we'll load whether or not we signed in successfully
                break;
            case "SIGNIN_FAIL":
                // We don't care, we'll load anyway
                break;
            case "LOAD_STATE_SUCCESS":
                // The savedata child may be absent, and HandleLoadSuccess treats that as the user
                // having no online save yet.
                HandleLoadSuccess(messageItem.tryGetChild("savedata"));
                break;
            case "LOAD_STATE_FAIL":
                HandleLoadFail();
                break;
            case "SAVE_STATE_SUCCESS":
                HandleSaveSuccess();
                break;
            case "SAVE_STATE_FAIL":
                HandleSaveFail();
                break;
            default:
                Debug.Log("Chima UA unhandled message: " + id);
                break;
        }
    }

    private void HandleLoadSuccess(Neuron savedata)
    {
        Debug.Log("Load successful");

        if (savedata != null)
        {
            Facades<SaveDataFacade>.Instance.SyncAll(savedata);
            Debug.Log("Syncing with local save...");
        }
        else
        {
            Debug.Log("User does not yet have an online save");
        }

        QuitLoginScreen();
    }

    private void HandleLoadFail()
    {
        QuitLoginScreen();
    }

    /// <summary>
    /// The check for Login means a load reply only pops the screen when the login screen is
    /// showing.
    /// </summary>
    private void QuitLoginScreen()
    {
        if (Facades<FlowFacade>.Instance.CurrentLocation == "Login")
		    Facades<FlowFacade>.Instance.GoBack(string.Empty);
    }

    private void HandleSaveSuccess()
    {
        _savingAfterLoad = false;
    }

    private void HandleSaveFail()
    {
        _savingAfterLoad = false;
    }

    private void HandleSignedIn()
    {
        _signedIn = true;
        _mono.StartCoroutine(LoadState());
    }

    private void HandleNotSignedIn()
    {
        Debug.Log("Not signed in, loading local save data");
		// Unlike the signed-in path, this leaves the current screen at once instead of waiting for
		// a load reply.
		Facades<FlowFacade>.Instance.GoBack(string.Empty);
		_mono.StartCoroutine(LoadLocal());
    }

    private IEnumerator LoadState()
    {
        // Waiting for the end of the frame moves the load request out of the message handler to
        // later in the same frame.
        yield return new WaitForEndOfFrame();

        Debug.Log("Signed in, loading online save data");
        Facades<UserAccountFacade>.Instance.LoadState();

        yield return null;
    }

    private IEnumerator LoadLocal()
    {
        yield return new WaitForEndOfFrame();

		Facades<SaveDataFacade>.Instance.LoadAll();

        yield return null;
    }
}
