/*
 * Holds one reward granted when an achievement first completes. Setting Location resolves a dotted
 * path to a target neuron, and IssueReward later writes RewardValue there or adds it as a number.
 * SourceNeuron and AchievementReference must be set before Location, since resolving uses the
 * source's root and the achievement's Category.
 */
using System;
using System.Globalization;
using UnityEngine;
using DeepThought;

public class AchievementReward
{
    public enum ERewardRule
    {
        SET,
        ADD,
        INVALID
    }

    private ERewardRule _rule;
    private string _location;
    private string _rewardValue;
    private Neuron _sourceNeuron;
    private Achievement _achievement;
    private Neuron _targetNeuron;

    public ERewardRule Rule
    {
        get { return _rule; }
        set { _rule = value; }
    }

    public string Location
    {
        get { return _location; }
        set
        {
            _location = value;
            ParseLocation();
        }
    }

    public string RewardValue
    {
        get { return _rewardValue; }
        set { _rewardValue = value; }
    }

    public Achievement AchievementReference
    {
        get { return _achievement; }
        set { _achievement = value; }
    }

    public Neuron TargetNeuron
    {
        get { return _targetNeuron; }
        set { _targetNeuron = value; }
    }

    public Neuron SourceNeuron
    {
        get { return _sourceNeuron; }
        set { _sourceNeuron = value; }
    }

    /// <summary>
    /// Exact, case-sensitive match; anything else gives INVALID, which SetupRewards replaces with
    /// SET.
    /// </summary>
    public static ERewardRule StringToRule(string src)
    {
        switch (src)
        {
            case "SET":
                return ERewardRule.SET;
            case "ADD":
                return ERewardRule.ADD;
            default:
                return ERewardRule.INVALID;
        }
    }

    /// <summary>
    /// INVALID does nothing; ADD throws if RewardValue is not an invariant-culture number, and both
    /// branches throw if the path did not resolve.
    /// </summary>
    public void IssueReward()
    {
        switch (_rule)
        {
            case AchievementReward.ERewardRule.SET:
                _targetNeuron.Text = _rewardValue;
                break;
            case AchievementReward.ERewardRule.ADD:
                _targetNeuron.Number += float.Parse(_rewardValue, CultureInfo.InvariantCulture);
                break;
        }
    }

    private void ParseLocation()
    {
        Neuron root = _sourceNeuron.getRoot();
        // Unlike requirement locations, these prefixes map to the fixed names "StatisticsFacade"
        // and "AchievementsFacade" rather than to the facades' getPath results.
        _location = _location.Replace( "statistics.", "StatisticsFacade/currentPlayer/" );
        _location = _location.Replace( "achievements.", "AchievementsFacade/currentPlayer/" );
        _location = _location.Replace( "[category]", _achievement.Category );
        _location = _location.Replace( ".", "/" );
        _location = root.getName() + "/" + _location;
        _targetNeuron = root.tryGetNeuron( _location );

        // An unresolved path is only logged, leaving TargetNeuron null.
        if( _targetNeuron == null )
        {
            Debug.LogWarning( "Couldn't Resolve Path: " + _location );
        }
    }
}
