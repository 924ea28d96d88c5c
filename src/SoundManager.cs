// PlaySoundCallBack function plays the clip asynchronusly, waits for the clip to finish and then invoke a callback function.
// RemoveAudioClipFromList function remove the audio clip from the cache list to make available resources to the app
// RemoveEveryClipFromTheAudioList function remove each and every audio clip from the cache list to make available resources to the app

using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Keeps one shared audio controller that loads clips from Resources under the "Audio/" prefix,
/// keeps an optional key-to-clip cache, and plays them on caller-supplied AudioSources. Play calls
/// register looped sources in tracking lists, and the SoundMute and MusicMute setters walk those
/// lists so a later mute change reaches sources that are already playing. Pause, Stop and Resume
/// find a tracked source by clip or clip name, while the "All" variants act on every AudioSource in
/// the scene. The coroutine methods (callbacks, repeat loops, fades) do nothing until a
/// MonoBehaviour runs them with StartCoroutine.
/// </summary>
public class SoundManager
{
    /// <summary>
    /// Created lazily on the first read of Instance; the constructor is private, so Instance is the
    /// only way to get an object.
    /// </summary>
    private static SoundManager gSoundManager;

    /// <summary>
    /// Prepended to every key before Resources.Load, so key "click" loads the asset at
    /// "Audio/click" inside a Resources folder.
    /// </summary>
    private const string Path = "Audio/";

    /// <summary>
    /// Cache of loaded clips by key, searched linearly with Find; both loaders check for an
    /// existing key first, so each key is stored at most once.
    /// </summary>
    List<KeyValuePair<string, AudioClip>>   SoundList;
    /// <summary>
    /// Looped sound sources that a SoundMute change must reach; a source is appended on every
    /// looped play, so it can appear more than once.
    /// </summary>
    List<AudioSource>   LoopedSoundSource;
    /// <summary>
    /// Music sources that a MusicMute change must reach; PlayMusic appends one on every call.
    /// </summary>
    List<AudioSource>   LoopedMusicSource;
    /// <summary>
    /// Union of looped sound and music sources, searched by Pause, Stop and Resume when they are
    /// given a clip or clip name.
    /// </summary>
    List<AudioSource>   AggrigatedAudioSource;
    /// <summary>
    /// Filled by PauseAllSound and emptied by ResumeAllSound, so only sources that were playing at
    /// the pause get restarted.
    /// </summary>
    List<AudioSource>   PausedSources;

    SoundManager()
    {
        SoundList               = new List<KeyValuePair<string, AudioClip>>();
        LoopedSoundSource       = new List<AudioSource>();
        LoopedMusicSource       = new List<AudioSource>();
        AggrigatedAudioSource   = new List<AudioSource>();
        PausedSources           = new List<AudioSource>();
    }

    public static SoundManager Instance
    {
        get
        {
            if (gSoundManager == null)
            {
                gSoundManager = new SoundManager();
            }

            return gSoundManager;
        }
    }

    bool _SoundMute;
    /// <summary>
    /// Setting this reapplies mute to tracked looped sounds at once; one-shot sounds read it only
    /// when they start.
    /// </summary>
    public bool SoundMute
    {
        get{ return _SoundMute; }
        set
        { 
            _SoundMute = value; 
            MuteUnMuteSound();
        }
    }

    bool _MusicMute;
    /// <summary>
    /// Setting this reapplies mute to every tracked music source at once.
    /// </summary>
    public bool MusicMute
    {
        get{ return _MusicMute; }
        set
        { 
            _MusicMute = value; 
            MuteUnMuteMusic();
        }
    }

    public void UpdateAudioSettings()
    {
        // The stored flags mean "on", so they are inverted; each assignment runs its setter and
        // thus a mute pass over the tracked sources.
        SoundMute = !GameManager.Instance.gameSessionHandler.userInfo.soundOn;
        MusicMute = !GameManager.Instance.gameSessionHandler.userInfo.musicOn;
    }

    /// <summary>
    /// Core sound player that every keyed overload ends in; a null source or clip means nothing
    /// plays and nothing is registered.
    /// </summary>
    public void PlaySound(AudioSource audioSource, AudioClip audioClip, bool isLoop = false, float volume = 1f , float delay = 0f)
    {
        if (audioSource != null && audioClip != null)
        {
            audioSource.clip = audioClip;

            if (isLoop)
            {
                LoopedSoundSource.Add(audioSource);
                AggrigatedAudioSource.Add(audioSource);
            }

            audioSource.loop = isLoop;
            audioSource.volume = volume;
            // When muted, a one-shot sound's volume is also forced to 0; a looped one keeps its
            // volume, since a later unmute restores only its mute flag.
            audioSource.mute = SoundMute;

            if(SoundMute && !isLoop)
            {
                audioSource.volume = 0f;
            }

            // Exact comparison: any nonzero delay, even a tiny one, goes through PlayDelayed.
            if (delay == 0f)
            {
                audioSource.Play();
            }
            else
            {
                audioSource.PlayDelayed(delay);
            }
        }
    }

    /// <summary>
    /// On a cache miss, cacheClip true loads synchronously and stores the clip, while false loads
    /// it uncached on every call; if the asset is missing, the null clip makes the core overload do
    /// nothing.
    /// </summary>
    public void PlaySound(AudioSource audioSource, string key, bool cacheClip = false, bool isLoop = false, float volume = 1f)
    {
		if (audioSource != null)
        {
            KeyValuePair<string, AudioClip> Data = SoundList.Find(pData => pData.Key == key);

            // A real cache entry never equals the default pair (null key, null value), so this
            // test means "key not cached".
            if(Data.Equals(default(KeyValuePair<string, AudioClip>)))
            {
                AudioClip LoadedClip;

                if(cacheClip)
                {
                    LoadAudioClipToListNow(key);
                    Data = SoundList.Find(pData => pData.Key == key);
                    LoadedClip = Data.Value;
                }
                else
                {
                    LoadedClip = Resources.Load<AudioClip>(Path + key);
                }

                PlaySound(audioSource, LoadedClip, isLoop, volume);
            }
            else
            {
                PlaySound(audioSource, Data.Value, isLoop, volume);
            }
        }
    }

    /// <summary>
    /// Same lookup as the overload above, plus a start delay; the null-source check happens only in
    /// the core overload.
    /// </summary>
    public void PlaySound(AudioSource audioSource, string key, bool cacheClip, float delay, bool isLoop = false, float volume = 1f)
    {
        KeyValuePair<string, AudioClip> Data = SoundList.Find(pData => pData.Key == key);

        if (Data.Equals(default(KeyValuePair<string, AudioClip>)))
        {
            AudioClip LoadedClip;

            if (cacheClip)
            {
                LoadAudioClipToListNow(key);
                Data = SoundList.Find(pData => pData.Key == key);
                LoadedClip = Data.Value;
            }
            else
            {
                LoadedClip = Resources.Load<AudioClip>(Path + key);
            }

            PlaySound(audioSource, LoadedClip, isLoop, volume, delay);
        }
        else
        {
            PlaySound(audioSource, Data.Value, isLoop, volume, delay);
        }
    }

    public void PlayMusic(AudioSource audioSource, string key, bool cacheClip = false, float volume = 1f)
    {
        if (audioSource)
        {
            KeyValuePair<string, AudioClip> Data = SoundList.Find(pData => pData.Key == key);

            // A null key is the same "not cached" test written differently.
            if (Data.Key == null)
            {
                AudioClip LoadedClip;

                if (cacheClip)
                {
                    LoadAudioClipToListNow(key);
                    Data = SoundList.Find(pData => pData.Key == key);
                    LoadedClip = Data.Value;
                }
                else
                {
                    LoadedClip = Resources.Load<AudioClip>(Path + key);
                }

                PlayMusic(audioSource, LoadedClip, volume);
            }
            else
            {
                PlayMusic(audioSource, Data.Value, volume);
            }
        }
    }

    /// <summary>
    /// Music always loops and takes its mute state from MusicMute; unlike sounds, its volume is not
    /// zeroed while muted.
    /// </summary>
    public void PlayMusic(AudioSource audioSource, AudioClip audioClip, float volume = 1f)
    {
        if (audioSource != null && audioClip != null)
        {
            audioSource.clip = audioClip;
            audioSource.loop = true;
            LoopedMusicSource.Add(audioSource);
            AggrigatedAudioSource.Add(audioSource);
            audioSource.volume = volume;

            audioSource.mute = _MusicMute;

            audioSource.Play();
        }
    }

    /// <summary>
    /// Coroutine that waits one clip length in scaled time and then runs the callback; with isLoop
    /// true the clip keeps looping after the callback. If the clip cannot be found, an error is
    /// logged and the callback never runs.
    /// </summary>
    public IEnumerator PlaySoundCallBack(AudioSource audioSource, string key, Action completionHandler, bool cacheClip = false, bool isLoop = false, float volume = 1f)
    {
        KeyValuePair<string, AudioClip> Data = SoundList.Find(pData => pData.Key == key);

        // With cacheClip the clip is loaded into SoundList first; without it, a cached clip is
        // still used if present, otherwise a fresh uncached load.
        if (cacheClip)
        {
            if (Data.Equals(default(KeyValuePair<string, AudioClip>)))
            {
                LoadAudioClipToListNow(key);
                Data = SoundList.Find(pData => pData.Key == key);
            }

            if (!Data.Equals(default(KeyValuePair<string, AudioClip>)))
            {
                audioSource.clip = Data.Value;
                audioSource.loop = isLoop;
                audioSource.volume = volume;
                audioSource.mute = _SoundMute;

                audioSource.Play();
                yield return new WaitForSeconds(Data.Value.length);

                if (completionHandler != null)
                {
                    completionHandler();
                }
            }
            else
            {
                Debug.LogErrorFormat("Can not play {0}. Clip not found", key );
            }
        }
        else
        {
            AudioClip clip;

            if (Data.Equals(default(KeyValuePair<string, AudioClip>)))
            {
                clip = Resources.Load<AudioClip>(Path + key);
            }
            else
            {
                clip = Data.Value;
            }

            if (clip != null)
            {
                audioSource.clip = clip;
                audioSource.loop = isLoop;
                audioSource.volume = volume;
                audioSource.mute = _SoundMute;

                audioSource.Play();
                yield return new WaitForSeconds(clip.length);

                if (completionHandler != null)
                {
                    completionHandler();
                }
            }
            else
            {
                Debug.LogErrorFormat("Can not play {0}. Clip not found", key );
            }
        }
    }

	/// <summary>
	/// Plays the clip loopCount + 1 times back to back (loopCount 2 gives 3 plays, since the loop
	/// runs for i = 0, 1, 2), then runs the optional callback.
	/// </summary>
	public IEnumerator PlaySoundInLoop(AudioSource audioSource, string key, int loopCount,bool cacheClip = false, Action completionHandler = null, float volume = 1f)
    {
        KeyValuePair<string, AudioClip> Data = SoundList.Find(pData => pData.Key == key);
        AudioClip clip = null;
        
        if (cacheClip)
        {
            if (Data.Equals(default(KeyValuePair<string, AudioClip>)))
            {
                LoadAudioClipToListNow(key);
                Data = SoundList.Find(pData => pData.Key == key);
            }

            clip = Data.Value;
        } 
        else if (Data.Equals(default(KeyValuePair<string, AudioClip>)) && clip == null)
        {
            clip = Resources.Load<AudioClip>(Path + key);
        }
        else
        {
            clip = Data.Value;
        }

        audioSource.clip = clip;
        audioSource.volume = volume;

        for (int i = 0; i <= loopCount; i++)
        {
            // Reapplied before each repetition, so a mute change made mid-sequence applies from
            // the next play.
            audioSource.mute = _SoundMute;
            audioSource.Play();
            yield return new WaitForSeconds(clip.length);
        } 

        if(completionHandler != null)
        {
            completionHandler();
        }
    }

    public void MuteUnMuteSound()
    {
        // Removes destroyed sources first (Unity's == null is true for them), so the loop only
        // touches live objects.
        LoopedSoundSource.RemoveAll(pSource => pSource == null);
        foreach (AudioSource mSource in LoopedSoundSource)
        {
            mSource.mute = _SoundMute;
        }
    }

    public void MuteUnMuteMusic()
    {
        LoopedMusicSource.RemoveAll(pSource => pSource == null);
        foreach (AudioSource mSource in LoopedMusicSource)
        {
            mSource.mute = _MusicMute;
        }
    }

    public void Pause(string clipName)
    {
        AggrigatedAudioSource.RemoveAll(pSource => pSource == null);
        // Find returns null when no tracked source has that clip name, and Pause(AudioSource) then
        // does nothing.
        Pause(AggrigatedAudioSource.Find(pdata => pdata.clip.name == clipName));
    }

    public void Pause(AudioClip clip)
    {
        AggrigatedAudioSource.RemoveAll(pSource => pSource == null);
        Pause(AggrigatedAudioSource.Find(pdata => pdata.clip == clip));
    }

    public void Pause(AudioSource source)
    {
        // Unity's bool conversion is false for both a null and a destroyed source.
        if(source)
        {
            source.Pause();
        }
    }

    /// <summary>
    /// Acts on every AudioSource in the scene, tracked or not, but records only the ones playing so
    /// idle ones are not started by ResumeAllSound.
    /// </summary>
    public void PauseAllSound()
    {
        AudioSource[] sources = GameObject.FindObjectsOfType<AudioSource>();
        foreach(AudioSource source in sources.ToList<AudioSource>())
        {
            if (source.isPlaying)
            {
                PausedSources.Add(source);
            }
            Pause(source);
        }
    }

    public void Stop(string clipName)
    {
        AggrigatedAudioSource.RemoveAll(pSource => pSource == null);
        Stop(AggrigatedAudioSource.Find(pdata => pdata.clip.name == clipName));
    }

    public void Stop(AudioClip clip)
    {
        AggrigatedAudioSource.RemoveAll(pSource => pSource == null);
        Stop(AggrigatedAudioSource.Find(pdata => pdata.clip == clip));
    }

    public void Stop(AudioSource source)
    {
        if(source)
        {
            source.Stop();
        }
    }

    /// <summary>
    /// Stops every AudioSource in the scene and leaves PausedSources as it is.
    /// </summary>
    public void StopAllSound()
    {
        AudioSource[] sources = GameObject.FindObjectsOfType<AudioSource>();
        foreach (AudioSource source in sources.ToList<AudioSource>())
        {
            Stop(source);
        }
    }

    public void Resume(string clipName)
    {
        AggrigatedAudioSource.RemoveAll(pSource => pSource == null);
        Resume(AggrigatedAudioSource.Find(pdata => pdata.clip.name == clipName));
    }

    public void Resume(AudioClip clip)
    {
        AggrigatedAudioSource.RemoveAll(pSource => pSource == null);
        Resume(AggrigatedAudioSource.Find(pdata => pdata.clip == clip));
    }

    public void Resume(AudioSource source)
    {
        if(source)
        {
            // Play continues a paused source from where it paused; on a stopped source it starts
            // the clip from the beginning.
            source.Play();
        }
    }

    /// <summary>
    /// Only recorded sources that still exist in the scene are resumed; the list is cleared
    /// afterwards either way.
    /// </summary>
    public void ResumeAllSound()
    {
        AudioSource[] sources = GameObject.FindObjectsOfType<AudioSource>();
        foreach (AudioSource source in sources.ToList<AudioSource>())
        {
            if (PausedSources.Contains(source))
            {
                Resume(source);
            }
        }
        PausedSources.Clear();
    }

    /// <summary>
    /// Asynchronous caching: the clip reaches SoundList only when the coroutine finishes, and
    /// nothing happens when GameManager.Instance is null.
    /// </summary>
    public void LoadAudioClipToList(string key)
    {
        if(GameManager.Instance != null)
        {
            GameManager.Instance.StartCoroutine(LoadAudioClipToListInCoroutine(key));
        }
    }

    /// <summary>
    /// Synchronous caching used by the play methods; empty or already cached keys are skipped. A
    /// clip without preloadAudioData gets its sample data loaded here so it can play at once.
    /// </summary>
    private void LoadAudioClipToListNow(string key)
    {
        if (!string.IsNullOrEmpty(key) && SoundList.FindIndex(pdata => pdata.Key == key) == -1)
        {
            AudioClip Clip = Resources.Load<AudioClip>(Path + key);
            if (Clip != null)
            {
                if (Clip.preloadAudioData == false)
                {
                    Clip.LoadAudioData();
                }
                SoundList.Add(new KeyValuePair<string, AudioClip>(key, Clip));
            }
            else
            {
                Debug.LogErrorFormat("File {0} not found in the resources.", key);
            }
        }
    }

    IEnumerator LoadAudioClipToListInCoroutine(string key)
    {
		if (!string.IsNullOrEmpty (key) && SoundList.FindIndex (pdata => pdata.Key == key) == -1) {
			ResourceRequest request = Resources.LoadAsync<AudioClip> (Path + key);
			yield return request;
			AudioClip Clip = request.asset as AudioClip;
			if (Clip != null)
            {
                if (Clip.preloadAudioData == false)
                {
                    Clip.LoadAudioData();
                }
					
				// Checked again because another load of the same key may have finished while this
				// one was waiting on the request.
				if (SoundList.FindIndex (pdata => pdata.Key == key) == -1)
				{
					SoundList.Add (new KeyValuePair<string, AudioClip> (key, Clip));
				}
			}
			else
            {
				Debug.LogErrorFormat ("File {0} not found in the resources.", key );
			}
		}
        yield return null;
    }

    /// <summary>
    /// Queues one asynchronous load per non-empty key; duplicates are filtered inside each load.
    /// </summary>
    public void LoadAudioClipToList(List<string> keyList)
    {
        foreach (string key in keyList)
        {
            if (!string.IsNullOrEmpty(key))
            {
                LoadAudioClipToList(key);
            }
        }
    }

    /// <summary>
    /// Array form of the batch loader, with the same skipping of empty keys.
    /// </summary>
    public void LoadAudioClipToList(string[] keyArray)
    {
        for (int index = 0; index < keyArray.Length; index++)
        {
            if (!string.IsNullOrEmpty(keyArray[index]))
            {
                LoadAudioClipToList(keyArray[index]);
            }
        }
    }
    /// <summary>
    /// Unloads the clip's sample data only when it was not preloaded, then drops the entry; a key
    /// that is not cached changes nothing.
    /// </summary>
    public void RemoveAudioClipFromList(string key)
    {
		if (!string.IsNullOrEmpty (key)) {
			int index = SoundList.FindIndex (pdata => pdata.Key == key);
			
			if (index != -1)
            {
				KeyValuePair<string,AudioClip> clipData  = SoundList[index];

                if (clipData.Value.preloadAudioData == false)
                {
				    SoundList[index].Value.UnloadAudioData();
                }
                
				SoundList.RemoveAt(index);
			}
		} else {
			Debug.LogErrorFormat("Clip %s not found in list", key);
		}
    }

    /// <summary>
    /// Removes each key in turn, with the single-key rules.
    /// </summary>
    public void RemoveAudioClipFromList(List<string> keyList)
    {
        foreach (string key in keyList)
        {   
            RemoveAudioClipFromList(key);
        }
    }

    /// <summary>
    /// Array form of the batch remover.
    /// </summary>
    public void RemoveAudioClipFromList(string[] keyArray)
    {
        for (int index = 0; index < keyArray.Length; index++)
        {
            RemoveAudioClipFromList(keyArray[index]);
        }
    }

    /// <summary>
    /// Releases sample data for every cached clip that was not preloaded, then empties the cache.
    /// </summary>
    public void RemoveEveryClipFromTheAudioList()
    {
        foreach(KeyValuePair<string,AudioClip> Data in SoundList)
        {
            if(!Data.Value.preloadAudioData)
            { 
                Data.Value.UnloadAudioData();
            }
        }

        SoundList.Clear();
    }

    /// <summary>
    /// Each frame moves the current volume toward 0 by the elapsed fraction; with time 1 and 0.1 s
    /// frames, volume goes 1 → 0.9 → 0.72 and so on, ending at exactly 0 once the fraction clamps
    /// to 1. With time 0 the first pass divides to infinity, which clamps to 1 and mutes at once.
    /// </summary>
    public IEnumerator FadeOutMusic(AudioSource source,float time)
    {
        float timeDelta = 0;
        // Waits one frame before the first step.
        yield return null;
        while (timeDelta <= time)
        {
            timeDelta += Time.deltaTime;
            source.volume = Mathf.Lerp(source.volume, 0f, Mathf.Clamp01(timeDelta / time));
            yield return null;
        }
    }

    /// <summary>
    /// Same stepping as the fade-out, but toward 1 whatever volume the source had before.
    /// </summary>
    public IEnumerator FadeInMusic(AudioSource source, float time)
    {
        float timeDelta = 0;
        yield return null;
        while (timeDelta <= time)
        {
            timeDelta += Time.deltaTime;
            source.volume = Mathf.Lerp(source.volume, 1f, Mathf.Clamp01(timeDelta / time));
            yield return null;
        }
    }

    /// <summary>
    /// Fades the source out over time, switches it to the keyed music clip uncached, then fades
    /// back in over the same time, taking at least twice time seconds.
    /// </summary>
    public IEnumerator FadeOutAndFadeIn(AudioSource source, string clip, float time)
    {
        float timeDelta = 0;
        yield return null;
        while (timeDelta <= time)
        {
            timeDelta += Time.deltaTime;
            source.volume = Mathf.Lerp(source.volume, 0f, Mathf.Clamp01(timeDelta / time));
            yield return null;
        }

        // The new clip starts at volume 0 on the given source, which both fades act on.
        PlayMusic(source,clip, false, 0f);

        // Restarted so the fade-in gets the full duration.
        timeDelta = 0;
        yield return null;
        while (timeDelta <= time)
        {
            timeDelta += Time.deltaTime;
            source.volume = Mathf.Lerp(source.volume, 1f, Mathf.Clamp01(timeDelta / time));
            yield return null;
        }
    }
}
