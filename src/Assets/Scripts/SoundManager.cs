using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Singleton that survives scene loads. It holds fixed pools of 5 one-shot and 5 looping sources,
/// plus one music source and its own listener.
/// </summary>
public class SoundManager : MonoBehaviour {
	private const int _cNumAudioClips = 5;
	private const float _cMusicVolumeRatio = 0.35f;
	private const float _cSFXVolumeRatio = 1.0f;
	
	public static SoundManager Instance;
	
	public AudioClip[] allSFXClips;
	public AudioClip[] allMusic;
	
	// Private variables
	private int _currentSource;
	private int _currentLoopingSource;
	private AudioSource _MusicSource;
	private AudioListener _mainAudioListener;
	private bool _mute = false;
	private bool _isFading = false;
	
	private List<AudioSource> _SFXSources = new List<AudioSource>();
	private List<AudioSource> _SFXLoopingSources = new List<AudioSource>();
	
	private float _volumeSFX = 1.0f;
	private float _volumeMusic = 1.0f;
	
	private Dictionary<string, AudioClip> _sfxLookup = new Dictionary<string, AudioClip>();
	private Dictionary<string, AudioClip> _musicLookup = new Dictionary<string, AudioClip>();
	
	public bool Mute
	{
		get{
			return _mute;
		}
		
		set{
			_mute = value;
			_MusicSource.mute = _mute;
			
			foreach(AudioSource audio in _SFXSources)
			{
				if(audio == null)
				{
					continue;
				}
				
				audio.mute = _mute;
			}
			
			foreach(AudioSource audio in _SFXLoopingSources)
			{
				if(audio == null)
				{
					continue;
				}
				
				audio.mute = _mute;
			}
			
			// save game data if ready to do so
			if(Facades<GameDataFacade>.Instance != null)
			{
				// Saved as 0 when muted and 1 otherwise, and written to disk at once. Without the
				// facade, mute affects only the live sources.
				GlobalDefines._globalDummyValue.setNumber(_mute ? 0.0f : 1.0f);
				Facades<GameDataFacade>.Instance.ManageGameData(true,GameDataFacade.DATA_PARAM.SOUND,ref GlobalDefines._globalDummyValue);
				Facades<GameDataFacade>.Instance.Save("sound");
			}
		}
	}
	
	public float volumeSFX 
	{
		get { return _volumeSFX; }
		set {
			_volumeSFX = value;
			// Indexes both lists with the same j. This relies on Awake adding one one-shot and one
			// looping source per pass, so the counts match.
			for ( int i = _SFXSources.Count, j = 0; j < i; j++ )
			{
				_SFXSources[j].volume = value * _cSFXVolumeRatio;
				if(_SFXLoopingSources[j] != null)
				{
					_SFXLoopingSources[j].volume = value * _cSFXVolumeRatio;
				}
			}
		}
	}
	
	public float volumeMusic 
	{
		get { return _volumeMusic; }
		set {
			_volumeMusic = value;
			for ( int i = _SFXSources.Count, j = 0; j < i; j++ )
			{
				_MusicSource.volume = value * _cMusicVolumeRatio;
			}
		}
	}
	
	public string CurrentMusic
	{
		get
		{
			return (_MusicSource != null && _MusicSource.isPlaying) ? _MusicSource.clip.name : string.Empty;
		}
	}
	
	public void UseManagedAudioListener( bool use )
	{
		_mainAudioListener.enabled = use;	
	}
	
	// .. play a sound at the given position while the listener is in the right position
	public void PlayOneShot3DSound ( string soundName, Vector3 position )
	{
		PlayOneShot3DSound( soundName, position, false );
	}
	
	public void StopAllSFX()
	{
		foreach(AudioSource audio in _SFXSources)
		{		
			if(audio.isPlaying)
			{
				audio.Stop();
			}
		}
		
		foreach(AudioSource audio in _SFXLoopingSources)
		{
			if(audio != null && audio.isPlaying)
			{
				audio.Stop();
				
				// move looping audiosource back to this object
				audio.transform.parent = transform;
			}
		}
	}
	
	public void CreateLoopingSoundSource()
	{
		// Fills only the slot at the current index, and only when it is empty. The new source
		// takes the current mute and SFX volume.
		if(_SFXLoopingSources[_currentLoopingSource] == null)
		{
			GameObject audioSourceObject = new GameObject("LoopingAudio");
			audioSourceObject.AddComponent<AudioSource>();
			audioSourceObject.transform.parent = transform;
			_SFXLoopingSources[_currentLoopingSource] = audioSourceObject.audio;
			_SFXLoopingSources[_currentLoopingSource].mute = _mute;
			_SFXLoopingSources[_currentLoopingSource].volume = _volumeSFX * _cSFXVolumeRatio;
		}
	}
	
	public void StopLooping3DSound(string soundName)
	{
		for(int i = 0; i < _SFXLoopingSources.Count; i++)
		{
			if(_SFXLoopingSources[i] != null 
				&& _SFXLoopingSources[i].clip != null 
				&& _SFXLoopingSources[i].clip.name == soundName )
			{
				_SFXLoopingSources[i].Stop();
				
				// move back to sound manager
				_SFXLoopingSources[i].transform.parent = transform;
			}
		}
	}
	
	public void PlayLooping3DSound(string soundName, Transform parentToAttachTo )
	{
		// check if the sound name is in our dictionary
		if(!_sfxLookup.ContainsKey(soundName))
		{
			return;
		}
		
		if(_SFXLoopingSources[_currentLoopingSource] == null )
		{
			CreateLoopingSoundSource();
		}
		
		int oldIndex = _currentLoopingSource;
		
		// check if this source is already playing something, if so do not play it again
		while(_SFXLoopingSources[_currentLoopingSource].isPlaying)
		{
			_currentLoopingSource++;
			
			if( _currentLoopingSource >= _SFXLoopingSources.Count)
			{
				_currentLoopingSource = 0;
			}

			if(_SFXLoopingSources[_currentLoopingSource] == null )
			{
				CreateLoopingSoundSource();
			}
			
			// break if we come to where we started?
			if(_currentLoopingSource == oldIndex)
			{
				return;
			}
		}
		
		// The looping source is parented to the given transform and follows it. StopLooping3DSound
		// and StopAllSFX move it back, and a slot destroyed along with that parent reads as null
		// and is recreated.
		_SFXLoopingSources[_currentLoopingSource].transform.parent = parentToAttachTo;
		_SFXLoopingSources[_currentLoopingSource].transform.localPosition = Vector3.zero;
		
		_SFXLoopingSources[_currentLoopingSource].clip = _sfxLookup[soundName];
		_SFXLoopingSources[_currentLoopingSource].loop = true;
		_SFXLoopingSources[_currentLoopingSource].Play();
		
		// Advances after playing so the next request starts at the following slot.
		_currentLoopingSource++;
		
		if( _currentLoopingSource >= _SFXLoopingSources.Count)
		{
			_currentLoopingSource = 0;
		}
	}
	
	public void PlayOneShot3DSound ( string soundName, Vector3 position, bool killOld)
	{
		// check if the sound name is in our dictionary
		if(!_sfxLookup.ContainsKey(soundName))
		{
			return;
		}
		
		// Stops every one-shot source playing this clip name, so those sources are free before the
		// search for a slot.
		if(killOld) {
			for(int i = 0; i < _SFXSources.Count; i++)
			{
				if(_SFXSources[i].clip != null && _SFXSources[i].clip.name == soundName )
				{
					_SFXSources[i].Stop();
				}
			}
		}
		
		int oldIndex = _currentSource;
		
		// check if this source is already playing something, if so do not play it again
		while(_SFXSources[_currentSource].isPlaying)
		{
			_currentSource++;
			
			if( _currentSource >= _SFXSources.Count)
			{
				_currentSource = 0;
			}
			
			// break if we come to where we started?
			if(_currentSource == oldIndex)
			{
				return;
			}
		}
		
		_SFXSources[_currentSource].transform.position = position;
		_SFXSources[_currentSource].clip = _sfxLookup[soundName];
		_SFXSources[_currentSource].Play();
		
		_currentSource++;
		
		if( _currentSource >= _SFXSources.Count)
		{
			_currentSource = 0;
		}
	}
	
	public void FadeMusicOut ( float time )
	{
		StartCoroutine( doMusicFade( time ) );
	}
	
	IEnumerator doMusicFade( float time )
	{
		// A fade requested while another is running does nothing.
		if(!_isFading)
		{
			_isFading = true;
			
			float startTime = Time.time;
			bool done = false;
			while(!done)
			{
				// t is elapsed time over duration. For a 2 s fade, after 1 s t is 0.5 and the
				// volume is half of _volumeMusic * 0.35.
				float t = (Time.time - startTime) / time;
				
				_MusicSource.volume = Mathf.Lerp(_volumeMusic * _cMusicVolumeRatio, 0.0f, t);
				
				if(t >= 1.0f)
				{
					_MusicSource.Stop();
					done = true;
				}
				
				yield return null;
			}

			_isFading = false;
		}
	}
	
	public void StopMusic()
	{
		_MusicSource.Stop();
	}
	
	public void PlayMusic( string soundName )
	{		
		PlayMusic( soundName, true, true );
	}
	
	public void PlayMusic( string soundName, bool restartIfAlreadyPlaying )
	{
		PlayMusic( soundName, restartIfAlreadyPlaying, true );
	}
	
	public void PlayMusic( string soundName, bool restartIfAlreadyPlaying, bool loop )
	{
		// check if the song name is in our dictionary
		if(!_musicLookup.ContainsKey(soundName))
		{
			return;
		}
		
		// Skips only when the same clip is already playing and no restart is asked for.
		if(_MusicSource.isPlaying && !restartIfAlreadyPlaying && (soundName == _MusicSource.clip.name) )
		{
			return;
		}
		
		// Update master again in case the facade moved on since last start..?
		volumeMusic = _volumeMusic;
		
		_MusicSource.clip = _musicLookup[soundName];
		_MusicSource.loop = loop;
		_MusicSource.Play();
	}

	// ***********************************
	// private functions
	// ***********************************
	
	void Awake (){
		Debug.Log( "Initialising Sound Manager" );
		
		// Every Awake overwrites Instance, so the most recently woken manager becomes the
		// singleton.
		Instance = this; //Assign the first instance of this object to the singleton
		DontDestroyOnLoad(gameObject);
		
		// create 5 AudioSources to allow 5 sounds to be played at the same time
		for(int i = 0; i < _cNumAudioClips; i++)
		{
			GameObject audioSourceObject = new GameObject("Audio");
			audioSourceObject.AddComponent<AudioSource>();
			audioSourceObject.transform.parent = transform;
			_SFXSources.Add(audioSourceObject.audio);
			
			// create separate list for looping sources
			GameObject loopingAudioSourceObject = new GameObject("LoopingAudio");
			loopingAudioSourceObject.AddComponent<AudioSource>();
			loopingAudioSourceObject.transform.parent = transform;
			_SFXLoopingSources.Add(loopingAudioSourceObject.audio);
		}
		
		GameObject musicSourceObject = new GameObject("Music");
		_MusicSource = musicSourceObject.AddComponent<AudioSource>();
		musicSourceObject.transform.parent = transform;
		
		GameObject audioListenerObject = new GameObject("AudioListener");
		_mainAudioListener = audioListenerObject.AddComponent<AudioListener>();
		audioListenerObject.transform.parent = transform;
		
		// loop through all our sounds to add them to the sound lookup dictionary with their names as the key
		// this saves on matching them every time we play a sound
		for(int i = 0; i < allSFXClips.Length; i++)
		{
			// Clips are keyed by name, so a later clip with the same name replaces an earlier one.
			_sfxLookup[allSFXClips[i].name] = allSFXClips[i];
		}
		
		for(int i = 0; i < allMusic.Length; i++)
		{
			_musicLookup[allMusic[i].name] = allMusic[i];
		}
		
		// Set through the properties so the sources get the scaled value, for example music at 1.0
		// * 0.35.
		volumeSFX = 1.0f;
		volumeMusic = 1.0f;
	}
}
