using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class that handles all of our vehicles collision.
/// </summary>
public class VehicleCollisionHandler : MonoBehaviour
{
    #region defines

    private const float _cRayCastRadiusDefault = 0.05f;
    private const float _cRayCastLengthDefault = 0.6f;
    private const float _cRayCastOffsetYDefault = 0.5f;		//extra length at the center when doing the collision check.
    private const float _cRayCastOffsetXDefault = 0.5f;		//extra offset for longer raycasts

    /// <summary>
    /// How long a collision entry stays in the collection, in seconds.
    /// </summary>
    private const float _cCollisionLifeTime = 5f;
    private const float _cCollisionRefreshTime = 0.5f;	//how fast the soft collision's life is refreshed.
    /// <summary>
    /// Compared against a cosine, so 0.5 corresponds to 60 degrees.
    /// </summary>
    private const float _cMinReflectAngle = 0.5f;			//how big of an angle we need to consider
    
    /// <summary>
    /// Scaled by the engine's speed fraction. A fraction of 0.5 allows 11.25 degrees.
    /// </summary>
    private const float _cMaxOrientAngle = 22.5f;		//the maximum angle we can spin a player by when hitting a wall
    private const string _cColliderName = "COLLISIONCOLLIDER";
    private const float _cStudDropTime = 2f;
    private const float _cCollisionBreakTime = 0.8f;

    #endregion

    #region serializedMembers

    [SerializeField] private bool _collisionHandlingEnabled = false;
    [SerializeField] private bool _collisionDebugRendering = false;
    [SerializeField] private int _numCollisions = 0;

    public float _upForceOnImpact = 3000;


    #endregion

    #region internalMembers

	
    //collision specific member variables
    private bool _hasRealCollisions = false;							//whether any of our collisions are of the actual hard variety.
    private float _rayCastRadius;				
    private float _rayCastLength;
    private float _studDropTimer = 0;										//how long until we're allowed to drop our studs from hitting the same object again.
    private float _collisionBreakTimer = 0;								//tell the engine we've recently collided for a certain amount of time, so it doesn't up turning force too much immediately.

    private Vector3 _rayCastStartPosLocal1;
    private Vector3 _rayCastStartPosLocal2;
    private Vector3 _rayCastStartPosLocal3 = new Vector3();
    private Vector3 _previousVelocity = new Vector3();					//the velocity in the previous frame.
    private List<VehicleCollisionData> _collisionsToHandleThisFrame;

    private Dictionary<int, VehicleCollisionData> _collisionCollection;	//all the objects we're currently colliding with.

    private VehicleEngine _engine;

    #endregion

    #region pInUse

    private bool _pInUse
    {
        get
        {
            // Currently true only when collision handling is enabled in the inspector.
            return _collisionHandlingEnabled;                                        //this can depend on more than one valuse possibly, lets use a function.
        }
    }

    #endregion

	#region mono

    public void Awake()
    {
        _engine = GetComponent<VehicleEngine>();
        _rayCastRadius = _cRayCastRadiusDefault;
        _rayCastLength = _cRayCastLengthDefault;
        // These are the defaults used without a box collider. The starts are at x = ±0.5, y = 0.5,
        // z = -0.3, and the midpoint is (0, 0.5, -0.3).
        _rayCastStartPosLocal1 = new Vector3(-_cRayCastOffsetXDefault, _cRayCastOffsetYDefault, _rayCastLength * -0.5f);
        _rayCastStartPosLocal2 = new Vector3(_cRayCastOffsetXDefault, _cRayCastOffsetYDefault, _rayCastLength * -0.5f);
        _rayCastStartPosLocal3 = new Vector3();
        _rayCastStartPosLocal3 = _rayCastStartPosLocal1 + (_rayCastStartPosLocal2 - _rayCastStartPosLocal1) * 0.5f;
        _previousVelocity = Vector3.zero;
        _collisionCollection = new Dictionary<int, VehicleCollisionData>();
        _collisionsToHandleThisFrame = new List<VehicleCollisionData>();
    }

    private void Start()
    {
        _studDropTimer = 0;
        _collisionBreakTimer = 0;

        BoxCollider ourBC = GetComponent<BoxCollider>();
        if (ourBC != null)
        {
            if (!ourBC.isTrigger)
            {
                Debug.LogWarning("VehicleCollisionHandler::Start - Our box collider is not a trigger collider, it has to be and it is now, change in setup please.");
            }
                        
            // Derives the ray setup from the box. For a center of (0,0.5,0) and a size of (2,1,4):
            // length 4, start points (-1,0.5,-2) and (1,0.5,-2), midpoint (0,0.5,-2). The rays
            // start at the rear face and extend 4 units diagonally, about 2.83 units forward.
            _rayCastRadius = ourBC.size.y * 0.5f;
            _rayCastLength = ourBC.size.z;
            _rayCastStartPosLocal1 = ourBC.center;
            _rayCastStartPosLocal1.z -= _rayCastLength * 0.5f;
            _rayCastStartPosLocal1.x -= ourBC.size.x * 0.5f;
            _rayCastStartPosLocal2 = ourBC.center;
            _rayCastStartPosLocal2.z -= _rayCastLength * 0.5f;
            _rayCastStartPosLocal2.x += ourBC.size.x * 0.5f;
            _rayCastStartPosLocal3 = _rayCastStartPosLocal1 + (_rayCastStartPosLocal2 - _rayCastStartPosLocal1) * 0.5f;
        }
        else
        {
            Debug.LogWarning("VehicleCollisionHandler::Start - we dont have a box collider on the player vehicle. the collider handler needs this.");
        }
    }

    private void Update()
    {
        UpdateTimers();

        if (_engine == null)
        {
            return;
        }

        // Reset each Update and rebuilt from the entries that are still alive.
        _hasRealCollisions = false;	

        if (_collisionCollection == null)
        {
            Debug.LogWarning("VehicleCollisionHandler::Update - " + gameObject.name +" - our collision collection is null, no updates will be done.");
            return;
        }

        if (!_pInUse)
        {
            // Clears only when the cached count says there is something to clear.
            if (_numCollisions > 0)
            {
                _collisionCollection.Clear();
            }
            return;
        }

        // FixedUpdate and the gizmos read this cached count, so a new entry is only resolved after
        // an Update has refreshed it.
        _numCollisions = _collisionCollection.Count;
        if (_numCollisions <= 0)
        {
            return;
        }

        // Expired keys are gathered first because the dictionary cannot be changed while it is
        // being enumerated.
        List<int> keysToRemove = new List<int>(_numCollisions);
        foreach( KeyValuePair<int, VehicleCollisionData> pair in _collisionCollection)
        {
            int keyId = pair.Key;
            VehicleCollisionData vehicleCollisionData = pair.Value;

            if (vehicleCollisionData == null)
            {
                continue;
            }

            //update lifetime on all our soft collisions
            vehicleCollisionData._lifeTime = Mathf.Clamp(vehicleCollisionData._lifeTime - Time.deltaTime, 0f, vehicleCollisionData._lifeTime);
            // Nothing shown resets _lifeTime after InitData. Every entry expires 5 seconds after
            // it was first added. The clamp's upper bound is the current value, so the lifetime
            // only counts down.
            if (vehicleCollisionData._lifeTime <= 0f)
            {
                keysToRemove.Add(keyId);
            }
            else
            {
                // Only entries that have not expired can mark a hard collision.
                _hasRealCollisions |= vehicleCollisionData._actualHit;
            }
        }

        if (keysToRemove.Count > 0)
        {
            foreach (int keyId in keysToRemove)
            {
                RemoveCollision(keyId);
            }
            _numCollisions = _collisionCollection.Count;
        }
    }

    private void FixedUpdate()
    {
        if (_engine == null) 
        {
            return;
        }

        if (!_pInUse)                                        //this bit is for detached free for all when the game is over for example.
        {
            return;
        }

        if (_collisionCollection == null)
        {
            return; //no point in doing anything if we have no collisions.
        }

        // Relies on the count cached in Update, not on the live dictionary.
        if (_numCollisions > 0)
        {
            // True only when the raycasts found something this step. The break timer then restarts
            // at 0.8 seconds.
            if (ResolveCollisions())
            {
                _collisionBreakTimer = _cCollisionBreakTime;
            }
        }

        // Stays true until 0.8 seconds after the last resolved collision.
        _engine._pJustCollided = (_collisionBreakTimer > 0);

        if (rigidbody != null)
        {
            // Stored after resolving so the next step's collision data sees the velocity before
            // that step's push.
            _previousVelocity = rigidbody.velocity;
        }
    }

    private void UpdateTimers()
    {
        if (_studDropTimer > 0)
        {
            // Both timers only count down and never go below zero.
            _studDropTimer = Mathf.Clamp(_studDropTimer - Time.deltaTime, 0f, _cStudDropTime);
        }
        if (_collisionBreakTimer > 0)
        {
            _collisionBreakTimer = Mathf.Clamp(_collisionBreakTimer - Time.deltaTime, 0f, _cCollisionBreakTime);
        }
    }

    #endregion

    #region interface

	/// <summary>
	/// Starting the timer at its full value blocks the next stud drop for 2 seconds.
	/// </summary>
	public void ArtificiallySetStudTimer()
	{
		_studDropTimer = _cStudDropTime;
	}

    private void OnTriggerEnter(Collider otherObject)
    {
        _SoftCollide(otherObject);
    }

    private void OnTriggerExit(Collider otherObject)
    {
        _SoftCollide(otherObject, true);
    }

    private void OnCollisionEnter(Collision collision)
    {
        _HardCollide(collision);
    }

    #endregion

    #region internal

    //this is where we do all our collision handling.
    //this process continues until no more collisions are handled.
    //the order it goes in is so that we first dish out all our data about the collision, and save it in 0 gc memory
    //we then go through all the collisions and determine how they might break the flow of the game
    //we then calculate a final direction we need to move the player towards based on this

    private bool ResolveCollisions()
    {
        if (!_pInUse)
        {
            return false;
        }

        if (_collisionCollection == null)
        {
            return false;
        }

        if (_engine == null)
        {
            return false;
        }

        //lets gather data on all our collisions
        FindCollisionsToHandleThisFrame();

        if (_collisionsToHandleThisFrame.Count <= 0)
        {
            return false;
        }

        // If we're using splines then we'll calculate new forces based on spline proximity
        bool useSplineForces = false;
        Vector3 currentSplinePositionLookAhead = new Vector3();
        Vector3 currentSplineDirection = new Vector3();
        VehicleTendingHandler tendingHandler = GetComponent<VehicleTendingHandler>();
        // Uses Unity's object truth test, so a destroyed handler counts as absent.
        if (tendingHandler && tendingHandler._pIsAccurate)
        {
            currentSplinePositionLookAhead = tendingHandler._pCurrentSplinePositionLookAhead;
            currentSplineDirection = tendingHandler._pCurrentSplineDirection;
            useSplineForces = true;
        }

        float impactForce = 0f;
        Vector3 newPositiveDir = new Vector3();
        Vector3 newPositiveRot = new Vector3();
        foreach (VehicleCollisionData collData in _collisionsToHandleThisFrame)
        {
            // Each collision gets its own deflection, and these are averaged below.
            Vector3 newDeflectionDir = new Vector3();
			// If we're using splines modify the deflection direction so that we're always
			// pushed towards the direction the spline is going
			// The stronger our proximity to the looked ahead position, the stronger our
			// direction.
			if ( useSplineForces )
			{
                // Pulls toward the spline look-ahead point from where this hit occurred.
                newDeflectionDir += (currentSplinePositionLookAhead - collData._collisionPos).normalized;
                
                // Add spline direction twice to stress that we should be strongly pushed in this direction as well
                newDeflectionDir += currentSplineDirection;
                newDeflectionDir += currentSplineDirection;
			}

            // Removes the vertical part so the deflection stays in the ground plane. For example,
            // (0.6, 0.8, 0) becomes (1, 0, 0). A normal pointing straight up becomes the zero
            // vector.
            collData._collisionNormal = (collData._collisionNormal - Vector3.Project(collData._collisionNormal, Vector3.up)).normalized;

            //dir of reflection vector 
            newDeflectionDir += (collData._ourDirection - 2f * Vector3.Dot(collData._ourDirection,collData._collisionNormal) * collData._collisionNormal).normalized;
			// The reflection is d - 2(d·n)n. For d = (0,0,1) and n = (0,0,-1) it gives (0,0,-1).
			// With spline forces, the look-ahead pull, twice the spline direction and this
			// reflection are summed before normalizing, so the spline direction has double weight.
			newDeflectionDir.Normalize();
            collData._deflectionDirUNlimited = newDeflectionDir;
            collData._deflectionDirLimited = collData._deflectionDirUNlimited;

            //next calculate the orientation of the car after the impact, which should be based on the deflection direction and the current rotation.
            collData._deflectionOrientation = (collData._deflectionDirLimited + transform.forward).normalized;

            //calculate the impact force 
            float cosAngleCollision = Vector3.Dot(collData._collisionNormal, collData._ourDirection * collData._ourSpeed);
            if (cosAngleCollision >= 0)
            {
                // The dot product is scaled by speed, so it is not a true cosine. A head-on hit at
                // speed 12 gives -12, so the force is 12 × mass. A non-negative value is shifted
                // down by one, so 0.3 becomes -0.7 and adds 0.7 × mass.
                cosAngleCollision = -1f + cosAngleCollision;
            }
            // Every handled entry adds to one total. Several contacts in the same step therefore
            // push harder than a single one.
            impactForce += Mathf.Abs(cosAngleCollision * rigidbody.mass);
            //gather data from all the collisions.
            newPositiveDir += collData._deflectionDirLimited;
            newPositiveRot += collData._deflectionOrientation;
        }

        // These are directions summed over all collisions. If they cancel out, normalizing gives
        // zero and no force is applied.
        newPositiveDir.Normalize();
        newPositiveRot.Normalize();

        // Applied once along the averaged direction, with the summed magnitude.
        rigidbody.AddForce(newPositiveDir * impactForce);

        //we need to calculate the new forward/up directions, we could instead store off the direction/orientation in here but the previous way would work better.
        _engine.ForceMovementVectors(newPositiveRot);

        FireCollisionEffects();
        return true;
    }

    /// <summary>
    /// The list is reused across steps, so it is cleared first.
    /// </summary>
    private void FindCollisionsToHandleThisFrame()
    {
        _collisionsToHandleThisFrame.Clear();

        //will hold our collision points
        Vector3 rayCastStartPosLocal1World = transform.TransformPoint(_rayCastStartPosLocal1);
        Vector3 rayCastStartPosLocal2World = transform.TransformPoint(_rayCastStartPosLocal2);
        Vector3 rayCastStartPosLocal3World = transform.TransformPoint(_rayCastStartPosLocal3);
        Vector3 rayCastDir = transform.forward;

        int layerMask = 1 << LayerMask.NameToLayer("InvisibleWalls");
        // The two rays point 45 degrees left and right of forward. Both start at the midpoint of
        // the rear edge.
        Vector3 rightAngleDir = (transform.forward + transform.right).normalized;
        Vector3 leftAngleDir = (transform.forward + -transform.right).normalized;
        //note dont use raycast sphere, it doesnt seem to work that well.
        //use two diagonal lines instead of one front facing
        RaycastHit[] coll2RightAngle = Physics.RaycastAll(rayCastStartPosLocal3World, rightAngleDir, _rayCastLength, layerMask);
        RaycastHit[] coll0LeftAngle = Physics.RaycastAll(rayCastStartPosLocal3World, leftAngleDir, _rayCastLength, layerMask);

        //add all our collisions to a list of collisions to handle
        List<RaycastHit> collisionHits = new List<RaycastHit>(coll0LeftAngle.Length + coll2RightAngle.Length);
        // Left-ray hits come before right-ray hits.
        foreach (RaycastHit hitInfo in coll0LeftAngle)
        {
            collisionHits.Add(hitInfo);
        }

        foreach (RaycastHit hitInfo in coll2RightAngle)
        {
            collisionHits.Add(hitInfo);
        }

        //no need to continue if we have no collisions.
        if (collisionHits.Count == 0)
        {
            return;
        }

        // An object crossed by both diagonal rays is listed twice. The same data object then
        // appears twice in the per-frame list and holds the second hit's point and normal.
        foreach (RaycastHit hitInfo in collisionHits)
        {
            VehicleCollisionData collisionData = null;
            // The key is the hit object's instance id, the same key the trigger and contact paths
            // use, so a raycast refreshes an entry they created.
            if (!_collisionCollection.ContainsKey(hitInfo.transform.gameObject.GetInstanceID()))
            {
                //did not find our object? create a new one, 
                collisionData = new VehicleCollisionData();
                collisionData.InitData();
		        AddCollision(hitInfo.transform.gameObject.GetInstanceID(), collisionData);
            }
            else
            {
                collisionData = _collisionCollection[hitInfo.transform.gameObject.GetInstanceID()];
            }

            //did we find our object in some way? lets populate it with collision data then.
            if (collisionData != null)
            {
                // This uses the velocity stored at the end of the previous FixedUpdate, so the
                // data describes the motion before this step's impact response.
                collisionData._ourSpeed = _previousVelocity.magnitude;
                collisionData._ourDirection = _previousVelocity.normalized;
                collisionData._ourPos = transform.position;
                collisionData._collisionPos = hitInfo.point;
                collisionData._collisionNormal = FindInterpolatedNormal(hitInfo);

                _collisionsToHandleThisFrame.Add(collisionData);
            }
        }
    }

    private void AddCollision(int keyId, VehicleCollisionData newData)
    {
        if (_collisionCollection.ContainsKey(keyId))
        {
            return;
        }
        _collisionCollection.Add(keyId, newData);
    }

    private void RemoveCollision(int keyId)
    {
        if (!_collisionCollection.ContainsKey(keyId))
        {
            return;
        }
        _collisionCollection.Remove(keyId);

        //when we've removed a last collision, set the rotation to be the forward direction. no up or down unless set.
        if (_collisionCollection.Count <= 0 && _engine != null)
        {
            _engine.ForceMovementVectors(transform.forward);
        }
    }

    private Vector3 LimitReflectVector(VehicleCollisionData collData)
    {
        Vector3 newDeflectionDir = collData._deflectionDirUNlimited;

        float cosTotalDerivation = Vector3.Dot(collData._deflectionDirUNlimited, collData._ourDirection);
        //check if we'll hit them  epenpendicular on our movement, we need a bit of movement for this, not just 0 with epsilon since that aint usually how it looks.
        bool dontreflect = cosTotalDerivation >= 0f;

        //find which direction to go in, left or right.
        Vector3 crossProduct = Vector3.Cross(collData._ourDirection, transform.up);
        // The result is the sideways axis on the side the unlimited deflection leans toward.
        bool rotateLeft = Vector3.Dot(crossProduct, collData._deflectionDirUNlimited) < 0f;

        if (!dontreflect)
        {
            //player is not properly entering collision, so they'll not reflect directly off the normal
            //instead we'll give them a forward force
            if (rotateLeft)
            {
                //invert directional vector
                return crossProduct * -1f;
            }
            else
            {
                //keep in same direction
                return crossProduct;
            }
        }
        else if (cosTotalDerivation > _cMinReflectAngle || Vector3.Dot(collData._collisionNormal, collData._ourDirection) >= 0)
        {
            //dont reflect the vehicle in the same dir as its going, but inexact, look a little better
            //dont think the last check is necessary but lets stay safe
            newDeflectionDir = (collData._collisionNormal + collData._ourDirection).normalized;
            if (_collisionDebugRendering)
            {
                Debug.LogWarning("MovementDirection in same dir as the normal, just using the difference of the two");
            }
            return newDeflectionDir;
        }
        else
        {
            //normal behaviour, a clear reflection
            return newDeflectionDir;
        }
    }

    private void LimitOrientVector(ref Vector3 unLimitedOri, VehicleCollisionData collData)
    {
        // Fetches the engine again on each call.
        _engine = GetComponent<VehicleEngine>();

        if (_engine == null)
        {
            return;
        }

        //compare to our original orientation which is this.transform.rotation * forward?
        //limit the amount of angle allowed based on the speed type of our vehicle

        //find angle between our car and the new deflection dir
        float ourDegreeRange = Vector3.Angle(collData._ourDirection, unLimitedOri);

        //this is the max angle we can spin the vehicle
        float maxDegreesAllowed = (_cMaxOrientAngle * _engine._pSpeedFraction);

        if (ourDegreeRange > maxDegreesAllowed)
        {
            //check which angle we're at?
            if (_collisionDebugRendering)
            {
                Debug.LogWarning("Deflection Orientation too big - " + ourDegreeRange + " - clamping to max angle of " + maxDegreesAllowed + "/" + _cMaxOrientAngle + " with a speed fraction of " + _engine._pSpeedFraction);
            }
            //if not dotting around 0 or 180, we need to flip it.
            Vector3 crossProduct = Vector3.Cross(collData._ourDirection, Vector3.up);

            //find which direction to go in, left or right.
            bool rotateLeft = Vector3.Dot(crossProduct, unLimitedOri) >= 0f;

            // The sign picks the yaw side. The result is the movement direction rotated by the
            // allowed maximum.
            ourDegreeRange = maxDegreesAllowed * (rotateLeft ? -1f : 1f);
            if (_collisionDebugRendering)
            {
                Debug.LogWarning("RotateLeft = " + rotateLeft);
            }
            unLimitedOri = Quaternion.Euler(0, ourDegreeRange, 0) * collData._ourDirection;
        }
    }

    private Vector3 FindInterpolatedNormal(RaycastHit hitInfo)
    {
        Vector3 normal = hitInfo.normal;
        MeshCollider meshCollider = hitInfo.collider as MeshCollider;
        if (meshCollider == null || meshCollider.sharedMesh == null)
        {
            return normal;
        }

        // Reading triangles and normals needs a readable mesh. Mesh normals are in the collider's
        // local space, hence the TransformDirection below.
        Mesh mesh = meshCollider.sharedMesh;
        int[] tris = mesh.triangles;
        Vector3[] normals = mesh.normals;
        Vector3 n0 = normals[tris[hitInfo.triangleIndex * 3 + 0]];
        Vector3 n1 = normals[tris[hitInfo.triangleIndex * 3 + 1]];
        Vector3 n2 = normals[tris[hitInfo.triangleIndex * 3 + 2]];

        Vector3 baryCenter = hitInfo.barycentricCoordinate;
        // Blends the three vertex normals by the hit's barycentric weights. For example, (0.5,
        // 0.25, 0.25) weights the first vertex twice as much as each of the others.
        Vector3 interpolatedNormal = n0 * baryCenter.x + n1 * baryCenter.y + n2 * baryCenter.z;
        interpolatedNormal = interpolatedNormal.normalized;
        Transform hitTransform = hitInfo.collider.transform;
        // Converts the blended normal to world space.
        normal = hitTransform.TransformDirection(interpolatedNormal);

        return normal;
    }

    private void FireCollisionEffects()
    {
        if (_engine == null)
        {
            return;
        }

        int numCollisionHandled = _collisionsToHandleThisFrame.Count;
        if (numCollisionHandled <= 0)
        {
            //no new collisions?
            return;
        }

        // Becomes true if any entry in the batch is new. Studs and sound fire once per call, not
        // once per collision.
        bool firstRun = false;
        foreach (VehicleCollisionData collData in _collisionsToHandleThisFrame)
        {
            if (!collData._handled)
            {
                //fire sparks and drop studs only once per collision
                _engine.SpawnSparks(collData._collisionPos, collData._collisionNormal + Vector3.up, true, false); // Added Up Y so sparks aren't squashed on floor
                if (_engine._pAnimHandler != null)
                {
                    _engine._pAnimHandler.OnCollision(collData._ourPos, collData._collisionPos);
                }
                firstRun = true;
            }
            // Marked for every entry, so an object only sparks again after its entry expires and
            // is re-created.
            collData._handled = true; //so we dont bounce it more than once.
        }

        if (firstRun)
        {
            DropStuds();

			if(SoundManager.Instance != null)
			{
				SoundManager.Instance.PlayOneShot3DSound("Obj_Collision_01", transform.position);
			}
        }
    }

    /// <summary>
    /// Shares one timer with DropStudsCollateral. Studs drop at most once every 2 seconds between
    /// them.
    /// </summary>
    public void DropStuds()
    {
        if (_studDropTimer <= 0)
        {
            _studDropTimer = _cStudDropTime;
            VehicleChiHandler._pInstance.OnDropStuds();

            if (_engine != null)
            {
                _engine.DecreaseAutoThrottle();
            }
        }
    }

    public void DropStudsCollateral()
    {
        if (_studDropTimer <= 0)
        {
            _studDropTimer = _cStudDropTime;
            VehicleChiHandler._pInstance.OnDropStuds();

            if (_engine != null)
            {
                // The collateral path lowers throttle with a fixed impact value instead of the
                // plain decrease.
                _engine.DecreaseAutoThrottleWithImpact(0.45f);
            }
        }
    }

    private void OnCollateralCollide(Vector3 position)
    {
        if (_engine == null)
        {
            return;
        }

        // Without an anim handler, nothing happens, not even sparks or studs.
        if (_engine._pAnimHandler == null)
        {
            return;
        }

        _engine._pAnimHandler.OnCollision(transform.position, position);
        // Sparks are aimed up and backward so they are not flattened against the floor.
        _engine.SpawnSparks(transform.position, Vector3.up * 0.5f - transform.forward, true, false); // Added Up Y so sparks aren't squashed on floor
        DropStudsCollateral();
    }

    private void _SoftCollide(Collider otherObject, bool stopCollide = false)
    {
        if (!_pInUse)
        {
            return;
        }

        //if the collider is on us, we return.
        //logic: we're allowed to collider
        //logic: another object is collidable (i.e. it valid to the console)
        //logic: it is not ourselves.
        if (otherObject == null || otherObject.gameObject == null)
        {
            return;
        }

        if (otherObject.gameObject.GetInstanceID() == gameObject.GetInstanceID())
        {
            return;
        }

        // Exit is handled before the layer check, so it removes an entry for any object.
        if (stopCollide)
        {
            RemoveCollision(otherObject.gameObject.GetInstanceID());
            return;
        }

        // Only trigger objects on the InvisibleWalls layer create entries.
        if (otherObject.gameObject.layer != LayerMask.NameToLayer("InvisibleWalls"))
        {
            return;
        }

        // Soft entries carry no position or normal. Those are filled in when a raycast hits the
        // same object.
        VehicleCollisionData newData = new VehicleCollisionData();
        newData.InitData();
        newData._ourSpeed = _previousVelocity.magnitude;
        newData._ourDirection = _previousVelocity.normalized;
        newData._ourPos = transform.position;

        // Ignored if the object is already in the collection, so re-entering keeps the older entry
        // and its remaining lifetime.
        AddCollision(otherObject.gameObject.GetInstanceID(), newData);

        if (_collisionDebugRendering)
        {
            Debug.LogWarning("SOFT COLLISION! - " + otherObject.gameObject.name);
        }
    }

    private void _HardCollide(Collision collision)
    {
        if (!_pInUse)
        {
            return;
        }

        //if the collider is on us, we return.
        //logic: we're allowed to collider
        //logic: another object is collidable (i.e. it valid to the console)
        //logic: it is not ourselves.
        if (collision == null || collision.gameObject == null)
        {
            return;
        }

        if (collision.gameObject.GetInstanceID() == gameObject.GetInstanceID())
        {
            return;
        }

        if (collision.gameObject.layer != LayerMask.NameToLayer("InvisibleWalls"))
        {
            return;
        }
        List<ContactPoint> contacts = new List<ContactPoint>();
        foreach (ContactPoint contact in collision.contacts)
        {
            // Only contacts involving a collider named COLLISIONCOLLIDER on either side are kept.
            if (contact.thisCollider.name == _cColliderName || contact.otherCollider.name == _cColliderName)
            {
                contacts.Add(contact);
            }
        }

        if (contacts.Count <= 0)
        {
            return;
        }

        foreach (ContactPoint contact in contacts)
        {
            //add new collision to the collection.
            //debug output if specified
            VehicleCollisionData newData = new VehicleCollisionData();
            newData.InitData();
            newData._ourSpeed = _previousVelocity.magnitude;
            newData._ourDirection = _previousVelocity.normalized;
            newData._ourPos = transform.position;

            newData._actualHit = true;
            newData._collisionNormal = contact.normal;
            newData._collisionPos = contact.point;
            // All contacts share one key, so only the first is stored and the rest are ignored. If
            // a soft entry already exists for this object, this hard data is discarded and
            // _actualHit stays false.
            AddCollision(collision.gameObject.GetInstanceID(), newData);

            if (_collisionDebugRendering)
            {
                Debug.LogWarning("HARD COLLISION! - " + collision.gameObject.name + " - " + collision.gameObject.GetInstanceID());
            }
        }
    }

    #endregion

    #region collisionData

    /// <summary>
    /// Per-object collision state, keyed by instance id in _collisionCollection. It is created by
    /// the trigger, contact or raycast paths.
    /// </summary>
    private class VehicleCollisionData
    {
        internal bool _handled = false;				//if we've already handled this collision on our end.
        internal bool _actualHit = false;            //if we actually got a hit collision with this one.
        internal float _ourSpeed = 0f;				//the speed we had at the time of the collision.
        internal float _lifeTime;  //lifetime of collisions that do not result in actual hits.
        internal Vector3 _ourDirection;      //our direction right before it collided.
        internal Vector3 _ourPos;                   //OUR pos at the time of collision
        internal Vector3 _collisionPos;				//the collision position.
        internal Vector3 _deflectionDirUNlimited;     //the deflection direction, based on the limit setting
        internal Vector3 _deflectionDirLimited;
        internal Vector3 _deflectionOrientation;
        internal Vector3 _collisionNormal;

        internal void InitData()
        {
            _handled = false;
            _actualHit = false;
            _ourSpeed = 0;
            // Every new entry starts with 5 seconds of life.
            _lifeTime = _cCollisionLifeTime;
            _ourDirection = Vector3.zero;
            _ourPos = Vector3.zero;
            _collisionPos = Vector3.zero;
            _deflectionDirUNlimited = Vector3.zero;
            _deflectionDirLimited = Vector3.zero;
            _deflectionOrientation = Vector3.zero;
            _collisionNormal = Vector3.zero;
        }
    }

    #endregion

    #region gizmos

    /// <summary>
    /// Draws only handled entries. Red is the incoming path, yellow the normal, blue the unlimited
    /// deflection, green the limited deflection and white the orientation.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (!_pInUse)
        {
            return;
        }

        if (!_collisionDebugRendering)
        {
            return;
        }

        if (_collisionCollection == null)
        {
            return;
        }

        if (_numCollisions == 0)
        {
            return; //no point in doing anything if we have no collisions.
        }

        float sphereSize = 0.025f;
        float dirLenght = 1.5f;

        Vector3 rayCastStartPosLocal1World = transform.TransformPoint(_rayCastStartPosLocal1);
        Vector3 rayCastStartPosLocal2World = transform.TransformPoint(_rayCastStartPosLocal2);
        Gizmos.color = Color.white;
        // Draws with the default radius, not the one derived from the box.
        Gizmos.DrawSphere(rayCastStartPosLocal1World, _cRayCastRadiusDefault);
        Gizmos.DrawSphere(rayCastStartPosLocal2World, _cRayCastRadiusDefault);
        Gizmos.DrawLine(rayCastStartPosLocal1World, rayCastStartPosLocal2World);

        foreach (KeyValuePair<int, VehicleCollisionData> pair in _collisionCollection)
        {
            int keyId = pair.Key;
            VehicleCollisionData vehicleCollisionData = pair.Value;

            if (vehicleCollisionData == null)
            {
                continue;
            }

            if (!vehicleCollisionData._handled)
            {
                continue;
            }

            Vector3 from = vehicleCollisionData._collisionPos - vehicleCollisionData._ourDirection * dirLenght;
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(from, sphereSize);
            Gizmos.DrawLine(from, vehicleCollisionData._collisionPos);

            from = vehicleCollisionData._collisionPos + vehicleCollisionData._collisionNormal * dirLenght;
            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere(vehicleCollisionData._collisionPos, sphereSize);
            Gizmos.DrawLine(vehicleCollisionData._collisionPos, from);

            from = vehicleCollisionData._collisionPos + vehicleCollisionData._deflectionDirUNlimited * dirLenght;
            Gizmos.color = Color.blue;
            Gizmos.DrawSphere(from, sphereSize);
            Gizmos.DrawLine(from, vehicleCollisionData._collisionPos);

            from = vehicleCollisionData._collisionPos + vehicleCollisionData._deflectionDirLimited * dirLenght;
            Gizmos.color = Color.green;
            Gizmos.DrawSphere(from, sphereSize * 1.5f);
            Gizmos.DrawLine(from, vehicleCollisionData._collisionPos);

            from = vehicleCollisionData._collisionPos + vehicleCollisionData._deflectionOrientation * dirLenght;
            Gizmos.color = Color.white;
            Gizmos.DrawSphere(from, sphereSize);
            Gizmos.DrawLine(from, vehicleCollisionData._collisionPos);
        }
    }

    #endregion
}
