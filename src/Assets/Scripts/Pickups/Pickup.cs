using UnityEngine;

// A stud or chi pickup on the track.
// The player drives through it: it is collected ( VehicleChiHandler gives its units ) and flies to its counter on the HUD.
// A dropped pickup ( the studs a vehicle loses in a crash, kept hidden in a pool ) is only shown flying off the vehicle
// when dropped, and cannot be collected.
public class Pickup : MonoBehaviour
{
	#region constants
	private const float 							_cFlyToHudTime 			= 0.5f;		// seconds to reach the HUD counter once collected
	private const float 							_cDropLifeTime 			= 1.0f;		// seconds a dropped pickup flies before it is hidden again
	private const float 							_cDropSpeedUp 			= 8.0f;		// the upward speed a dropped pickup leaves with
	private const float 							_cDropSpeedOut 			= 5.0f;		// the most sideways and backward speed a dropped pickup leaves with
	#endregion

	#region inspector
	[ SerializeField ] private GlobalDefines.PICKUP_TYPE _type 				= GlobalDefines.PICKUP_TYPE.INVALID;
	public float 									_numUnitsToGive 		= 1.0f;
	public bool 									isDroppedPickup 		= false;
	#endregion

	#region internal members
	private bool 									_shown 					= true;
	private bool 									_collected 				= false;
	private float 									_flyTimer 				= 0.0f;
	private Vector3 								_flyStart;
	private float 									_dropTimer 				= 0.0f;
	private Vector3 								_dropVelocity;
	#endregion

	#region properties
	public GlobalDefines.PICKUP_TYPE 				_pType									{ get { return _type; } set { _type = value; } }
	#endregion

	#region public interface
	/// \brief shows or hides the pickup, its renderers and its triggers
	public void ShowPickup( bool show )
	{
		_shown = show;
		if( show )
		{
			_collected = false;
		}

		foreach( Renderer r in GetComponentsInChildren<Renderer>( true ) )
		{
			r.enabled = show;
		}

		foreach( Collider c in GetComponentsInChildren<Collider>( true ) )
		{
			c.enabled = show && !isDroppedPickup;
		}

		if( !show )
		{
			_flyTimer = 0.0f;
			_dropTimer = 0.0f;
		}
	}

	/// \brief throws the pickup off from where it stands ( the vehicle puts it there ): it flies up and out, falls, then hides
	public void dropIt()
	{
		ShowPickup( true );

		_dropVelocity = transform.up * _cDropSpeedUp
						+ transform.right * Random.Range( -_cDropSpeedOut, _cDropSpeedOut )
						- transform.forward * Random.Range( 0.0f, _cDropSpeedOut );
		_dropTimer = _cDropLifeTime;
	}
	#endregion

	#region collection
	private void OnTriggerEnter( Collider other )
	{
		if( !_shown || _collected || isDroppedPickup )
		{
			return;
		}

		if( other.gameObject.layer != LayerMask.NameToLayer( "Player" ) )
		{
			return;
		}

		if( !other.gameObject.name.Contains( GlobalDefines._cPlayerName ) )
		{
			return;
		}

		Collect();
	}

	private void Collect()
	{
		_collected = true;
		VehicleChiHandler._pInstance.PickupCollected( this );

		// no more touches, then off to the counter
		foreach( Collider c in GetComponentsInChildren<Collider>( true ) )
		{
			c.enabled = false;
		}

		_flyStart = transform.position;
		_flyTimer = _cFlyToHudTime;
	}

	private void Update()
	{
		if( !_shown )
		{
			return;
		}

		if( _flyTimer > 0.0f )
		{
			_flyTimer = Mathf.Max( 0.0f, _flyTimer - Time.deltaTime );
			float t = 1.0f - _flyTimer / _cFlyToHudTime;
			transform.position = Vector3.Lerp( _flyStart, GlobalInGameData.GetPickUpGoToPos( _type ), t );
			if( _flyTimer <= 0.0f )
			{
				ShowPickup( false );
			}
		}
		else if( _dropTimer > 0.0f )
		{
			_dropTimer = Mathf.Max( 0.0f, _dropTimer - Time.deltaTime );
			_dropVelocity += Physics.gravity * Time.deltaTime;
			transform.position += _dropVelocity * Time.deltaTime;
			if( _dropTimer <= 0.0f )
			{
				ShowPickup( false );
			}
		}
	}
	#endregion
}
