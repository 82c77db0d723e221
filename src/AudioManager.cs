/*
 * Plays the game's music and sound effects through one shared component and keeps the master sound
 * on/off setting in PlayerPrefs. Awake sets AudioListener.volume from that setting, then adds one
 * looping music source and one AudioSource per effect clip, stored in a dictionary keyed by the
 * clip. Play, PlayMusic and StopMusic use those sources, and the music fades run as HOTween
 * tweens. ToggleSound flips the stored setting and tweens TempMasterVolumeFade, copying it into
 * AudioListener.volume on each update. Awake must run before any call, because the sources are
 * created there.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;

public class AudioManager : MonoBehaviour
{
	public static readonly string AudioOnOffSettingKey = "AudioOnOff";
	
	public static AudioManager Instance;
	public AudioClip MenuMusic;
	public AudioClip ButtonClick;
	public AudioClip Select1;
	public AudioClip Select2;
	public AudioClip Select3;
	public AudioClip Select4;
	public AudioClip Select5;
	public AudioClip Select6;
	public AudioClip Select7;
	
	public float MusicVolume = .75f;
	public float ClickVolume = .75f;
	public float SelectVolume = .75f;
	public float MusicFadeTime;
	public float AudioDisableFadeTime;
	
	protected AudioSource musicSource;
	
	protected Dictionary<AudioClip, AudioSource> clipsToSources;
	
	void Awake()
	{
		Instance = this;
		
		if (PlayerPrefs.HasKey(AudioOnOffSettingKey))
		{
			// The stored value is 0 or 1, so sound starts fully muted or at full volume.
			AudioListener.volume = PlayerPrefs.GetInt(AudioOnOffSettingKey, 1);
		}
		else
		{
			AudioListener.volume = 1;
			// A first run stores "on", so SoundEnabled and ToggleSound read a real key from then
			// on.
			PlayerPrefs.SetInt(AudioOnOffSettingKey, 1);
		}
		
		musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.playOnAwake = false;
		musicSource.loop = true;
		musicSource.priority = 0;
		
		clipsToSources = new Dictionary<AudioClip, AudioSource>();
		
		// Dictionary.Add throws on a null or repeated key, so each effect field must hold its own
		// assigned clip.
		AddAudioClip(ButtonClick, ClickVolume);
		AddAudioClip(Select1, SelectVolume);
		AddAudioClip(Select2, SelectVolume);
		AddAudioClip(Select3, SelectVolume);
		AddAudioClip(Select4, SelectVolume);
		AddAudioClip(Select5, SelectVolume);
		AddAudioClip(Select6, SelectVolume);
		AddAudioClip(Select7, SelectVolume);
	}

	protected void AddAudioClip(AudioClip clip, float volume)
	{
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.playOnAwake = false;
		source.clip = clip;
		source.volume = volume;
		clipsToSources.Add(clip, source);
	}
	
	/// <summary>
	/// Looks up the source built for this clip in Awake; a clip that was never registered throws
	/// KeyNotFoundException.
	/// </summary>
	public void Play(AudioClip clip)
	{
		clipsToSources[clip].PlayOneShot(clip);
	}
	
	public void PlayMusic(AudioClip clip)
	{
		// Finishing any running fade-out first lets its OnComplete Stop run now, not after the new
		// clip has started.
		HOTween.Complete(musicSource);
		musicSource.volume = MusicVolume;
		// The same clip that is already playing keeps going without a restart.
		if (musicSource.clip != clip || !musicSource.isPlaying)
		{
			musicSource.Stop();
			musicSource.clip = clip;
			musicSource.Play();
		}
	}
	
	public void StopMusic()
	{
		var parms = new TweenParms()
			.Prop("volume", new PlugFloat(0))
			.Ease(EaseType.Linear)
			.OnComplete(() => musicSource.Stop());
		
		// Fades the volume linearly to 0 over MusicFadeTime and only then stops the source.
		HOTween.To(musicSource, MusicFadeTime, parms);
	}
	
	public bool ToggleSound()
	{
		// Kills any fade still running on this object so two master-volume tweens don't fight.
		HOTween.Kill(this);
		
		var newValue = SoundEnabled() ? 0 : 1;
		
		PlayerPrefs.SetInt(AudioOnOffSettingKey, newValue);
		
		TempMasterVolumeFade = AudioListener.volume;
		HOTween.To(this, 
			AudioDisableFadeTime, 
			new TweenParms().Prop("TempMasterVolumeFade", (float)newValue).Ease(EaseType.Linear).OnUpdate(() => {
				AudioListener.volume = TempMasterVolumeFade;
			}));
		
		// Returns the new state: true means sound is now on.
		return newValue == 1;
	}
	
	public bool SoundEnabled()
	{
		return PlayerPrefs.GetInt(AudioOnOffSettingKey, 1) == 1;
	}
	
	// Used by the HOTween, used when togging the audio on or off to fade the master volume in and out
	public float TempMasterVolumeFade = 0;
}
