/*
 * Models one achievement as two neurons: a definition node that holds its setup, including
 * rewards, and a value node whose Boolean records completion and may hold a completion timestamp.
 * Requirements are wired in through SetRequirements and call ReEvaluateRequirements when their
 * state changes. That method combines them under the master rule into a 0 to 1 Progress. When the
 * rule holds, it marks the value node, notifies AchievementsFacade and issues rewards on the first
 * completion. Category must be set before SetRequirements and SetupRewards, and ValueNode before
 * HasCompleted or any re-evaluation runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DeepThought;

public class Achievement
{
    /// <summary>
    /// Progress from 0 to 1, written only by ReEvaluateRequirements; several master rules leave it
    /// unchanged when they are not met.
    /// </summary>
    private float _completedScalar;
    private Neuron _definitionNode;
    private Neuron _valueNode;
    /// <summary>
    /// Threshold compared against the number of completed requirements under every master rule
    /// except DEFAULT.
    /// </summary>
    private float _masterRuleValue;
    private AchievementRequirement.ERequirementRule _masterRequirementRule;
    private string _key;
    private string _category;
    private string _nameLocalisationId;
    private string _descLocalisationId;
    private string _descLocalisationId1;
    private List<string> _tags = new List<string>();
    private List<AchievementRequirement> _requirements = new List<AchievementRequirement>();
    private List<AchievementReward> _rewards = new List<AchievementReward>();

    public string Category
    {
        get
        {
            return _category;
        }
        set
        {
            _category = value;
        }
    }

    public string Key
    {
        get
        {
            return _key;
        }
    }

    public string Name
    {
        get
        {
            return _key;
        }
    }

    public List<AchievementRequirement> Requirements
    {
        get
        {
            return _requirements;
        }
    }

    public List<AchievementReward> Rewards
    {
        get
        {
            return _rewards;
        }
    }

    public float MasterRuleValue
    {
        get
        {
            return _masterRuleValue;
        }
        set
        {
            _masterRuleValue = value;
        }
    }

    public AchievementRequirement.ERequirementRule MasterRequirementRule
    {
        get
        {
            return _masterRequirementRule;
        }
        set
        {
            _masterRequirementRule = value;
        }
    }

    public float Progress
    {
        get
        {
            return _completedScalar;
        }
    }

    /// <summary>
    /// Reads the stored flag on the value node rather than re-checking requirements, so it throws a
    /// NullReferenceException if ValueNode has not been assigned.
    /// </summary>
    public bool HasCompleted
    {
        get
        {
            return _valueNode.Boolean;
        }
    }

    public List<string> Tags
    {
        get { return _tags; }
        set { _tags = value; }
    }

    public Neuron DefinitionNode
    {
        get
        {
            return _definitionNode;
        }
    }

    public Neuron ValueNode
    {
        get
        {
            return _valueNode;
        }
        set
        {
            _valueNode = value;
        }
    }

    public string NameId
    {
        get
        {
            return _nameLocalisationId;
        }
        set
        {
            _nameLocalisationId = value;
        }
    }

    public string DescId
    {
        get
        {
            return _descLocalisationId;
        }
        set
        {
            _descLocalisationId = value;
        }
    }

    public string DescId1
    {
        get { return _descLocalisationId1; }
        set { _descLocalisationId1 = value; }
    }

    /// <summary>
    /// The completion time is stored as the text of DateTime.ToBinary; DateTime.MinValue is
    /// returned when the child is missing or its text does not parse as a long.
    /// </summary>
    public DateTime GetCompletedTimestamp
    {
        get
        {
            Neuron timestampNode = _valueNode.tryGetChild("completedTimestamp");
            if (timestampNode != null)
            {
                long binaryTime;
                return long.TryParse(timestampNode.Text, out binaryTime) ? DateTime.FromBinary(binaryTime) : DateTime.MinValue;
            }

            return DateTime.MinValue;
        }
    }

    public Achievement(Neuron definitionNode)
    {
        _key = definitionNode.getName();
        // The cast below throws unless definitionNode is an AchievementNode; the back-reference
        // lets that node reach this achievement.
        _definitionNode = definitionNode;

        ((AchievementNode)_definitionNode).AchievementReference = this;
    }

    public bool HasTag(string tag)
    {
        return _tags.Contains(tag);
    }

    /// <summary>
    /// Builds the facade path + "/friends/" + friendName + "/" + category + "/" + key; returns null
    /// when there is no facade instance or no node at that path.
    /// </summary>
    public Neuron GetFriendAchievementNode(string friendName)
    {        
        if (AchievementsFacade.GetInstance() == null)
        {
            return null;
        }

        Neuron root = AchievementsFacade.GetInstance().getRoot();
        string spec = AchievementsFacade.GetInstance().getPath() + "/friends/" + friendName + "/" + _category + "/" + _key;
        Neuron achRoot = root.tryGetNeuron(spec);
        return achRoot;
    }

    public bool HasFriendCompleted(string friendName)
    {
        Neuron friendNode = GetFriendAchievementNode(friendName);
        if (friendNode == null)
            return false;

        return friendNode.Boolean;
    }

    public void ReEvaluateRequirements()
    {
        ReEvaluateRequirements(false);
    }
	
    /// <summary>
    /// fromSave forces a re-check of an already completed achievement so listeners hear about it
    /// again on load; rewards and the timestamp stay guarded by completedBefore.
    /// </summary>
    public void ReEvaluateRequirements(bool fromSave)
    {
        if( HasCompleted && !fromSave )
        {
            // If its already completed and we're not loading from a save, don't bother revaluating
            return;
        }

        bool bComplete = true;
        // DEFAULT needs every requirement complete and sets progress to the mean of their
        // progress, e.g. 1.0, 0.5 and 0 give 0.5; with no requirements nothing clears bComplete,
        // so the achievement completes and progress is unchanged.
        if( MasterRequirementRule == AchievementRequirement.ERequirementRule.DEFAULT )
        {
            float total = 0.0f;
            foreach( AchievementRequirement req in _requirements )
            {
                if( !req.HasCompleted )
                    bComplete = false;

                total += req.Progress;
            }
            if (_requirements.Count > 0)
                _completedScalar = total / _requirements.Count;
        }
        else
        {
            int reqsMet = 0;
            foreach (AchievementRequirement req in _requirements )
            {
                if (req.HasCompleted)
                    reqsMet ++;
            }

            if (MasterRequirementRule == AchievementRequirement.ERequirementRule.EQUALS)
            {
                bComplete = (reqsMet == MasterRuleValue);
                if (bComplete)
                    _completedScalar = 1.0f;
            }
            else if (MasterRequirementRule == AchievementRequirement.ERequirementRule.NOT_EQUALS)
            {
                bComplete = (reqsMet != MasterRuleValue);
                if (bComplete)
                    _completedScalar = 1.0f;
            }
            else if (MasterRequirementRule == AchievementRequirement.ERequirementRule.GREATER_THAN)
            {
                bComplete = (reqsMet > MasterRuleValue);
                // Progress is reqsMet / (MasterRuleValue + 1): with a threshold of 2, two met
                // requirements give 2/3 while completion needs three; a threshold of zero or less
                // sets 1 only once complete.
                if (MasterRuleValue > 0)
                    _completedScalar = Mathf.Clamp01(reqsMet / (MasterRuleValue + 1));
                else if (bComplete)
                    _completedScalar = 1.0f;
            }
            else if (MasterRequirementRule == AchievementRequirement.ERequirementRule.LESS_THAN)
            {
                bComplete = (reqsMet < MasterRuleValue);
                if (bComplete)
                    _completedScalar = 1.0f;
            }
            else if (MasterRequirementRule == AchievementRequirement.ERequirementRule.GREATER_THAN_OR_EQUALS)
            {
                bComplete = (reqsMet >= MasterRuleValue);
                // Progress is reqsMet / MasterRuleValue, e.g. 3 against a threshold of 4 gives
                // 0.75 and 4 gives 1; a zero threshold sets 1 only when complete.
                if (MasterRuleValue != 0)
                    _completedScalar = Mathf.Clamp01(reqsMet / MasterRuleValue);
                else if (bComplete)
                    _completedScalar = 1.0f;
            }
            else if (MasterRequirementRule == AchievementRequirement.ERequirementRule.LESS_THAN_OR_EQUALS)
            {
                bComplete = (reqsMet <= MasterRuleValue);
                if (bComplete)
                    _completedScalar = 1.0f;
            }
            else
            {
                // Couldn't handle the requirement? fail safe to false
                bComplete = false;
            }
        }
        if( bComplete )
        {
            // Captured before the flag is set so the timestamp and rewards below happen only on
            // the change from incomplete to complete, not on repeat or load-time evaluations.
            bool completedBefore = HasCompleted;
            _valueNode.Boolean = true;
            if( AchievementsFacade.GetInstance() != null )
            {
                AchievementsFacade.GetInstance().NotifyObjectsOfAchievement( this, true, fromSave );
            }
            if (AchievementsFacade.UsesTimestamps && !completedBefore)
            {
                _valueNode.getChild("completedTimestamp", true).Text = DateTime.Now.ToBinary().ToString();
            }
            foreach( AchievementReward reward in _rewards )
            {
                if (!completedBefore)
                    reward.IssueReward();
            }
        }
        else
        {
            // A failing evaluation only notifies with false; the value node's flag is not cleared.
            if( AchievementsFacade.GetInstance() != null )
            {
                AchievementsFacade.GetInstance().NotifyObjectsOfAchievement( this, false, fromSave );
            }
        }
    }

    /// <summary>
    /// Linear search by requirement node name; returns the first match or null.
    /// </summary>
    public AchievementRequirement GetRequirement( string key )
    {
        foreach ( AchievementRequirement req in _requirements )
        {
            if( req.RequirementNeuronReference.getName() == key )
                return req;
        }
        return null;
    }

    /// <summary>
    /// Replaces the list rather than merging; setting AchievementReference makes each requirement
    /// resolve its location, so its Location and Rule and this Category must already be set.
    /// </summary>
    public void SetRequirements( List<AchievementRequirement> reqs )
    {
        _requirements = reqs;
        foreach ( AchievementRequirement req in _requirements )
        {
            req.AchievementReference = this;
            if (req.RequirementNeuronReference != null)
            {
                req.RequirementNeuronReference.AddChangeRef("Number", _definitionNode);
            }
        }
    }

    /// <summary>
    /// Builds rewards from the children of the definition node's "rewards" child, appending to the
    /// existing list; nothing happens when that child is absent.
    /// </summary>
    public void SetupRewards()
    {
        Neuron rewardParent = _definitionNode.tryGetChild( "rewards" );
        if( rewardParent != null )
        {
            List<Neuron> rewardNodes = new List<Neuron>();
            rewardParent.getChildren( rewardNodes );
            foreach ( Neuron rewardNode in rewardNodes )
            {
                AchievementReward reward = new AchievementReward();
                // SourceNeuron must be set before Location, because the Location setter resolves
                // the path from this node's root.
                reward.SourceNeuron = rewardNode;
                Neuron ruleNode = rewardNode.tryGetChild("rule");
                if (ruleNode == null)
                {
                    Debug.LogWarning("No reward rule found for reward '" + rewardNode.getName() + "' in '" + _definitionNode.getName() + "' achievement. Defaulting rule to SET.");
                    reward.Rule = AchievementReward.ERewardRule.SET;
                }
                else
                {
                    reward.Rule = AchievementReward.StringToRule(ruleNode.Text);
                    if (reward.Rule == AchievementReward.ERewardRule.INVALID)
                    {
                        Debug.LogWarning("Invalid reward rule found for reward '" + rewardNode.getName() + "' in '" + _definitionNode.getName() + "' achievement. Defaulting rule to SET.");
                        reward.Rule = AchievementReward.ERewardRule.SET;
                    }
                }
                // The reward node's own text is the value written or added when the reward is
                // issued.
                reward.RewardValue = rewardNode.Text;
                Neuron locationNode = rewardNode.tryGetChild("location");
                if( locationNode == null )
                {
                    // A reward without a "location" child is logged and dropped.
                    Debug.LogWarning("Invalid reward '" + rewardNode.getName() + "' in '" + _definitionNode.getName() + "' achievement. No reward location was specified. Ignoring reward");
                }
                else
                {
                    // Assigned before Location because location parsing substitutes this
                    // achievement's Category.
                    reward.AchievementReference = this;
                    reward.Location = locationNode.Text;
                    _rewards.Add( reward );
                }
            }

        }
    }
}
