using System;
using DeepThought;
using UnityEngine;

// The player's LEGO ID account as the services see it: signed in or not, the online save, the friends.
// The session token in PlayerPrefs (the stand-in for the browser's sign-in cookie) names the player to the services; the page
// signs that session in, then opens the Login location. There the facade asks the sign-in service about the session and
// tells ChimaUserAccountFacade: USER_SIGNED_IN or USER_NOT_SIGNED_IN, for LoadState LOAD_STATE_SUCCESS (with the
// online save as child "savedata", when there is one) or LOAD_STATE_FAIL, and for SaveState SAVE_STATE_SUCCESS or
// SAVE_STATE_FAIL. A call that fails comes back without its reply's data. Its calls are configured in LEGOIDFacade.
public class UserAccountFacade : Neuron
{
	#region -variables
	private const string _cPrefsKey_SessionToken = "LEGOID_SessionToken";
	private const string _cLocation_Login = "Login";
	private const string _cMessage_LocationChange = "onLocationChange";
	private const string _cCall_CheckSignIn = "checkSignIn";
	private const string _cCall_LoadState = "loadState";
	private const string _cCall_SaveState = "saveState";
	private const string _cCall_ListFriends = "getFriendshipList";
	private const string _cCall_AddFriend = "requestFriendship";
	private const string _cNodeName_SignedIn = "signedIn";
	private const string _cNodeName_SaveData = "savedata";
	private const string _cNodeName_Saved = "saved";

	private bool _signedIn = false;
	private bool _online = false;
	// one saveState call is out at a time; a save asked for meanwhile waits, only the latest tree kept
	private bool _saveOut = false;
	private string _saveWaiting = null;
	#endregion

	#region -construction
	public UserAccountFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		Facades<UserAccountFacade>.Register(this);
	}
	#endregion

	#region -properties
	// as the last sign-in check found it
	public bool isSignedIn
	{
		get { return _signedIn; }
	}

	// whether the sign-in service answered the last check
	public bool isOnline
	{
		get { return _online; }
	}
	#endregion

	#region -calls
	public void LoadState()
	{
		new ConfiguredRequest(this, _cCall_LoadState, SessionToken());
	}

	// SaveDataFacade's saved tree, sent when the player is signed in
	public void SaveState(Neuron saved)
	{
		if (_signedIn)
		{
			_saveWaiting = saved.serialize();
			SendWaitingSave();
		}
	}

	private void SendWaitingSave()
	{
		if (_saveOut || _saveWaiting == null)
		{
			return;
		}
		string data = _saveWaiting;
		_saveWaiting = null;
		_saveOut = true;
		new ConfiguredRequest(this, _cCall_SaveState, data, new string[] { SessionToken() });
	}

	// ChimaFriendshipFacade gets the reply
	public void ListFriends()
	{
		new ConfiguredRequest(Facades<ChimaFriendshipFacade>.Instance, _cCall_ListFriends, SessionToken());
	}

	// ChimaFriendshipFacade gets the reply
	public void AddFriend(string legoId)
	{
		new ConfiguredRequest(Facades<ChimaFriendshipFacade>.Instance, _cCall_AddFriend, SessionToken(), Uri.EscapeDataString(legoId));
	}
	#endregion

	#region -messages
	public override void onMessage(Neuron messageItem, Neuron resultItem)
	{
		base.onMessage(messageItem, resultItem);

		switch (messageItem.getName())
		{
			case INITIALISE_STRING:
				if (Facades<FlowFacade>.Instance != null)
				{
					Facades<FlowFacade>.Instance.AddLocationChangeTarget(this);
				}
				break;
			case _cMessage_LocationChange:
				if (messageItem.getText("currentLocation") == _cLocation_Login)
				{
					new ConfiguredRequest(this, _cCall_CheckSignIn, SessionToken());
				}
				break;
			case _cCall_CheckSignIn:
				HandleSignInChecked(messageItem.tryGetChild(_cNodeName_SignedIn));
				break;
			case _cCall_LoadState:
				HandleStateLoaded(messageItem.tryGetChild(_cNodeName_SaveData));
				break;
			case _cCall_SaveState:
				_saveOut = false;
				TellAccount(Extensions.CreateMessage(messageItem.tryGetChild(_cNodeName_Saved) != null ? "SAVE_STATE_SUCCESS" : "SAVE_STATE_FAIL", null));
				SendWaitingSave();
				break;
		}
	}

	private void HandleSignInChecked(Neuron signedIn)
	{
		_online = signedIn != null;
		_signedIn = signedIn != null && signedIn.Boolean;
		Debug.Log("UserAccountFacade::HandleSignInChecked - signed in: " + _signedIn + ", online: " + _online);
		TellAccount(Extensions.CreateMessage(_signedIn ? "USER_SIGNED_IN" : "USER_NOT_SIGNED_IN", null));
	}

	// the reply's savedata holds the saved tree as XML text; it is empty when the player has no online save yet
	private void HandleStateLoaded(Neuron savedata)
	{
		if (savedata == null)
		{
			Debug.LogWarning("UserAccountFacade::HandleStateLoaded - the state service sent no save data");
			TellAccount(Extensions.CreateMessage("LOAD_STATE_FAIL", null));
			return;
		}

		Neuron messageItem = Extensions.CreateMessage("LOAD_STATE_SUCCESS", null);
		if (!string.IsNullOrEmpty(savedata.Text))
		{
			messageItem.add(Neuron.generate("<node name=\"" + _cNodeName_SaveData + "\">" + savedata.Text + "</node>", null));
		}
		TellAccount(messageItem);
	}

	private void TellAccount(Neuron messageItem)
	{
		if (Facades<ChimaUserAccountFacade>.Instance == null)
		{
			Debug.LogWarning("UserAccountFacade::TellAccount - no ChimaUserAccountFacade for " + messageItem.getName());
			return;
		}
		Facades<ChimaUserAccountFacade>.Instance.message(messageItem);
	}
	#endregion

	#region -private
	// made once for this player, then kept
	private static string SessionToken()
	{
		if (!PlayerPrefs.HasKey(_cPrefsKey_SessionToken))
		{
			PlayerPrefs.SetString(_cPrefsKey_SessionToken, Guid.NewGuid().ToString("N"));
			PlayerPrefs.Save();
		}
		return PlayerPrefs.GetString(_cPrefsKey_SessionToken);
	}
	#endregion
}
