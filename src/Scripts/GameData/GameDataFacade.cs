/*
 * Stores and reads game progress and settings kept as child nodes of this DeepThought neuron tree:
 * race results, route and speedor tables, character choices, shop unlocks, tutorials, statistics
 * and vault codes. Most reads and writes go through ManageGameData. It picks a handler by
 * DATA_PARAM range, finds the node whose name comes from the parallel _cDataParamNodeNames array,
 * and copies a DeepThought.Value in or out depending on the set flag. Initialise runs on the
 * framework's initialise message and caches the saved-data, progression, route, speedor and vault
 * nodes; the handlers return false when those nodes are missing. At the end of a race, EndLevel
 * banks studs and calls RecordRaceResults, which writes times, unlocks, stars and stage completion
 * into the nodes and the global race state, and then it follows a flow link. Many methods share
 * GlobalDefines._globalDummyNeuron and _globalDummyValue as scratch, so anything read through one
 * call is overwritten by the next.
 */
using System;
using System.Collections.Generic;
using DeepThought;
using UnityEngine;


public class GameDataFacade :  Neuron
{
	#region Enums
	/// <summary>
	/// Groups are marked by _FIRST/_LAST aliases that ManageGameData compares against to choose a
	/// handler. Aliases add no values, so ROUTE is 0, SPEEDOR is 14, STARS_EARNED is 49 and
	/// NUM_DATA_PARAMS is 61. Each real value is also an index into _cDataParamNodeNames, so a new
	/// member needs a name inserted there at the same position.
	/// </summary>
	public enum DATA_PARAM
	{
		GENERAL_DATA_FIRST,
		ROUTE = GENERAL_DATA_FIRST,
		LASTRACETIME,
		WONLASTRACE,
		LASTROUTE,
		HELP,
		BIOS,
		NEWS,
		VIDEOS,
		SOUND,
		GENERAL_DATA_LAST = SOUND,


		CURRENCY_DATA_FIRST,
		EARNED = CURRENCY_DATA_FIRST,
		SPENT,
		CURRENCY_DATA_LAST = SPENT,


		CHAR_DATA_FIRST,
		HEAD = CHAR_DATA_FIRST,
		TORSO,
		LEGS,
		SPEEDOR,
		CHAR_DATA_LAST = SPEEDOR,


		SPEEDOR_DATA_FIRST,
		SPEED = SPEEDOR_DATA_FIRST,
		SPEED_BARS,
		HANDLING,
		HANDLING_BARS,
		RETRACT,
		PRICE_SPDR,
		NAME_ID_SPDR,
		SPEEDOR_DATA_LAST = NAME_ID_SPDR,


		STATISTICS_DATA_FIRST,
		RACES_WON = STATISTICS_DATA_FIRST,
		STARS_GAINED,
		SPEEDORS_BOUGHT,
		STAGES_COMPLETE,
		STUDS_COMPLETE,
		CHI_COLLECTED,
		SIGNED_IN,
		FRIENDS_ADDED,
		FRIEND_CHALLENGES_WON,
		CHARACTER_CHANGED,
		PERFECT_BOULDER,
		PERFECT_TOWER,
		PERFECT_GATES,
		PERFECT_HOOPS,
		PERFECT_CROWS,
		PERFECT_HAMMERS,
		PERFECT_RIP,
		PERFECT_GATES_VAULT,
		PERFECT_HOOPS_VAULT,
		STATISTICS_DATA_LAST = PERFECT_HOOPS_VAULT,


		ROUTE_DATA_FIRST,
		TIMEGOOD = ROUTE_DATA_FIRST,
		TIMEBETTER,
		TIMEBEST,
		RESIDENT,
		FINISHX,
		FINISHZ,
		/// <summary>
		/// SAVED_ROUTE_DATA_FIRST and UNLOCKED share one value. The three saved params live in
		/// per-route progression data rather than the route table, which is why ManageRouteData
		/// hands them to ManageSavedRouteData.
		/// </summary>
		SAVED_ROUTE_DATA_FIRST,
		UNLOCKED = SAVED_ROUTE_DATA_FIRST,
		BESTTIME,
		STARS_EARNED,
		SAVED_ROUTE_DATA_LAST = STARS_EARNED,
		ROUTE_DATA_LAST = SAVED_ROUTE_DATA_LAST,

		
		EXTRA_DATA_FIRST,
		EXTRA_DATA_01 = EXTRA_DATA_FIRST,
		EXTRA_DATA_02,
		EXTRA_DATA_03,
		EXTRA_DATA_04,
		EXTRA_DATA_05,
		EXTRA_DATA_06,
		EXTRA_DATA_LAST = EXTRA_DATA_06,
		
		VAULT_DATA_FIRST,
		VAULTCODES = VAULT_DATA_FIRST,
		VCODE,
		CODE,
		POINTS,
		DISPLAYED,
		VAULT_DATA_LAST = DISPLAYED,


		/// <summary>
		/// Returned by GetDataParamIdFromName for unknown names; it is one past the last index of
		/// the names array.
		/// </summary>
		INVALID_DATA_PARAM,
		NUM_DATA_PARAMS = INVALID_DATA_PARAM
	}

	/// <summary>
	/// Values index _cShopItemNodeNames, which has one node name for each item before
	/// NUM_SHOP_ITEMS.
	/// </summary>
	public enum SHOP_ITEM
	{
		SPEEDOR,
		HEAD,
		TORSO,
		LEG,
		NUM_SHOP_ITEMS,
	}
	#endregion

	
	#region Member Variables
	public static readonly string _cNodeName_Price = "price";
	public static readonly string _cNodeName_RouteBlocker = "routeBlockers";
	public static readonly string _cNodeName_RouteData = "routeData";
	public static readonly string _cNodeName_RouteNameBase = "route";
	public static readonly string _cNodeName_Saved = "gameDataSaved";
	public static readonly string _cNodeName_NotSaved = "GameDataNotSaved";
	private static readonly string _cNodeName_Progression = "progression";
	private static readonly string _cNodeName_Routes = "routes";
	private static readonly string _cNodeName_ShopItems = "shopItems";
	private static readonly string _cNodeName_ShopItem_Purchased = "purchased";
	private static readonly string _cNodeName_ShopItem_Unlocked = "unlocked";
	private static readonly string _cNodeName_SpeedorData = "speedorData";
	/// <summary>
	/// A path relative to this neuron, giving the STUD_POINTS child of the saved-data node;
	/// ModifyStuds and GetStudsValue both use it.
	/// </summary>
	private static readonly string _cNodeName_Studs = _cNodeName_Saved + "/" + "STUD_POINTS";
	private static readonly string _cNodeName_Tutorials = "tutorials";
	private static readonly string _cNodeName_HintNumber = "hintNumber";
	public static readonly string _cNodeName_VaultCodeNameBase = "vaultCodes";
	private static readonly string _cNodeName_VaultCodes = "vCode";
	private static readonly string _cChangeRouteMessageRouteNumKey = "routeNum";
	private const int _cCurrencyMax = 2000000000;
	
	/// <summary>
	/// Scratch value used by the setRoute message and by the speedor lookup in ManageGameData,
	/// which overwrites it with the current speedor name.
	/// </summary>
	private DeepThought.Value _dummyValue;
	private DeepThought.Neuron _dummyNeuron;
	private DeepThought.Neuron _mergeNodeDummyThiers;
	/// <summary>
	/// These node caches are filled by Initialise and any of them may stay null; methods that need
	/// a missing one return false.
	/// </summary>
	private DeepThought.Neuron _saveDataNode;
	private DeepThought.Neuron _routeDataNode;
	private DeepThought.Neuron _speedorDataNode;
	private DeepThought.Neuron _progressionNode;
	private DeepThought.Neuron _vaultDataNode;
	private SaveDataFacade _saveDataFacade;
	/// <summary>
	/// Filled by AchievementComplete as notifications arrive and emptied by ResetRaceAchievments.
	/// </summary>
	private List<Achievement> _achievementsCompletedThisRace;

	/// <summary>
	/// Node names in DATA_PARAM order, 61 entries for values 0 to 60. 'bestTime' appears twice, for
	/// TIMEBEST in the route table and for BESTTIME in saved progression. They sit under different
	/// parent nodes, so both lookups resolve.
	/// </summary>
	private readonly string[] _cDataParamNodeNames = new string[] 
	{"route", 
		"lastRaceTime", 
		"wonLastRace", 
		"lastRoute", 
		"help", 
		"bios", 
		"news", 
		"videos", 
		"sound", 
		
		"earned", 
		"spent", 
		
		"head", 
		"torso", 
		"legs", 
		"speedor", 
		
		"speed", 
		"speedBars", 
		"handling", 
		"handlingBars", 
		"retract", 
		"priceSpdr", 
		"nameIdSpdr", 
		
		"racesWon", 
		"starsGained", 
		"speedorzBought", 
		"stagesComplete", 
		"studsCollected", 
		"chiCollected", 
		"signedIn", 
		"friendsAdded", 
		"friendChallengesWon", 
		"characterChanged", 
		"perfectBoulder", 
		"perfectTower", 
		"perfectGates", 
		"perfectHoops", 
		"perfectCrows", 
		"perfectHammers", 
		"perfectRip", 
		"perfectGatesVault", 
		"perfectHoopsVault",
		
		"goodTime",
		"betterTime",
		"bestTime",
		"resident",
		"finishX",
		"finishZ",
		"unlocked",
		"bestTime",
		"starsEarned",
		"extraData1",
		"extraData2",
		"extraData3",
		"extraData4",
		"extraData5",
		"extraData6",
		
		"vaultCodes",
		"vCode",
		"code",
		"points",
		"displayed",
	};
	
	/// <summary>
	/// Indexed by SHOP_ITEM; these are the children of the progression shopItems node.
	/// </summary>
	private readonly string[] _cShopItemNodeNames = new string[] {"speedorTypes", "headTypes", "torsoTypes", "legTypes"};

	#endregion

	
	#region Unity Methods
	/// <summary>
	/// Registers with Facades&lt;GameDataFacade&gt; so other code can reach it; no nodes are looked
	/// up until the initialise message arrives.
	/// </summary>
	public GameDataFacade( Neuron parent, CreationParameters parameters ) : base (parent, parameters)
	{
		Facades<GameDataFacade>.Register(this);
		_dummyValue = new DeepThought.Value(null, string.Empty);
	}
	#endregion

	

	


	#region Neuron Methods
	/// <summary>
	/// The base class handles the message first; only three message names get extra handling here.
	/// </summary>
	public override void onMessage(Neuron messageItem, Neuron resultItem)
	{
		base.onMessage(messageItem, resultItem);
		string msgName = messageItem.getName();
		switch (msgName)
		{
		case Neuron.INITIALISE_STRING:
			Initialise();
			break;
		case "onAchievementComplete":
			DeepThought.Neuron name = messageItem.getNeuron("achievementName");
			// The achievement name text is 'category.key'; text with no dot makes index 1 out of
			// range and throws. The parts are extracted before the message is renamed and
			// disposed, then passed as key first, category second, to match AchievementComplete's
			// parameters.
			string[] categoryAndKey = name.Text.Split('.');
			messageItem.setName("oldMessage");
			messageItem.Dispose();
			AchievementComplete(categoryAndKey[1], categoryAndKey[0]);
			break;
		case "setRoute":
			Debug.Log("GameDataFacade::onMessage - set route: " + messageItem.getNumber(_cChangeRouteMessageRouteNumKey).ToString());
			// GENERAL_DATA_FIRST equals ROUTE, so this stores the route number in the route node
			// through the general lookup in ManageGameData.
			_dummyValue.setNumber(messageItem.getNumber(_cChangeRouteMessageRouteNumKey));
			ManageGameData(true, DATA_PARAM.GENERAL_DATA_FIRST, ref _dummyValue);
			break;
		}
	}
	
	
	#endregion

	bool first = true;
	#region My Public Methods
	#endregion


	#region My Private Methods
	/// <summary>
	/// Failures here are only logged, so later calls fail softly. The progression and vault nodes
	/// are found under the saved-data node and stay null when it is missing.
	/// </summary>
	private void Initialise()
	{
		if (AchievementsFacade.GetInstance() != null)
		{
			AchievementsFacade.GetInstance().RegisterNotificationObject(this); // Do this first so that we get notifications for things that might be triggered in the AchievementsFacade's Initialisation method
		}

		_saveDataFacade = Facades<SaveDataFacade>.Instance;

		_achievementsCompletedThisRace = new List<Achievement>();
		
		_saveDataNode = tryGetChild(_cNodeName_Saved);
		if(_saveDataNode == null)
		{
			Debug.LogError("GameDataFacade::Initialise - cant find the saved data node in GameDataFacade.xml, no data will be saved, Node Name: " + _cNodeName_Saved);
		}
		else
		{
			_progressionNode = _saveDataNode.tryGetChild(_cNodeName_Progression);
			if(_progressionNode == null)
			{
				Debug.LogError("GameDataFacade::Initialise - cant find the progression data node, no progression will be saved, Node Name:" + _cNodeName_Progression);
			}
		}
		
		// The route and speedor tables are looked up with tryGetNeuron and a '++' prefix, whereas
		// the saved-data nodes are direct children.
		_routeDataNode = tryGetNeuron("++" + _cNodeName_RouteData);
		if (_routeDataNode == null)
		{
			Debug.LogError("GameDataFacade::Initialise - cant find the route data node in GameDataFacade.xml, routes will be inaccurate, Node Name: " + _cNodeName_RouteData);
		}
		
		_speedorDataNode = tryGetNeuron("++" + _cNodeName_SpeedorData);
		if (_speedorDataNode == null)
		{
			Debug.LogError("GameDataFacade::Initialise - cant find the speedor data node, speedor will be default, Node Name: " + _cNodeName_SpeedorData);
		}
		

		_vaultDataNode = _saveDataNode != null ? _saveDataNode.tryGetChild(_cNodeName_VaultCodeNameBase) : null;
		if (_vaultDataNode == null)
		{
			Debug.LogError("GameDataFacade::Initialise - cant find the vaultData data node, ");
		}
	}

	public void LookUpInitialCharacter()
	{
	}

	/// <summary>
	/// Indexes the array directly, so INVALID_DATA_PARAM or any value outside 0 to 60 throws
	/// IndexOutOfRangeException.
	/// </summary>
	public string GetDataParamNameFromId(DATA_PARAM paramId)
	{
		return _cDataParamNodeNames[(int) paramId];
	}

	/// <summary>
	/// Linear search that returns the first matching position, so 'bestTime' gives TIMEBEST (43)
	/// and never BESTTIME (48). Unknown or null names give INVALID_DATA_PARAM.
	/// </summary>
	public DATA_PARAM GetDataParamIdFromName(string name)
	{
		int index = 0;
		foreach(string candidate in _cDataParamNodeNames)
		{
			if(candidate == name)
			{
				return (DATA_PARAM) index;
			}
			index++;
		}

		return DATA_PARAM.INVALID_DATA_PARAM;
	}

	/// <summary>
	/// Sends the tracking metric, then rebuilds the 'category.name' key to fetch the Achievement
	/// for the per-race list. Nothing happens when AchievementsFacade has no instance.
	/// </summary>
	private void AchievementComplete(string achievementName, string category)
	{
		if (AchievementsFacade.GetInstance() != null)
		{
			Facades<TrackingFacade>.Instance.setMetricData("achievement", achievementName);
			Facades<TrackingFacade>.Instance.LogCustomMetric("AchievementComplete");
			_achievementsCompletedThisRace.Add(AchievementsFacade.GetInstance().GetAchievementByKey(category + "." + achievementName));
		}
	}

	public List<Achievement> GetAchievementsCompletedThisRace()
	{
		// Make a copy of the list and return it
		return new List<Achievement>(_achievementsCompletedThisRace);
	}

	/// <summary>
	/// Clears the per-race list so that GetAchievementsCompletedThisRace covers only the next race.
	/// It also creates the list if Initialise has not run.
	/// </summary>
	public void ResetRaceAchievments()
	{
		if (_achievementsCompletedThisRace == null)
		{
			_achievementsCompletedThisRace = new List<Achievement>();
		}
		else
		{
			_achievementsCompletedThisRace.Clear();
		}
	}

	/// <summary>
	/// RecordRaceResults must run before the link is chosen, because it sets
	/// GlobalInGameData._pCompletedStage. Stages 1 and 2 lead to 'cupWin'; any other value,
	/// including 3, leads to 'EndOfRace'.
	/// </summary>
	public void EndLevel()
	{
		// When a VehicleChiHandler instance exists, the current studs are added both to the stored
		// total and to the studsCollected statistic.
		if(VehicleChiHandler._pInstance != null)
		{
			ModifyStuds(GlobalInGameData._pStudsCurrent);
			if (Facades<StatisticsFacade>.Instance != null)
			{
				Facades<StatisticsFacade>.Instance.modifyStat("game", "studsCollected", GlobalInGameData._pStudsCurrent);
			}
		}

		RecordRaceResults();
		
		if(GlobalInGameData._pCompletedStage == 1 || GlobalInGameData._pCompletedStage == 2)
		{
			Facades<FlowFacade>.Instance.FollowLink("cupWin");
		}
		else
		{
			Facades<FlowFacade>.Instance.FollowLink("EndOfRace");
		}
	}

	/// <summary>
	/// Returns true even when there is no SaveDataFacade and nothing is saved.
	/// </summary>
	public bool Save(string saveTarget)
	{
		if (_saveDataFacade != null)
		{
			_saveDataFacade.Save(saveTarget);
		}
		return true;
	}
	
	/// <summary>
	/// Needs both the SaveDataFacade and this facade's own saved node. It then returns the
	/// SaveDataFacade's child of the same name so the caller can merge the two trees. On every
	/// failure the out value is null.
	/// </summary>
	public bool GetSaveNodeToMerge(out Neuron neuronFromSaveData)
	{
		neuronFromSaveData = null;
		if (_saveDataFacade == null)
		{
			Debug.Log("GameDataFacade::GetMergeNodes - ERROR, We dont have a valid Save Data Facade node.");
			return false;
		}
		if (_saveDataNode == null)
		{
			Debug.Log("GameDataFacade::GetMergeNodes - ERROR, cant find our save data node: " + _cNodeName_Saved);
			return false;
		}
		
		neuronFromSaveData = _saveDataFacade.tryGetChild(_cNodeName_Saved);
		
		if (neuronFromSaveData == null)
		{
			Debug.Log("GameDataFacade::GetMergeNodes - ERROR, cant find our save data node in the SaveData xml: " + _cNodeName_Saved);
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Character, speedor and route params go to their own handlers. Currency params report success
	/// without touching value. All other params (general, statistics, extra, vault) are found by
	/// name through tryGetNeuron. With set true the node takes value's contents and type; otherwise
	/// value takes the node's. Out-of-range params and missing nodes return false and leave value
	/// untouched.
	/// </summary>
	public bool ManageGameData(bool set, DATA_PARAM param, ref DeepThought.Value value)
	{
		if(first)
		{
			first = false;
		}

		if(param >= DATA_PARAM.NUM_DATA_PARAMS)
		{
			return false;
		}

		if(param >= DATA_PARAM.CHAR_DATA_FIRST && param <= DATA_PARAM.CHAR_DATA_LAST)
		{
			return ManageCharacterData(set, param, ref value);

		}
		else if(param >= DATA_PARAM.SPEEDOR_DATA_FIRST && param <= DATA_PARAM.SPEEDOR_DATA_LAST)
		{
			// The speedor table is keyed by the selected speedor name, so that name is read into
			// _dummyValue first. For example, SPEED reads speedorData/<that name>/speed.
			if(!ManageGameData(false, DATA_PARAM.SPEEDOR, ref _dummyValue))
			{
				return false;
			}

			return ManageSpeedorData(set, param, ref value, _dummyValue.String);
		}
		else if(param >= DATA_PARAM.ROUTE_DATA_FIRST && param <= DATA_PARAM.ROUTE_DATA_LAST)
		{
			// Route params always use the current GlobalInGameData._pRouteNum; call
			// ManageRouteData directly to reach another route.
			return ManageRouteData(set, param, ref value, GlobalInGameData._pRouteNum);
		}
		else if (param >= DATA_PARAM.CURRENCY_DATA_FIRST && param <= DATA_PARAM.CURRENCY_DATA_LAST)
		{
			Debug.LogWarning("Obsolete stud point code called, ignoring");
			return true;
		}
		else
		{
			GlobalDefines._globalDummyNeuron = tryGetNeuron("++" + _cDataParamNodeNames[(int)param]);
		}
		
		if (GlobalDefines._globalDummyNeuron == null)
		{
			return false;
		}
		
		if (GlobalDefines._globalDummyNeuron.Value == null)
		{
			return false;
		}
		if (set)
		{
			GlobalDefines._globalDummyNeuron.Value.copyWithType(value);
		}
		else
		{
			value.copyWithType(GlobalDefines._globalDummyNeuron.Value);
		}
	
		return true;
	}
	
	/// <summary>
	/// Character slots hold character names. A name that is one of the player start characters is
	/// replaced by the name of GlobalInGameData._pVariablePlayerCharacter when it is the variable
	/// start name or names a different character, so a start character is stored as the chosen one.
	/// </summary>
	public bool ManageCharacterData(bool set, DATA_PARAM param, ref DeepThought.Value value)
	{
		if(param < DATA_PARAM.CHAR_DATA_FIRST || param > DATA_PARAM.CHAR_DATA_LAST)
		{
			return false;
		}
		
		GlobalDefines._globalDummyNeuron = tryGetNeuron("++" + _cDataParamNodeNames[(int) param]);
		
		if (GlobalDefines._globalDummyNeuron == null)
		{
			return false;
		}
		
		if (GlobalDefines._globalDummyNeuron.Value == null)
		{
			return false;
		}
		if (set)
		{
			if (GlobalDefines.IsPlayerStartCharacter(value.getText()))
			{
				if(value.getText() == GlobalDefines._cVariableStartCharName || GlobalInGameData._pVariablePlayerCharacter != GlobalDefines.NameEnum(value.getText()))
				{
					value.setText(GlobalDefines.NameString(GlobalInGameData._pVariablePlayerCharacter));
				}
			}
			
			GlobalDefines._globalDummyNeuron.Value.copyWithType(value);
		}
		else
		{
			//load stuff
			if (GlobalDefines.IsPlayerStartCharacter(GlobalDefines._globalDummyNeuron.Value.getText()))
			{
				// A read applies the same rewrite to the stored node itself, so a get can change
				// saved data before copying it out.
				if(GlobalDefines._globalDummyNeuron.Value.getText() == GlobalDefines._cVariableStartCharName || GlobalInGameData._pVariablePlayerCharacter != GlobalDefines.NameEnum(GlobalDefines._globalDummyNeuron.Value.getText()))
				{
					GlobalDefines._globalDummyNeuron.Value.setText(GlobalDefines.NameString(GlobalInGameData._pVariablePlayerCharacter));
				}
			}
			
			value.copyWithType(GlobalDefines._globalDummyNeuron.Value);
		}
		
		
		return true;
	}

	/// <summary>
	/// Looks up speedorData/&lt;speedorName&gt;/&lt;param node name&gt;; fails when the table, the
	/// speedor or the property node is missing.
	/// </summary>
	public bool ManageSpeedorData(bool set, DATA_PARAM param, ref DeepThought.Value value, string speedorName)
	{
		if(param < DATA_PARAM.SPEEDOR_DATA_FIRST || param > DATA_PARAM.SPEEDOR_DATA_LAST)
		{
			return false;
		}
		
		if (_speedorDataNode == null)
		{
			return false;
		} 
		
		GlobalDefines._globalDummyNeuron = _speedorDataNode.tryGetChild(speedorName);
		
		if (GlobalDefines._globalDummyNeuron == null)
		{
			Debug.LogError("GameDataFacade::GetSpeedorData - Cant find SpeedorData node for current speedor, Speedor name: " + speedorName);
			return false; // SpeedorData node didnt exist for current speedor
		}
		
		GlobalDefines._globalDummyNeuron = GlobalDefines._globalDummyNeuron.tryGetChild(_cDataParamNodeNames[(int) param]);
		
		if (GlobalDefines._globalDummyNeuron == null)
		{
			Debug.LogError("GameDataFacade::GetSpeedorData - Cant find the speedor Data property, Speedor name: " + _dummyValue.String + " Param: " + _cDataParamNodeNames[(int)param]);
			return false; // Correct speedorData property didnt exist for selected speedor
		}
		
		if (GlobalDefines._globalDummyNeuron.Value == null)
		{
			return false;
		}
		if (set)
		{
			GlobalDefines._globalDummyNeuron.Value.copyWithType(value);
		}
		else
		{
			value.copyWithType(GlobalDefines._globalDummyNeuron.Value);
		}
		
		return true;
	}

	/// <summary>
	/// Adds amount to the integer in the saved STUD_POINTS node; returns false only when that node
	/// cannot be found.
	/// </summary>
	public bool ModifyStuds(int amount)
	{
		Neuron studsNeuron = tryGetNeuron(_cNodeName_Studs);
		if(studsNeuron == null)
		{
			Debug.LogWarning("Can't find the game data node for the studs, so can't modify score.");
			return false;
		}
		studsNeuron.Value.Int += amount;
		return true;
	}
	
	/// <summary>
	/// Saved params are sent to ManageSavedRouteData. The rest are route-table entries at
	/// routeData/route&lt;routeNum&gt;/&lt;name&gt;; for example, routeNum 4 with TIMEGOOD reads
	/// routeData/route4/goodTime.
	/// </summary>
	public bool ManageRouteData(bool set, DATA_PARAM param, ref DeepThought.Value value, int routeNum)
	{
		if(param < DATA_PARAM.ROUTE_DATA_FIRST || param > DATA_PARAM.ROUTE_DATA_LAST)
		{
			return false;
		}
		
		if (_routeDataNode == null)
		{
			return false;
		} 
		
		if(param >= DATA_PARAM.SAVED_ROUTE_DATA_FIRST && param <= DATA_PARAM.SAVED_ROUTE_DATA_LAST)
		{
			return ManageSavedRouteData(set, param, ref value, routeNum);
		}
		
		GlobalDefines._globalDummyNeuron = _routeDataNode.tryGetChild(_cNodeName_RouteNameBase + routeNum);
		
		if (GlobalDefines._globalDummyNeuron == null)
		{
			Debug.LogError("GameDataFacade::GetRouteData - Cant find GetRouteData node for current speedor, Route Node name: " + GlobalInGameData._pRouteName);
			return false;
		}
		
		GlobalDefines._globalDummyNeuron = GlobalDefines._globalDummyNeuron.tryGetChild(_cDataParamNodeNames[(int) param]);
		
		if (GlobalDefines._globalDummyNeuron == null)
		{
			Debug.LogError("GameDataFacade::GetRouteData - Cant find the route Data property, Route name: " + GlobalInGameData._pRouteName + " Param: " + _cDataParamNodeNames[(int)param]);
			return false;
		}
		
		if (GlobalDefines._globalDummyNeuron.Value == null)
		{
			return false;
		}
		if (set)
		{
			GlobalDefines._globalDummyNeuron.Value.copyWithType(value);
		}
		else
		{
			value.copyWithType(GlobalDefines._globalDummyNeuron.Value);
		}
		return true;
	}

	/// <summary>
	/// Reads or writes progression/routes/route&lt;routeNum&gt;/&lt;name&gt;, for UNLOCKED,
	/// BESTTIME and STARS_EARNED only. For example, STARS_EARNED for route 7 reaches
	/// routes/route7/starsEarned.
	/// </summary>
	public bool ManageSavedRouteData(bool set, DATA_PARAM param, ref DeepThought.Value value, int routeNum)
	{
		if(_progressionNode == null)
		{
			return false;
		}

		if(param < DATA_PARAM.SAVED_ROUTE_DATA_FIRST || param > DATA_PARAM.SAVED_ROUTE_DATA_LAST)
		{
			return false;
		}

		GlobalDefines._globalDummyNeuron = _progressionNode.tryGetNeuron(_cNodeName_Routes +  "/" + _cNodeName_RouteNameBase + routeNum);
			
		if (GlobalDefines._globalDummyNeuron == null)
		{
			Debug.LogError("GameDataFacade::GetSavedRouteData - Cant find route name node in saved progression data, node name: " + GlobalInGameData._pRouteName);
			return false;
		}
			
		GlobalDefines._globalDummyNeuron = GlobalDefines._globalDummyNeuron.tryGetChild(_cDataParamNodeNames[(int) param]);
			
		if (GlobalDefines._globalDummyNeuron == null)
		{
			Debug.LogError("GameDataFacade::GetSavedRouteData - Cant find the saved route Data property, Route name: " + GlobalInGameData._pRouteName + " Param: " + _cDataParamNodeNames[(int)param]);
			return false;
		}
			
		if (GlobalDefines._globalDummyNeuron.Value == null)
		{
			return false;
		}

		if (set)
		{
			GlobalDefines._globalDummyNeuron.Value.copyWithType(value);
		}
		else
		{
			value.copyWithType(GlobalDefines._globalDummyNeuron.Value);
		}
		return true;
	}
	

	
	/// <summary>
	/// The steps share GlobalDefines._globalDummyValue, so each one sets or reads it immediately
	/// before use.
	/// </summary>
	private void RecordRaceResults()
	{
		SaveTutorialsDisplayed();

		// TIME
		float raceTime = GlobalInGameData._pRaceTime;
		// The last race time is stored floored to whole seconds. A race counts as won when the
		// time is at or under the route's good time.
		GlobalDefines._globalDummyValue.setNumber(Mathf.Floor(raceTime));
		ManageGameData(true, DATA_PARAM.LASTRACETIME, ref GlobalDefines._globalDummyValue);

		int won = (raceTime <= GlobalInGameData._pTimeGood)?(1):(0);
		GlobalDefines._globalDummyValue.setNumber(won);
		ManageGameData(true, DATA_PARAM.WONLASTRACE, ref GlobalDefines._globalDummyValue);

		// BESTTIME is kept unfloored and replaced only when the new time is lower; nothing is
		// written if the saved route node is missing.
		if (ManageGameData(false, DATA_PARAM.BESTTIME, ref GlobalDefines._globalDummyValue))
		{
			float previousBest = GlobalDefines._globalDummyValue.getNumber();
			if (previousBest > raceTime)
			{
				GlobalDefines._globalDummyValue.setNumber(raceTime);
				ManageGameData(true, DATA_PARAM.BESTTIME, ref GlobalDefines._globalDummyValue);
			}
		}


		// ROUTE

		GlobalInGameData._pUnlockedRoute = GlobalDefines._cInvalidInt;

		// _pUnlockedRoute was just reset to the invalid value and stays there unless a win opens a
		// route for the first time.
		int newGlobalRouteNum	= GlobalInGameData._pRouteNum;
		// Integer division of the route number gives the tournament index.
		int newTournament		= newGlobalRouteNum / GlobalDefines._cNumberOfRoutes;

		// A win marks the next route UNLOCKED in progression. Past the last route it wraps to
		// route 1 with tournament 1. If the next route was not unlocked before and is not route 1,
		// it goes into _pUnlockedRoute; for example, winning route 5 with route 6 still locked
		// sets it to 6.
		if(won == 1) // WE WON
		{
			newGlobalRouteNum++;
			if(newGlobalRouteNum > GlobalDefines._cMaxNumberOfRoutes)
			{
				newGlobalRouteNum = 1;
				newTournament = 1;
			}

			bool newTournamentStarted = false;
			if(!newTournamentStarted)
			{
				ManageSavedRouteData(false, DATA_PARAM.SAVED_ROUTE_DATA_FIRST, ref GlobalDefines._globalDummyValue, newGlobalRouteNum);
				bool routeCompletedBefore = GlobalDefines._globalDummyValue.getNumber() > 0;

				GlobalDefines._globalDummyValue.setNumber(1);
				ManageSavedRouteData(true, DATA_PARAM.SAVED_ROUTE_DATA_FIRST, ref GlobalDefines._globalDummyValue, newGlobalRouteNum);

                if (routeCompletedBefore == false && newGlobalRouteNum != 1)
                {
                    GlobalInGameData._pUnlockedRoute = newGlobalRouteNum;
                }
			}
		}
		else
		{
			// On a loss the tournament stays as it was.
			newTournament = GlobalInGameData._pTournamentNum;
		}

		// CHARACTERS
		int itemsUnlockedThisRoute 	= 1;
		int stars = 0;

		// itemsUnlockedThisRoute holds the number 1 written into each 'unlocked' node; a write
		// leaves it unchanged. Each time threshold met unlocks one part for the route resident and
		// adds a star. Example: a time of 50 with good 60, better 55 and best 45 unlocks legs and
		// torso and gives 2 stars.
		if(raceTime <= GlobalInGameData._pTimeGood)
		{
			ManageShopItem(SHOP_ITEM.LEG, GlobalDefines.NameEnum(GlobalInGameData._pRouteResident), true, true, ref itemsUnlockedThisRoute);
			stars++;
		}

		if(raceTime <= GlobalInGameData._pTimeBetter)
		{
			ManageShopItem(SHOP_ITEM.TORSO, GlobalDefines.NameEnum(GlobalInGameData._pRouteResident), true, true, ref itemsUnlockedThisRoute);
			stars++;
		}

		if(raceTime <= GlobalInGameData._pTimeBest)
		{
			ManageShopItem(SHOP_ITEM.HEAD, GlobalDefines.NameEnum(GlobalInGameData._pRouteResident), true, true, ref itemsUnlockedThisRoute);
			stars++;
		}

        
		// Reads the resident's speedor 'unlocked' flag. 9898989 stays if the read fails, so only a
		// stored 0 unlocks the speedor and records it in _pUnlockedSpeedor. This happens whatever
		// the race time.
		int priceCheck = 9898989;
		ManageShopItem(SHOP_ITEM.SPEEDOR, GlobalDefines.NameEnum(GlobalInGameData._pRouteResident), true, false, ref priceCheck);
		if(priceCheck == 0)
		{
			ManageShopItem(SHOP_ITEM.SPEEDOR, GlobalDefines.NameEnum(GlobalInGameData._pRouteResident), true, true, ref itemsUnlockedThisRoute);
			GlobalInGameData._pUnlockedSpeedor = GlobalDefines.NameEnum(GlobalInGameData._pRouteResident);
		}

		// The saved star count for the current route can only rise: it becomes the larger of old
		// and new, and the starsGained statistic grows by the difference. Example: 1 saved and 3
		// earned adds 2 and saves 3. An improvement on route 3 also sets _pShowReviewPrompt.
		ManageSavedRouteData(false, DATA_PARAM.STARS_EARNED, ref GlobalDefines._globalDummyValue, GlobalInGameData._pRouteNum);
		int starsEarlier = (int)GlobalDefines._globalDummyValue.getNumber();

        if (starsEarlier < stars)
        {
            if ((starsEarlier >= 0) && GlobalInGameData._pRouteNum == 3)
            {
                GlobalInGameData._pShowReviewPrompt = true;
            }

            if (Facades<StatisticsFacade>.Instance != null)
                Facades<StatisticsFacade>.Instance.modifyStat("game", "starsGained", stars - starsEarlier);
    


        }
        
		GlobalDefines._globalDummyValue.setNumber(starsEarlier < stars ? stars : starsEarlier);
		ManageSavedRouteData(true, DATA_PARAM.STARS_EARNED, ref GlobalDefines._globalDummyValue, GlobalInGameData._pRouteNum);

		// This check must come before setTournamentNum below, because HasCompletedCurrentStage
		// reads _pTournamentNum. Stage 1, 2 or 3 needs a route number of at least 6, 12 or 18 for
		// tournament 0, 1 or any other, plus stars on every route of that tournament.
		int completedStage = 0;
		if(GlobalInGameData._pTournamentNum == 0)
		{
			Debug.Log("GLOBAL ROUTE NUM = " + GlobalInGameData._pRouteNum);
			if(GlobalInGameData._pRouteNum >= 6)
			{
				if(HasCompletedCurrentStage())
				{
					Debug.Log("WON ALL 6 RACES");
					completedStage = 1;
				}
			}
		}
		else if(GlobalInGameData._pTournamentNum == 1)
		{
			if(GlobalInGameData._pRouteNum >= 12)
			{	
				if(HasCompletedCurrentStage())
				{
					completedStage = 2;
				}
			}
		}
		else
		{
			if(GlobalInGameData._pRouteNum >= 18)
			{
				if(HasCompletedCurrentStage())
				{
					completedStage = 3;
				}
			}
		}

		GlobalInGameData.setTournamentNum(newTournament);

		// A stage counts only when it is higher than the stored stagesComplete value. Then the
		// statistic is incremented and _pCompletedStage is set for EndLevel; otherwise, or without
		// a StatisticsFacade, _pCompletedStage keeps its earlier value.
		if (Facades<StatisticsFacade>.Instance != null)
		{
			ManageGameData(false, DATA_PARAM.STAGES_COMPLETE, ref GlobalDefines._globalDummyValue);
			if(completedStage > (int)GlobalDefines._globalDummyValue.getNumber())
			{
				Facades<StatisticsFacade>.Instance.modifyStat("game", "stagesComplete", 1);
				GlobalInGameData._pCompletedStage = completedStage;
			}
		}
		
		// Help is switched off both in saved data and in the global state after every race.
		GlobalDefines._globalDummyValue.setNumber(0);
		ManageGameData(true, DATA_PARAM.HELP, ref GlobalDefines._globalDummyValue);
		GlobalInGameData._pHelpOn = false;
	}

	/// <summary>
	/// Path is progression/shopItems/&lt;item types&gt;/&lt;character name&gt;/unlocked or
	/// /purchased, chosen by unlock. With set true, value is written as a number; otherwise value
	/// receives the stored number truncated to int. Returns false and leaves value untouched when a
	/// node is missing or item or who is at or past its count.
	/// </summary>
	public bool ManageShopItem(SHOP_ITEM item, GlobalDefines.CHARACTERS who, bool unlock, bool set, ref int value)
	{
		if(_progressionNode == null)
		{
			return false;
		}

		if(item >= SHOP_ITEM.NUM_SHOP_ITEMS)
		{
			return false;
		}

		if(who >= GlobalDefines.CHARACTERS.NUM_CHARACTERS)
		{
			return false;
		}

		GlobalDefines._globalDummyNeuron = _progressionNode.tryGetChild(_cNodeName_ShopItems);
		if(GlobalDefines._globalDummyNeuron == null)
		{
			Debug.LogError("GameDataFacade::EditShopItems - cant find the shop items node, no shop progression will be saved. Node name: " + _cNodeName_ShopItems);
			return false;
		}

		GlobalDefines._globalDummyNeuron = GlobalDefines._globalDummyNeuron.tryGetChild(_cShopItemNodeNames[(int) item]);
		if(GlobalDefines._globalDummyNeuron == null)
		{
			Debug.LogError("GameDataFacade::EditShopItems - cant find the shop item node, no shop progression will be saved. Node name: " + _cShopItemNodeNames[(int) item]);
			return false;
		}

		GlobalDefines._globalDummyNeuron = GlobalDefines._globalDummyNeuron.tryGetChild(GlobalDefines._characterNames[(int) who]);
		if(GlobalDefines._globalDummyNeuron == null)
		{
			Debug.LogError("GameDataFacade::EditShopItems - cant find the character item in the shop item node, no shop progression will be saved. Character name: " + GlobalDefines._characterNames[(int) who]);
			return false;
		}

		GlobalDefines._globalDummyNeuron = GlobalDefines._globalDummyNeuron.tryGetChild(unlock ? _cNodeName_ShopItem_Unlocked : _cNodeName_ShopItem_Purchased);
		if(GlobalDefines._globalDummyNeuron == null)
		{
			Debug.LogError("GameDataFacade::EditShopItems - cant find the param node in the character shop node, no shop progression will be saved. Param name: " + (unlock ? _cNodeName_ShopItem_Unlocked : _cNodeName_ShopItem_Purchased));
			return false;
		}

		if(set)
		{
			GlobalDefines._globalDummyValue.setNumber(value);
			GlobalDefines._globalDummyNeuron.Value.copyWithType(GlobalDefines._globalDummyValue);
		}
		else
		{
			value = (int) GlobalDefines._globalDummyNeuron.Value.getNumber();
		}

		
		
		return true;
	}

	/// <summary>
	/// Walks the same shopItems path as ManageShopItem but reads the 'price' child. Every failure
	/// returns 9898989 rather than a flag, so that number cannot be told apart from a stored price
	/// of the same amount.
	/// </summary>
	public int GetItemPrice(SHOP_ITEM item, GlobalDefines.CHARACTERS who)
	{
		int failValue = 9898989;

		if(_progressionNode == null)
		{
			return failValue;
		}
		
		if(item >= SHOP_ITEM.NUM_SHOP_ITEMS)
		{
			return failValue;
		}
		
		if(who >= GlobalDefines.CHARACTERS.NUM_CHARACTERS)
		{
			return failValue;
		}
		
		GlobalDefines._globalDummyNeuron = _progressionNode.tryGetChild(_cNodeName_ShopItems);
		if(GlobalDefines._globalDummyNeuron == null)
		{
			Debug.LogError("GameDataFacade::EditShopItems - cant find the shop items node, no shop progression will be saved. Node name: " + _cNodeName_ShopItems);
			return failValue;
		}
		
		GlobalDefines._globalDummyNeuron = GlobalDefines._globalDummyNeuron.tryGetChild(_cShopItemNodeNames[(int) item]);
		if(GlobalDefines._globalDummyNeuron == null)
		{
			Debug.LogError("GameDataFacade::EditShopItems - cant find the shop item node, no shop progression will be saved. Node name: " + _cShopItemNodeNames[(int) item]);
			return failValue;
		}
		
		GlobalDefines._globalDummyNeuron = GlobalDefines._globalDummyNeuron.tryGetChild(GlobalDefines._characterNames[(int) who]);
		if(GlobalDefines._globalDummyNeuron == null)
		{
			Debug.LogError("GameDataFacade::EditShopItems - cant find the character item in the shop item node, no shop progression will be saved. Character name: " + GlobalDefines._characterNames[(int) who]);
			return failValue;
		}
		
		GlobalDefines._globalDummyNeuron = GlobalDefines._globalDummyNeuron.tryGetChild(_cNodeName_Price);
		if(GlobalDefines._globalDummyNeuron == null)
		{
			Debug.LogError("GameDataFacade::EditShopItems - cant find the price node in the character shop node, " + GlobalDefines._characterNames[(int) who]);
			return failValue;
		}
		
		return (int) GlobalDefines._globalDummyNeuron.Value.getNumber();
	}

	/// <summary>
	/// Children of the tutorials node are named '0' up to NUM_TUTORIALS - 1, and any number above 0
	/// marks that tutorial as displayed. A missing child leaves its GlobalInGameData entry
	/// unchanged; hintNumber is read as an int when present.
	/// </summary>
	public void LoadTutorialsDisplayed()
	{

		GlobalDefines._globalDummyNeuron = tryGetNeuron("++" + _cNodeName_Tutorials);
		
		if(GlobalDefines._globalDummyNeuron == null)
		{
			return;
		}
		
		for(int i = 0; i < (int)GlobalDefines.TUTORIALS.NUM_TUTORIALS; i++)
		{
			_dummyNeuron = GlobalDefines._globalDummyNeuron.tryGetChild(i.ToString());
			if(_dummyNeuron != null && _dummyNeuron.Value != null)
			{
				GlobalInGameData._tutorialsDisplayed[i] = (_dummyNeuron.Value.getNumber() > 0.0);
			}
		}
		
		_dummyNeuron = GlobalDefines._globalDummyNeuron.tryGetChild(_cNodeName_HintNumber);
		if(_dummyNeuron != null && _dummyNeuron.Value != null)
		{
			GlobalInGameData._hintNumber = (int)_dummyNeuron.Value.getNumber();
		}
	}

	/// <summary>
	/// Writes 1 or 0 for each tutorial plus the hint number, touching only nodes that already
	/// exist; RecordRaceResults calls this first.
	/// </summary>
	public void SaveTutorialsDisplayed()
	{
		GlobalDefines._globalDummyNeuron = tryGetNeuron("++" + _cNodeName_Tutorials);
		
		if(GlobalDefines._globalDummyNeuron == null)
		{
			return;
		}
		
		for(int i = 0; i < (int)GlobalDefines.TUTORIALS.NUM_TUTORIALS; i++)
		{
			_dummyNeuron = GlobalDefines._globalDummyNeuron.tryGetChild(i.ToString());
			if(_dummyNeuron != null && _dummyNeuron.Value != null)
			{
				_dummyNeuron.Value.setNumber(GlobalInGameData._tutorialsDisplayed[i] ? 1.0f : 0.0f);
			}
		}
		
		_dummyNeuron = GlobalDefines._globalDummyNeuron.tryGetChild(_cNodeName_HintNumber);
		if(_dummyNeuron != null && _dummyNeuron.Value != null)
		{
			_dummyNeuron.Value.setNumber(GlobalInGameData._hintNumber);
		}

	}

	/// <summary>
	/// Checks routes offset+1 to offset+_cNumberOfRoutes, where the offset comes from the current
	/// tournament. Example: if _cNumberOfRoutes is 6, tournament 1 checks routes 7 to 12. The first
	/// route with no stars returns false.
	/// </summary>
	private bool HasCompletedCurrentStage()
	{
		int routeOffset = GlobalInGameData._pTournamentNum * GlobalDefines._cNumberOfRoutes;
		for(int routeNum = 1; routeNum <= GlobalDefines._cNumberOfRoutes; routeNum++)
		{
			ManageSavedRouteData(false, DATA_PARAM.STARS_EARNED, ref GlobalDefines._globalDummyValue, routeNum + routeOffset);
			if((int)GlobalDefines._globalDummyValue.getNumber() <= 0)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// For each statistics param whose node name matches a statistic for the current player, the
	/// stored number becomes that statistic's value. Achievements are then re-evaluated so they see
	/// the loaded numbers.
	/// </summary>
	public void TransferLoadedStatData()
	{
		Debug.Log("HE444444444444444444444444444444444444444");
		StatisticsFacade statFacade = Facades<StatisticsFacade>.Instance;
		if (statFacade == null)
		{
			return;
		}

		Statistic stat = null;
		
		for(int dataParam = (int)DATA_PARAM.STATISTICS_DATA_FIRST; dataParam <= (int)DATA_PARAM.STATISTICS_DATA_LAST; dataParam++)
		{
			stat = statFacade.getStatisticForCurrentPlayer("game", _cDataParamNodeNames[dataParam]);			
			if(stat != null)
			{
				ManageGameData(false, (DATA_PARAM) dataParam, ref GlobalDefines._globalDummyValue);
				stat.setStat(GlobalDefines._globalDummyValue.getNumber());
			}
		}

		if (AchievementsFacade.GetInstance() != null)
		{
			AchievementsFacade.GetInstance().ReEvaluateAll();
		}
	}

	/// <summary>
	/// Works in the opposite direction to TransferLoadedStatData: each matching statistic's value
	/// is written into its game-data node, and achievements are not re-evaluated.
	/// </summary>
	public void TransferSavedStatData()
	{
		StatisticsFacade statFacade = Facades<StatisticsFacade>.Instance;
		if (statFacade == null)
		{
			return;
		}
		
		Statistic stat = null;
		
		for(int dataParam = (int)DATA_PARAM.STATISTICS_DATA_FIRST; dataParam <= (int)DATA_PARAM.STATISTICS_DATA_LAST; dataParam++)
		{
			stat = statFacade.getStatisticForCurrentPlayer("game", _cDataParamNodeNames[dataParam]);			
			if(stat != null)
			{
				Debug.Log("SavingStatData  - changing stat '" + stat.name + "' as " + stat.StatValue);
				GlobalDefines._globalDummyValue.setNumber(stat.StatValue);
				ManageGameData(true, (DATA_PARAM) dataParam, ref GlobalDefines._globalDummyValue);
				Debug.Log("SavingStatData  - confirm stat '" + _cDataParamNodeNames[dataParam] + "' is now " +GlobalDefines._globalDummyValue.getNumber());
			}
		}
	}

	/// <summary>
	/// Returns 0 when the STUD_POINTS node is missing, which looks the same as a stored 0.
	/// </summary>
	public int GetStudsValue()
	{
		Neuron studsNeuron = tryGetNeuron(_cNodeName_Studs);
		if(studsNeuron == null)
		{
			Debug.LogError("The stud points data node couldn't be found, returning 0");
			return 0;
		}
		return studsNeuron.Value.Int;
	}

	/// <summary>
	/// Works on vaultCodes/vCode&lt;vaultNum&gt;. CODE and POINTS are always read into value, even
	/// when set is true. DISPLAYED returns whether the stored flag was non-zero before the call
	/// and, on a set, then stores value, so false means the flag was 0 or a node was missing. Any
	/// other param returns true and does nothing.
	/// </summary>
	public bool ManageSavedVaultCodes(bool set, DATA_PARAM param, ref DeepThought.Value value, int vaultNum)
	{
		if (_vaultDataNode == null)
		{
			return false;
		} 
		
		Neuron vaultCodeNeuron = _vaultDataNode.tryGetChild(_cDataParamNodeNames[(int)DATA_PARAM.VCODE] + vaultNum);
		
		if (vaultCodeNeuron == null)
		{
			Debug.LogError("GameDataFacade::GetVaultCodeData - Cant find the vaultCode vCode property " + vaultNum);
			return false;
		}
		
		
		if (param == DATA_PARAM.CODE)
		{
			GlobalDefines._globalDummyNeuron = vaultCodeNeuron.tryGetChild(_cDataParamNodeNames[(int) param]);
			if (GlobalDefines._globalDummyNeuron == null)
			{
				Debug.LogError("GameDataFacade::GetVaultCodeData - Cant find the code property");
				return false;
			}
			
			value.copyWithType(GlobalDefines._globalDummyNeuron.Value);

			return true;
		}
		
		if (param == DATA_PARAM.POINTS)
		{
			GlobalDefines._globalDummyNeuron = vaultCodeNeuron.tryGetChild(_cDataParamNodeNames[(int) param]);

			if (GlobalDefines._globalDummyNeuron == null)
			{
				Debug.LogError("GameDataFacade::GetVaultCodeData - Cant find the points property");
				return false;
			}
			
			value.copyWithType(GlobalDefines._globalDummyNeuron.Value);
			return true;
		}
		
		if (param == DATA_PARAM.DISPLAYED)
		{
			GlobalDefines._globalDummyNeuron = vaultCodeNeuron.tryGetChild(_cDataParamNodeNames[(int) param]);

			if (GlobalDefines._globalDummyNeuron == null)
			{
				Debug.LogError("GameDataFacade::GetVaultCodeData - Cant find the displayed property");
				return false;
			}

			if(set)
			{
				var currentValue = (int) GlobalDefines._globalDummyNeuron.Value.getNumber();
				var returnValue = currentValue != 0;

				GlobalDefines._globalDummyNeuron.Value.copyWithType(value);

				return returnValue;
			}
			else
			{
				var currentValue = (int) GlobalDefines._globalDummyNeuron.Value.getNumber();
				var returnValue = currentValue != 0;
				
				value.copyWithType(GlobalDefines._globalDummyNeuron.Value);
				
				return returnValue;
			}


		}

		return true;
	}
	#endregion
	
	#region Properties
	#endregion
}
