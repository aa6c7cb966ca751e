/*
 * Counts race time: frame deltas add up while the global race-started flag is set, and the floored
 * whole seconds are written to GlobalInGameData every frame.
 */
using UnityEngine;

public class GameTimer : MonoBehaviour
{
	
	public static GameTimer Instance = null;
	bool _runTimer = false;
	float _time;
	
	public GameTimer()
	{
		Instance = this;
	}
	
	void Start()
	{
		ResetTimer();	
	}
	
	void Update()
	{
		// The global flag wins whenever the two differ, so StartTimer and StopTimer only hold
		// until the next Update.
		if(_runTimer != GlobalInGameData._pRaceStarted)
		{
			_runTimer = GlobalInGameData._pRaceStarted;	
		}
		
		if(_runTimer)
		{
			_time += Time.deltaTime;	
		}
		
		GlobalInGameData._pRaceTime = Mathf.Floor(_time);
	}
	
	public void StopTimer()
	{
		_runTimer = false;	
	}
	
	public void StartTimer()
	{
		_runTimer = true;	
	}
	
	public void ResetTimer()
	{
		_time = 0.0f;	
	}
}
