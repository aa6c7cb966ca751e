/*
 * Reads achievement definitions from the Achievements text asset in Resources and merges them into
 * this neuron. It builds one Achievement object for each definition and category pair, and each
 * object is backed by a value node under the currentPlayer child. The built achievements are
 * indexed by "Category.Key", by category and by tag. The static instance is set while loading, and
 * every lookup goes through it. Save data merged later can only move achievements and requirements
 * from incomplete to complete, and each matched achievement is then re-evaluated. Registered
 * GameObjects are told of updates and completions through SendMessage, and registered neurons
 * through XML messages.
 */
using System;
using System.Collections.Generic;
using DeepThought;
using UnityEngine;

/// <summary>
/// One instance is expected: loading stores the new facade in the static _inst, so a later
/// construction replaces the earlier one.
/// </summary>
public class AchievementsFacade : Neuron
{
    /// <summary>
    /// Assigned at the start of loading, before any early return, so it is non-null even when the
    /// asset or the definitions are missing.
    /// </summary>
    private static AchievementsFacade _inst = null;
    public static bool IsInitialised
    {
        get
        {
            // True only once loading has reached its end; a missing asset or a missing
            // achievementDefinitions node leaves it false even though _inst is set.
            return _inst != null && _inst._initComplete;
        }
    }

    /// <summary>
    /// Name of the child under which the local player's per-category value nodes are created.
    /// </summary>
    public const string CURRENT_PLAYER_NAME = "currentPlayer";
    /// <summary>
    /// Reads through the static instance, so a facade must have been constructed first; it stays
    /// false unless achievementSettings/doUseTimeStamps sets it.
    /// </summary>
    public static bool UsesTimestamps
    {
        get
        {
            return _inst._usesTimestamps;
        }
    }

    private bool _usesTimestamps = false;

    /// <summary>
    /// Registers this facade and maps the names "requirement" and "achievement" in the factory
    /// store before loading, because loading adds children under those names and casts them to
    /// RequirementNode and AchievementNode.
    /// </summary>
    public AchievementsFacade(Neuron parent, CreationParameters parameters)
        : base(parent, parameters)
    {
        Facades<AchievementsFacade>.Register(this);

        NeuronFactoryStore.add<RequirementNode>("requirement");
        NeuronFactoryStore.add<AchievementNode>("achievement");
        LoadXMLFromResources();

        Debug.Log("HE333333333333333333333333333333333");
    }

    /// <summary>
    /// Keys are the category and the achievement key joined by a dot, so category "combat" and key
    /// "firstBlood" give "combat.firstBlood"; the getter returns the stored dictionary itself.
    /// </summary>
    public Dictionary<string, Achievement> AchievementLookup
    {
        get { return _allAchievementsLookup; }
    }	
    public Dictionary<string, List<Achievement>> AchievementTagLookup
    {
        get { return _tagLookup; }
    }	
    public Dictionary<string, List<Achievement>> AchievementCategoryLookup
    {
        get { return _categoryLookup; }
    }	
    /// <summary>
    /// For an unknown key it logs a warning and returns null instead of throwing; callers must pass
    /// the dotted Category.Key form.
    /// </summary>
    public Achievement GetAchievementByKey(string key)
    {
        if (!_inst.AchievementLookup.ContainsKey(key))
        {
            Debug.LogWarning("Achievement Key: " + key + " not found");
            return null;
        }
        return _inst.AchievementLookup[key];
    }	
    /// <summary>
    /// A missing tag yields a fresh empty list, so adding to it changes no index; a known tag
    /// returns the stored list itself.
    /// </summary>
    public List<Achievement> GetAchievementsByTag(string tag)
    {
        if (!_inst.AchievementTagLookup.ContainsKey(tag))
        {
            Debug.LogWarning("No achievements with tag '" + tag + "' were found");
            return new List<Achievement>();
        }
        return _inst.AchievementTagLookup[tag];
    }	
    
    /// <summary>
    /// Same contract as the tag lookup: a new empty list when the category is absent, the stored
    /// list otherwise.
    /// </summary>
    public List<Achievement> GetAchievementsByCategory(string categoryName)
    {
        if (!_inst.AchievementCategoryLookup.ContainsKey(categoryName))
        {
            Debug.LogWarning("No achievement category '" + categoryName + "' was found");
            return new List<Achievement>();
        }
        return _inst.AchievementCategoryLookup[categoryName];
    }	
    private Dictionary<string, Achievement> _allAchievementsLookup = new Dictionary<string, Achievement>();
    private Dictionary<string, List<Achievement>> _tagLookup = new Dictionary<string, List<Achievement>>();
    private Dictionary<string, List<Achievement>> _categoryLookup = new Dictionary<string, List<Achievement>>();
    public static AchievementsFacade GetInstance()
    {
        return _inst;
    }	
    /// <summary>
    /// Stores another player's achievement XML under friends/&lt;newPlayerName&gt;; this data is
    /// not turned into Achievement objects or indexed.
    /// </summary>
    public void AddFriendAchievements(string xmlString, string newPlayerName)
    {
        _inst.MergeFriendAchievements(xmlString, newPlayerName);
    }

    /// <summary>
    /// Call only after construction, because merging resolves saved entries against the loaded
    /// definitions.
    /// </summary>
    public void AddSaveData(string xmlString)
    {
        _inst.MergeSaveData(xmlString);
    }


    /// <summary>
    /// Null is ignored, but duplicates are not checked, so an object registered twice receives each
    /// notification twice.
    /// </summary>
    public void RegisterNotificationObject(GameObject notificationObject)
    {
        if (notificationObject == null)
        {
            return;
        }
        _inst.AddNotificationObject(notificationObject);
    }    
    /// <summary>
    /// Neuron counterpart of the GameObject overload, with the same handling of null and
    /// duplicates.
    /// </summary>
    public void RegisterNotificationObject(Neuron notificationObject)
    {
        if (notificationObject == null)
        {
            return;
        }
        _inst.AddNotificationObject(notificationObject);
    }	
    public string Create
    {
        get { return getText("create"); }
    }	


    /// <summary>
    /// The two flags pick one of four event names: completed chooses Complete over Update, and
    /// fromSaveData appends FromSave. For example, completed true with fromSaveData false sends
    /// OnAchievementComplete.
    /// </summary>
    public void NotifyObjectsOfAchievement(Achievement achievement, bool completed, bool fromSaveData)
    {
        foreach (GameObject iterObj in _notificationObjects)
        {
            // Unity's null comparison also skips GameObjects that were destroyed after they were
            // registered.
            if (iterObj != null)
            {
                if (completed == true)
                {
                    if (fromSaveData == true)
                    {
                        // DontRequireReceiver lets objects without a matching handler ignore the
                        // message without an error.
                        iterObj.SendMessage("OnAchievementCompleteFromSave", achievement, SendMessageOptions.DontRequireReceiver);
                    }
                    else
                    {
                        iterObj.SendMessage("OnAchievementComplete", achievement, SendMessageOptions.DontRequireReceiver);
                    }
                }
                else
                {
                    if (fromSaveData == true)
                    {
                        iterObj.SendMessage("OnAchievementUpdateFromSave", achievement, SendMessageOptions.DontRequireReceiver);
                    }
                    else
                    {
                        iterObj.SendMessage("OnAchievementUpdate", achievement, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }

        // Neurons get an XML message with the same four events in lower camel case, propagated
        // down and carrying the achievement as "Category.Key".
        foreach (var iterNeuron in _notificationNeurons)
        {
            if (iterNeuron != null)
            {
                if (completed == true)
                {
                    if (fromSaveData == true)
                    {
                        iterNeuron.message("<Neuron name=\"onAchievementCompleteFromSave\" propagate=\"down\"><Neuron name=\"achievementName\" value=\"" + achievement.Category + "." + achievement.Key + "\"/></Neuron>");
                    }
                    else
                    {
                        iterNeuron.message("<Neuron name=\"onAchievementComplete\" propagate=\"down\"><Neuron name=\"achievementName\" value=\"" + achievement.Category + "." + achievement.Key + "\"/></Neuron>");
                    }
                }
                else
                {
                    if (fromSaveData == true)
                    {
                        iterNeuron.message("<Neuron name=\"onAchievementUpdateFromSave\" propagate=\"down\"><Neuron name=\"achievementName\" value=\"" + achievement.Category + "." + achievement.Key + "\"/></Neuron>");
                    }
                    else
                    {
                        iterNeuron.message("<Neuron name=\"onAchievementUpdate\" propagate=\"down\"><Neuron name=\"achievementName\" value=\"" + achievement.Category + "." + achievement.Key + "\"/></Neuron>");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the internal list itself, so changes the caller makes alter who is notified.
    /// </summary>
    public List<GameObject> GetNotificationObjects()
    {
        return _notificationObjects;
    }

    /// <summary>
    /// Children of achievementDefinitions, one for each achievement definition.
    /// </summary>
    private List<Neuron> _achiDefinitions = new List<Neuron>();
    private Neuron _definitionRoot = null;
    /// <summary>
    /// Every achievement that passed validation, in definition order and then category order;
    /// ReEvaluateAll walks this list.
    /// </summary>
    private List<Achievement> _allAchievements = new List<Achievement>();
    private bool _initComplete = false;
    private List<GameObject> _notificationObjects = new List<GameObject>();
    private List<Neuron> _notificationNeurons = new List<Neuron>();
    /// <summary>
    /// The currentPlayer node; each category name seen during loading becomes a child of it.
    /// </summary>
    private Neuron _currentUser = null;

    public override void onMessage(Neuron messageItem, Neuron resultItem)
    {
        base.onMessage(messageItem, resultItem);
        string messageType = messageItem.getName();
        switch (messageType)
        {
            case INITIALISE_STRING:
                if (Create == "init")
                {
                }
                break;
        }
    }

    private void LoadXMLFromResources()
    {
        _inst = this;
        // Loads Resources/Achievements as text; when it is absent nothing is built and
        // IsInitialised stays false.
        TextAsset achieXML = Resources.Load("Achievements", typeof(TextAsset)) as TextAsset;
        if (achieXML == null)
        {
            Debug.LogWarning("AchievementsFacade: Could not find Achievements XML asset.");
            return;
        }   
        // Merges the whole XML into this neuron, so achievementSettings and achievementDefinitions
        // become its children.
        merge(achieXML.text);
        Neuron achievementSettings = tryGetChild("achievementSettings");
        if (achievementSettings != null)
        {
            Neuron useTimestamps = achievementSettings.tryGetChild("doUseTimeStamps");
            if (useTimestamps != null)
            {
                _usesTimestamps = useTimestamps.Boolean;
            }
        }
        _definitionRoot = tryGetChild("achievementDefinitions");
        if (_definitionRoot == null)
        {
            Debug.LogWarning("Could not find achievementDefinitions in Achievements XML, running without Achievements");
            return;
        }       
        _definitionRoot.getChildren(_achiDefinitions);

        _currentUser = addChild(CURRENT_PLAYER_NAME);

        foreach (var iter in _achiDefinitions)
        {
            Neuron tagRoot = iter.tryGetChild("tags");
            List<Neuron> tags = new List<Neuron>();
            // Tags are optional; without a tags node the achievement is simply left out of the tag
            // lookup.
            if (tagRoot != null)
            {
                tagRoot.getChildren(tags);
            }   
            Neuron categoryRoot = iter.tryGetChild("categories");
            // A definition yields one Achievement per listed category: categories combat and story
            // produce combat.X and story.X, each with its own value node.
            if (categoryRoot != null)
            {
                List<Neuron> categories = new List<Neuron>();
                categoryRoot.getChildren(categories);
                foreach (var categoryIter in categories)
                {
                    Achievement newAchievement = new Achievement(iter);

                    Neuron category = _currentUser.tryGetChild(categoryIter.getName());
                    if (category == null)
                    {
                        category = _currentUser.addChild(categoryIter.getName());
                    }
                    // The value node is named after the definition and starts as "false"; the
                    // AchievementReference link lets that node reach its Achievement.
                    newAchievement.ValueNode = category.addChild("achievement", iter.getName(), "false");
                    AchievementNode valueNode = (newAchievement.ValueNode as AchievementNode);
                    valueNode.AchievementReference = newAchievement;
                    if (_usesTimestamps)
                    {
                        // The completion time starts as "0", and MergeSaveData overwrites it when
                        // a saved completion arrives.
                        newAchievement.ValueNode.addChild("completedTimestamp", "0");
                    }
                    newAchievement.Category = categoryIter.getName();
                    

                    Neuron requirementsRoot = iter.tryGetChild("requirements");
                    
                    if (requirementsRoot == null)
                    {
                        Debug.LogWarning("Achievement " + iter.getName() + " has no requirements! Skipping Achievement");
                        continue;
                    }
                    // The optional rule child sets how the requirements combine. When it is
                    // missing or cannot be parsed, DEFAULT is used. MasterRuleValue is read from
                    // the requirements node's number only when a rule is given.
                    Neuron masterRuleRoot = requirementsRoot.tryGetChild("rule");

                    if (masterRuleRoot == null)
                    {
                        newAchievement.MasterRequirementRule = AchievementRequirement.ERequirementRule.DEFAULT;
                    }
                    else
                    {
                        newAchievement.MasterRequirementRule = AchievementRequirement.StringToRule(masterRuleRoot.Text);
                        if (newAchievement.MasterRequirementRule == AchievementRequirement.ERequirementRule.INVALID)
                        {
                            Debug.LogWarning("Invalid Achievement master rule: '" + masterRuleRoot.Text + "' for Achievement: " + iter.getName() + " using default master rule.");
                            newAchievement.MasterRequirementRule = AchievementRequirement.ERequirementRule.DEFAULT;
                        }
                        newAchievement.MasterRuleValue = requirementsRoot.Number;
                    }
                    List<Neuron> requirementList = new List<Neuron>();
                    requirementsRoot.getChildren(requirementList);        
                    
                    // The rule child counts toward this check but is skipped below, so a
                    // requirements node holding only a rule is caught by the later empty check
                    // instead.
                    if (requirementList.Count == 0)
                    {
                        Debug.LogWarning("Achievement " + iter.getName() + " has no requirements! Skipping Achievement");
                        continue;
                    }

                    List<AchievementRequirement> allRequirements = new List<AchievementRequirement>();
                    // The foreach casts each requirement child to NeuronEx.
                    foreach (NeuronEx rIter in requirementList)
                    {
                        if (rIter.getName() == "rule")
                        {
                            continue;
                        }

                        Neuron location = rIter.tryGetChild("location");
                        Neuron rule = rIter.tryGetChild("rule");
                        string ruleValue = rIter.Text;

                        // A location is required unless the rule parses as IGNORE, while the rule
                        // and the text value are always required. A requirement with rule IGNORE
                        // and no location is therefore accepted, and its Location is left unset.
                        bool missingLocation = location == null && rule != null && AchievementRequirement.StringToRule(rule.Text) != AchievementRequirement.ERequirementRule.IGNORE;
                        if ( missingLocation || rule == null || ruleValue == null)
                        {
                            string missingValues = string.Empty;
                            if (location == null)
                            {
                                missingValues += " location";
                            }
                            if (rule == null)
                            {
                                missingValues += " rule";
                            }
                            if (ruleValue == null)
                            {
                                missingValues += " value";
                            }
                            Debug.LogWarning("Invalid Requirement in " + iter.getName() + " achievement. Missing Attributes{" + missingValues + " }. Skipping Requirement");
                            continue;
                        }
                        // Requirement state lives in a child of the achievement's value node,
                        // named after the requirement and starting as "false".
                        RequirementNode newRequirementNode = (RequirementNode)newAchievement.ValueNode.addChild("requirement", rIter.getName(), "false");
                        AchievementRequirement newRequirement = new AchievementRequirement(newRequirementNode);
                        if (location != null)
                        {
                            newRequirement.Location = location.Text;
                        }                        
                        newRequirement.Rule = AchievementRequirement.StringToRule(rule.Text);
                        newRequirement.RuleValue = ruleValue;

                        // An unknown rule string is rejected only after parsing, and that
                        // requirement is left out of the achievement.
                        if (newRequirement.Rule == AchievementRequirement.ERequirementRule.INVALID)
                        {
                            Debug.LogWarning("Invalid Rule in Requirement for " + iter.getName() + " achievement. Unknown rule: " + rule.Text + ". Skipping Requirement");
                            continue;
                        }
                       
                        allRequirements.Add(newRequirement);
                    }
                    // If every requirement was invalid, the whole achievement is dropped for this
                    // category.
                    if (allRequirements.Count == 0)
                    {
                        Debug.LogWarning("Achievement " + iter.getName() + " has no requirements! Skipping Achievement");
                        continue;
                    }

                    newAchievement.SetRequirements(allRequirements);
                    
                    foreach (var tagIter in tags)
                    {
                        newAchievement.Tags.Add(tagIter.getName());
                    }

                    {
                        // nameId, descriptionId and descriptionIdVault are each optional, and
                        // their values are copied as text into NameId, DescId and DescId1.
                        Neuron nameIdNeuron = iter.tryGetChild("nameId");
                        if (nameIdNeuron != null)
                        {
                            if (nameIdNeuron.Value != null)
                            {
                                newAchievement.NameId = nameIdNeuron.Value.getText();
                            }
                        }
                    }

                   {
                        Neuron descIdNeuron = iter.tryGetChild("descriptionId");
                        if (descIdNeuron != null)
                        {
                            if (descIdNeuron.Value != null)
                            {
                                newAchievement.DescId = descIdNeuron.Value.getText();
                            }
                        }
                    }

                    {
                        Neuron descIdNeuron = iter.tryGetChild("descriptionIdVault");
                        if (descIdNeuron != null)
                        {
                            if (descIdNeuron.Value != null)
                            {
                                newAchievement.DescId1 = descIdNeuron.Value.getText();
                            }
                        }
                    }

                    _allAchievements.Add(newAchievement);
                }
            }
            else
            {
                Debug.LogWarning("You must specify at least one category for an achievement. No category found for: " + iter.getName() + " skipping achievement.");
            }
        }

        // Indexing starts only after every definition is built. A repeated Category.Key replaces
        // the earlier entry in the key lookup, but both achievements stay in their category and
        // tag lists.
        foreach (var iter in _allAchievements)
        {
            iter.SetupRewards();

            _allAchievementsLookup[iter.Category + "." + iter.Key] = iter;
            if (_categoryLookup.ContainsKey(iter.Category) == false)
            {
                _categoryLookup[iter.Category] = new List<Achievement>();
            }   
            _categoryLookup[iter.Category].Add(iter);
            foreach (var tagIter in iter.Tags)
            {
                if (_tagLookup.ContainsKey(tagIter) == false)
                {
                    _tagLookup[tagIter] = new List<Achievement>();
                }
                _tagLookup[tagIter].Add(iter);
            }
        }

        // Set last, so IsInitialised turns true only after indexing is finished.
        _initComplete = true;
    }   
    
    /// <summary>
    /// Expected shape: the children of changeLog are categories, their children are achievements,
    /// and each achievement's children are requirements plus an optional completedTimestamp.
    /// </summary>
    private void MergeSaveData(string xmlString)
    {
        var changeLogNeuron = addChild("changeLog");
        changeLogNeuron.merge(xmlString);

        List<Neuron> changeLog = new List<Neuron>();
        changeLogNeuron.getChildren(changeLog);
        foreach (var cIter in changeLog)
        {
            List<Neuron> category = new List<Neuron>();
            cIter.getChildren(category);
            foreach (var aIter in category)
            {
                // Saved entries are matched by the dotted category and achievement name, the same
                // form used as the lookup key.
                Achievement achievement = GetAchievementByKey(cIter.getName() + "." + aIter.getName());
                if (achievement == null)
                {
                    Debug.LogWarning("Achievement Facade: No such achievement found: [" + aIter.getName() + "] in category [" + cIter.getName() + "] when trying to merge save data.");
                    continue;
                }
                // Only moves an achievement from incomplete to complete; a saved false never
                // clears progress that has already been made.
                if (achievement.HasCompleted == false && aIter.Boolean == true)
                {
                    achievement.ValueNode.Boolean = aIter.Boolean;
                    if (UsesTimestamps == true)
                    {
                        Neuron tsNeuron = aIter.tryGetChild("completedTimestamp");
                        string newTS;
                        // Uses the saved timestamp when one is present, otherwise the current
                        // local time as DateTime.ToBinary text.
                        if (tsNeuron != null)
                        {
                            newTS = tsNeuron.Text;
                        }
                        else
                        {
                            newTS = DateTime.Now.ToBinary().ToString();
                        }
                        achievement.ValueNode.getChild("completedTimestamp", true).Text = newTS;
                    }
                }

                List<Neuron> requirements = new List<Neuron>();
                aIter.getChildren(requirements);
                foreach (var rIter in requirements)
                {
                    // The timestamp child sits among the requirement children, so it is skipped
                    // here.
                    if (rIter.getName() == "completedTimestamp")
                    {
                        continue;
                    }
                    AchievementRequirement requirement = achievement.GetRequirement(rIter.getName());
                    if (requirement == null)
                    {
                        Debug.LogWarning("Achievement Facade: Unknown requirement '" + rIter.getName() + " in achievement: " + achievement.Key + ", could not load this requirement from save data.");
                        continue;
                    }
                    // Requirements follow the same rule: they are promoted to complete and never
                    // reset.
                    if (requirement.HasCompleted == false && rIter.Boolean == true)
                    {
                        requirement.RequirementNeuronReference.Boolean = rIter.Boolean;
                        if (UsesTimestamps == true)
                        {
                            Neuron tsNeuron = rIter.tryGetChild("completedTimestamp");
                            string newTS;
                            if (tsNeuron != null)
                            {
                                newTS = tsNeuron.Text;
                            }
                            else
                            {
                                newTS = DateTime.Now.ToBinary().ToString();
                            }
                            requirement.RequirementNeuronReference.getChild("completedTimestamp", true).Text = newTS;
                        }
                    }
                }
                // Runs for every matched achievement, even when nothing changed, with fromSave
                // set.
                achievement.ReEvaluateRequirements(fromSave: true);
            }
        }
        Debug.Log("Merged Achievement Save Data");
    }
    private void MergeFriendAchievements(string xmlString, string newPlayerName)
    {
        // Creates friends and friends/<name> on first use, so repeated calls for the same name
        // merge into one node.
        Neuron friendsNode = tryGetChild("friends");
        if (friendsNode == null)
        {
            friendsNode = addChild("friends");
        }
        Neuron friendNode = friendsNode.tryGetChild(newPlayerName);
        if (friendNode == null)
        {
            friendNode = friendsNode.addChild(newPlayerName);
        }
        friendNode.merge(xmlString);
    }

    private void AddNotificationObject(Neuron notificationObject)
    {
        _notificationNeurons.Add(notificationObject);
    }

    private void AddNotificationObject(GameObject notificationObject)
    {
        _notificationObjects.Add(notificationObject);
    }

    /// <summary>
    /// Re-checks every loaded achievement, skipping null entries, using the default arguments of
    /// ReEvaluateRequirements.
    /// </summary>
    public void ReEvaluateAll()
    {
        foreach (var iter in _allAchievements)
        {
            if (iter == null)
            {
                continue;
            }
            iter.ReEvaluateRequirements();
        }
    }
}
