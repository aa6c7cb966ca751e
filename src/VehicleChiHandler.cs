/*
 * Keeps the chi and stud counters held in GlobalInGameData, adding to or spending them as pickups,
 * boosts, challenges and stud drops happen. It is a lazily created singleton whose constructor
 * builds a small pool of hidden dropped-stud pickups beside the vehicle. If no VehicleEngine
 * exists yet, the pool stays null and OnDropStuds builds it later. Initialise resets both
 * counters, and the other public methods apply single events to them.
 */
using System;
using UnityEngine;

/// <summary>
/// a class that handles the interactions between the vehicle and the visible score elements in the game (stud & CHI) creating & manipulating CHI from the challenge
/// watches:
/// PICKUPS (chis, studs, dropped chi)
/// challenge finish
/// STUD dropping
/// </summary>
public class VehicleChiHandler
{
	/// <summary>
	/// Caps on studs lost per drop; Application.isWebPlayer picks which one applies, and the loss
	/// shrinks from the cap as speed rises.
	/// </summary>
	const int _cStudsPerDrop = 1000;
	const int _cStudsPerDropiOS = 1000;
	const int _cAdditionalStudsIfBoosting = 1000;
	const int _cStudsToSpawnOnDrop = 5;
	const float _cSpeedFractionCutOff = 0.5f;
	
	#region singleton
	static VehicleChiHandler _instance = null;
	
	
	private VehicleChiHandler()
	{
		InitDropPool();
	}
	
	/// <summary>
	/// Created on first access, which also runs InitDropPool.
	/// </summary>
	public static VehicleChiHandler _pInstance
	{
		get
		{
			if( _instance == null )
			{
				_instance = new VehicleChiHandler();
			}
			return _instance;
		}		
	}
	
	#endregion
	
	#region studs
	GameObject[] _studDropPool;
	const string _cStudResourceName = "Pickups/StudGold";
	void InitDropPool()
	{
		VehicleEngine vehicle = VehicleEngine.Instance;
		if( vehicle == null )
		{
			return;
		}
		
		// Five stud pickups are instantiated once, hidden, flagged as dropped and typed DROPPED,
		// so OnDropStuds can reuse them without instantiating.
		_studDropPool = new GameObject[ _cStudsToSpawnOnDrop ];
		int numToSpawn = _cStudsToSpawnOnDrop;
		UnityEngine.Object studPrefab = Resources.Load( _cStudResourceName );
		for( int i = 0; i < numToSpawn; i++ )
		{
			GameObject newGO = GameObject.Instantiate( studPrefab, ( vehicle.transform.position + vehicle.transform.up + vehicle.transform.forward ), vehicle.transform.rotation ) as GameObject;
			_studDropPool[i] = newGO;
			Pickup p = newGO.GetComponent<Pickup>();
			p.ShowPickup( false );
			p.isDroppedPickup = true;
			p._pType = GlobalDefines.PICKUP_TYPE.DROPPED;
		}
	}
	#endregion
	#region shit the engine tells us
	public void PickupCollected( Pickup pickup )
	{		
		// Only CHI and STUD pickups add to a counter; any other type adds nothing and logs a
		// warning.
		if( pickup._pType == GlobalDefines.PICKUP_TYPE.CHI )
		{
			GlobalInGameData._pChiCurrent += (int)pickup._numUnitsToGive;
		}
		else if( pickup._pType == GlobalDefines.PICKUP_TYPE.STUD )
		{
			GlobalInGameData._pStudsCurrent += (int)pickup._numUnitsToGive;
		}
		else
		{
			Debug.LogWarning( "VehicleChiHandler::PickupCollected - pick up type is unknown, nothing will be rewarded. TYPE = " + pickup._pType.ToString() );
		}
	}
	
	public void AwardChallengeChi( int numChis )
	{
		GlobalInGameData._pChiCurrent += numChis;
	}
	
	public void OnBoost()
	{
		// Spends one chi per boost; with none left it only warns, so the counter never goes below
		// zero here.
		if( GlobalInGameData._pChiCurrent > 0 )
		{
			GlobalInGameData._pChiCurrent--;
		}
		else
		{
			Debug.LogWarning( "VehicleChiHandler::OnBoost - we have been allowed to boost but have no CHI!" );
		}
	}
	
	public void OnDropStuds()
	{
		VehicleEngine vehicle = VehicleEngine.Instance;
		if( vehicle == null )
		{
			return;
		}
		
		int numStuds = 0;
		// Studs are lost only above half speed, fewer the faster: at speed fraction 0.75, (1 -
		// 0.75) x 2 = 0.5 gives 500, capped by the studs held. Boosting adds 1000, and the total
		// is capped at 1000 before subtraction.
		if( vehicle._pSpeedFraction > _cSpeedFractionCutOff )
		{
			float studDropFraction = ( 1.0f - vehicle._pSpeedFraction ) * 2.0f;	
		
			int studsPerDrop = Application.isWebPlayer ? _cStudsPerDrop : _cStudsPerDropiOS;
			numStuds = Mathf.Min( GlobalInGameData._pStudsCurrent, (int)( studsPerDrop * studDropFraction ) );	
		}
		
		if( vehicle._pIsBoosting )
		{
			numStuds += _cAdditionalStudsIfBoosting;
		}
		
		if( numStuds == 0 )
		{
			return;
		}

		// Builds the pool here if the constructor ran before a vehicle existed.
		if( _studDropPool == null )
		{
			InitDropPool();
		}		
		
		int len = _studDropPool.Length;
		// Each pooled pickup is moved one unit up and one unit forward of the vehicle and dropped;
		// the same five are reused every time, whatever numStuds is.
		for( int i = 0; i < len; i++ )
		{
			if( _studDropPool[i] == null )
			{	
				continue;
			}
			
			_studDropPool[i].transform.position = ( vehicle.transform.position + vehicle.transform.up + vehicle.transform.forward );
			_studDropPool[i].transform.rotation = vehicle.transform.rotation;
			_studDropPool[i].GetComponent<Pickup>().dropIt();
		}
		
		if( numStuds > _cStudsPerDrop )
		{
			numStuds = _cStudsPerDrop;
		}
		
		GlobalInGameData._pStudsCurrent -= numStuds;
	}
	#endregion
	
	public void Initialise()
	{
		// Start-of-run values: no studs and a single chi.
		GlobalInGameData._pStudsCurrent = 0;
		GlobalInGameData._pChiCurrent = 1;
	}
}
