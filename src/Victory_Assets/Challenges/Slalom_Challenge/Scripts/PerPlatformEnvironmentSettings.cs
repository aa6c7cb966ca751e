/*
 * Turns scene fog on or off in Awake according to the platform the game is running on, using one
 * inspector flag per platform group.
 */
using UnityEngine;

public class PerPlatformEnvironmentSettings : MonoBehaviour {

	[System.Serializable]
	public class FogSettings
	{
		public bool iPhone;
		public bool android;
		public bool editor = true;
		public bool webplayer = true;
		public bool others = true;
	}
	
	public FogSettings fog;
	
	void Awake()
	{
		switch(Application.platform)
		{
		case RuntimePlatform.IPhonePlayer:	
			RenderSettings.fog = fog.iPhone;
			break;
		case RuntimePlatform.Android:
			RenderSettings.fog = fog.android;
			break;
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.WindowsEditor:
			RenderSettings.fog = fog.editor;
			break;
		case RuntimePlatform.OSXWebPlayer:
		case RuntimePlatform.WindowsWebPlayer:
			RenderSettings.fog = fog.webplayer;
			break;
		// Any platform not listed above, including standalone builds, uses the others flag.
		default:
			RenderSettings.fog = fog.others;
			break;
		}
	}
}
