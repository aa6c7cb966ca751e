/*
 * Tracks one achievement requirement through a RequirementNode in the neuron tree. Once
 * AchievementReference is set, ParseLocation turns the dotted location into a path and registers
 * the node as an observer of that value. "valueChanged" messages then reach OnNeuronChanged, which
 * tests the value against Rule and RuleValue. Changes to the node itself go to
 * OnSelfNeuronChanged, which lets a requirement be completed directly. Both paths mark the
 * requirement met at most once, stamp it, and ask the owning Achievement to re-evaluate.
 */
using System;
using System.Globalization;
using DeepThought;
using UnityEngine;

public class RequirementNode : NeuronEx
{
    AchievementRequirement _requirementRef;
    public RequirementNode(Neuron parent, CreationParameters parameters)
        : base(parent, parameters)
    { 
        this.AddChangeRef("Number", this);
    }

    public AchievementRequirement RequirementReference
    {
        get { return _requirementRef; }
        set { _requirementRef = value; }
    }

    //for changes made to the requirement node
    public override bool onChange(string path)
    {
        // _requirementRef is set by the AchievementRequirement constructor; a change arriving
        // before that throws.
        _requirementRef.OnSelfNeuronChanged(this);
        return base.onChange(path);
    }

    //for changes of the connected node elsewhere 
    public override void onMessage(Neuron messageItem, Neuron resultItem)
    {
        base.onMessage(messageItem, resultItem);
        // Only "valueChanged" messages are handled here; any other message goes to the base
        // handler alone.
        switch( messageItem.getName() )
        {
            case "valueChanged":
            {
                // The message's "reference" child points at the observed neuron, which is tested
                // against the rule; once met, this node's Boolean is set true.
                bool cmp = _requirementRef.OnNeuronChanged(messageItem.getChild("reference").getValue().getNeuron());
                if (cmp == true)
                {
                    this.Boolean = true;
                }
                break;
            }
            
        }
    }
}


public class AchievementRequirement
{
    public enum ERequirementRule
    {
        EQUALS,
        NOT_EQUALS,
        GREATER_THAN,
        LESS_THAN,
        GREATER_THAN_OR_EQUALS,
        LESS_THAN_OR_EQUALS,
        IGNORE,
        DEFAULT,
        INVALID
    }

    /// <summary>
    /// Only ever set to true in this class, so a requirement stays met once met.
    /// </summary>
    private bool _requirementMet;
    private Achievement _achievementRef;
    private float _requirementProgress;
    private RequirementNode _requirementNeuron;

    public string _location;
    public ERequirementRule _rule;
    /// <summary>
    /// Compared as text for EQUALS and NOT_EQUALS, and parsed as an invariant-culture float for the
    /// numeric rules.
    /// </summary>
    public string _comparisonValue;

    public string Location
    {
        get
        {
            return _location;
        }
        set
        {
            _location = value;
        }
    }

    public ERequirementRule Rule
    {
        get
        {
            return _rule;
        }
        set
        {
            _rule = value;
        }
    }

    public string RuleValue
    {
        get
        {
            return _comparisonValue;
        }
        set
        {
            _comparisonValue = value;
        }
    }

    public float Progress
    {
        get
        {
            return _requirementProgress;
        }
    }

    public bool HasCompleted
    {
        get
        {
            return _requirementMet;
        }
    }

    /// <summary>
    /// Setting this also resolves Location, so Location, Rule and the achievement's Category must
    /// be set first.
    /// </summary>
    public Achievement AchievementReference
    {
        get
        {
            return _achievementRef;
        }
        set
        {
            _achievementRef = value;
            ParseLocation();
        }
    }

    public RequirementNode RequirementNeuronReference
    {
        get { return _requirementNeuron; }
    }

    public DateTime GetCompletedTimestamp
    {
        get
        {
            Neuron timestampNode = _requirementNeuron.tryGetChild("completedTimestamp");
            if (timestampNode != null)
            {
                long binaryTime;
                return long.TryParse(timestampNode.Text, out binaryTime) ? DateTime.FromBinary(binaryTime) : DateTime.MinValue;
            }
            return DateTime.MinValue;
        }
    }


    public AchievementRequirement( RequirementNode reqNeuron )
    {
        _requirementNeuron = reqNeuron;
        reqNeuron.RequirementReference = this;
    }

    /// <summary>
    /// Accepts a symbol or a word form for each comparison, matched case-sensitively, plus
    /// "IGNORE"; anything else gives INVALID, and DEFAULT is never returned.
    /// </summary>
    public static ERequirementRule StringToRule( string src )
    {
        switch( src )
        {
            case "==":
            case "equal":
                return ERequirementRule.EQUALS;
            case "!=":
            case "notEqual":
                return ERequirementRule.NOT_EQUALS;
            case ">":
            case "greaterThan":
                return ERequirementRule.GREATER_THAN;
            case "<":
            case "lessThan":
                return ERequirementRule.LESS_THAN;
            case ">=":
            case "moreThanEqualTo":
                return ERequirementRule.GREATER_THAN_OR_EQUALS;
            case "<=":
            case "lessThanEqualTo":
                return ERequirementRule.LESS_THAN_OR_EQUALS;
			case "IGNORE":
					return ERequirementRule.IGNORE;
            default:
                return ERequirementRule.INVALID;
        }
    }

    public void OnSelfNeuronChanged(Neuron changedNeuron)
    {
        // Fires when the node's own Boolean is true, which is how IGNORE requirements, observing
        // no location, can complete.
        if (changedNeuron.Boolean && !_requirementMet)
        {
            _requirementProgress = 1.0f;
            _requirementMet = true;
            SetRequirementTimestamp();
        }
        // The achievement is re-evaluated on every change, whether or not the requirement is met.
        _achievementRef.ReEvaluateRequirements();
    }
    
    public bool OnNeuronChanged( Neuron changedNeuron )
    {
        // Short-circuit: once met, TestValue is no longer called, so progress stops updating.
        if( !_requirementMet && TestValue( changedNeuron ) )
        {
            _requirementMet = true;
            SetRequirementTimestamp();
            _requirementProgress = 1.0f;
        }
        _achievementRef.ReEvaluateRequirements();
        return _requirementMet;
    }

    public override string ToString()
    {
        return ( _location + " " + _rule.ToString() + " " + _comparisonValue );
    }

    private bool TestValue( Neuron valueNeuron )
    {
        bool result = false;
        var value = valueNeuron.Text;
        // Rules not handled below (IGNORE, DEFAULT, INVALID) leave result false and progress
        // unchanged.
        if( _rule == ERequirementRule.EQUALS )
        {
            result = ( value == _comparisonValue );
            if (result == true)
                _requirementProgress = 1.0f;
        }
        else if( _rule == ERequirementRule.NOT_EQUALS )
        {
            result = ( value != _comparisonValue );
            if (result == true)
                _requirementProgress = 1.0f;
        }
        else if( _rule == ERequirementRule.GREATER_THAN )
        {
            // A non-numeric RuleValue makes float.Parse throw here and in the other numeric
            // branches.
            result = (valueNeuron.Number > float.Parse(_comparisonValue, CultureInfo.InvariantCulture));
            // Progress is Number / (value + 1): with "10", a Number of 5 gives 5/11, about 0.45; a
            // value of zero or less sets 1 only once met.
            if(float.Parse(_comparisonValue, CultureInfo.InvariantCulture) > 0)
                _requirementProgress = Mathf.Clamp01(valueNeuron.Number / (float.Parse(_comparisonValue, CultureInfo.InvariantCulture) + 1));
            else if (result)
                _requirementProgress = 1.0f;
        }
        else if( _rule == ERequirementRule.LESS_THAN )
        {
            result = (valueNeuron.Number < float.Parse(_comparisonValue, CultureInfo.InvariantCulture));
            if (result == true)
                _requirementProgress = 1.0f;
        }
        else if( _rule == ERequirementRule.GREATER_THAN_OR_EQUALS )
        {
            result = (valueNeuron.Number >= float.Parse(_comparisonValue, CultureInfo.InvariantCulture));
            // Progress is Number / value, e.g. 5 against "10" gives 0.5, and it updates even when
            // the test fails.
            if (float.Parse(_comparisonValue, CultureInfo.InvariantCulture) != 0)
                _requirementProgress = Mathf.Clamp01(valueNeuron.Number / float.Parse(_comparisonValue, CultureInfo.InvariantCulture));
            else if (result)
                _requirementProgress = 1.0f;
        }
        else if( _rule == ERequirementRule.LESS_THAN_OR_EQUALS )
        {
            result = (valueNeuron.Number <= float.Parse(_comparisonValue, CultureInfo.InvariantCulture));
            if (result == true)
                _requirementProgress = 1.0f;
        }
        return result;
    }

    private void SetRequirementTimestamp()
    {
        if (AchievementsFacade.UsesTimestamps)
        {
            // Stored as DateTime.ToBinary text in a child created if absent, which
            // GetCompletedTimestamp reads back.
            _requirementNeuron.getChild("completedTimestamp", true).Text = DateTime.Now.ToBinary().ToString();
        }


    }

    private void ParseLocation()
    {
        // IGNORE requirements observe nothing and can only complete through their own node.
        if (_rule == ERequirementRule.IGNORE)
        {
            return;
        }
        Neuron root = _requirementNeuron.getRoot();
        // With facade path P and category "combat", "statistics.[category].kills" becomes the root
        // name + "/P/currentPlayer/combat/kills"; the dot replacement also rewrites any dots
        // inside P or the category.
        _location = _location.Replace( "statistics.", Facades<StatisticsFacade>.Instance.getPath() + "/currentPlayer/" );
        _location = _location.Replace("achievements.", Facades<AchievementsFacade>.Instance.getPath() + "/currentPlayer/");
        _location = _location.Replace( "[category]", _achievementRef.Category );
        _location = _location.Replace( ".", "/" );
        _location = root.getName() + "/" + _location;
        Neuron location = root.tryGetNeuron( _location );
        if (location != null && _requirementNeuron != null)
        {
            _requirementNeuron.RequirementReference = this;
            // Observing the value makes its changes arrive as "valueChanged" messages in
            // RequirementNode.onMessage.
            location.getValue(true).addObserver(_requirementNeuron);
        }
        else
        {
            // An unresolved location leaves the requirement without an observer, so it can
            // complete only through its own node.
            Debug.LogWarning( "Couldn't resolve location: " + _location );
        }
    }

}
