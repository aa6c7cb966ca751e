/*
 * Drives a scene object's local position from child vector nodes. The object is looked up by using
 * the node's Text as a GameObject.Find path, on the first refresh that needs it. Refreshes run on
 * the initialisation message and on every change notification.
 */
using System;
using System.Linq;
using DeepThought;
using UnityEngine;

public class TransformNeuron : NeuronEx
{
	public TransformNeuron(Neuron parent, CreationParameters parameters) : base(parent, parameters) 
	{
		_position = tryGetChild ("position") as VectorNeuron;
		_offset = tryGetChild ("offset") as VectorNeuron;
	}
	
	private bool FindTransform()
	{
		if (_transform == null)
		{
			string path = Text;
			GameObject gameObject = GameObject.Find(path);
			if (gameObject != null)
			{
				_transform = gameObject.transform;
				// Captured only at first lookup, so offsets always apply to the starting position
				// and never accumulate across refreshes.
				_initialPosition = _transform.localPosition;
				
				Debug.Log("Found transform! "+path);
				return true;
			}
			else Debug.LogWarning("Could not find transform "+path);
		}
		return false;
	}
	
	public override void onMessage (Neuron messageItem, Neuron resultItem)
	{
		base.onMessage (messageItem, resultItem);
		string name = messageItem.getName ();
		switch (name)
		{
		case INITIALISE_STRING:
			Refresh(null);
			break;
		}
	}
	
	private void Refresh(string changePath)
	{
		Debug.Log("Transform change!");
		
		if (_transform == null)
		{
			if (!FindTransform()) return;
		}
		
		// When both children exist, "position" wins and "offset" is ignored. A null changePath
		// (the initialisation call) applies unconditionally.
		if (_position != null)
		{
			if (changePath == null || changePath.Contains("position"))
			{
				_transform.localPosition = _position.vector;
			}
		}
		else if (_offset != null)
		{
			if (changePath == null || changePath.Contains("offset"))
			{
				_transform.localPosition = _initialPosition + _offset.vector;
			}
		}
	}
	
	public override bool onChange (string changePath)
	{
		Refresh(changePath);
		return true;
	}
	
	private Transform _transform;
	private VectorNeuron _position;
	private VectorNeuron _offset;
	private Vector4 _initialPosition;
}
