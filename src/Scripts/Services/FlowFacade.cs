/*
 * Moves between named locations. FollowLink looks up a link's target location under links, pushes
 * the location it leaves onto the history and calls ChangeLocation, while GoBack pops the history
 * instead. ChangeLocation shifts the current location to previous and sends each registered target
 * its own onLocationChange message naming previousLocation, currentLocation and the link. The
 * history list is all GoBack has to go on, and ClearHistory empties it.
 */
using System.Collections.Generic;
using DeepThought;
using UnityEngine;

// The game's flow: follows links from location to location, keeps the history for GoBack, and tells its targets of each change.
// The graph is data: each child of its "links" node maps the link of that name to the location in its value.
public class FlowFacade : Neuron
{
	#region -variables
	private static readonly string _cNodeName_Links = "links";
	private static readonly string _cMessageName = "onLocationChange";

	private string _currentLocation = string.Empty;
	private string _previousLocation = string.Empty;
	private List<string> _history = new List<string>();
	private List<Neuron> _locationChangeTargets = new List<Neuron>();
	#endregion

	#region -construction
	public FlowFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		Facades<FlowFacade>.Register(this);
	}
	#endregion

	#region -properties
	public string CurrentLocation
	{
		get { return _currentLocation; }
	}

	public string PreviousLocation
	{
		get { return _previousLocation; }
	}
	#endregion

	#region -flow
	public void AddLocationChangeTarget(Neuron target)
	{
		// Null and repeated targets are skipped, so each target hears of a change once.
		if (target != null && !_locationChangeTargets.Contains(target))
		{
			_locationChangeTargets.Add(target);
		}
	}

	public void FollowLink(string link)
	{
		Neuron linkNode = tryGetNeuron(_cNodeName_Links + "/" + link);
		if (linkNode == null || string.IsNullOrEmpty(linkNode.Text))
		{
			Debug.LogWarning("FlowFacade::FollowLink - no location for link '" + link + "' from '" + _currentLocation + "'");
			return;
		}

		// The first location isn't pushed, so from the start location GoBack warns rather than
		// returning to an empty location.
		if (_currentLocation.Length > 0)
		{
			_history.Add(_currentLocation);
		}
		ChangeLocation(linkNode.Text, link);
	}

	public void GoBack(string link)
	{
		if (_history.Count == 0)
		{
			Debug.LogWarning("FlowFacade::GoBack - there is no location to go back to from '" + _currentLocation + "'");
			return;
		}

		// The location being left isn't pushed here: after following A, B, C, GoBack gives B, then
		// A, then a warning.
		string location = _history[_history.Count - 1];
		_history.RemoveAt(_history.Count - 1);
		ChangeLocation(location, link);
	}

	public void ClearHistory()
	{
		_history.Clear();
	}

	private void ChangeLocation(string location, string link)
	{
		_previousLocation = _currentLocation;
		_currentLocation = location;
		Debug.Log("FlowFacade::ChangeLocation - from '" + _previousLocation + "' to '" + _currentLocation + "' via link '" + link + "'");

		// Iterating a copy lets a target add targets while it is being messaged without breaking
		// the loop.
		foreach (Neuron target in _locationChangeTargets.ToArray())
		{
			Neuron messageItem = Extensions.CreateMessage(_cMessageName, null);
			messageItem.addChild("previousLocation", _previousLocation);
			messageItem.addChild("currentLocation", _currentLocation);
			messageItem.addChild("link", link);
			target.message(messageItem);
		}
	}
	#endregion
}
