/*
 * Steers a vehicle along a racing line each physics step: Init binds it to a VehicleEngine and
 * that engine's transform, then GetInput finds the nearest node on the current line, looks ahead
 * to a destination node, and writes throttle, brake and steering into an InputParameters from a
 * speed limit and the signed angle to that destination. Every line lookup goes through
 * RacingLineManager by the currentRacingLine index, so changing that index redirects all later
 * queries. As it runs, GetInput also records the position along the line, the distance from the
 * line, wall angles, the stuck and wrong-way timers and whether the car is off the track, and the
 * public getters expose these. Respawn reuses the last recorded position to put the car back on
 * the line. Init must run before GetInput, Respawn or the angle getters, because they all read
 * transform and _engine.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class RouteFollower
{
    /// <summary>
    /// Distance2D moves every point to the car's height and every rotation to yaw only before
    /// GetInput measures angles and distances, so slopes and height differences are ignored;
    /// Distance3D uses the positions as they are.
    /// </summary>
    public enum Distance {
        Distance2D,
        Distance3D,
    }
    
    /// <summary>
    /// Source of each racing line's nodes, KD-tree, step and length; all the index-based accessors
    /// below read through it.
    /// </summary>
    public RacingLineManager racingLines;

    [SerializeField]
    protected int _currentRacingLine;
    [SerializeField]
    protected int _mainRacingLine;
    /// <summary>
    /// Captured in Init; GetInput switches back to this line once the previous position recorded on
    /// another line passes 0.95.
    /// </summary>
    private int _defaultRacingLine;
    
    public Distance distance = Distance.Distance2D;
    public DriverTraits traits;
    public LayerMask respawnOntoLayer;
    /// <summary>
    /// Steering reaches full lock at this angle in degrees and scales linearly below it, e.g. a
    /// 22.5° angle with the default 45 gives steering 0.5.
    /// </summary>
    public float maxTurnAngle = 45.0f;

    private VehicleEngine _engine;
    /// <summary>
    /// Distance from the current node divided by the node-to-wall distance on the car's side;
    /// positive and measured against the right wall when currentNodeAngle is negative, negative and
    /// measured against the left wall otherwise.
    /// </summary>
    private float racingLineStrayDistance;
    
    public int currentRacingLine
    {
        get { return _currentRacingLine; }
        set {
            // Going through the manager's validation and resetting previousTrackPercentage to -1
            // makes Respawn use the nearest node on the new line instead of a distance recorded on
            // the old one.
            _currentRacingLine = racingLines.ValidateRacingLineIndex(value);
            previousTrackPercentage = -1f;
        }
    }
    public int mainRacingLine
    {
        get { return _mainRacingLine; }
        set { _mainRacingLine = racingLines.ValidateRacingLineIndex(value); }
    }
    
    public void SelectRacingLine (BaseRacingLine racingLine)
    {
        if (Debug.isDebugBuild) {
            Debug.Log ("Select Racing Line : " + racingLine.name);   
        }
        // Assigns through the property, so the index is validated and the recorded previous
        // position is cleared.
        currentRacingLine = racingLines.GetRacingLineIndex (racingLine);
    }
    
    protected Transform transform;
    /// <summary>
    /// Fixed-step time added up while the car is slow or rolled past 80°; it drops back to zero as
    /// soon as neither holds.
    /// </summary>
    protected float timeStuck = 0f;
    /// <summary>
    /// Fixed-step time added up while the destination is more than 90° off the car's forward.
    /// </summary>
    public float timeWrongWay = 0f;
    protected bool _isOutOfTrack;
    protected float _racingLineDistance;
    protected float _driftingTime;
    protected float _trackPercentage;
    
    protected int m_iDebugID;
    protected static int m_iDebugIDCounter = 47923;
    
    protected float m_fSpeed = 0.0f;
    
    public float driftingTime { get { return _driftingTime; } }
    public bool isOutOfTrack { get { return _isOutOfTrack; } }
    public float racingLineDistance { get { return _racingLineDistance; } }
    public float trackPercentage { get { return _trackPercentage; } }
    
    public float CurrentSpeedMPS { get { return m_fSpeed; } }
    
    /// <summary>
    /// Converts metres per second to miles per hour, e.g. 10 m/s gives about 22.4 mph; in 2D mode
    /// the vertical part of the velocity was dropped before the speed was stored.
    /// </summary>
    public float CurrentSpeedMPH { get { return m_fSpeed * 2.2369363f; } }
    
    /// <summary>
    /// Holds -1 when nothing has been recorded on the current line yet; otherwise it holds the node
    /// distance found by the last GetInput, which Respawn prefers over a fresh nearest-node search.
    /// </summary>
    protected float previousTrackPercentage = -1.0f;
    public float PreviousTrackPercentage { get { return previousTrackPercentage; } }

    public float RacingLineStrayFactor_Distance { get { return racingLineStrayDistance; } }
    
    /// <summary>
    /// Unsigned angle from 0 to 180° between the node rotation stored by the last GetInput (yaw
    /// only in 2D mode) and the car's forward.
    /// </summary>
    public float GetRacingLineAngle ()
    {
     	return Vector3.Angle (currentNodeRotation * Vector3.forward, transform.forward);   
    }
    
    private float currentNodeAngle;
    public float CurrentNodeAngle { get { return currentNodeAngle; } }

    /// <summary>
    /// Always measured on the main line, whatever line is current: nearest node index times that
    /// line's step, e.g. index 40 with step 0.005 gives 0.2.
    /// </summary>
    public float GetMainRacingLinePercentage ()
    {
        int index = racingLines.GetNodeTree (mainRacingLine).FindNearest (transform.position);
        return index * racingLines.GetStep(mainRacingLine);
    }

    /// <summary>
    /// These accessors query the manager on every access, so they follow any change to
    /// currentRacingLine.
    /// </summary>
    protected BaseRacingLine racingLine { get {
            return racingLines.GetRacingLine(currentRacingLine);
    } }
    protected List<RacingLineNode> nodes { get { return racingLines.GetNodes(currentRacingLine); } }
    protected KDTree nodeTree { get { return racingLines.GetNodeTree(currentRacingLine); } }
    protected float step { get { return racingLines.GetStep(currentRacingLine); } }
    protected float trackLength { get { return racingLines.GetTrackLength(currentRacingLine); } }
    
    protected RacingLineNode m_oCurrentNode;
    
    public RacingLineNode CurrentNode { get { return m_oCurrentNode; } }
    
    protected float m_fAngleToLeftWall;
    public float AngleToLeftWall { get { return m_fAngleToLeftWall; } }
    
    protected float m_fAngleToRightWall;
    public float AngleToRightWall { get { return m_fAngleToRightWall; } }

    protected Vector3 originPosition = Vector3.zero;
    protected Vector3 currentNodePosition = Vector3.zero;
    protected Vector3 destinationPosition = Vector3.zero;
    protected Quaternion originRotation = Quaternion.identity;
    protected Quaternion currentNodeRotation = Quaternion.identity;
    public Vector3 CurrentNodePosition { get { return currentNodePosition; } }
    public Vector3 DestinationNodePosition { get { return destinationPosition; } }
    
    /// <summary>
    /// The target node is the one at the last recorded distance, or the nearest node when nothing
    /// has been recorded on this line.
    /// </summary>
    public void Respawn ()
    {
        RacingLineNode destinationNode;
        if (previousTrackPercentage >= 0f)
        {
            destinationNode = racingLine.GetNode(previousTrackPercentage);
        }
        else
        {
            int nearestIndex = nodeTree.FindNearest(transform.position);
            destinationNode = nodes[nearestIndex];
        }

        RaycastHit hit;
        Vector3 raycastStart = destinationNode.position;
        // The ray starts 10 units above the node and casts down against respawnOntoLayer to find
        // the surface; without a hit the car is placed at the node position itself.
        raycastStart.y += 10;

        if(Physics.Raycast(raycastStart, -Vector3.up, out hit, Mathf.Infinity, respawnOntoLayer)) {
            _engine.transform.position = hit.point;
        } else
        {
            _engine.transform.position = destinationNode.position;
        }
        _engine.transform.rotation = destinationNode.rotation;
        // Clearing both velocities stops the car keeping its pre-respawn momentum, and WakeUp puts
        // the rigidbody back into simulation at once.
        _engine.rigidbody.velocity = Vector3.zero;
        _engine.rigidbody.angularVelocity = Vector3.zero;
        _engine.rigidbody.WakeUp();
    }

    public void Init (VehicleEngine engine_)
    {
        _engine = engine_;
        transform = engine_.transform;
        // Assigning the property to itself runs the serialized index through the setter's
        // validation before it is saved as the default line.
        currentRacingLine = currentRacingLine;
        _defaultRacingLine = currentRacingLine;
    }

    public void GetInput (InputParameters input)
    {
        // Without a KD-tree for the current line nothing is computed and input keeps its previous
        // values.
        if (nodeTree == null) {
            return;
        }

        // Get nearest node index
        int nodeIndex = nodeTree.FindNearest (transform.position);

        // Get current position on racing line (distance)
        float nodeDistance = nodeIndex * step;

        // When leaving a non-default line, the node index and distance must be found again,
        // because the old index belongs to the previous line's node list.
        if (_currentRacingLine != _defaultRacingLine && previousTrackPercentage > 0.95f)
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("Switch back to default (previousTrackPercentage = " + previousTrackPercentage + ")");
            }
            currentRacingLine = _defaultRacingLine;
            nodeIndex = nodeTree.FindNearest(transform.position);
            nodeDistance = nodeIndex * step;
        }

        // Stored before anything else so that Respawn can reuse this step's position.
        previousTrackPercentage = nodeDistance;

        // Get nearest node
        m_oCurrentNode = racingLine.GetNode (nodeDistance);
        
        // Get sector information at current node
        TrackSector sector = racingLine.GetTrackInformation (nodeDistance);
        
        // Get sector information at destination
        sector = racingLine.GetTrackInformation (nodeDistance, nodeDistance + Mathf.Max (0.0001f, 0.5f * sector.lookAheadDistance * (1f + traits.anticipation)));
        
        // Get grip modifier for current (/next?) sector
        float physicsGrip = 0.5f;
        physicsGrip = Mathf.Max (0.0001f, physicsGrip);
        // strayStrength takes the grip modifier of the sector spanning the current node to the
        // look-ahead point, not the sector at the current node alone.
        input.strayStrength = sector.gripModifier;
       
        // Get grip, gravity, lookAheadDistance
        float driverGrip = 0.5f;
        driverGrip = Mathf.Max (0.0001f, driverGrip);
        
        // This uses the sector returned by the range query, so it can differ from the look-ahead
        // used to build that range; e.g. lookAheadDistance 0.04 and anticipation 0.5 give 0.5 ×
        // 0.04 × 1.5 = 0.03. The minimum of 0.0001 keeps the destination strictly ahead of the
        // current node.
        float lookAheadDistance = 0.5f * sector.lookAheadDistance * (1f + traits.anticipation);
        lookAheadDistance = Mathf.Max (0.0001f, lookAheadDistance);
        
        float gravity = Physics.gravity.magnitude;
        
        // Get destination node
        float nextNodeDistance = nodeDistance + lookAheadDistance;
        // The destination node lies one look-ahead distance further along the line than the
        // current node.
        RacingLineNode destinationNode = racingLine.GetNode (nextNodeDistance);
     
        // Get current position
        originPosition = transform.position;
        originRotation = transform.rotation;

        // Get destination
        destinationPosition = destinationNode.position;

        // Update Velocity;
        Vector3 vehicleVelocity = _engine.rigidbody.velocity;
        
        currentNodePosition = m_oCurrentNode.position;
        currentNodeRotation = m_oCurrentNode.rotation;

        Vector3 leftBorder = m_oCurrentNode.GetLeftBorderPosition();
        Vector3 rightBorder = m_oCurrentNode.GetRightBorderPosition();
        Vector3 leftWall = m_oCurrentNode.GetLeftWallPosition();
        Vector3 rightWall = m_oCurrentNode.GetRightWallPosition();

        // All points are moved to the car's height and both rotations are reduced to yaw, so the
        // later angles, distances and speed ignore height.
        if (distance == Distance.Distance2D) {
            vehicleVelocity.y = 0.0f;
            destinationPosition.y = originPosition.y;
            currentNodePosition.y = originPosition.y;
            leftBorder.y = originPosition.y;
            rightBorder.y = originPosition.y;
            leftWall.y = originPosition.y;
            rightWall.y = originPosition.y;
            
            Vector3 forward = transform.forward;
            originRotation = Quaternion.LookRotation (new Vector3 (forward.x, 0.0f, forward.z));
            
            forward = currentNodeRotation * Vector3.forward;
            currentNodeRotation = Quaternion.LookRotation (new Vector3 (forward.x, 0.0f, forward.z));
        }
        
        float speed = vehicleVelocity.magnitude;
        m_fSpeed = speed;
        
        // Get max speed
        float maxSpeed = MathHelper.GetMaxSpeed (originPosition, originRotation, destinationPosition, destinationNode.maxSpeed, driverGrip, physicsGrip, gravity);
        
        // Limit by driver top speed
        maxSpeed = Mathf.Min (maxSpeed, traits.speed * _engine._topSpeed);
        
        // Get current radius
        float currentRadius = MathHelper.GetCircleRadius (originPosition, originRotation, destinationPosition);
        
        // Get max driveable radius
        float maxRadius = MathHelper.GetCircleRadius (speed, driverGrip, gravity);
        
        // Get angle between forward and destination
        Vector3 diff = destinationPosition - originPosition;
        
        // The car's own forward and up are the reference for the steering angle.
        Vector3 forwardVector = originRotation * Vector3.forward;
        Vector3 upVector = originRotation * Vector3.up;
        // Signed angle from the car's forward to the destination around the car's up; its
        // magnitude chooses between driving and reversing below, and its sign gives the steering
        // side.
        float angle = MathHelper.GetAngle (forwardVector, diff, upVector);
        
        float turnDirection = Mathf.Sign (angle);
        
        // Get angle to destination on current racing line
        Vector3 currentNodeForward = currentNodeRotation * Vector3.forward;
        Vector3 currentNodeUp = currentNodeRotation * Vector3.up;
        Vector3 currentNodePosDiff = currentNodePosition - originPosition;
        Vector3 leftBorderDiff = leftBorder - currentNodePosition;
        Vector3 rightBorderDiff = rightBorder - currentNodePosition;
        Vector3 leftWallDiff = leftWall - currentNodePosition;
        Vector3 rightWallDiff = rightWall - currentNodePosition;

        // Unlike the steering angle, the wall angles use the raw car position and turn about world
        // up.
        m_fAngleToLeftWall = MathHelper.GetAngle(forwardVector, leftWall - transform.position, Vector3.up);
        m_fAngleToRightWall = MathHelper.GetAngle(forwardVector, rightWall - transform.position, Vector3.up);
        
        // Signed angle from the node's forward to the vector from the node to the car; its sign
        // tells which side of the line the car is on and chooses the wall and border used below.
        currentNodeAngle = MathHelper.GetAngle (currentNodeForward, -currentNodePosDiff, currentNodeUp);
        
        float currentNodeDistance = currentNodePosDiff.magnitude;
        float currentNodeLeftBorderDistance = leftBorderDiff.magnitude;
        float currentNodeRightBorderDistance = rightBorderDiff.magnitude;
        float currentNodeLeftWallDistance = leftWallDiff.magnitude;
        float currentNodeRightWallDistance = rightWallDiff.magnitude;
        
        // Try to reach speed limit
        if (Mathf.Abs (angle) < 90.0f)
        {
            // Four speed bands around maxSpeed: full throttle below 90%, throttle fading to zero
            // up to 105%, brake rising to full up to 110%, then full brake. E.g. maxSpeed 20 gives
            // a=18, b=21, c=22, so at speed 19.5 throttle is 0.5 and at 21.5 brake is 0.5.
            float a = 0.90f * maxSpeed;
            float b = 1.05f * maxSpeed;
            float c = 1.10f * maxSpeed;
            if (speed < a)
            {
                input.throttle = 1.0f;
                input.brake = 0.0f;
            }
            else if (speed >= a && speed < b)
            {
                input.throttle = Mathf.Lerp (1.0f, 0.0f, Mathf.InverseLerp (a, b, speed));
                input.brake = 0.0f;
            }
            else if (speed >= b && speed < c)
            {
                input.throttle = 0.0f;
                input.brake = Mathf.Lerp (0.0f, 1.0f, Mathf.InverseLerp (b, c, speed));
            }
            else
            {
                input.throttle = 0.0f;
                input.brake = 1.0f;
            }
         
            if (Mathf.Abs (angle) > maxTurnAngle) { // e.g. 45°
                // Past maxTurnAngle the steering is full lock in the turn's direction.
                input.steering = Mathf.Sign (angle);
            } else {
                input.steering = angle / maxTurnAngle;
            }
        }
        
        // Anti-Respawn
        float vehicleRoll = MathHelper.GetAngle (transform.up, Vector3.up, Vector3.right);
        // The respawn speed is divided by 3.6 (km/h to m/s) before comparing it with the m/s
        // speed, e.g. 18 becomes 5; a roll beyond 80° from world up also counts as stuck.
        if (speed < _engine._maxRespawnSpeed / 3.6f || Mathf.Abs (vehicleRoll) > 80.0f)
        {
            timeStuck += Time.fixedDeltaTime;
        }
        else
        {
            timeStuck = 0.0f;
        }
      
        // Wrong Way
        if (Mathf.Abs (angle) > 90f)
        {
            // When the destination is behind the car it reverses with full steering; the driving
            // block above did not run in this case.
            timeWrongWay += Time.fixedDeltaTime;
            input.throttle = -1f;
            input.steering = 1f;
        }
        else
        {
            timeWrongWay = 0f;
        }
        
        if (currentNodeAngle < 0.0f)
        {
            // Both ratios divide by the node-to-wall distance on the same side that the car sits
            // on.
            racingLineStrayDistance = currentNodeDistance / currentNodeRightWallDistance;
        }
        else
        {
            racingLineStrayDistance = -currentNodeDistance / currentNodeLeftWallDistance;
        }
        
        // Global
        _trackPercentage = nodeDistance;
        // These values are exposed by the public getters until the next call.
        _racingLineDistance = currentNodeDistance;

        // Off track means the car is farther from the node than that side's border is; with
        // currentNodeAngle exactly 0 the car never counts as off track.
        _isOutOfTrack = (currentNodeAngle < 0.0f && currentNodeDistance > currentNodeRightBorderDistance || currentNodeAngle > 0.0f && currentNodeDistance > currentNodeLeftBorderDistance);
    }
    
    public void OnDrawGizmos ()
    {
        // Drawing is limited to play mode, since transform and the destination are only set at
        // runtime.
        if (Application.isPlaying == false) {
            return;
        }

        Gizmos.color = Color.green;

        Gizmos.DrawSphere (transform.position, 0.1f);
        Gizmos.DrawSphere (destinationPosition, 0.1f);
        Gizmos.DrawLine (destinationPosition, transform.position);
    }
    
    /// <summary>
    /// Filled in by GetInput; strayStrength starts at 1 until a sector's grip modifier replaces it.
    /// </summary>
    public class InputParameters {
        public float throttle;
        public float brake;
        public float steering;
        public float strayStrength = 1f;
    }
}
