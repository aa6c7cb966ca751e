using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Loads a list of resources ( paths under a Resources folder ) and keeps them, so that a scene loaded additively finds
/// them ready. Several can sit on one object: the high priority lists load before the scenes, the others after
/// ( see AdditiveSceneLoaderOnStart ). DoLoad loads one a frame, DoLoadForce loads what is left at once.
/// </summary>
public class ResourceLoader : MonoBehaviour
{
	#region inspector
	public bool 									highPriorityList 		= false;	// load before the scenes
	public string[] 								resourceNames 			= new string[0];
	#endregion

	#region internal members
	/// <summary>
	/// Holding the loaded objects here keeps them referenced for as long as this loader lives.
	/// </summary>
	private readonly List<Object> 					_loaded 				= new List<Object>();
	private int 									_nextToLoad 			= 0;
	private bool 									_loading 				= false;
	private bool 									_loadComplete 			= false;
	#endregion

	#region properties
	public bool 									LoadComplete							{ get { return _loadComplete; } }
	/// <summary>
	/// A null list counts as empty, so either load finishes at once with nothing loaded.
	/// </summary>
	private int 									_pCount									{ get { return resourceNames == null ? 0 : resourceNames.Length; } }
	#endregion

	#region loading
	/// \brief starts loading the list over the next frames; LoadComplete tells when it is done
	public void DoLoad()
	{
		// Calling again while loading or after completion does nothing.
		if( _loading || _loadComplete )
		{
			return;
		}

		_loading = true;
		StartCoroutine( LoadOverFrames() );
	}

	/// \brief loads all of the list that is left, now
	public void DoLoadForce()
	{
		if( _loadComplete )
		{
			return;
		}

		// This may run while LoadOverFrames is in progress. It loads the rest, and the coroutine
		// then stops on _loadComplete.
		while( _nextToLoad < _pCount )
		{
			LoadNext();
		}

		Finish();
	}

	private IEnumerator LoadOverFrames()
	{
		while( !_loadComplete && _nextToLoad < _pCount )
		{
			LoadNext();
			yield return null;
		}

		Finish();
	}

	private void LoadNext()
	{
		string resourceName = resourceNames[ _nextToLoad ];
		// The index moves on before the checks, so an empty or missing name is skipped rather than
		// retried.
		++_nextToLoad;

		if( string.IsNullOrEmpty( resourceName ) )
		{
			return;
		}

		Object resource = Resources.Load( resourceName );
		if( resource == null )
		{
			Debug.LogWarning( "ResourceLoader::LoadNext - could not load resource: " + resourceName );
			return;
		}

		_loaded.Add( resource );
	}

	private void Finish()
	{
		_loading = false;
		_loadComplete = true;
	}
	#endregion
}
