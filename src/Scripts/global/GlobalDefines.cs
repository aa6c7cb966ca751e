using UnityEngine;
	
public class GlobalDefines
{
	// common variables used for readability 
	public const int _cInvalidInt = 9898989;		
	public const int _cRouteNumFreeRace  = 0;
	public const int _cNumberOfRoutes = 6;
	public const int _cMaxNumberOfRoutes = 12;			// what the game ever needs to support, extra routes added for 3D prettification etc. should use this as routeNum
	public const int _cStartChiValue = 1;
	public const int _cPartnerVersionNumRoutes = 2;
	
	public const int _cRacesToCompleteBeforeReviewPrompt = 2;
	public const int _cSpeedorzToBuyBeforeReviewPrompt = 1;
	
	
	public const bool _cPartnerVersion = false;
	public const float _cInvalidFloat = 98989896.0f;
	public static readonly string _cEmptyString = string.Empty;
	public static readonly string _cInvalidString = "INVALID";
	public static readonly string _cPlayerName = "controllableSpeedor";
	public static readonly string _cCollisionCollider = "COLLISIONCOLLIDER";
	public static readonly string _cRoutePrefabNameBase = "RaceRoute_";
	public static readonly string _cTagRouteBloacker = "RouteBlocker";
	public static readonly string _cVariableStartCharName = "NAME_START_CHAR";
	
	public static readonly string _cItunesUrl = "https://itunes.apple.com/us/app/YOUR_APP/idYOUR_APP_ID?mt=8";
	public static readonly string _cTextId_ReviewTitle = "Legends of CHIMA Speedorz";
	public static readonly string _cTextId_ReviewDesc = "REVIEW_DESC";
	public static readonly string _cTextId_Yes = "YES";
	public static readonly string _cTextId_No = "NO";
	
	public static readonly string _cLegoVideosUrl = "http://toybrand.example/Chima/videos/";
	public static readonly string _cLegoWorldOfChimaUrl = "http://toybrand.example/Chima/world-of-chima/";
	
	public static readonly string _cGuiScreenNameHud = "Game_Web";
	
	// non primitive 'globals'
	public static Vector3 _globalDummyVec3 = Vector3.zero;
	/// <summary>
	/// Single shared instances: anything written into them is seen by every user.
	/// </summary>
	public static DeepThought.Value _globalDummyValue = new DeepThought.Value(null,string.Empty);
	public static DeepThought.Neuron _globalDummyNeuron = new DeepThought.Neuron(null, new DeepThought.CreationParameters());
	public static Pickup _globalDummyPickup = new Pickup();

	// Enums
	/// <summary>
	/// After character added to flow facade, add code in Cinematic_Route01.cs
	/// Also in GlobalDefines_CHARACTERS
	/// Also added to flowFacade
	/// </summary>
	public enum CHARACTERS {	// use this when possible, when moved from int - only a few places use ints 
	    /// <summary>
	    /// Each species keeps its characters in one contiguous range between its _FIRST and _LAST
	    /// aliases; Species() depends on those ranges, and the aliases share values with real
	    /// characters.
	    /// </summary>
	    LION_FIRST                  = 0,
        LION_FOOTSOLDIOR            = 0,
    	LION_LAVAL                  = 1,
    	LION_LEONIDAS               = 2,
    	LION_LONGTOOTH              = 3,
    	LION_LENNOX                 = 4,
    	LION_LAGRAVIS               = 5,
        LION_LAST                   = 5,
		CROC_FIRST                  = 6,
        CROC_CRAWLEY                = 6,
        CROC_CRAGGER                = 7,
        CROC_CROOLER                = 8,
        CROC_CRUG                   = 9,
        CROC_CROMINUS               = 10,
        CROC_LAST                   = 10,
        EAGLE_FIRST                 = 11,
        EAGLE_SPECIALFORCE          = 11,
        EAGLE_ERIS                  = 12,
        EAGLE_LAST                  = 12,
        WOLF_FIRST                  = 13,
        WOLF_FOOTSOLDIER            = 13,
        WOLF_WORRIS                 = 14,
        WOLF_WINZAR                 = 15,
        WOLF_LAST                   = 15,
        RAVEN_FIRST                 = 16,
        RAVEN_RAWZOM                = 16,
        RAVEN_LAST                  = 16,
        /// <summary>
        /// Must equal the number of entries in _characterNames, which are indexed by these values.
        /// </summary>
        NUM_CHARACTERS              = 17,
        SPEEDOR1                    = -1	// named only by VehicleEngine's boost rule: no character is it
    }
	
	
	public enum SPECIES
	{
		LION = 0,
		CROC,
		EAGLE,
		WOLF,
		RAVEN,
		NUM_SPECIES
	}
	
	public enum TUTORIALS
	{
		BOOST,
		CHI,
		HAZARD,
		STEERING,
		CHALLENGE_CROW,
		CHALLENGE_HAMMER,
		CHALLENGE_HOOP,
		CHALLENGE_GATE,
		CHALLENGE_BOULDER,
		CHALLENGE_TOWER,
		RACE_POSITION,
		/// <summary>
		/// Each NUM_ entry counts the values above it and moves if one is added before it.
		/// </summary>
		NUM_TUTORIALS
	}
	
	public enum CHALLENGES
	{
		ENDURANCE_BOULDERS = 0,
		ENDURANCE_TOWERS,
		SLALOM_GATES,
		SLALOM_HOOPS,
		TARGET_CROWS,
		TARGET_HAMMERS,
		NUM_CHALLENGES
	}
	
	public enum PICKUP_TYPE{

		/// <summary>
		/// Zero, so a field never set (default(PICKUP_TYPE)) reads as INVALID.
		/// </summary>
		INVALID = 0,    // catch all error if not set
		STUD,
		CHI,
		DROPPED 		// specifically either stud or chi when collected from a car that has been damaged
	}

    // not conventional 'defines', but go here not as really globals beyond connecting character codes (makeType)
    public static readonly string[] _characterNames = 
        {
            "NAME_LIONFS",
            "NAME_LAVAL",
            "NAME_LEONIDAS",
            "NAME_LONGTOOTH",
            "NAME_LENNOX",
            "NAME_LAGRAVIS",
            "NAME_CRAWLEY",
            "NAME_CRAGGER",
            "NAME_CROOLER",
            "NAME_CRUG",
            "NAME_CROMINUS",
            "NAME_EAGLESF",
            "NAME_ERIS",
            "NAME_WOLFFS",
            "NAME_WORRIS",
            "NAME_WINZAR",
            "NAME_RAWZOM"
        };

    /// <summary>
    /// Lookup method for getting a name string from a character id
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static string NameString(int id)
    {
        // Out of range, SPEEDOR1 included, gives "INVALID" rather than throwing.
        if(id < 0 || id >= (int)GlobalDefines.CHARACTERS.NUM_CHARACTERS)
        {
            return GlobalDefines._cInvalidString;
        }
        return _characterNames[id];
    }

    /// <summary>
    /// Lookup method for getting a name string from a character enum
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static string NameString(GlobalDefines.CHARACTERS eId)
    {
        if ((int)eId < 0 || (int)eId >= (int)GlobalDefines.CHARACTERS.NUM_CHARACTERS)
        {
            return GlobalDefines._cInvalidString;
        }
        return _characterNames[(int)eId];
    }
    /// <summary>
    /// Lookup method for getting an int index position of character enum from a name string
    /// </summary>
    /// <param name="name">name to match to index (NAME_CRAGGER etc. see list above)</param>
    /// <returns>corresponding enum index value of name</returns>
    public static int NameId(string name)
    {
        int count = 0;
        foreach (string iName in _characterNames)
        {
            if (iName == name)
            {
                return count;
            }
            ++count;
        }
        // An unknown name gives 0, the same as LION_FIRST, so the result alone can't tell a miss
        // from the lion foot soldier.
        Debug.LogError("GlobalDefines::NameId - name string argument can not be found, Name: " + name);
        return 0;
    }

    /// <summary>
    /// Lookup method for getting a character enum from a name string
    /// </summary>
    /// <param name="name">name to match to index (NAME_CRAGGER etc. see list above)</param>
    /// <returns>enum value</returns>
    public static GlobalDefines.CHARACTERS NameEnum(string name)
    {
        int count = 0;
        foreach (string iName in _characterNames)
        {
            if (iName == name)
            {
                return (GlobalDefines.CHARACTERS)count;
            }
            ++count;
        }
        // An unknown name gives LION_FIRST, which Species() then reports as a lion.
        Debug.LogError("GlobalDefines::NameEnum - name string argument can not be found, Name: " + name);
        // return something innocuous to not upset everything
        return GlobalDefines.CHARACTERS.LION_FIRST;
    }

    /// <summary>
    /// Lookup method for getting a species enum from a name string
    /// </summary>
    /// <param name="name"></param>
    public static GlobalDefines.SPECIES Species(string name)
    {
        return Species(NameEnum(name));
    }

    /// <summary>
    /// Lookup method for getting a species from a character enum.
    /// aggregates character enums into which species of race they are from Lions, Crocs, Eagles, Wolves, Ravens.
    /// </summary>
    /// <param name="eChar">character enum value</param>
    /// <returns>corresponding species enum value</returns>
    public static GlobalDefines.SPECIES Species(GlobalDefines.CHARACTERS eChar)
    {
        if (eChar >= GlobalDefines.CHARACTERS.CROC_FIRST
            && eChar <= GlobalDefines.CHARACTERS.CROC_LAST)
        {
            return GlobalDefines.SPECIES.CROC;
        }
        if (eChar >= GlobalDefines.CHARACTERS.EAGLE_FIRST
            && eChar <= GlobalDefines.CHARACTERS.EAGLE_LAST)
        {
            return GlobalDefines.SPECIES.EAGLE;
        }
        if (eChar >= GlobalDefines.CHARACTERS.WOLF_FIRST
            && eChar <= GlobalDefines.CHARACTERS.WOLF_LAST)
        {
            return GlobalDefines.SPECIES.WOLF;
        }
        if (eChar >= GlobalDefines.CHARACTERS.RAVEN_FIRST
            && eChar <= GlobalDefines.CHARACTERS.RAVEN_LAST)
        {
            return GlobalDefines.SPECIES.RAVEN;
        }
        // Anything outside the croc, eagle, wolf and raven ranges lands here, including SPEEDOR1
        // and NUM_CHARACTERS.
        return GlobalDefines.SPECIES.LION;
    }

	/// <summary>
	/// Determines whether this interger id is an appropriate character id in the first 'race' 
    /// </summary>
	/// <returns><c>true</c> if this instance is player start character the specified id; otherwise, <c>false</c>.</returns>
	/// <param name="id">Identifier.</param>
	public static bool IsPlayerStartCharacter(int id)
	{
        // Checked before the cast, so a number outside the enum is never switched on.
        if (id < 0 || id >= (int)GlobalDefines.CHARACTERS.NUM_CHARACTERS)
        {
            return false;
        }
        return IsPlayerStartCharacter((GlobalDefines.CHARACTERS)id);
    }

    /// <summary>
    /// see whether a character is a valid PLAYER START character (only a subset of all LOC characters are available as player choice)
    /// now also detect 'global spacer refers to randomly chosen variable speedor name, provided this one is a player start one
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static bool IsPlayerStartCharacter(string name)
    {
        // The placeholder for a randomly chosen start character counts as a start character
        // without a name lookup.
        if (name == GlobalDefines._cVariableStartCharName)
        {
            return true;
        }
        for (int i = 0; i < (int)GlobalDefines.CHARACTERS.NUM_CHARACTERS; ++i)
        {
            if (name == _characterNames[i])
            {
                return IsPlayerStartCharacter(i);
            }
        }
        Debug.LogWarning("GlobalDefines::IsPlayerCharacter - character name passed is was not recognised: " + name);
        return false;
    }

    /// <summary>
    /// see whether a character eNUM is a valid PLAYER START character (only a subset of all LOC characters are available as player choice)
    /// SAME AS ANOTHER STATIC FUNCTION, except for non enum methods
    /// </summary>
    /// <param name="eChar"></param>
    /// <returns></returns>
    public static bool IsPlayerStartCharacter(GlobalDefines.CHARACTERS eChar)
    {
        // Only these four are start characters, fewer than _cStartCharCodeLookups maps to: a code
        // can give CROC_CRUG, for which this returns false.
        switch (eChar)
        {
            // LION_FOOTSOLDIOR has the same value as LION_FIRST, so one label covers both; listing
            // both would be a duplicate case.
            case GlobalDefines.CHARACTERS.LION_FIRST:
            case GlobalDefines.CHARACTERS.LION_LONGTOOTH:
            case GlobalDefines.CHARACTERS.LION_LENNOX:
            case GlobalDefines.CHARACTERS.CROC_CROOLER:
                return true;
        }
        return false;
    }


    
    
    internal struct PlayerStartLookUpCode
    {
        internal int _charCode;
        internal CHARACTERS _charEnum;

        internal PlayerStartLookUpCode(int code, GlobalDefines.CHARACTERS charEnum)
        {
            _charCode = code;
            _charEnum = charEnum;
        }
    }

    // cant alter this array now without breaking peoples code, it is ONLY to look up from an original int code to an enum value
    // AKA it is a  converter only for to this new enum value
    // need the char code therefore to stay seperate
    private static readonly PlayerStartLookUpCode[] _cStartCharCodeLookups = 
        {
            new PlayerStartLookUpCode(100001, GlobalDefines.CHARACTERS.LION_FIRST),
            new PlayerStartLookUpCode(100010, GlobalDefines.CHARACTERS.LION_LONGTOOTH),
            new PlayerStartLookUpCode(100100, GlobalDefines.CHARACTERS.LION_LENNOX),
            new PlayerStartLookUpCode(101000, GlobalDefines.CHARACTERS.LION_LAGRAVIS),
            new PlayerStartLookUpCode(200001, GlobalDefines.CHARACTERS.CROC_CROOLER),
            new PlayerStartLookUpCode(200010, GlobalDefines.CHARACTERS.CROC_CRUG),
            new PlayerStartLookUpCode(200100, GlobalDefines.CHARACTERS.CROC_CROMINUS),
            new PlayerStartLookUpCode(300001, GlobalDefines.CHARACTERS.EAGLE_ERIS),
            new PlayerStartLookUpCode(400001, GlobalDefines.CHARACTERS.WOLF_WORRIS)
        };
    /// <summary>
    /// Method for looking up a start character from a (legacy) code in the case of game start character.
    /// </summary>
    /// <param name="code">A 6 digit legacy code for a start character, the leading digit giving the species (1 Lion, 2 Croc, 3 Eagle, 4 Wolf).</param>
    /// <returns>CHARACTERS enum equivelence based on this code passed in</returns>
    public static GlobalDefines.CHARACTERS LookUpPlayerStartCharacter(int code)
    {
        foreach (PlayerStartLookUpCode iLookup in _cStartCharCodeLookups)
        {
            // Codes must match exactly; the digits are never split apart here.
            if (iLookup._charCode == code)
            {
                return iLookup._charEnum;
            }
        }

        Debug.LogError("GlobalDefines::LookUpPlayerStartCharacter - player start character code passed in is not recognised, defaulting to Lion Foot soldier.");
        // An unknown code gives LION_FIRST, which the caller can't tell from code 100001.
        return GlobalDefines.CHARACTERS.LION_FIRST;
    }

    /// <summary>
    /// move from TextManager class to allow for all classes to call and have the same platforms translated to our own internal language code
    /// </summary>
    /// <param name="languageString"></param>
    /// <returns>String containing our internal language code, or EN_UK for British English if we are not supporting the language passed in</returns>
    public static string LookUp_OUR_LocalisationLanguageCode(string languageString)
    {
        // Returned for anything unmatched, null included, since a string switch on null falls to
        // default.
        string languageOutputString = "EN_UK";

        // taken from official source http://en.wikipedia.org/wiki/Wikipedia:WikiProject_Languages/List_of_ISO_639-2_codes 
        switch (languageString)
        {
            case "fre":
            case "fra":
            case "fr":
                languageOutputString = "FR";
                break;
            case "gsw":
            case "ger":
            case "deu":
            case "de":
            case "nds":     // lower saxon, merged with
            case "gmh":     // middle high german
            case "goh":     // old high german
            case "gem":     // germanic origin / extinct
                languageOutputString = "DE";
                break;
            case "dut":
            case "nld":
            case "nl":
            case "dum":    // middle dutch 2005
                languageOutputString = "EN_NL";
                break;
            case "ita":
            case "it":
                languageOutputString = "IT";
                break;
            case "spa":
            case "es":
            case "lad":   // ladino 
                languageOutputString = "ES";
                break;
            case "dan":
            case "da":
                languageOutputString = "EN_DK";
                break;
            case "cs":
            case "ces":
            case "cze":
                languageOutputString = "CS";
                break;
            case "hu":
            case "hun":
                languageOutputString = "HU";
                break;
            case "no":
            case "nor":
            case "nn":
            case "nno":
            case "nb":
            case "nob":
                languageOutputString = "NO";
                break;
            case "pl":
            case "pol":
            case "pols":
                languageOutputString = "PL";
                break;
            case "fi":
            case "fin":
                languageOutputString = "FI";
                break;
            case "sv":
            case "swe":
                languageOutputString = "SV";
                break;
            case "ru":
            case "rus":
                languageOutputString = "RU";
                break;
            case "ko":
            case "kor":
                languageOutputString = "KO";
                break;
            case "ja":
            case "jpn":
                languageOutputString = "JP";
                break;
            case "zh":
            case "zho":
            case "chi":
            case "zhsi":
            // Both Chinese scripts give the same code.
            case "zh-Hans":
            case "zh-Hant":
                languageOutputString = "ZHSI";
                break;
            default:
                break;
        }
        Debug.Log("Localisation Lookup - Device String Passed: " + languageString + " Our String Returned: " + languageOutputString);
        return languageOutputString;
    }
	
}
