/*
 * A persistent bridge between the game and the page hosting it. It forwards Unity log output to
 * page functions through Application.ExternalCall, and it exposes public methods that drive
 * FlowFacade navigation, add studs and clear saved games. Awake keeps a single instance across
 * scene loads. OnEnable and OnDisable attach and detach the log callback. Sign-in results,
 * including the iOS web UI close, go through UserSignedIn.
 */
using System;
using UnityEngine;

public class ExternalMessageHandler : MonoBehaviour
{
	[HideInInspector]
	public int selectedSaveKey;

	public DeepThoughtRef deepThought;

	private void Awake()
	{
		// The count includes this instance, so finding more than one destroys this GameObject; a
		// lone instance is marked to survive scene loads.
		if (UnityEngine.Object.FindSceneObjectsOfType(typeof(ExternalMessageHandler)).Length > 1)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			UnityEngine.Object.DontDestroyOnLoad(this);
		}
	}

	public void AddSomePoints()
	{
		Facades<GameDataFacade>.Instance.ModifyStuds(10000000);
	}

	private void OnEnable()
	{
		Application.RegisterLogCallback(OnLog);
	}

	private void OnDisable()
	{
		// Passing null removes the log callback, so nothing is forwarded while the component is
		// disabled.
		Application.RegisterLogCallback(null);
	}

	/// <summary>
	/// Maps severity to a page function name. Error, Exception and Assert all go to DebugError, and
	/// the stack trace is dropped.
	/// </summary>
	private void OnLog(string message, string stacktrace, LogType type)
	{
		switch (type)
		{
		case LogType.Log:
			Application.ExternalCall("DebugLog", message);
			break;
		case LogType.Warning:
			Application.ExternalCall("DebugWarning", message);
			break;
		case LogType.Error:
		case LogType.Exception:
		case LogType.Assert:
			Application.ExternalCall("DebugError", message);
			break;
		}
	}

	public void UserSignedIn(int status)
	{
		// Only a status of exactly 1 counts as signed in and follows the Login link; every other
		// value just logs a warning.
		if (status == 1)
		{
			Facades<FlowFacade>.Instance.FollowLink("Login");
		}
		else
		{
			Debug.LogWarning("User did not sign in");
		}
	}

	public void RestartGame(int arg)
	{
		Debug.Log("RestartGame " + arg);
		// Restart and quit behave the same: they act only while the flow is on Game Screen, where
		// they send it to Results, and the argument is only logged.
		if (Facades<FlowFacade>.Instance.CurrentLocation == "Game Screen")
		{
			Facades<FlowFacade>.Instance.FollowLink("Results");
		}
	}

	public void QuitGame(int arg)
	{
		Debug.Log("QuitGame " + arg);
		if (Facades<FlowFacade>.Instance.CurrentLocation == "Game Screen")
		{
			Facades<FlowFacade>.Instance.FollowLink("Results");
		}
	}

	public void ClearAllSaves()
	{
		// Does nothing outside play mode.
		if (!Application.isPlaying)
		{
			return;
		}
		// When the static key is unset, it is first read from the GameSceneInitialise on the
		// referenced object; the method gives up with a warning if that object or its key is
		// missing.
		if (SaveDataFacade.TITLE_SAVE_KEY == null)
		{
			if (deepThought == null || deepThought.deepThought == null)
			{
				Debug.LogWarning("Cannot clear save data");
				return;
			}
			string titleSaveKey = deepThought.deepThought.GetComponent<GameSceneInitialise>()._titleSaveKey;
			if (titleSaveKey == null)
			{
				Debug.LogWarning("Cannot clear save data");
				return;
			}
			SaveDataFacade.TITLE_SAVE_KEY = titleSaveKey;
		}
		string[] titleSaveKeys = SaveDataFacade.GetTitleSaveKeys();
		if (titleSaveKeys != null)
		{
			foreach (string saveKey in titleSaveKeys)
			{
				// Only keys that PlayerPrefs actually holds are cleared, so listed but never-saved
				// keys are skipped.
				if (PlayerPrefs.HasKey(saveKey))
				{
					Debug.Log("Clearing " + saveKey);
					SaveDataFacade.ClearLocalSaveData(saveKey);
				}
			}
		}
	}

	public void iOS_CloseWebUI()
	{
		Debug.Log("User signed in");
		// Closing the web UI counts as a successful sign-in.
		UserSignedIn(1);
	}

	public void iOS_QuitWebUI()
	{
		Debug.Log("Quit sign in");
	}

	public void iOS_QuitWebUIWithProblem()
	{
		Debug.Log("Quit sign in with problem");
	}
}
