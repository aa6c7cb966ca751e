/*
 * Shows a popup picked by name from the configured `popups`, using the second entry of the
 * location info. The popup's `confirmAction` is checked first. If its condition is already met,
 * the confirm runs at once without showing text. Otherwise the message and title are shown.
 * Confirming either goes back or chains to the "SAFE_SIGN_IN" popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScreenControllerDialog : ScreenController 
{
	public GUIEd_Object message;
	public GUIEd_Object title;
	public List<PopupConfig> popups;
	
	private string _confirmAction = string.Empty;

	//--------------------------------
	// INITIALIZE
	//--------------------------------	

	protected override void OnScreenActivatedInherited() {}
	protected override void OnScreenDeactivatedInherited() {}
	protected override void OnInitialiseInherited() {}
	protected override void OnUpdateInherited() {}
	
	private void OnConfirm ()
	{
		switch (_confirmAction)
		{
			case "signIn":
				Facades<FlowFacade>.Instance.GoBack(string.Empty);
				break;
			case "checkConnection":
				ShowPopup ("SAFE_SIGN_IN");
				break;
			default:
				Facades<FlowFacade>.Instance.GoBack(string.Empty);
				break;
		}
	}
	
	private bool CheckAutoConfirm ()
	{
		switch (_confirmAction)
		{
			case "signIn":
				// The "signIn" popup is skipped when the user is not signed in. "checkConnection"
				// is skipped when the user is online. Any other action is never skipped.
				if (!Facades<UserAccountFacade>.Instance.isSignedIn) return true;
				break;
			case "checkConnection":
				if (Facades<UserAccountFacade>.Instance.isOnline) return true;
				break;
			default:
				return false;
		}
		
		return false;
	}
	
	protected override void OnLocationChangeInherited (string[] info)
	{
		// The info array must have at least two entries.
		string confirmState = info[1];
		
		ShowPopup (confirmState);
	}
	
	private void ShowPopup (string link)
	{
		PopupConfig popupConfig = popups.Find (delegate(PopupConfig child) {
			return child.name == link;
		});
		
		if (popupConfig == null)
		{
			Debug.LogError ("Unknown dialog '" + link + "'");
			message.textid = string.Empty;
			title.textid = string.Empty;
			_confirmAction = string.Empty;
			
			// Goes back only while the flow is still at "Dialog".
			if (Facades<FlowFacade>.Instance.CurrentLocation == "Dialog")
			{
				Facades<FlowFacade>.Instance.GoBack(string.Empty);
			}
			
			return;
		}
		
		_confirmAction = popupConfig.confirmAction;
		
		if (CheckAutoConfirm ())
		{
			OnConfirm();
			return;
		}
		
		message.textid = popupConfig.message;
		title.textid = popupConfig.title;
		
		// Clearing "checkConnection" after display means a later confirm takes the default path
		// and goes back.
		if (_confirmAction == "checkConnection")
			_confirmAction = string.Empty;
	}
}

[Serializable]
public class PopupConfig
{
	public string name;
	public string message;
	public string title;
	public string confirmAction;
}
