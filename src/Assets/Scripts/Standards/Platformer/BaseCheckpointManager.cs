/*
 * Tracks lap and sector times for a fixed list of vehicle rigidbodies. Start creates a
 * RaceInformation record for each vehicle, turns every checkpoint collider into a trigger carrying
 * a Checkpoint component, and then either arms a start-time collider or starts every clock at
 * once. Checkpoint triggers call RegisterCheckpoint, which adds a Time.fixedTime stamp to the
 * current lap only when checkpoints are crossed in order, and which opens a new lap at checkpoint
 * 0 once the previous lap is full. Every query (laps, sectors, lap and sector times, best lap,
 * total time) is computed from these stamp lists and the start time. Callers reach the manager
 * through a lazily created singleton, and each public method forwards to a protected underscore
 * version.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseCheckpointManager : MonoBehaviour
{
	protected class RaceInformation
	{
		/// <summary>
		/// laps[i][j] is the fixedTime at which checkpoint j was crossed on lap i; while startTime
		/// is null every query returns null or -1.
		/// </summary>
		public Rigidbody vehicle;
		public float? startTime = null;
		public List<List<float?>> laps;
	}
	public List<Rigidbody> vehicles;
	protected Dictionary<Rigidbody,RaceInformation> info = new Dictionary<Rigidbody, RaceInformation> ();

	// SINGLETON PATTERN
	public static BaseCheckpointManager instance {
		get {
			// OPTIONAL : If you need to make it lazily initialized.
			if (_instance == null) { 
				// If no manager has been set yet, the first access builds one on a new GameObject.
				Init ();
			}
			return _instance; 
		}
	}

	// SINGLETON PATTERN (OPTIONAL)
	private static string goName = "CheckpointManager";

	// SINGLETON PATTERN (OPTIONAL)
	private static void Init ()
	{
		// During shutdown nothing is created, so instance can return null at that point.
		if (!isShuttingDown) {
			// clean
			if (_instance != null) {
				DestroyObject (_instance.gameObject);
			}
			// make a GameObject for this singleton component
			GameObject go = new GameObject (goName);
			// The component is added by the type name CheckpointManager and cast to this class.
			_instance = (BaseCheckpointManager)go.AddComponent ("CheckpointManager");
		}
	}

	// SINGLETON PATTERN
	private static BaseCheckpointManager _instance = null;

	// SINGLETON PATTERN (OPTIONAL)
	private static bool isShuttingDown = false;

	// SINGLETON PATTERN (OPTIONAL)
	protected void Awake ()
	{
		_Awake ();
	}

	// SINGLETON PATTERN
	protected void _Awake ()
	{
		// set priority
		Application.backgroundLoadingPriority = ThreadPriority.BelowNormal;

		// The first manager to wake becomes the instance; a later one destroys the GameObject of
		// every manager other than the instance's, its own included.
		if (_instance == null) {
			// set the instance to this
			_instance = this;
		}
		else {
			// destroy other instances
			foreach (BaseCheckpointManager instance in FindObjectsOfType(typeof(BaseCheckpointManager))) {
				if (_instance.gameObject != instance.gameObject) {
					DestroyObject (instance.gameObject);
				}
			}
		}
	}

	// SINGLETON PATTERN (REQUIRED)
	protected void OnApplicationQuit ()
	{
		_OnApplicationQuit ();
	}

	// SINGLETON PATTERN
	protected void _OnApplicationQuit ()
	{
		// Stops the instance getter from creating a fresh manager while the application is tearing
		// down.
		isShuttingDown = true;
	}

	/// <summary>
	/// RegisterCheckpoint only opens a new lap while the current lap index is below this count.
	/// </summary>
	public int laps = 3;
	public List<Collider> checkpoints;
	public Collider startTimeCollider;

	protected void Start ()
	{
		_Start ();
	}

	/// <summary>
	/// Records must exist before start times are set; with no startTimeCollider every listed
	/// vehicle starts timing at the current fixedTime.
	/// </summary>
	protected void _Start ()
	{
		// Register vehicles on Lap Time interface
		InitializeLapInformation ();
		
		// Register checkpoints
		SetCheckpointColliders ();
		
		// Register start of vehicle
		if (startTimeCollider != null) {
			SetStartTimeCollider ();
		} else {
			foreach (Rigidbody vehicle in vehicles) {
				info [vehicle].startTime = Time.fixedTime;
			}
		}
	}
	
	public void RegisterCheckpoint (Rigidbody car, Collider checkpoint)
	{ 
		_RegisterCheckpoint (car, checkpoint);
	}
	
	protected void _RegisterCheckpoint (Rigidbody car, Collider checkpoint)
	{ 
		if (car != null && checkpoint != null && vehicles.Contains (car)) {
			RaceInformation information = info [car];
			// Crossings before the vehicle's start time is set are not recorded.
			if (information.startTime == null)
				return;
			
			int checkpointIndex = checkpoints.IndexOf (checkpoint);
			if (checkpointIndex < 0)
				return;
			
			int currentLap = GetCurrentLap (car);
			int lastSector = GetLastCompletedSector (car);
			int lastSectorIndex = checkpoints.Count - 1;
			
			// A lap opens at checkpoint 0 either when no lap exists yet or when the last lap is
			// full and fewer than laps laps have begun. E.g. with 3 checkpoints and laps = 3,
			// stamps [t0,t1,t2] complete lap 0, and checkpoint 0 then opens lap 1; after three
			// full laps currentLap is 3, so nothing more is recorded.
			if ((currentLap == 0 && lastSector < 0) || (currentLap > 0 && currentLap < laps && lastSector == lastSectorIndex)) {
				if (checkpointIndex == 0) {
					information.laps.Add (new List<float?> ());
					information.laps [currentLap].Add (Time.fixedTime);
					return;
				}
			}
			// Otherwise only the next checkpoint in order is stamped, so skipped or repeated
			// checkpoints are ignored.
			if (checkpointIndex == lastSector + 1) {
				information.laps [currentLap].Add (Time.fixedTime);
			}
		}
	}
	
	public float? GetStartTime (Rigidbody car)
	{
		return _GetStartTime (car);
	}
	
	protected float? _GetStartTime (Rigidbody car)
	{
		// Null for an unknown car or one whose race has not started.
		float? result = default(float?);
		if (info.ContainsKey (car)) {
			result = info [car].startTime;
		}
		return result;
	}

	public void RegisterStartOfRace (Rigidbody car, float time)
	{
		_RegisterStartOfRace (car, time);
	}
	
	protected void _RegisterStartOfRace (Rigidbody car, float time)
	{
		if (car != null && vehicles.Contains (car) && info.ContainsKey (car)) {
			// Only the first start crossing counts; later crossings keep the original time.
			if (info [car].startTime == null)
				info [car].startTime = time;
		}
	}
	
	public float? GetTotalTime (Rigidbody car)
	{
		return _GetTotalTime (car);
	}
	
	protected float? _GetTotalTime (Rigidbody car)
	{
		// Defaults to the final checkpoint of the final lap.
		return _GetTotalTime (car, laps - 1, checkpoints.Count - 1);
	}
	
	public float? GetTotalTime (Rigidbody car, int lap, int sector)
	{
		return _GetTotalTime (car, lap, sector);
	}
	
	protected float? _GetTotalTime (Rigidbody car, int lap, int sector)
	{
		float? result = default(float?);
		if (info.ContainsKey (car)) {
			RaceInformation information = info [car];
			if (information.startTime != null) {
				int currentLap = GetLastCompletedLap (car);
				// For a completed lap this is the stamp at the given sector minus the start time;
				// otherwise it is the time elapsed so far and the sector argument is not used.
				if (lap <= currentLap) {
					result = information.laps [lap] [sector] - information.startTime.Value;
				} else {
					result = Time.fixedTime - information.startTime.Value;
				}
			}
		}
		return result;
	}
	
	public void Reset ()
	{
		_Reset ();
	}
	
	/// <summary>
	/// All records are dropped and the Start setup runs again, so timing restarts from scratch.
	/// </summary>
	public void _Reset ()
	{
		if (info != null) {
			info.Clear ();
		}
		
		_Start ();
	}

	protected void InitializeLapInformation ()
	{
		if (vehicles == null) {
			vehicles = new List<Rigidbody> ();
		}
		foreach (Rigidbody vehicle in vehicles) {
			// An existing record for a listed vehicle is replaced.
			info [vehicle] = new RaceInformation ();
			info [vehicle].vehicle = vehicle;
			info [vehicle].startTime = null;
			info [vehicle].laps = new List<List<float?>> ();
		}
	}

	protected void SetCheckpointColliders ()
	{
		// The component is looked up and added by this type name; a newly added one shares this
		// manager's vehicles list, while a component that is already present keeps its own list.
		string checkpointComponentName = "Checkpoint";
		if (checkpoints == null) {
			checkpoints = new List<Collider> ();
		}
		foreach (Collider checkpoint in checkpoints) {
			if (checkpoint != null) {
				GameObject go = checkpoint.gameObject;
				BaseCheckpoint checkpointComponent = go.GetComponent (checkpointComponentName) as BaseCheckpoint;
				if (checkpointComponent == null) {
					checkpointComponent = (BaseCheckpoint)go.AddComponent (checkpointComponentName);
					checkpointComponent.vehicles = vehicles;
				}
				// Each checkpoint is made a trigger, and mesh colliders are also made convex.
				checkpoint.isTrigger = true; 
				if (checkpoint is MeshCollider) {
					((MeshCollider)checkpoint).convex = true;
				}
			}
		}
	}

	protected void SetStartTimeCollider ()
	{
		if (startTimeCollider != null) {
			// The start collider is set up the same way as the checkpoints, through the component
			// named BaseStartTimeCollider.
			string startTimeColliderName = "BaseStartTimeCollider";
			BaseStartTimeCollider startTimeColliderComponent = startTimeCollider.gameObject.GetComponent (startTimeColliderName) as BaseStartTimeCollider;
			if (startTimeColliderComponent == null) {
				startTimeColliderComponent = (BaseStartTimeCollider)startTimeCollider.gameObject.AddComponent (startTimeColliderName);
				startTimeColliderComponent.vehicles = vehicles;
			}
			startTimeCollider.isTrigger = true;
			
			if (startTimeCollider is MeshCollider) {
				((MeshCollider)startTimeCollider).convex = true;
			}
		}
	}

	public int GetLastCompletedLap (Rigidbody car)
	{
		return _GetLastCompletedLap (car);
	}

	protected int _GetLastCompletedLap (Rigidbody car)
	{
		int result = -1;
		if (info.ContainsKey (car)) {
			RaceInformation information = info [car];
			if (information.startTime != null) {
				// The newest lap counts only once it holds a stamp for every checkpoint. E.g. lap
				// sizes [3,3,1] with 3 checkpoints give 2, which drops to 1; with no laps the
				// result is -1.
				result = information.laps.Count - 1;
				if (result >= 0 && information.laps [result].Count < checkpoints.Count) {
					result--;
				}
			}
		}
		return result;
	}
	
	public int GetCurrentLap (Rigidbody car)
	{
		return _GetCurrentLap (car);
	}
	
	protected int _GetCurrentLap (Rigidbody car)
	{
		// Gives 0 before any lap has been completed.
		return _GetLastCompletedLap (car) + 1;
	}
	
	public int GetLastCompletedSector (Rigidbody car)
	{
		return _GetLastCompletedSector (car);
	}
	
	protected int _GetLastCompletedSector (Rigidbody car)
	{
		int result = -1;
		if (info.ContainsKey (car)) {
			RaceInformation information = info [car];
			if (information.startTime != null) {
				int currentLap = information.laps.Count - 1;
				if (currentLap >= 0) {
					// The index of the newest stamp in the newest lap, or -1 when no lap has been
					// opened.
					result = information.laps [currentLap].Count - 1;
				}
			}
		}
		return result;
	}
	
	public float? GetLapTime (Rigidbody car, int lap)
	{
		return _GetLapTime (car, lap);
	}
	
	protected float? _GetLapTime (Rigidbody car, int lap)
	{
		float? result = default(float?);
		if (info.ContainsKey (car)) {
			RaceInformation information = info [car];
			// Only completed laps have a time: lap 0 is measured from startTime and later laps
			// from the previous lap's final checkpoint.
			if (information.startTime != null && lap >= 0 && lap <= _GetLastCompletedLap (car)) {
				int lastSectorIndex = checkpoints.Count - 1;
				if (lap == 0) {
					result = information.laps [lap] [lastSectorIndex] - information.startTime;
				} else {
					result = information.laps [lap] [lastSectorIndex] - information.laps [lap - 1] [lastSectorIndex];
				}
			}
		}
		return result;
	}
	
	public float? GetSectorTime (Rigidbody car, int lap, int sector)
	{
		return _GetSectorTime (car, lap, sector);
	}
	
	protected float? _GetSectorTime (Rigidbody car, int lap, int sector)
	{
		float? result = default(float?);
		if (info.ContainsKey (car)) {
			RaceInformation information = info [car];
			// The lap must exist and hold at least sector+1 stamps. Sector 0 of lap 0 is measured
			// from startTime, sector 0 of a later lap from the previous lap's last checkpoint, and
			// any other sector from the stamp before it; e.g. stamps [10,14,19] give a sector 2
			// time of 5.
			if (information.startTime != null && lap >= 0 && lap <= _GetCurrentLap (car) && lap < information.laps.Count && information.laps [lap] != null && information.laps [lap].Count > sector) {
				int lastSectorIndex = checkpoints.Count - 1;
				if (lap == 0 && sector == 0) {
					result = information.laps [lap] [sector] - information.startTime;
				} else if (sector == 0) {
					result = information.laps [lap] [sector] - information.laps [lap - 1] [lastSectorIndex];
				} else {
					result = information.laps [lap] [sector] - information.laps [lap] [sector - 1];
				}
			}
		}
		return result;
	}

	public float? GetBestLapTime (Rigidbody car)
	{
		return _GetBestLapTime (car);
	}

	protected float? _GetBestLapTime (Rigidbody car)
	{
		// Null when no lap is complete, because the best lap is then -1 and _GetLapTime rejects
		// negative laps.
		return _GetLapTime (car, _GetBestLap (car));
	}

	public int GetBestLap (Rigidbody car)
	{
		return _GetBestLap (car);
	}

	protected int _GetBestLap (Rigidbody car)
	{
		int result = -1;
		// The strict comparison keeps the earliest lap on ties; -1 is returned when no lap has
		// been completed.
		float currentBestLapTime = float.PositiveInfinity;
		if (info.ContainsKey (car)) {
			RaceInformation information = info [car];
			if (information.startTime != null) {
				int maxLap = _GetLastCompletedLap (car);
				for (int i = 0; i <= maxLap; ++i) {
					float? lapTime = _GetLapTime (car, i);
					if (lapTime != null && lapTime != null && lapTime.Value < currentBestLapTime) {
						currentBestLapTime = lapTime.Value;
						result = i;
					}
				}
			}
		}
		return result;
	}
}
