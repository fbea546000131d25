/*
 * Loads every clip from four resource folders when the object wakes, indexes them by name, and
 * serves them by name or at random from one group, returning null while game data says sound is
 * muted. Music plays on demand through the AudioSource on the same object, silenced while the
 * device plays its own music. Audio focus is requested on wake and released on pause or on a loss
 * message.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class sbSoundManager : SingletonMonoBehaviour<sbSoundManager> {

	public enum SoundGroup
	{
		DEFAULT_GROUP = 0,
		SPLASH,
		SPLAT,
		BOSS_HIT
	}

	/// <summary>
	/// Holds clips from all four groups under one key space, so clip names must be unique across
	/// the folders; Dictionary.Add throws on a duplicate and Awake stops partway.
	/// </summary>
	Dictionary<string, AudioClip> audioClips = new Dictionary<string, AudioClip>();

	AudioClip[] defaultSounds;
	AudioClip[] splashSounds;
	AudioClip[] splatSounds;
	AudioClip[] bossHitSounds;

	private AudioSource _musicSource = null;

	protected void Awake() {
		_musicSource = GetComponent<AudioSource>();

		defaultSounds = Resources.LoadAll<AudioClip>("Audio/default");
		splashSounds = Resources.LoadAll<AudioClip>("Audio/splash");
		splatSounds = Resources.LoadAll<AudioClip>("Audio/splat");
		bossHitSounds = Resources.LoadAll<AudioClip>("Audio/bossHit");

		addSoundToDictionnary (defaultSounds);
		addSoundToDictionnary (splashSounds);
		addSoundToDictionnary (splatSounds);
		addSoundToDictionnary (bossHitSounds);

		// register callback for device music pausing/resuming
		NativeBridge.RegisterDeviceMusicEventCallback(name, "OnMusicNotification");
		NativeBridge.SetAudioFocus(true);
	}
	
	void addSoundToDictionnary(UnityEngine.Object[] soundList) {
		for (int i = 0; i < soundList.Length; i++) {
			AudioClip tmpSound = soundList[i] as AudioClip;
			audioClips.Add(tmpSound.name, tmpSound);
		}
	}
	
	/// <summary>
	/// Returns null both while muted and for an unknown name; only the unknown name logs a warning.
	/// </summary>
	public AudioClip GetAudioClip(string clipName) {
		if (!sbGameData.Instance.isSoundMuted) {
			if (audioClips.ContainsKey(clipName)) {
				return audioClips[clipName];
			} else {
				Debug.LogWarning("Didn't found a AudioClip named: " + clipName);
			}
		}
		return null;
	}

	/// <summary>
	/// Random.Range with int arguments excludes the upper bound, so three splash clips give index
	/// 0, 1 or 2; each folder must hold at least one clip, since Range(0, 0) returns 0 and indexing
	/// an empty array throws.
	/// </summary>
	public AudioClip GetRandomAudioClipFromGroup(SoundGroup groupTag) {
		AudioClip toReturn = null;
		if (!sbGameData.Instance.isSoundMuted) {
			switch (groupTag) {
			case SoundGroup.DEFAULT_GROUP:
				toReturn = defaultSounds[UnityEngine.Random.Range(0, defaultSounds.Length)];
				break;
			case SoundGroup.SPLASH:
				toReturn = splashSounds[UnityEngine.Random.Range(0, splashSounds.Length)];
				break;
			case SoundGroup.SPLAT:
				toReturn = splatSounds[UnityEngine.Random.Range(0, splatSounds.Length)];
				break;
			case SoundGroup.BOSS_HIT:
				toReturn = bossHitSounds[UnityEngine.Random.Range(0, bossHitSounds.Length)];
				break;
			}
		}
		return toReturn;
	}

	public void PlayMusic(string musicName, bool loop=true)
	{
		AudioClip clip = Resources.Load<AudioClip>( "Audio/Music/" + musicName );
		// Requesting the clip that is already assigned does not restart it, and its loop setting
		// is then left unchanged.
		if ( _musicSource.clip != clip )
		{
			_musicSource.clip = clip;
			_musicSource.Play();
			_musicSource.loop = loop;
		}

		// check if device is already playing music
		_musicSource.volume = NativeBridge.IsDeviceMusicPlaying() ? 0 : 1;
	}

	public void StopMusic()
	{
		_musicSource.Stop();
		_musicSource.clip = null;
	}

	public void SetMusicVolume(float volume)
	{
		_musicSource.volume = volume;
	}

	public void SetMusicMuting(bool isMuted) {
		_musicSource.mute = isMuted;
	}

	// pause/resume
	private void OnApplicationPause(bool pauseStatus) {
		// set whether application requires audio or not
		NativeBridge.SetAudioFocus(!pauseStatus);
	}

	/// <summary>
	/// Handles the messages sent to the method registered in Awake; only pause, resume and loss
	/// act, and any other message is ignored.
	/// </summary>
	private void OnMusicNotification(string message) {
		if (message == "pause") {
			// pause game music
			_musicSource.volume = 0;
		} else if (message == "resume") {
			// resume game music
			_musicSource.volume = 1;
		} else if (message == "loss") {
			// device took the audio focus so application shouldn't require audio
			NativeBridge.SetAudioFocus(false);
		}
	}
}
