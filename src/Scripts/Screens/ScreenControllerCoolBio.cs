/*
 * Pages through an inspector-set array of bios one at a time, with wrap-around. Activation
 * resolves the GUI objects and resets to the first page. Location change and the left and right
 * presses redraw the name, the bio text and an "n/total" page label. They also show only the
 * current bio's image.
 */
using System;
using UnityEngine;

public class ScreenControllerCoolBio : ScreenController
{	
	#region -variables
	public GUIEd_Object _nameText_Ed;
	public GUIEd_Object _bioText_Ed;
	public GUIEd_Object _pageText_Ed;

	public BioData[]			_bioData;
	private int					_currentBio;	
	private int					_numBios;

	private GUIObject 			_nameText;
	private GUIObject 			_bioText;
	private GUIObject 			_pageText;
	
	[System.Serializable]
	public class BioData
	{
		public string			_nameStringId;		
		public string			_bioStringId;
		
		public GUIEd_Object		_bioImage_Ed;
		
		internal GUIObject		_bioImage;		
	}
	#endregion
	#region -screen handler functions
	//NOTE - overriden from main class
	protected override void OnInitialiseInherited()
	{
		// NOTE nothing to do here mate
	}
		
	//NOTE - overriden from main class
	protected override void OnScreenActivatedInherited()
	{
		// order is slightly different here cause we want to do our intialisation stuff first
		FindGuiObjects();	
		
		_currentBio 	= 0;
		// Paging wraps on this count, which is taken from the array at each activation.
		_numBios		= _bioData.Length;
	}
	
	//NOTE - overriden from main class
	protected override void OnScreenDeactivatedInherited()
	{
	}
	
	//NOTE - overriden from main class
	protected override void OnUpdateInherited()
	{
	}
	
	//NOTE - overriden from main class
	protected override void OnLocationChangeInherited(string[] info)
	{
		LookUpInitialData();
		
		SetGuiElements();
	}
	
	// Event Sinks
	private void OnLeftPressed()
	{
		_currentBio--;
		// Wraps backwards, for example with 4 bios going left from 0 gives 3.
		if(_currentBio < 0)
		{
			_currentBio 	= _numBios - 1;
		}
		
		SetGuiElements();
	}
	
	private void OnRightPressed()
	{
		_currentBio++;
		if(_currentBio >= _numBios)
		{
			_currentBio 	= 0;
		}
		
		SetGuiElements();
	}
	#endregion
		
	#region - real data funcs
	private void LookUpInitialData()
	{	
	}
	
	void SetGuiElements()
	{
		// A null entry leaves the whole page as it was.
		if(_bioData[_currentBio] == null) return;
			
		if(_nameText != null)
			_nameText.guiText						= _bioData[_currentBio]._nameStringId;
		if(_bioText != null)
			_bioText.guiText						= _bioData[_currentBio]._bioStringId;
		
		if(_pageText != null)
			_pageText.guiText						= (_currentBio + 1) + "/" + _numBios;
		
		// Every image is hidden first, so exactly the current bio's image ends up visible.
		for(int i = 0; i < _numBios; i++)
		{
			if(_bioData[i] == null) continue;
			if(_bioData[i]._bioImage == null) continue;
				
			_bioData[i]._bioImage.visible			= false;
		}
		
		if(_bioData[_currentBio] != null && _bioData[_currentBio]._bioImage != null)
			_bioData[_currentBio]._bioImage.visible	= true;	
	}	
	#endregion

	#region - gui finders
	/// <summary>
	/// Only references not yet resolved are looked up, including each bio's image.
	/// </summary>
	void FindGuiObjects()
	{
		if(_nameText == null)
		{
			FindSingleGuiObject(ref _nameText_Ed, ref _nameText);	
		}
		
		if(_bioText == null)
		{
			FindSingleGuiObject(ref _bioText_Ed, ref _bioText);	
		}
		
		if(_pageText == null)
		{
			FindSingleGuiObject(ref _pageText_Ed, ref _pageText);	
		}
		
		foreach(BioData data in _bioData)
		{
			if(data == null) continue;
			
			if(data._bioImage == null)
			{
				FindSingleGuiObject(ref data._bioImage_Ed, ref data._bioImage);	
			}
		}
	}
	#endregion
}
