/*
 * Builds an achievement list under its parent dock and keeps it current from achievement messages.
 * On the initialise message it loads one row from the "AchievementLoader" template for each
 * achievement in the "default" category. Each row is named by its achievement key and stacked
 * vertically. Rows for achievements tagged showSubRequirements get a merged child layout with one
 * label per requirement whose node has type "achievement". It then registers itself with the
 * facade as a notification object. The complete and update handlers find rows by key through the
 * _dock set in Initialise, so Initialise must run before them.
 */
using UnityEngine;
using System.Collections.Generic;
using DeepThought;


public class AchievementUI : Neuron
{
	private GUIScreenDock _dock;
	private GUILoader _template;
	
	public AchievementUI(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
	}
	
	public override void onMessage(Neuron messageItem, Neuron resultItem)
	{
		base.onMessage(messageItem, resultItem);
		switch(messageItem.getName())
		{
		// Completions restored from a save and live completions both take the same path.
		case "onAchievementCompleteFromSave":
		case "onAchievementComplete":
			OnAchievementComplete(messageItem);
			break;
		
		case "onAchievementUpdate":
			OnAchievementUpdate(messageItem);
			break;
		
		case Neuron.INITIALISE_STRING:
			Initialise();
			break;
		}
	}
	
	void OnAchievementComplete(Neuron messageItem)
	{
		string achiKey = messageItem.getChild("achievementName").Text;
		
		Achievement achi = null;
		if (AchievementsFacade.GetInstance() != null)
		{
			achi = AchievementsFacade.GetInstance().GetAchievementByKey(achiKey);
		}
		if(achi == null)
			return;
			
		// Rows are found by name, which Initialise set to the achievement key, so only
		// achievements from the default category have a row to update.
		Neuron obj = _dock.getChild(achi.Key);
		obj.getChild("CompletedIcon").getChild("image").Text =  "Textures/Achievements/achiunlocked";
		
		// Progress is a fraction scaled to a whole percent, for example 0.456 becomes 45.6, which
		// rounds to 46 and is shown as "46%".
		float per = Mathf.Round(achi.Progress * 100);
		
		obj.getChild("AchievementProgress").getChild("textid").Text = per + "%";
			
		if(achi.HasTag("showSubRequirements"))			
		{			
			refreshSubRequirement(obj, achi);
		}		
	}
	
	void OnAchievementUpdate(Neuron messageItem)
	{
		string achiKey = messageItem.getChild("achievementName").Text;
		
		Achievement achi = null;
		if (AchievementsFacade.GetInstance() != null)
		{
			achi = AchievementsFacade.GetInstance().GetAchievementByKey(achiKey);
		}
		if(achi == null)
			return;
			
		Neuron obj = _dock.getChild(achi.Key);
		
		float per = Mathf.Round(achi.Progress * 100);

		obj.getChild("AchievementProgress").getChild("textid").Text = per + "%";
						
		if(achi.HasTag("showSubRequirements"))			
		{			
			refreshSubRequirement(obj, achi);
		}
	}

	/// <summary>
	/// For each completed requirement whose node at its Location has type "achievement", marks the
	/// matching sub-label made in Initialise with "[X]" in place of its "[ ]". Incomplete
	/// requirements are left as they are, so a mark is never cleared here.
	/// </summary>
	void refreshSubRequirement(Neuron guiObj, Achievement achi)
	{
		foreach(AchievementRequirement item in achi.Requirements)
		{
			if(item.HasCompleted)
			{
				Neuron subNode = getRoot().getNeuron(item.Location);
				if (subNode.getType() == "achievement")
				{
					AchievementNode node = (AchievementNode)subNode;
					string key = node.AchievementReference.Key;
					Neuron subObj = guiObj.getChild(key);
					subObj.getChild("textid").Text = key + "[X]";
				}
			}
		}
	}

	void Initialise()
	{
		// The parent must be a GUIScreenDock holding an "AchievementLoader" child, because every
		// later step goes through these two fields.
		_dock = getParent() as GUIScreenDock;
		_template = _dock.getChild("AchievementLoader") as GUILoader;
		
		Debug.Log("Initialising " + _dock.getName());
		
		List<Achievement> achis = new List<Achievement>();
		
		if (AchievementsFacade.GetInstance() != null)
		{
			achis = AchievementsFacade.GetInstance().GetAchievementsByCategory("default");
		}
		
		// With no facade or no default achievements it returns early, which also skips the
		// registration at the end.
		if(achis.Count == 0)
			return;
		
		for(int i = 0; i < achis.Count; i++)
		{
			// Root is read and renamed straight after each load, so every row can later be
			// addressed by its achievement key.
			_template.LoadUnder(_dock);

			GUIObject obj = _template.Root as GUIObject;
			
			obj.setName(achis[i].Key);
			
			obj.getChild("AchievementName").getChild("textid").Text = achis[i].Key;
			
			// Rows are spaced by their own height plus 2, for example with a height of 40 the rows
			// sit at 0, 42 and 84.
			obj.getChild("bounds").getChild("yoffset").Number = i * (obj.getChild("bounds").getChild("height").Number + 2f);		
			
			if(achis[i].HasTag("showSubRequirements"))			
			{
				//merge new gui object to myself
				string newLayout = "<uiobj name=\"Subs\" zdepth=\"15.0\" active=\"false\"><anchor name=\"anchor\" left=\"true\" top=\"true\" right=\"false\" bottom=\"false\" anchorModeH=\"center\" anchorModeV=\"center\"/><rect name=\"bounds\" xoffset=\"" + 0 + "\" yoffset=\"" + 10 + "\" width=\"502\" height=\"32\"/>";
				// Sub-labels step 200 apart from an x of 10, giving 10, 210 and 410. All of them
				// sit at y 30 inside the "Subs" container, which starts inactive.
				float spacing = 0;
				foreach(AchievementRequirement item in achis[i].Requirements)
				{
					Neuron subNode = getRoot().getNeuron(item.Location);
					if (subNode.getType() == "achievement")
					{
						AchievementNode node = (AchievementNode)subNode;
						string key = node.AchievementReference.Key;
						
						string xOffset = (10 + spacing) + "";
						newLayout = newLayout + "<uiobj name=\"" + key + "\" zdepth=\"15.0\" textid=\"" + key + "[ ]\" textfont=\"Arial_32\" textalign=\"left\" textanchor=\"top\" textscale=\"1\"><anchor name=\"anchor\" left=\"true\" top=\"true\" right=\"false\" bottom=\"false\" anchorModeH=\"center\" anchorModeV=\"center\"/><rect name=\"bounds\" xoffset=\"" + xOffset + "\" yoffset=\"" + 30 + "\" width=\"502\" height=\"32\"/></uiobj>";
						spacing = spacing + 200;
					}
				}
				newLayout = newLayout + "</uiobj>";
				obj.merge(newLayout);
			}
		}
		if (AchievementsFacade.GetInstance() != null)
		{
			AchievementsFacade.GetInstance().RegisterNotificationObject(this);
		}
	}
}
