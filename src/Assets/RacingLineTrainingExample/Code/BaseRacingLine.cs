/*
 * Keeps an editable racing line as a list of nodes plus a list of track sectors, turns them into
 * spline control points, and answers queries at a position t along the line, where t runs from 0
 * to 1. _ApplyChanges is the hub: it copies node positions, border and wall distances, banking and
 * speeds into control point arrays, recomputes each node's rotation and maximum speed, then builds
 * border and wall position splines. Every lazy getter runs it while its array is still null, and
 * most operations that edit nodes call it afterwards. Sector lookups map t to the first sector
 * whose percentageEndOfSector is at least t; the two-argument form blends sectors weighted by how
 * much of a t range each covers. Unity lifecycle methods build the splines on Awake, report the
 * line to the vehicle engine's handler on Start (after loadDelay seconds when it is non-zero),
 * report removal on disable or destroy, and draw gizmos when selected.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// Public static members are thin wrappers over protected static ones that take the line as an
/// argument. Instance queries forward to protected methods that read the cached control point
/// arrays.
/// </summary>
public class BaseRacingLine : MonoBehaviour {
    public bool showTrack;
    public bool showWalls;
    /// <summary>
    /// Seconds Start waits, through a coroutine, before reporting the line to the handler; exactly
    /// 0 reports it immediately.
    /// </summary>
    public float loadDelay;
    /// <summary>
    /// Serialized node list, read through the nodes property, which never hands out fewer than two
    /// nodes.
    /// </summary>
    [SerializeField]
    protected List<RacingLineNode> _nodes;
    /// <summary>
    /// Serialized sector list, read through the sectors property, which never hands out an empty
    /// list. _GetSectorIndex scans it in order, so entries are expected to have ascending
    /// percentageEndOfSector values.
    /// </summary>
    [SerializeField]
    protected List<TrackSector> _sectors;
    /// <summary>
    /// Cached spline control points. Each array is rebuilt together with all the others by
    /// _ApplyChanges and stays null until the first call, which the matching property triggers on
    /// demand.
    /// </summary>
    protected Vector3[] _racingLinePositionControlPoints;
    protected Vector3[] _leftBorderPositionControlPoints;
    protected Vector3[] _rightBorderPositionControlPoints;
    protected Vector3[] _leftWallPositionControlPoints;
    protected Vector3[] _rightWallPositionControlPoints;
    /// <summary>
    /// Built by the angular interpolator rather than the float spline, and read by
    /// InterpolateRotation together with the racing line positions.
    /// </summary>
    protected float[] _bankingControlPoints;
    /// <summary>
    /// Built from the maxSpeed values the nodes held before CalculateMaxSpeeds runs in the same
    /// _ApplyChanges call, so freshly computed speeds reach this spline only on the following call.
    /// </summary>
    protected float[] _maxSpeedControlPoints;
    protected float[] _leftBorderDistanceControlPoints;
    protected float[] _rightBorderDistanceControlPoints;
    protected float[] _leftWallDistanceControlPoints;
    protected float[] _rightWallDistanceControlPoints;
    /// <summary>
    /// Passed to every spline call. It decides whether the curve wraps from the last node back to
    /// the first and how t is wrapped or clamped in _GetSectorIndex.
    /// </summary>
    public bool isClosedPath = true;
    public bool showRacingLine = true;
    public bool showNodes = true;
    public bool showHandles = true;
    public bool showLocalAxis = true;
    /// <summary>
    /// Default track color. _FromJson falls back to the same value when track_color is missing or
    /// unreadable.
    /// </summary>
    public Color trackColor = new Color(1.0f, 0.5f, 0.0f, 1.0f);
    public Color wallColor = Color.red;
    public Color nodeColor = Color.white;

    public List<RacingLineNode> nodes {
        get {
            // Creates the list on first access, so callers never see null.
            if (_nodes == null)
                _nodes = new List<RacingLineNode>();
            // A list with fewer than two nodes gets three default nodes appended around the
            // origin. An empty list becomes three nodes, and a one-node list becomes four. Even
            // right after Clear, reading this property yields at least three nodes.
            if (_nodes.Count < 2) {
                RacingLineNode node1 = new RacingLineNode();
                node1.position = new Vector3(0, 0, -10);
                RacingLineNode node2 = new RacingLineNode();
                node2.position = new Vector3(10, 0, 0);
                RacingLineNode node3 = new RacingLineNode();
                node3.position = new Vector3(0, 0, 10);
                _nodes.Add(node1);
                _nodes.Add(node2);
                _nodes.Add(node3);
            }
            return _nodes;
        }
    }

    public List<TrackSector> sectors {
        get {
            if (_sectors == null)
                _sectors = new List<TrackSector>();
            // An empty sector list gets one default TrackSector, so index 0 is always valid for
            // callers of this property.
            if (_sectors.Count <= 0)
                _sectors.Add(new TrackSector());
            return _sectors;
        }
    }

    public Vector3[] racingLinePositionControlPoints {
        get {
            // Any null cache triggers a full rebuild. _ApplyChanges assigns the fields directly
            // before it reads these properties, so the rebuild does not recurse.
            if (_racingLinePositionControlPoints == null)
                _ApplyChanges();
            return _racingLinePositionControlPoints;
        }
    }

    public Vector3[] leftBorderPositionControlPoints {
        get {
            if (_leftBorderPositionControlPoints == null)
                _ApplyChanges();
            return _leftBorderPositionControlPoints;
        }
    }

    public Vector3[] rightBorderPositionControlPoints {
        get {
            if (_rightBorderPositionControlPoints == null)
                _ApplyChanges();
            return _rightBorderPositionControlPoints;
        }
    }

    public Vector3[] leftWallPositionControlPoints {
        get {
            if (_leftWallPositionControlPoints == null)
                _ApplyChanges();
            return _leftWallPositionControlPoints;
        }
    }

    public Vector3[] rightWallPositionControlPoints {
        get {
            if (_rightWallPositionControlPoints == null)
                _ApplyChanges();
            return _rightWallPositionControlPoints;
        }
    }

    public float[] bankingControlPoints {
        get {
            if (_bankingControlPoints == null)
                _ApplyChanges();
            return _bankingControlPoints;
        }
    }
    
    public float[] maxSpeedControlPoints {
        get {
            if (_maxSpeedControlPoints == null)
                _ApplyChanges();
            return _maxSpeedControlPoints;
        }
    }

    public float[] leftBorderDistanceControlPoints {
        get {
            if (_leftBorderDistanceControlPoints == null)
                _ApplyChanges();
            return _leftBorderDistanceControlPoints;
        }
    }

    public float[] rightBorderDistanceControlPoints {
        get {
            if (_rightBorderDistanceControlPoints == null)
                _ApplyChanges();
            return _rightBorderDistanceControlPoints;
        }
    }

    public float[] leftWallDistanceControlPoints {
        get {
            if (_leftWallDistanceControlPoints == null)
                _ApplyChanges();
            return _leftWallDistanceControlPoints;
        }
    }

    public float[] rightWallDistanceControlPoints {
        get {
            if (_rightWallDistanceControlPoints == null)
                _ApplyChanges();
            return _rightWallDistanceControlPoints;
        }
    }

    /// <summary>
    /// Builds or updates a racing line component on go from JSON text. It returns null when the
    /// text or the object is missing.
    /// </summary>
    public static BaseRacingLine FromJson(string text, GameObject go) {
        return _FromJson(text, go);
    }

    public static BaseRacingLine FromJson(JsonData data, GameObject go) {
        return _FromJson(data, go);
    }

    /// <summary>
    /// Serializes the line with the same keys _FromJson reads. Node rotations and max speeds are
    /// not written because _ApplyChanges recomputes them on load.
    /// </summary>
    public static string ToJson(BaseRacingLine r) {
        return _ToJson(r);
    }

    public static void CenterNodes(BaseRacingLine r) {
        _CenterNodes(r);
    }

    /// <summary>
    /// Both snap operations hand the percentage straight to RacingLineNode and then rebuild the
    /// splines.
    /// </summary>
    public static void SnapTrackToWall(BaseRacingLine r, float percentage) {
        _SnapTrackToWall(r, percentage);
    }

    public static void SnapWallToTrack(BaseRacingLine r, float percentage) {
        _SnapWallToTrack(r, percentage);
    }

    /// <summary>
    /// Replaces every sector with ones derived from the curvature of the current line. The sector
    /// settings chosen by hand are lost.
    /// </summary>
    public static void GenerateSectors(BaseRacingLine r) {
        _GenerateSectors(r);
    }

    /// <summary>
    /// Resamples the line so that nodes sit about one distance unit apart, with a cap of 1000
    /// nodes.
    /// </summary>
    public static void RedistributeNodes(BaseRacingLine r) {
        _RedistributeNodes(r);
    }

    public static void Reverse(BaseRacingLine r) {
        _Reverse(r);
    }

    public static void RollNodesLeft(BaseRacingLine r) {
        _RollNodesLeft(r);
    }

    public static void RollNodesLeft(BaseRacingLine r, int positions) {
        _RollNodesLeft(r, positions);
    }

    public static void RollNodesRight(BaseRacingLine r) {
        _RollNodesRight(r);
    }

    public static void MoveLineToTransformPosition(BaseRacingLine r) {
        _MoveLineToTransformPosition(r);
    }

    public static void MoveTransformToLinePosition(BaseRacingLine r) {
        _MoveTransformToLinePosition(r);
    }

    public static void RotateLineToTransformPosition(BaseRacingLine r) {
        _RotateLineToTransformPosition(r);
    }

    public static void RotateTransformToLinePosition(BaseRacingLine r) {
        _RotateTransformToLinePosition(r);
    }

    public void ApplyChanges() {
        _ApplyChanges();
    }

    /// <summary>
    /// Returns a new node sampled from the splines at t. It is not one of the stored nodes, so
    /// editing it does not change the line.
    /// </summary>
    public RacingLineNode GetNode(float t) {
        return _GetNode(t);
    }

    public int GetSectorIndex(int nodeIndex) {
        return _GetSectorIndex(nodeIndex);
    }

    public int GetSectorIndex(float t) {
        return _GetSectorIndex(t);
    }

    /// <summary>
    /// Returns a copy of the sector settings at t, or null when t lies past the last sector on an
    /// open path.
    /// </summary>
    public TrackSector GetTrackInformation(float t) {
        return _GetTrackInformation(t);
    }

    /// <summary>
    /// Returns the sector settings averaged over the t range from t1 to t2, or null when either end
    /// falls outside all sectors.
    /// </summary>
    public TrackSector GetTrackInformation(float t1, float t2) {
        return _GetTrackInformation(t1, t2);
    }

    protected static BaseRacingLine _FromJson(string text, GameObject go) {
        // The literal "null" text is treated like missing input as well.
        if (text == null || text == string.Empty || text == "null" || go == null)
            return null;
        // The text is parsed into a JsonData tree and passed to the overload below.
        return _FromJson(JsonMapper.ToObject(text), go);
    }

    protected static BaseRacingLine _FromJson(JsonData data, GameObject go) {
        // Non-object JSON and a null game object leave r null, so the caller gets null and no
        // component is touched.
        BaseRacingLine r = null;
        if (go != null && data != null && data.IsObject) {

            // Racing line
            string racingLineScript = "RacingLine";
            // The component is looked up by the type name "RacingLine" and added if absent, so an
            // existing component on the object is reused and overwritten.
            r = go.GetComponent(racingLineScript) as BaseRacingLine;
            if (r == null)
                r = go.AddComponent(racingLineScript) as BaseRacingLine;
            // Each setting is read in its own try block, so a missing key or the wrong type only
            // resets that one setting. The flags fall back to true.
            try {
                r.isClosedPath = (bool)data["closed_path"];
            }
            catch (System.Exception) {
                r.isClosedPath = true;
            }
            try {
                r.showRacingLine = (bool)data["show_racing_line"];
            }
            catch (System.Exception) {
                r.showRacingLine = true;
            }
            try {
                r.showTrack = (bool)data["show_track"];
            }
            catch (System.Exception) {
                r.showTrack = true;
            }
            try {
                r.showWalls = (bool)data["show_walls"];
            }
            catch (System.Exception) {
                r.showWalls = true;
            }
            try {
                r.showHandles = (bool)data["show_handles"];
            }
            catch (System.Exception) {
                r.showHandles = true;
            }
            try {
                r.showNodes = (bool)data["show_nodes"];
            }
            catch (System.Exception) {
                r.showNodes = true;
            }
            try {
                r.showLocalAxis = (bool)data["show_local_axis"];
            }
            catch (System.Exception) {
                r.showLocalAxis = true;
            }
            // Colors need all four channels to parse. If any channel fails, the whole color falls
            // back to its default.
            try {
                float rc = float.Parse(data["node_color"]["r"].ToString());
                float gc = float.Parse(data["node_color"]["g"].ToString());
                float bc = float.Parse(data["node_color"]["b"].ToString());
                float ac = float.Parse(data["node_color"]["a"].ToString());
                r.nodeColor = new Color(rc, gc, bc, ac);
            }
            catch (System.Exception) {
                r.nodeColor = Color.white;
            }
            try {
                float rc = float.Parse(data["track_color"]["r"].ToString());
                float gc = float.Parse(data["track_color"]["g"].ToString());
                float bc = float.Parse(data["track_color"]["b"].ToString());
                float ac = float.Parse(data["track_color"]["a"].ToString());
                r.trackColor = new Color(rc, gc, bc, ac);
            }
            catch (System.Exception) {
                r.trackColor = new Color(1.0f, 0.5f, 0.0f, 1.0f);
            }
            try {
                float rc = float.Parse(data["wall_color"]["r"].ToString());
                float gc = float.Parse(data["wall_color"]["g"].ToString());
                float bc = float.Parse(data["wall_color"]["b"].ToString());
                float ac = float.Parse(data["wall_color"]["a"].ToString());
                r.wallColor = new Color(rc, gc, bc, ac);
            }
            catch (System.Exception) {
                r.wallColor = Color.red;
            }

            // Sectors
            r._sectors = new List<TrackSector>();
            // The sector list was replaced with an empty one first, so sectors absent from the
            // JSON are not kept. An entry with any field that fails to parse is skipped on its
            // own, and a missing sectors array leaves the list empty; the sectors property then
            // supplies one default sector on read.
            try {
                for (int i = 0; i < data["sectors"].Count; ++i) {
                    try {
                        float rc = float.Parse(data["sectors"][i]["color"]["r"].ToString());
                        float gc = float.Parse(data["sectors"][i]["color"]["g"].ToString());
                        float bc = float.Parse(data["sectors"][i]["color"]["b"].ToString());
                        float ac = float.Parse(data["sectors"][i]["color"]["a"].ToString());
                        TrackSector sector = new TrackSector();
                        sector.lookAheadDistance = float.Parse(data["sectors"][i]["look_ahead_distance"].ToString());
                        sector.gripModifier = float.Parse(data["sectors"][i]["grip_modifier"].ToString());
                        sector.decelerationModifier = float.Parse(data["sectors"][i]["deceleration_modifier"].ToString());
                        sector.percentageEndOfSector = float.Parse(data["sectors"][i]["percentage_end_of_sector"].ToString());
                        sector.color = new Color(rc, gc, bc, ac);
                        r._sectors.Add(sector);
                    }
                    catch (System.Exception) {
                    }
                }
            }
            catch (System.Exception) {
            }

            // Nodes
            r._nodes = new List<RacingLineNode>();
            // Nodes are rebuilt the same way: a bad entry is dropped, and the others keep their
            // order. Position and all four distances are required, while banking is optional and
            // keeps the node's default when absent. If fewer than two nodes survive, the nodes
            // property adds the default nodes during _ApplyChanges.
            try {
                for (int i = 0; i < data["nodes"].Count; ++i) {
                    try {
                        RacingLineNode node = new RacingLineNode();
                        float x = float.Parse(data["nodes"][i]["position"]["x"].ToString());
                        float y = float.Parse(data["nodes"][i]["position"]["y"].ToString());
                        float z = float.Parse(data["nodes"][i]["position"]["z"].ToString());
                        node.position = new Vector3(x, y, z);
                        node.leftBorderDistance = float.Parse(data["nodes"][i]["left_border_distance"].ToString());
                        node.rightBorderDistance = float.Parse(data["nodes"][i]["right_border_distance"].ToString());
                        node.leftWallDistance = float.Parse(data["nodes"][i]["left_wall_distance"].ToString());
                        node.rightWallDistance = float.Parse(data["nodes"][i]["right_wall_distance"].ToString());
                        try {
                            node.banking = float.Parse(data["nodes"][i]["banking"].ToString());
                        }
                        catch (System.Exception) {
                        }
                        r._nodes.Add(node);
                    }
                    catch (System.Exception) {
                    }
                }
            }
            catch (System.Exception) {
            }

            // Rebuilds the splines so that node rotations, max speeds and border and wall
            // positions match the loaded data.
            r._ApplyChanges();
        }
        return r;
    }

    protected static string _ToJson(BaseRacingLine r) {
        // With a null line this stays an empty JsonData and is serialized as is.
        JsonData data = new JsonData();
        if (r != null) {
            data["closed_path"] = r.isClosedPath;
            data["show_racing_line"] = r.showRacingLine;
            data["show_track"] = r.showTrack;
            data["show_walls"] = r.showWalls;
            data["show_handles"] = r.showHandles;
            data["show_nodes"] = r.showNodes;
            data["show_local_axis"] = r.showLocalAxis;
            data["track_color"] = new JsonData();
            data["track_color"]["r"] = r.trackColor.r;
            data["track_color"]["g"] = r.trackColor.g;
            data["track_color"]["b"] = r.trackColor.b;
            data["track_color"]["a"] = r.trackColor.a;
            data["wall_color"] = new JsonData();
            data["wall_color"]["r"] = r.wallColor.r;
            data["wall_color"]["g"] = r.wallColor.g;
            data["wall_color"]["b"] = r.wallColor.b;
            data["wall_color"]["a"] = r.wallColor.a;
            data["node_color"] = new JsonData();
            data["node_color"]["r"] = r.nodeColor.r;
            data["node_color"]["g"] = r.nodeColor.g;
            data["node_color"]["b"] = r.nodeColor.b;
            data["node_color"]["a"] = r.nodeColor.a;
            data["sectors"] = new JsonData();
            // Reading through the sectors and nodes properties means an empty list is written out
            // with its default entries.
            for (int i = 0; i < r.sectors.Count; ++i) {
                TrackSector sector = r.sectors[i];
                JsonData sectorData = new JsonData();
                sectorData["look_ahead_distance"] = sector.lookAheadDistance;
                sectorData["grip_modifier"] = sector.gripModifier;
                sectorData["deceleration_modifier"] = sector.decelerationModifier;
                sectorData["percentage_end_of_sector"] = sector.percentageEndOfSector;
                sectorData["color"] = new JsonData();
                sectorData["color"]["r"] = sector.color.r;
                sectorData["color"]["g"] = sector.color.g;
                sectorData["color"]["b"] = sector.color.b;
                sectorData["color"]["a"] = sector.color.a;
                data["sectors"].Add(sectorData);
            }
            data["nodes"] = new JsonData();
            for (int i = 0; i < r.nodes.Count; ++i) {
                RacingLineNode node = r.nodes[i];
                JsonData nodeData = new JsonData();
                nodeData["position"] = new JsonData();
                nodeData["position"]["x"] = node.position.x;
                nodeData["position"]["y"] = node.position.y;
                nodeData["position"]["z"] = node.position.z;
                nodeData["left_border_distance"] = node.leftBorderDistance;
                nodeData["right_border_distance"] = node.rightBorderDistance;
                nodeData["left_wall_distance"] = node.leftWallDistance;
                nodeData["right_wall_distance"] = node.rightWallDistance;
                nodeData["banking"] = node.banking;
                data["nodes"].Add(nodeData);
            }
        }
        return data.ToJson();
    }

    protected static void _RedistributeNodes(BaseRacingLine r) {
        if (r != null) {
            // Distances come from Vector3Spline.GetDistance over the racing line control points
            // between two t values.
            Vector3Spline interpolator = Vector3Spline.instance;
            float distance;
            float maxDistanceBetweenNodes = 1.0f;
            float totalTrackDistance = interpolator.GetDistance(r.racingLinePositionControlPoints, r.isClosedPath, 0, 1);
            // Target count is the total distance divided by 1.0, floored and capped at 1000. A
            // line that measures 350.7 gets 350 nodes.
            int targetNodeCount = Mathf.Min(1000, Mathf.FloorToInt(totalTrackDistance / maxDistanceBetweenNodes));
            // Keys are t values, so the list stays sorted along the line and the node samples
            // follow that order.
            SortedList<float, RacingLineNode> nodeList = new SortedList<float, RacingLineNode>();
            for (int i = 0; i < r.nodes.Count; ++i) {
                // Existing nodes are resampled at evenly spaced t values, i divided by the node
                // count, not at their stored positions.
                float t = (float)i / (float)(r.nodes.Count);
                nodeList.Add(t, r.GetNode(t));
            }
            // Grows the list by splitting the longest gap at its midpoint in t. The gap after the
            // last key runs to t = 1. For example, keys 0 and 0.5 with the second gap longer add a
            // node at 0.75.
            while (nodeList.Count < targetNodeCount) {
                int bestIndex = -1;
                float lastT = 0.0f;
                float nextT = 0.0f;
                float biggestDistance = 0.0f;
                for (int i = 0; i < nodeList.Count; ++i) {
                    float t = nodeList.Keys[i];
                    float tNext = 1;
                    if (i < nodeList.Count - 1)
                        tNext = nodeList.Keys[i + 1];
                    distance = interpolator.GetDistance(r.racingLinePositionControlPoints, r.isClosedPath, t, tNext);
                    if (distance > biggestDistance) {
                        bestIndex = i;
                        lastT = t;
                        nextT = tNext;
                        biggestDistance = distance;
                    }
                }
                if (bestIndex >= 0) {
                    float newT = (lastT + nextT) / 2.0f;
                    nodeList.Add(newT, r.GetNode(newT));
                }
            }
            // Add a node at the end, when path is not closed
            if (!r.isClosedPath) {
                nodeList.Add(1, r.GetNode(1));
            }
            // Shrinks the list by scanning spans two keys apart and removing the middle node of
            // the shortest span.
            while (nodeList.Count > targetNodeCount) {
                // remove the closest node from it's neighbors (skipping the first node)
                int bestIndex = -1;
                float shortestDistance = float.PositiveInfinity;
                // The loop stops at Count - 2, so the removed index i + 1 is at least 1 and at
                // most Count - 2. The first and last nodes are never removed.
                for (int i = 0; i < nodeList.Count - 2; ++i) {
                    float t = nodeList.Keys[i];
                    float tNext = 1;
                    // The last span considered measures to t = 1 instead of to a key.
                    if (i < nodeList.Count - 3)
                        tNext = nodeList.Keys[i + 2];
                    distance = interpolator.GetDistance(r.racingLinePositionControlPoints, r.isClosedPath, t, tNext);
                    if (distance < shortestDistance) {
                        bestIndex = i;
                        shortestDistance = distance;
                    }
                }
                if (bestIndex >= 0) {
                    nodeList.RemoveAt(bestIndex + 1);
                }
            }
            // After Clear, reading nodes refills the list with the three default nodes. The first
            // three samples therefore overwrite those entries in place, and the rest are appended.
            r.nodes.Clear();
            for (int i = 0; i < nodeList.Count; ++i) {
                if (i < r.nodes.Count) {
                    r.nodes[i] = nodeList.Values[i];
                }
                else {
                    r.nodes.Add(nodeList.Values[i]);
                }
            }
            // The resampled nodes come from _GetNode, which sets rotation and maxSpeed directly,
            // but the splines still have to be rebuilt from the new node list.
            r._ApplyChanges();
        }
    }

    protected static void _CenterNodes(BaseRacingLine r) {
        RacingLineNode.CenterNodes(r.nodes);
        r._ApplyChanges();
    }

    protected static void _SnapTrackToWall(BaseRacingLine r, float percentage) {
        RacingLineNode.SnapTrackToWall(r.nodes, percentage);
        r._ApplyChanges();
    }

    protected static void _SnapWallToTrack(BaseRacingLine r, float percentage) {
        RacingLineNode.SnapWallToTrack(r.nodes, percentage);
        r._ApplyChanges();
    }

    /// <summary>
    /// Snaps each node through RacingLineNode.SnapToFloor without rebuilding the splines, so the
    /// caches keep the old shape until ApplyChanges is called.
    /// </summary>
    public void SnapNodesToFloor() {
        foreach (RacingLineNode node in nodes) {
            node.SnapToFloor();
        }
    }

    protected static void _GenerateSectors(BaseRacingLine r) {
        if (r != null) {
            // Clear empties the list, and the next read through sectors adds one default sector,
            // which becomes the first sector.
            r.sectors.Clear();
            Vector3Spline interpolator = Vector3Spline.instance;
            bool? lastIsCurve = null;
            bool? isCurve = null;
            bool isFirstSector = true;
            bool useDefaultColor = true;
            RacingLineNode lastNode;
            RacingLineNode node = r._GetNode(0);
            float angle;
            TrackSector newSector;
            // One step along t covers 10 units of the total GetDistance value. The same 10 also
            // sets the straight-segment threshold below.
            float curveAngle = 10.0f;
            // Example: a line whose total distance is 500 gets a step of 0.02, so the loop samples
            // about 50 points.
            float step = curveAngle / interpolator.GetDistance(r.racingLinePositionControlPoints, r.isClosedPath, 0f, 1f);
            for (float t = step; t <= 1.0f; t += step) {
                lastIsCurve = isCurve;
                lastNode = node;
                node = r._GetNode(t);
                // Signed angle between the previous sample's forward direction and the chord to
                // the new sample, measured about the previous sample's up axis.
                angle = MathHelper.GetAngle(lastNode.rotation * Vector3.forward, node.position - lastNode.position, lastNode.rotation * Vector3.up);
                // The flag is true when that angle is under 2.5 degrees, a quarter of 10.
                isCurve = Mathf.Abs(angle) < curveAngle / 4;
                // Sectors only change where the flag flips between samples. The first sample sets
                // the flag and moves on.
                if (lastIsCurve.HasValue && (isCurve == lastIsCurve.Value))
                    continue;
                // The first flip only toggles the color flag and keeps the default sector. Later
                // flips close the current last sector halfway back to the previous sample and open
                // a new one. Colors alternate between the default and blue.
                if (isFirstSector)
                    isFirstSector = false;
                else {
                    r.sectors[r.sectors.Count - 1].percentageEndOfSector = t - step / 2.0f;
                    newSector = new TrackSector();
                    if (!useDefaultColor)
                        newSector.color = Color.blue;
                    r.sectors.Add(newSector);
                }
                useDefaultColor = !useDefaultColor;
            }
            // After the scan, one sector is inserted in front that ends halfway to the first
            // boundary, with a color halfway between the last sector and the first.
            newSector = new TrackSector();
            newSector.percentageEndOfSector = r.sectors[0].percentageEndOfSector / 2;
            newSector.color = (r.sectors[r.sectors.Count - 1].color + r.sectors[0].color) / 2.0f;
            r.sectors.Insert(0, newSector);
            // A second sector is inserted just before the last one. It ends midway between the
            // second-to-last boundary and 1, and its color blends those two neighbors. Example: a
            // boundary at 0.8 gives an end of 0.9.
            newSector = new TrackSector();
            newSector.percentageEndOfSector = (r.sectors[r.sectors.Count - 2].percentageEndOfSector + 1) / 2;
            newSector.color = (r.sectors[r.sectors.Count - 1].color + r.sectors[r.sectors.Count - 2].color) / 2.0f;
            r.sectors.Insert(r.sectors.Count - 1, newSector);
            // Update lookAheadDistance of each sector, based on their length 
            for (int i = 0; i < r.sectors.Count; ++i) {
                // The look-ahead distance is stored in t units: the fraction of t that covers 20
                // units of distance in this sector. For example, a sector from t 0.1 to 0.3 that
                // measures 100 gets 20 × 0.2 / 100 = 0.04.
                float tSectorStart = 0;
                float tSectorEnd = r.sectors[i].percentageEndOfSector;
                if (i > 0)
                    tSectorStart = r.sectors[i - 1].percentageEndOfSector;
                r.sectors[i].lookAheadDistance = 20 * (tSectorEnd - tSectorStart) / interpolator.GetDistance(r.racingLinePositionControlPoints, r.isClosedPath, tSectorStart, tSectorEnd);
            }
            // Update gripModifier & decelerationModifier of each sector, based on their length & the minimum radius in the sector
            for (int i = 0; i < r.sectors.Count; ++i) {
                // Each sector starts where the previous one ends, and the first starts at 0.
                float tSectorStart = 0;
                float tSectorEnd = r.sectors[i].percentageEndOfSector;
                if (i > 0)
                    tSectorStart = r.sectors[i - 1].percentageEndOfSector;
                float t = tSectorStart;
                float minRadius = float.PositiveInfinity;
                float avgRadius = 0.0f;
                int totalRadii = 0;
                node = r._GetNode(t);
                // Samples circle radii at steps of the same size as the scan. The do-while takes
                // at least one sample even when the sector is shorter than one step.
                do {
                    t += step;
                    ++totalRadii;
                    lastNode = node;
                    node = r._GetNode(t);
                    float currentRadius = MathHelper.GetCircleRadius(lastNode.position, lastNode.rotation, node.position);
                    avgRadius += currentRadius;
                    if (currentRadius < minRadius)
                        minRadius = currentRadius;
                } while (t < tSectorEnd);
                float sectorDistance = interpolator.GetDistance(r.racingLinePositionControlPoints, r.isClosedPath, tSectorStart, tSectorEnd);
                // Sectors with zero length or no finite radius get grip 1 and keep their
                // deceleration modifier.
                if (sectorDistance > float.Epsilon && !float.IsInfinity(minRadius) && !float.IsNaN(minRadius)) {
                    // Grip grows with the tightest radius relative to sector length. Example: min
                    // radius 30 over distance 100 gives 0.15.
                    r.sectors[i].gripModifier = 0.5f * minRadius / sectorDistance;
                    avgRadius /= totalRadii;
                    if (float.IsNaN(avgRadius) || float.IsInfinity(avgRadius)) {
                        r.sectors[i].decelerationModifier = 0.01f;
                    }
                    else {
                        // Deceleration grows with the spread between average and minimum radius.
                        // Example: average 60, min 30, distance 100 gives 20 × 30 / (60 × 100) =
                        // 0.1. A non-finite average falls back to 0.01.
                        r.sectors[i].decelerationModifier = 20 * (avgRadius - minRadius) / (avgRadius * sectorDistance);
                    }
                }
                else {
                    r.sectors[i].gripModifier = 1;
                }
            }
            // CalculateMaxSpeeds reads the new sector values, so the splines are rebuilt last.
            r._ApplyChanges();
        }
    }

    protected static void _Reverse(BaseRacingLine r) {
        // Lines with two or fewer nodes are left unchanged.
        if (r != null && r.nodes != null && r.nodes.Count > 2) {
            // Reversing and then moving the last node to the front keeps the original first node
            // first. [A, B, C, D] becomes [D, C, B, A] and then [A, D, C, B].
            r.nodes.Reverse();
            RacingLineNode lastNode = r.nodes[r.nodes.Count - 1];
            r.nodes.RemoveAt(r.nodes.Count - 1);
            r.nodes.Insert(0, lastNode);
            r._ApplyChanges();
        }
    }

    protected static void _RollNodesLeft(BaseRacingLine r) {
        if (r != null && r.nodes != null && r.nodes.Count > 2) {
            // Moves the last node to the front, so [A, B, C] becomes [C, A, B].
            RacingLineNode lastNode = r.nodes[r.nodes.Count - 1];
            r.nodes.RemoveAt(r.nodes.Count - 1);
            r.nodes.Insert(0, lastNode);
            r._ApplyChanges();
        }
    }

    protected static void _RollNodesLeft(BaseRacingLine r, int positions) {
        if (r != null && r.nodes != null && r.nodes.Count > 2) {
            // Negative counts are handed to the opposite roll with the sign flipped. Each unit of
            // the count moves the last node to the front.
            if (positions < 0) {
                _RollNodesRight(r, -positions);
            }
            else {
                for (int i = 0; i < positions; ++i) {
                    RacingLineNode lastNode = r.nodes[r.nodes.Count - 1];
                    r.nodes.RemoveAt(r.nodes.Count - 1);
                    r.nodes.Insert(0, lastNode);
                }
                r._ApplyChanges();
            }
        }
    }

    protected static void _RollNodesRight(BaseRacingLine r) {
        if (r != null && r.nodes != null && r.nodes.Count > 2) {
            // Moves the first node to the end, so [A, B, C] becomes [B, C, A].
            RacingLineNode firstNode = r.nodes[0];
            r.nodes.RemoveAt(0);
            r.nodes.Insert(r.nodes.Count, firstNode);
            r._ApplyChanges();
        }
    }

    protected static void _RollNodesRight(BaseRacingLine r, int positions) {
        if (r != null && r.nodes != null && r.nodes.Count > 2) {
            // Negative counts are handed to the opposite roll with the sign flipped.
            if (positions < 0) {
                _RollNodesLeft(r, -positions);
            }
            else {
                for (int i = 0; i < positions; ++i) {
                    RacingLineNode firstNode = r.nodes[0];
                    r.nodes.RemoveAt(0);
                    r.nodes.Insert(r.nodes.Count, firstNode);
                }
                r._ApplyChanges();
            }
        }
    }

    protected static void _MoveLineToTransformPosition(BaseRacingLine r) {
        if (r != null && r.nodes != null && r.nodes.Count > 0) {
            // Translates every node by the offset that puts the first node on the transform
            // position. Example: transform at (5, 0, 0) and first node at (2, 0, 1) shift all
            // nodes by (3, 0, -1).
            Vector3 dPos = r.gameObject.transform.position - r.nodes[0].position;
            if (!dPos.Equals(Vector3.zero)) {
                foreach (RacingLineNode node in r.nodes) {
                    node.position += dPos;
                }
            }
            // Runs even when the offset is zero.
            r._ApplyChanges();
        }
    }

    protected static void _MoveTransformToLinePosition(BaseRacingLine r) {
        if (r != null && r.nodes != null && r.nodes.Count > 0) {
            // Moves the transform only. The nodes and splines are left as they are.
            r.gameObject.transform.position = r.nodes[0].position;
        }
    }

    protected static void _RotateLineToTransformPosition(BaseRacingLine r) {
        if (r != null && r.nodes != null && r.nodes.Count > 1) {
            Vector3 rotatedOffset = new Vector3();
            Quaternion rotationDelta = new Quaternion();
            // Builds the rotation that turns the first node's forward direction onto the
            // transform's forward direction.
            rotationDelta.SetFromToRotation(r.nodes[0].rotation * Vector3.forward, r.gameObject.transform.forward);
            // Each node's offset from the first node is rotated, so the first node stays in place
            // and the line pivots around it.
            for (int i = 1; i < r.nodes.Count; ++i) {
                rotatedOffset = r.nodes[i].position - r.nodes[0].position;
                rotatedOffset = rotationDelta * rotatedOffset;
                r.nodes[i].position = r.nodes[0].position + rotatedOffset;
            }
            r._ApplyChanges();
        }
    }

    protected static void _RotateTransformToLinePosition(BaseRacingLine r) {
        if (r != null && r.nodes != null && r.nodes.Count > 0) {
            // Copies the first node's stored rotation, which CalculateRotations last set, onto the
            // transform.
            r.gameObject.transform.rotation = r.nodes[0].rotation;
        }
    }

    protected void _ApplyChanges() {
        // Shared interpolator instances build the control points for each quantity from the node
        // values.
        Vector3Spline vectorInterpolator = Vector3Spline.instance;
        FloatSpline floatInterpolator = FloatSpline.instance;
        AngularInterpolation angularInterpolator = AngularInterpolation.instance;
        List<Vector3> positions = new List<Vector3>();
        List<float> leftBorderDistance = new List<float>();
        List<float> rightBorderDistance = new List<float>();
        List<float> leftWallDistance = new List<float>();
        List<float> rightWallDistance = new List<float>();
        List<float> banking = new List<float>();
        List<float> maxSpeeds = new List<float>();
        // Reading nodes here can add the default nodes when the list is too short.
        foreach (RacingLineNode node in this.nodes) {
            positions.Add(node.position);
            leftBorderDistance.Add(node.leftBorderDistance);
            rightBorderDistance.Add(node.rightBorderDistance);
            leftWallDistance.Add(node.leftWallDistance);
            rightWallDistance.Add(node.rightWallDistance);
            banking.Add(node.banking);
            maxSpeeds.Add(node.maxSpeed);
        }
        // Interpolate control points
        _racingLinePositionControlPoints = vectorInterpolator.GenerateControlPoints(positions.ToArray(), this.isClosedPath);
        // All float tracks use the same isClosedPath as the positions, so a given t refers to the
        // same spot on every spline.
        _leftBorderDistanceControlPoints = floatInterpolator.GenerateControlPoints(leftBorderDistance.ToArray(), this.isClosedPath);
        _rightBorderDistanceControlPoints = floatInterpolator.GenerateControlPoints(rightBorderDistance.ToArray(), this.isClosedPath);
        _leftWallDistanceControlPoints = floatInterpolator.GenerateControlPoints(leftWallDistance.ToArray(), this.isClosedPath);
        _rightWallDistanceControlPoints = floatInterpolator.GenerateControlPoints(rightWallDistance.ToArray(), this.isClosedPath);
        _bankingControlPoints = angularInterpolator.GenerateControlPoints(banking.ToArray(), this.isClosedPath);
        _maxSpeedControlPoints = floatInterpolator.GenerateControlPoints(maxSpeeds.ToArray(), this.isClosedPath);
        // Rotations must be computed after the position and banking arrays are assigned, because
        // they are interpolated from them. CalculateMaxSpeeds then uses those same arrays and the
        // current sectors.
        CalculateRotations();
        CalculateMaxSpeeds();
        // Border and wall positions are read from the nodes only after CalculateRotations has
        // updated each node's rotation.
        List<Vector3> leftBorderPositions = new List<Vector3>();
        List<Vector3> rightBorderPositions = new List<Vector3>();
        List<Vector3> leftWallPositions = new List<Vector3>();
        List<Vector3> rightWallPositions = new List<Vector3>();
        foreach (RacingLineNode node in this.nodes) {
            leftBorderPositions.Add(node.GetLeftBorderPosition());
            rightBorderPositions.Add(node.GetRightBorderPosition());
            leftWallPositions.Add(node.GetLeftWallPosition());
            rightWallPositions.Add(node.GetRightWallPosition());
        }
        // Interpolate control points
        _leftBorderPositionControlPoints = vectorInterpolator.GenerateControlPoints(leftBorderPositions.ToArray(), this.isClosedPath);
        // These four arrays feed the track and wall gizmos and the border and wall interpolation
        // methods.
        _rightBorderPositionControlPoints = vectorInterpolator.GenerateControlPoints(rightBorderPositions.ToArray(), this.isClosedPath);
        _leftWallPositionControlPoints = vectorInterpolator.GenerateControlPoints(leftWallPositions.ToArray(), this.isClosedPath);
        _rightWallPositionControlPoints = vectorInterpolator.GenerateControlPoints(rightWallPositions.ToArray(), this.isClosedPath);
    }

    protected RacingLineNode _GetNode(float t) {
        // Every field is read from the cached splines at the same t. The getters rebuild them
        // first if needed.
        return new RacingLineNode() {
            position = _InterpolateRacingLinePosition(t),
            rotation = _InterpolateRacingLineRotation(t),
            leftBorderDistance = _InterpolateLeftBorderDistance(t),
            rightBorderDistance = _InterpolateRightBorderDistance(t),
            leftWallDistance = _InterpolateLeftWallDistance(t),
            rightWallDistance = _InterpolateRightWallDistance(t),
            banking = _InterpolateBanking(t),
            maxSpeed = _InterpolateMaxSpeed(t)
        };
    }

    protected int _GetSectorIndex(int nodeIndex) {
        int nodeCount = this.nodes.Count;
        // Node index to t. On a closed path the index is divided by nodeCount + 1, and on an open
        // path by nodeCount. Example: node 3 of 10 gives 3/11 on a closed path and 0.3 on an open
        // one.
        float t;
        if (this.isClosedPath)
            t = (float)nodeIndex / (nodeCount + 1);
        else
            t = (float)nodeIndex / nodeCount;
        return _GetSectorIndex(t);
    }

    protected int _GetSectorIndex(float t) {
        int sectorCount = this.sectors.Count;
        // On a closed path t is wrapped into [0, 1) by whole units, so 1.2 becomes 0.2 and -0.25
        // becomes 0.75. On an open path it is clamped to [0, 1].
        if (this.isClosedPath) {
            while (t >= 1)
                --t;
            while (t < 0)
                ++t;
        }
        else {
            t = Mathf.Clamp01(t);
        }
        // Returns the first sector whose end is at or past t, which relies on the sectors being in
        // ascending order of end.
        for (int i = 0; i < sectorCount; ++i) {
            if (this.sectors[i].percentageEndOfSector >= t)
                return i;
        }
        // path not closed and t > endNodeOfLastSector
        return -1;
    }

    protected TrackSector _GetTrackInformation(float t) {
        // The result is a new TrackSector, so changing it does not affect the stored sector.
        int sectorIndex = _GetSectorIndex(t);
        TrackSector trackInformation = null;
        if (sectorIndex >= 0) {
            trackInformation = new TrackSector();
            trackInformation.lookAheadDistance = sectors[sectorIndex].lookAheadDistance;
            trackInformation.gripModifier = sectors[sectorIndex].gripModifier;
            trackInformation.decelerationModifier = sectors[sectorIndex].decelerationModifier;
            trackInformation.color = sectors[sectorIndex].color;
            trackInformation.percentageEndOfSector = sectors[sectorIndex].percentageEndOfSector;
        }
        return trackInformation;
    }

    protected TrackSector _GetTrackInformation(float t1, float t2) {
        // Both ends are mapped through _GetSectorIndex, so on a closed path they are wrapped
        // separately.
        int sectorIndex1 = _GetSectorIndex(t1);
        int sectorIndex2 = _GetSectorIndex(t2);
        TrackSector trackInformation = null;
        if (sectorIndex1 >= 0 && sectorIndex2 >= 0) {
            // If both ends fall in one sector, that sector's values are copied unchanged.
            // percentageEndOfSector is set to t2 instead of the sector's end.
            if (sectorIndex1 == sectorIndex2) {
                trackInformation = new TrackSector();
                trackInformation.lookAheadDistance = sectors[sectorIndex1].lookAheadDistance;
                trackInformation.gripModifier = sectors[sectorIndex1].gripModifier;
                trackInformation.decelerationModifier = sectors[sectorIndex1].decelerationModifier;
                trackInformation.color = sectors[sectorIndex1].color;
                trackInformation.percentageEndOfSector = t2;
            }
            else {
                // Otherwise values are summed, each sector weighted by the t span it covers within
                // the range, and then divided by t2 - t1.
                trackInformation = new TrackSector();
                trackInformation.lookAheadDistance = 0;
                trackInformation.gripModifier = 0;
                trackInformation.decelerationModifier = 0;
                trackInformation.color = Color.black;
                trackInformation.percentageEndOfSector = t2;
                TrackSector sector;
                float portion;
                float t2iter = t1;
                int sectorIndex = sectorIndex1;
                // Steps forward from the first sector, wrapping past the last, until it reaches
                // the sector that holds t2. Example: ends 0.3, 0.6 and 1.0 with t1 = 0.2 and t2 =
                // 0.5 add 0.1 of sector 0, then 0.2 of sector 1, and divide by 0.3.
                do {
                    sector = sectors[sectorIndex];
                    portion = sector.percentageEndOfSector - t2iter;
                    trackInformation.lookAheadDistance += portion * sector.lookAheadDistance;
                    trackInformation.gripModifier += portion * sector.gripModifier;
                    trackInformation.decelerationModifier += portion * sector.decelerationModifier;
                    trackInformation.color += portion * sector.color;
                    sectorIndex = (sectorIndex + 1) % sectors.Count;
                    t2iter = sector.percentageEndOfSector;
                } while (sectorIndex != sectorIndex2);
                // include last portion
                sector = sectors[sectorIndex];
                // The final sector contributes only the span from its start up to t2.
                portion = t2 - t2iter;
                trackInformation.lookAheadDistance += portion * sector.lookAheadDistance;
                trackInformation.gripModifier += portion * sector.gripModifier;
                trackInformation.decelerationModifier += portion * sector.decelerationModifier;
                trackInformation.color += portion * sector.color;
                // divide all values by sum of weights to normalize values
                portion = t2 - t1;
                // Divides by the full range width to turn the weighted sum into an average.
                trackInformation.lookAheadDistance /= portion;
                trackInformation.gripModifier /= portion;
                trackInformation.decelerationModifier /= portion;
                trackInformation.color /= portion;
            }
        }
        return trackInformation;
    }

    /// <summary>
    /// Each interpolation reads its control points through a property, so the caches are built on
    /// first use.
    /// </summary>
    protected Vector3 _InterpolateRacingLinePosition(float t) {
        return Vector3Spline.instance.Interpolate(this.racingLinePositionControlPoints, this.isClosedPath, t);
    }

    /// <summary>
    /// Rotation comes from the position curve combined with the banking track.
    /// </summary>
    protected Quaternion _InterpolateRacingLineRotation(float t) {
        return Vector3Spline.instance.InterpolateRotation(this.racingLinePositionControlPoints, this.bankingControlPoints, this.isClosedPath, t);
    }

    protected float _InterpolateBanking(float t) {
        return AngularInterpolation.instance.Interpolate(this.bankingControlPoints, this.isClosedPath, t);
    }

    protected Vector3 _InterpolateLeftBorderPosition(float t) {
        return Vector3Spline.instance.Interpolate(this.leftBorderPositionControlPoints, this.isClosedPath, t);
    }

    protected Vector3 _InterpolateRightBorderPosition(float t) {
        return Vector3Spline.instance.Interpolate(this.rightBorderPositionControlPoints, this.isClosedPath, t);
    }

    protected Vector3 _InterpolateLeftWallPosition(float t) {
        return Vector3Spline.instance.Interpolate(this.leftWallPositionControlPoints, this.isClosedPath, t);
    }

    protected Vector3 _InterpolateRightWallPosition(float t) {
        return Vector3Spline.instance.Interpolate(this.rightWallPositionControlPoints, this.isClosedPath, t);
    }

    protected float _InterpolateLeftBorderDistance(float t) {
        return FloatSpline.instance.Interpolate(this.leftBorderDistanceControlPoints, this.isClosedPath, t);
    }

    protected float _InterpolateRightBorderDistance(float t) {
        return FloatSpline.instance.Interpolate(this.rightBorderDistanceControlPoints, this.isClosedPath, t);
    }

    protected float _InterpolateLeftWallDistance(float t) {
        return FloatSpline.instance.Interpolate(this.leftWallDistanceControlPoints, this.isClosedPath, t);
    }

    protected float _InterpolateRightWallDistance(float t) {
        return FloatSpline.instance.Interpolate(this.rightWallDistanceControlPoints, this.isClosedPath, t);
    }

    protected float _InterpolateMaxSpeed(float t) {
        return FloatSpline.instance.Interpolate(this.maxSpeedControlPoints, this.isClosedPath, t);
    }

    /// <summary>
    /// Each node gets the rotation at t = i / count, on closed and open paths alike.
    /// </summary>
    protected virtual void CalculateRotations() {
        Vector3Spline interpolator = Vector3Spline.instance;
        for (int i = 0, total = nodes.Count; i < total; ++i) {
            float t = (float)i / (float)total;
            nodes[i].rotation = interpolator.InterpolateRotation(this.racingLinePositionControlPoints, this.bankingControlPoints, this.isClosedPath, t);
        }
    }
    
    /// <summary>
    /// Two passes. The first sets each node's speed from the circle through its point and the point
    /// one look-ahead distance further along, using the sector grip averaged over that range. The
    /// second propagates braking limits backward.
    /// </summary>
    protected virtual void CalculateMaxSpeeds() {
        Vector3Spline interpolator = Vector3Spline.instance;
        int nodeCount = nodes.Count;
        float t, t2;
        for (int i = 0; i < nodeCount; ++i) {
            // The integer overload converts the index to t with the nodeCount + 1 divisor on
            // closed paths, matching the t computed just below.
            int sectorIndex1 = _GetSectorIndex(i);
            if (this.isClosedPath)
                t = (float)i / (float)(nodeCount + 1);
            else
                t = (float)i / (float)nodeCount;
            // lookAheadDistance is in t units, as set by _GenerateSectors, so it is added straight
            // to t.
            t2 = t + sectors[sectorIndex1].lookAheadDistance;
            Vector3 newPosition = interpolator.Interpolate(this.racingLinePositionControlPoints, this.isClosedPath, t);
            Quaternion newRotation = interpolator.InterpolateRotation(this.racingLinePositionControlPoints, this.bankingControlPoints, this.isClosedPath, t);
            Vector3 nextPosition = interpolator.Interpolate(this.racingLinePositionControlPoints, this.isClosedPath, t2);
            // Local multiplier of 1 applied to the sector grip.
            float gripModifier = 1.0f;
            TrackSector sectorInformation = _GetTrackInformation(t, t2);
            nodes[i].maxSpeed = MathHelper.GetMaxSpeed(
                MathHelper.GetCircleRadius(newPosition, newRotation, nextPosition),
                gripModifier * sectorInformation.gripModifier,
                Physics.gravity.magnitude);
        }
        // Backward passes repeat until no speed changes or 10 passes have run.
        bool changed = true;
        int iterations = 0;
        while (iterations < 10 && changed) {
            changed = false;
            ++iterations;
            // Walks from the last node to the first so that a lowered speed can lower the nodes
            // before it within the same pass.
            for (int i = nodeCount - 1; i >= 0; --i) {
                int sectorIndex1 = _GetSectorIndex(i);
                if (this.isClosedPath)
                    t = (float)i / (float)(nodeCount + 1);
                else
                    t = (float)i / (float)nodeCount;
                t2 = t + sectors[sectorIndex1].lookAheadDistance;
                Vector3 newPosition = interpolator.Interpolate(this.racingLinePositionControlPoints, this.isClosedPath, t);
                Quaternion newRotation = interpolator.InterpolateRotation(this.racingLinePositionControlPoints, this.bankingControlPoints, this.isClosedPath, t);
                Vector3 nextPosition = interpolator.Interpolate(this.racingLinePositionControlPoints, this.isClosedPath, t2);
                // Non-finite arc distances are replaced by 10000, which leaves that node's speed
                // effectively uncapped by its successor.
                float arcDistance = MathHelper.GetArcDistance(newPosition, newRotation, nextPosition);
                if (float.IsInfinity(arcDistance) || float.IsNaN(arcDistance))
                    arcDistance = 10000.0f;
                float oldSpeed = nodes[i].maxSpeed;
                int nextNodeIndex = (i + 1) % nodeCount;
                TrackSector sectorInformation = _GetTrackInformation(t, t2);
                // Caps the speed at the next node's speed plus the arc distance times the
                // deceleration modifier, with a floor of 10. Example: next speed 20, arc 50 and
                // modifier 0.1 cap the node at 25, so a stored 40 drops to 25, while a stored 8 is
                // raised to 10. The index wraps, so the last node looks at the first.
                nodes[i].maxSpeed = Mathf.Max(10, Mathf.Min(oldSpeed, nodes[nextNodeIndex].maxSpeed + arcDistance * sectorInformation.decelerationModifier));
                changed = changed || !Mathf.Approximately(oldSpeed, nodes[i].maxSpeed);
            }
        }
    }

    void Start() {
        // Awake has already built the splines before the handler is told about the line.
        if (this.loadDelay == 0) {
            if (VehicleEngine.Instance != null && VehicleEngine.Instance._pTendingHandler != null)
                VehicleEngine.Instance._pTendingHandler.RacingLineCreated(this);
        }
        else {
            StartCoroutine(delayedStart());
        }
    }

    /// <summary>
    /// Waits loadDelay seconds of scaled time, then reports the line if the engine and handler
    /// exist at that moment.
    /// </summary>
    System.Collections.IEnumerator delayedStart() {
        yield return new WaitForSeconds(loadDelay);
        if (VehicleEngine.Instance != null && VehicleEngine.Instance._pTendingHandler != null)
            VehicleEngine.Instance._pTendingHandler.RacingLineCreated(this);
    }

    /// <summary>
    /// Builds all control point arrays as soon as the component is created, before Start or any
    /// query.
    /// </summary>
    protected void Awake() {
        _Awake();
    }

    protected void _Awake() {
        _ApplyChanges();
    }

    /// <summary>
    /// Unity calls OnDisable before OnDestroy for an active object, so both of these can report the
    /// same line.
    /// </summary>
    void OnDestroy() {
        if (VehicleEngine.Instance != null && VehicleEngine.Instance._pTendingHandler != null)
            VehicleEngine.Instance._pTendingHandler.RacingLineDestroyed(this);
    }

    void OnDisable() {
        if (VehicleEngine.Instance != null && VehicleEngine.Instance._pTendingHandler != null)
            VehicleEngine.Instance._pTendingHandler.RacingLineDestroyed(this);
    }

    /// <summary>
    /// Runs in the editor while the object is selected. Each node checks for position changes
    /// before the path, nodes, track and walls are drawn.
    /// </summary>
    public void OnDrawGizmosSelected() {
        foreach (RacingLineNode node in nodes) {
            node.CheckPositionChanged();
        }
        RacingLineDebug.DrawPath(RacingLineDebug.gizmosDraw, this);
        RacingLineDebug.DrawNodes(RacingLineDebug.gizmosDraw, this);
        // Track and wall outlines use the border and wall control point getters, which rebuild the
        // caches when they are null.
        if (showTrack) {
            RacingLineDebug.ShowSpline(RacingLineDebug.gizmosDraw, this.leftBorderPositionControlPoints, this.isClosedPath, trackColor);
            RacingLineDebug.ShowSpline(RacingLineDebug.gizmosDraw, this.rightBorderPositionControlPoints, this.isClosedPath, trackColor);
        }
        if (showWalls) {
            RacingLineDebug.ShowSpline(RacingLineDebug.gizmosDraw, this.leftWallPositionControlPoints, this.isClosedPath, wallColor);
            RacingLineDebug.ShowSpline(RacingLineDebug.gizmosDraw, this.rightWallPositionControlPoints, this.isClosedPath, wallColor);
        }
    }
}
