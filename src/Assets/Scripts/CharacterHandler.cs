/*
 * Chooses the head, torso, legs and speedor looks for a rider and applies them to the configured
 * part objects. Start calls SetUpCharacter, which fills the chosen fields either from saved player
 * data through GameDataFacade or, for enemies, from the current route. SetChosenCharacter then
 * assigns materials indexed by those choices and switches part objects on or off. CHARACTERS
 * values index the material arrays and SPECIES values index the helmet and speedor arrays, so
 * inspector array order must follow enum order.
 */
using UnityEngine;

public class CharacterHandler : MonoBehaviour {

	// if true set character up from enemy data
	public bool _enemy;
	
	public GameObject[] _headParts;
	public GameObject[] _torsoParts;
	public GameObject[] _legParts;
	public Material[] _materialsCharacter = new Material[17];
	
	public GameObject [] _speedors = new GameObject[5];
	public Material [] _materialsSpeedors = new Material[17];
	
	public GameObject[] _wingParts;
	public Material[] _materialWings = new Material[2];
	
	public GameObject [] _helmets = new GameObject[5];
	
	
	private GameDataFacade _gameData;
	
	private GlobalDefines.SPECIES _speciesHead;
	private GlobalDefines.SPECIES _speciesSpeedor;
	
	private GlobalDefines.CHARACTERS _chosenHead;
	private GlobalDefines.CHARACTERS _chosenTorso;
	private GlobalDefines.CHARACTERS _chosenLegs;
	private GlobalDefines.CHARACTERS _chosenSpeedor;
	
	// Use this for initialization
	void Start () {
	
		SetUpCharacter();
	}
	
	public void SetUpCharacter()
	{
		if(_enemy)
		{
			LoopUpEnemyGameData();
		}
		else
		{		
			LookUpPlayerGameData();
		}
		
		SetChosenCharacter();
		
	}
	
	void LookUpPlayerGameData()
	{
		// set CHARACTERS preset
		_speciesHead = GlobalDefines.SPECIES.LION;
		// These lion presets stay for any part whose lookup fails, because a failed lookup only
		// logs an error and moves on.
		_speciesSpeedor = GlobalDefines.SPECIES.LION;
		_chosenHead = GlobalDefines.CHARACTERS.LION_FIRST;
		_chosenTorso = GlobalDefines.CHARACTERS.LION_FIRST;
		_chosenLegs = GlobalDefines.CHARACTERS.LION_FIRST;
		
		// With no facade the method returns early, so the species stay LION and
		// GlobalInGameData._currentSpeedor is not updated.
		_gameData = Facades<GameDataFacade>.Instance;
		
		if( _gameData == null )
		{
			Debug.LogError("CharacterHandler::LookUpCharacterGameData - the game data facade can not be found, default character will be used.");
			return;
		}
		
		
		
		// get chosen head
		if(_gameData.ManageGameData(false,
			                  GameDataFacade.DATA_PARAM.HEAD,
					          ref GlobalDefines._globalDummyValue))
		{
			// Called with false, the lookup fills the shared _globalDummyValue by ref, and its
			// String is converted back to a CHARACTERS value with NameEnum.
			_chosenHead = GlobalDefines.NameEnum(GlobalDefines._globalDummyValue.String);
		}
		else
		{
			Debug.LogError("CharacterHandler::LookUpCharacterGameData - Error looking up chosen HEAD type. ");
		}
		
		// get chosen torso
		if(_gameData.ManageGameData(false,
			                  GameDataFacade.DATA_PARAM.TORSO,
					          ref GlobalDefines._globalDummyValue))
		{
			_chosenTorso = GlobalDefines.NameEnum(GlobalDefines._globalDummyValue.String);
		}
		else
		{
			Debug.LogError("CharacterHandler::LookUpCharacterGameData - Error looking up chosen TORSO type. ");
		}
		
		// get chosen legs
		if(_gameData.ManageGameData(false,
			                  GameDataFacade.DATA_PARAM.LEGS,
					          ref GlobalDefines._globalDummyValue))
		{
			_chosenLegs = GlobalDefines.NameEnum(GlobalDefines._globalDummyValue.String);
		}
		else
		{
			Debug.LogError("CharacterHandler::LookUpCharacterGameData - Error looking up chosen LEGS type. ");
		}
		
		// get chosen speedor
		if(_gameData.ManageGameData(false,
			                  GameDataFacade.DATA_PARAM.SPEEDOR,
					          ref GlobalDefines._globalDummyValue))
		{
			_chosenSpeedor = GlobalDefines.NameEnum(GlobalDefines._globalDummyValue.String);
			
			// make the speedor a LION if the player picks a start character
			if(GlobalDefines.IsPlayerStartCharacter(_chosenSpeedor))
			{
				_chosenSpeedor = GlobalDefines.CHARACTERS.LION_FIRST;
			}
		}
		else
		{
			Debug.LogError("CharacterHandler::LookUpCharacterGameData - Error looking up chosen SPEEDOR type. ");
		}
		
		// The player path derives species from the name string, while the enemy path passes the
		// enum value directly.
		_speciesHead = GlobalDefines.Species(GlobalDefines.NameString(_chosenHead));
		_speciesSpeedor = GlobalDefines.Species(GlobalDefines.NameString(_chosenSpeedor));
		
		// Publishes the final speedor choice, after any start-character replacement, for code
		// outside this class.
		GlobalInGameData._currentSpeedor = _chosenSpeedor;
	}
	
	void LoopUpEnemyGameData()
	{
		// check for route 0 - free race...
		int routeIndex = GlobalInGameData._pRouteNum;
		
		if(routeIndex == 0)
		{			
			// Random.Range with ints excludes its upper bound, so each pick lies between 0 and
			// NUM_CHARACTERS-1; the four picks are independent, so a random enemy can mix parts
			// from different characters.
			_chosenHead = (GlobalDefines.CHARACTERS)Random.Range(0,(int)GlobalDefines.CHARACTERS.NUM_CHARACTERS);
			_chosenLegs = (GlobalDefines.CHARACTERS)Random.Range(0,(int)GlobalDefines.CHARACTERS.NUM_CHARACTERS);
			_chosenTorso = (GlobalDefines.CHARACTERS)Random.Range(0,(int)GlobalDefines.CHARACTERS.NUM_CHARACTERS);
			_chosenSpeedor = (GlobalDefines.CHARACTERS)Random.Range(0,(int)GlobalDefines.CHARACTERS.NUM_CHARACTERS);
			
			_speciesHead = GlobalDefines.Species(_chosenHead);
			_speciesSpeedor = GlobalDefines.Species(_chosenSpeedor);

			Debug.Log( "CharacterHandler::LoopUpEnemyGameData - set up enemy speedor to be random" ); 
			
		}
		else
		{	
			// set the resident of this route to be a speedor
			_chosenHead = GlobalDefines.NameEnum(GlobalInGameData._pRouteResident);
			// On a numbered route, every part and the speedor come from the single route resident,
			// so the whole enemy matches one character.
			_chosenLegs = _chosenHead;
			_chosenTorso = _chosenHead;
			_chosenSpeedor = _chosenHead;
			
			_speciesHead = GlobalDefines.Species(_chosenHead);
			_speciesSpeedor = _speciesHead;
			
			Debug.Log( "CharacterHandler::LoopUpEnemyGameData - set up enemy speedor to be: " 
					   + GlobalInGameData._pRouteResident ); 
	
		}
	}
	
	void SetChosenCharacter()
	{
		// Any empty part array ends the whole setup, so every later group is skipped; for example,
		// an empty _torsoParts also leaves wings, legs, helmets and speedors untouched.
		if(_headParts.Length == 0)
		{
			return;
		}
		
		foreach(GameObject g in _headParts)
		{	
			if(g == null)
			{
				continue;
			}
			
			if(g.renderer == null)
			{
				continue;
			}
			
			// The material index is the CHARACTERS value, so _materialsCharacter needs one entry
			// per character, in enum order.
			g.renderer.material = _materialsCharacter[(int)_chosenHead];
			g.active = true;
		}
		
		if(_torsoParts.Length == 0)
		{
			return;
		}
		
		foreach(GameObject g in _torsoParts)
		{	
			if(g == null)
			{
				continue;
			}
			
			if(g.renderer == null)
			{
				continue;
			}
			
			g.renderer.material = _materialsCharacter[(int)_chosenTorso];
			g.active = true;
		}
		
		// Wings are active only for an eagle or raven torso and are switched off otherwise; wing
		// material 0 is used for eagle and material 1 for raven.
		bool useWings = (GlobalDefines.Species(_chosenTorso) == GlobalDefines.SPECIES.EAGLE)
												 || (GlobalDefines.Species(_chosenTorso) 
													 == GlobalDefines.SPECIES.RAVEN);
		
		// if the torso is a an eagle or raven activate those wings
		if(_wingParts != null && _wingParts.Length > 0)
		{
			foreach(GameObject g in _wingParts)
			{
				if(g != null)
				{
					g.active = useWings;
					
					if(GlobalDefines.Species(_chosenTorso) == GlobalDefines.SPECIES.EAGLE)
					{
						g.renderer.material = _materialWings[0];
					}
					else if(GlobalDefines.Species(_chosenTorso) == GlobalDefines.SPECIES.RAVEN)
					{
						g.renderer.material = _materialWings[1];
					}
				}
			}
		}
		
		if(_legParts.Length == 0)
		{
			return;
		}
		
		foreach(GameObject g in _legParts)
		{	
			if(g == null)
			{
				continue;
			}
			
			if(g.renderer == null)
			{
				continue;
			}
			
			g.renderer.material = _materialsCharacter[(int)_chosenLegs];
			g.active = true;
		}
		
		if(_helmets.Length == 0)
		{
			return;
		}
		
		// Starting at -1 and incrementing at the top of the loop keeps i equal to the array index
		// even when continue skips an element.
		int i = -1;
		foreach(GameObject g in _helmets)
		{	
			i++;
			
			if(g == null)
			{
				continue;
			}
			
			if(g.renderer == null)
			{
				continue;
			}
			
			// Only the helmet whose index equals the head species gets the head material; every
			// other helmet is deactivated. The matching helmet is not activated here, so it keeps
			// its current active state.
			if(i == (int)_speciesHead)
			{
				g.renderer.material = _materialsCharacter[(int)_chosenHead];
			}
			else
			{
				g.active = false;
			}
		}
		
		
		if(_speedors.Length == 0)
		{
			return;
		}
		
		i = -1;
		Debug.Log( "SPEEDOR SPECIES = " + _speciesSpeedor );
		
		foreach(GameObject g in _speedors)
		{	
			i++;
			
			if(g == null)
			{
				continue;
			}
			
			if(g.renderer == null)
			{
				continue;
			}
			
			// The speedor at the species index gets the speedor material and is shown; for EAGLE,
			// slot 4 is also kept active but keeps its existing material.
			if(i == (int)_speciesSpeedor)
			{
				g.renderer.material = _materialsSpeedors[(int)_chosenSpeedor];
				g.active = true;
			}
			else if (_speciesSpeedor == GlobalDefines.SPECIES.EAGLE && i == 4)
			{
				g.active = true;
			}
			else
			{
				g.active = false;
			}
		}
	}
	
	
}
