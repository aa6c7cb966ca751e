/*
 * Copies the parts of GameDataFacade's gameDataSaved that a save target names into this facade's
 * own gameDataSaved mirror, at the same paths. It then writes the whole mirror to PlayerPrefs as
 * serialized text and hands it to UserAccountFacade.SaveState. LoadAll and SyncAll go the other
 * way: they merge a local or online save into the mirror, then ApplyToGameData merges
 * GameDataFacade's save node into its gameDataSaved and sets the sound mute. TITLE_SAVE_KEY must
 * be set first, or nothing is read or written locally.
 */
using System.Collections.Generic;
using DeepThought;
using UnityEngine;

// Keeps the game's progress: a mirror of GameDataFacade's gameDataSaved, written to PlayerPrefs under the title's save key,
// and sent online by UserAccountFacade when the player is signed in.
// Each save target names the parts of gameDataSaved that it writes; "statistics" writes the statistics that GameDataFacade names.
public class SaveDataFacade : Neuron
{
	#region -variables
	/// <summary>
	/// While null, GetTitleSaveKeys returns an empty array, and LoadAll and WriteLocal only log.
	/// </summary>
	public static string TITLE_SAVE_KEY = null;

	private static readonly string _cNodeName_Saved = "gameDataSaved";
	/// <summary>
	/// Maps a target name to paths in gameDataSaved, where a slash is nesting: "routes" copies
	/// progression/routes along with five top-level nodes.
	/// </summary>
	private static readonly Dictionary<string, string[]> _cTargets = new Dictionary<string, string[]>
	{
		{ "money", new string[] { "STUD_POINTS" } },
		{ "shopItems", new string[] { "progression/shopItems" } },
		{ "character", new string[] { "head", "torso", "legs", "speedor" } },
		{ "tutorials", new string[] { "tutorials" } },
		{ "sound", new string[] { "sound" } },
		{ "incentives", new string[] { "bios", "news", "videos" } },
		{ "routes", new string[] { "progression/routes", "route", "lastRoute", "lastRaceTime", "wonLastRace", "help" } },
		{ "vaultCodes", new string[] { "vaultCodes" } },
		{ "extraData", new string[] { "extraData1", "extraData2", "extraData3", "extraData4", "extraData5", "extraData6" } },
	};
	private static readonly string _cTarget_Statistics = "statistics";
	#endregion

	#region -construction
	public SaveDataFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		Facades<SaveDataFacade>.Register(this);
	}
	#endregion

	#region -local save keys
	public static string[] GetTitleSaveKeys()
	{
		return TITLE_SAVE_KEY == null ? new string[0] : new string[] { TITLE_SAVE_KEY };
	}

	public static void ClearLocalSaveData(string key)
	{
		PlayerPrefs.DeleteKey(key);
		PlayerPrefs.Save();
	}
	#endregion

	#region -save and load
	public void Save(string target)
	{
		Neuron gameData = GameDataSaved();
		if (gameData == null)
		{
			return;
		}

		string[] paths;
		// Statistics is checked before the table, and its paths are built at call time from
		// GameDataFacade's names.
		if (target == _cTarget_Statistics)
		{
			paths = StatisticNames();
		}
		else if (!_cTargets.TryGetValue(target, out paths))
		{
			Debug.LogWarning("SaveDataFacade::Save - unknown save target: " + target);
			return;
		}

		Neuron mirror = getChild(_cNodeName_Saved, true);
		foreach (string path in paths)
		{
			Neuron source = gameData.tryGetNeuron(path);
			if (source == null)
			{
				Debug.LogWarning("SaveDataFacade::Save - the game data has no '" + path + "' for target " + target);
				// A missing part skips only itself: the other parts are still copied and the
				// mirror is still written and sent.
				continue;
			}
			// For "progression/shopItems" the walk goes mirror, progression, shopItems, and the
			// source is merged there, so the mirror keeps the game data's layout.
			Neuron copy = mirror;
			foreach (string segment in path.Split('/'))
			{
				copy = copy.getChild(segment, true);
			}
			copy.merge(source);
		}
		// The whole mirror is written and sent, not just this target's parts.
		WriteLocal();
		Facades<UserAccountFacade>.Instance.SaveState(mirror);
	}

	public void LoadAll()
	{
		if (TITLE_SAVE_KEY == null || !PlayerPrefs.HasKey(TITLE_SAVE_KEY))
		{
			Debug.Log("SaveDataFacade::LoadAll - there is no local save under '" + TITLE_SAVE_KEY + "'");
			return;
		}

		// A null result is logged as unreadable and leaves the mirror and game data as they were.
		Neuron saved = Neuron.generate(PlayerPrefs.GetString(TITLE_SAVE_KEY), null);
		if (saved == null)
		{
			Debug.LogError("SaveDataFacade::LoadAll - the local save under '" + TITLE_SAVE_KEY + "' can't be read");
			return;
		}
		// Merged rather than replaced, so mirror parts the save lacks stay as they are.
		getChild(_cNodeName_Saved, true).merge(saved);
		saved.Dispose();
		ApplyToGameData();
		Debug.Log("SaveDataFacade::LoadAll - loaded the local save '" + TITLE_SAVE_KEY + "'");
	}

	// the online save comes in: it is taken over the local one, then written locally too
	public void SyncAll(Neuron savedata)
	{
		// Accepts either a tree wrapping gameDataSaved or the saved tree itself.
		Neuron online = savedata.tryGetChild(_cNodeName_Saved) ?? savedata;
		getChild(_cNodeName_Saved, true).merge(online);
		ApplyToGameData();
		// Written after applying, so the local save matches what came online.
		WriteLocal();
	}
	#endregion

	#region -private
	private Neuron GameDataSaved()
	{
		GameDataFacade gameData = Facades<GameDataFacade>.Instance;
		Neuron saved = gameData == null ? null : gameData.tryGetChild(_cNodeName_Saved);
		if (saved == null)
		{
			Debug.LogError("SaveDataFacade::GameDataSaved - there is no GameDataFacade with " + _cNodeName_Saved);
		}
		return saved;
	}

	private void ApplyToGameData()
	{
		Neuron fromSave;
		Neuron gameData = GameDataSaved();
		// When GetSaveNodeToMerge returns false, the game data and mute are left as they were.
		if (gameData != null && Facades<GameDataFacade>.Instance.GetSaveNodeToMerge(out fromSave))
		{
			gameData.merge(fromSave);
			// the saved sound setting (1 = on) is the SoundManager's mute
			if (SoundManager.Instance != null && Facades<GameDataFacade>.Instance.ManageGameData(false, GameDataFacade.DATA_PARAM.SOUND, ref GlobalDefines._globalDummyValue))
			{
				// Only 0 mutes: a saved 1, or any other number, unmutes.
				SoundManager.Instance.Mute = GlobalDefines._globalDummyValue.getNumber() == 0.0f;
			}
		}
	}

	// the statistics' copies in the game data, by GameDataFacade's names for them
	private static string[] StatisticNames()
	{
		List<string> names = new List<string>();
		// The range is inclusive, and every value from first to last is asked for its name, in
		// order.
		for (GameDataFacade.DATA_PARAM param = GameDataFacade.DATA_PARAM.STATISTICS_DATA_FIRST; param <= GameDataFacade.DATA_PARAM.STATISTICS_DATA_LAST; param++)
		{
			names.Add(Facades<GameDataFacade>.Instance.GetDataParamNameFromId(param));
		}
		return names.ToArray();
	}

	private void WriteLocal()
	{
		if (TITLE_SAVE_KEY == null)
		{
			Debug.LogWarning("SaveDataFacade::WriteLocal - no title save key is set, nothing is written");
			return;
		}
		// The mirror is written as one string under the title's key, replacing any earlier save
		// there.
		PlayerPrefs.SetString(TITLE_SAVE_KEY, getChild(_cNodeName_Saved).serialize());
		PlayerPrefs.Save();
	}
	#endregion
}
