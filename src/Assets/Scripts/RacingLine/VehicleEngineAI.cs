using UnityEngine;

/// <summary>
/// A vehicle that the AI can drive: while the AI is on ( "EnableAi", sent by RacingLineSwapTrigger ), its RouteFollower
/// supplies the throttle and steering along the racing line a trigger chose ( "SwitchRacingLine" ), otherwise the player does.
/// </summary>
public class VehicleEngineAI : VehicleEngine
{
	#region inspector
	public RouteFollower 							_routeFollower 			= new RouteFollower();
	#endregion

	#region internal members
	private bool 									_aiEnabled 				= false;
	private RouteFollower.InputParameters 			_aiInput 				= new RouteFollower.InputParameters();
	#endregion

	#region lifetime
	public override void Start()
	{
		base.Start();
		_routeFollower.Init( this );
	}
	#endregion

	#region messages
	void EnableAi()
	{
		_aiEnabled = true;
	}

	void DisableAi()
	{
		_aiEnabled = false;
	}

	void SwitchRacingLine( BaseRacingLine racingLine )
	{
		_routeFollower.racingLines.AddRacingLine( racingLine );
		_routeFollower.SelectRacingLine( racingLine );
	}
	#endregion

	#region input
	protected override void GetInput( ref float throttleInput, ref float steerInput, Vector3 localVelocity )
	{
		if( !_aiEnabled )
		{
			base.GetInput( ref throttleInput, ref steerInput, localVelocity );
			return;
		}

		_routeFollower.GetInput( _aiInput );
		throttleInput = _aiInput.throttle - _aiInput.brake;
		steerInput = _aiInput.steering;
	}
	#endregion
}
