/*
 * Adds an assignable Achievement reference to the base node type; message handling passes straight
 * through to the base class and adds no cases of its own.
 */
using UnityEngine;
using DeepThought;

public class AchievementNode : Neuron
{
	public AchievementNode(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
	}
	
	public Achievement AchievementReference
	{
		get { return _achievementRef; }
		set { _achievementRef = value; }
	}

	public override void onMessage (Neuron messageItem, Neuron resultItem)
	{
		base.onMessage (messageItem, resultItem);
		
		string name = messageItem.getName();
		switch( name )
		{
		}
	}
	
	Achievement _achievementRef;
}
