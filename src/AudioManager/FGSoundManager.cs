/*
 * Singleton sound player that finds AudioSources by child name under a scene object named Sounds
 * and plays them. Play and PlayOneShot throttle themselves with a global counter and a per-name
 * counter; each is raised on a successful play and lowered by a coroutine after the clip's length.
 * Music goes through PlayMusic, which remembers the current source and crossfades to a new one
 * over real time. Calls through instance need Awake to have run and the Sounds object to exist in
 * the scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class FGSoundManager : MonoBehaviour
{
    /// <summary>
    /// Number of plays currently counted across all names; compared with nbSimultaneousGlobal.
    /// </summary>
    private int globalCounter = 0;
    /// <summary>
    /// Per-name count of plays still within their clip length.
    /// </summary>
    private Dictionary<string, int> audioCounters = new Dictionary<string, int>();
    public int nbSimultaneousPerAudioSource = 5;
    public int nbSimultaneousGlobal = 10;

    private AudioSource currentAudioSourceMusic;
    private AudioSource[] allAudioSources;
    private static FGSoundManager _instance;
    public static FGSoundManager instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        // If there is an instance, and it's not me, delete myself.
        if (instance != null)
        {
            if (instance != this)
            {
                Destroy(this.gameObject);
            }

            return;
        }

        _instance = this;
        // DontDestroyOnLoad only applies to root objects, so a nested manager stays tied to its
        // scene.
        if (this.transform.root == this.transform)
        {
            DontDestroyOnLoad(this.gameObject);
        }
    }

    /// <summary>
    /// Clears only the per-name counts. Pending coroutines then skip their per-name decrement but
    /// still lower globalCounter.
    /// </summary>
    public void Reset()
    {
        audioCounters.Clear();
    }

    /// <summary>
    /// A name is refused only once its count exceeds nbSimultaneousPerAudioSource. With 5, a sixth
    /// play is still accepted because a count of 5 is not above 5, and the seventh is refused.
    /// Counters rise only after the lookup succeeds, so a missing sound takes no slot.
    /// </summary>
    public void Play(string audioSourceName)
    {
        if (globalCounter >= nbSimultaneousGlobal)
        {
            return;
        }

        int audioSubCounter = 0;
        if (audioCounters.TryGetValue(audioSourceName, out audioSubCounter))
        {
            if (audioSubCounter > nbSimultaneousPerAudioSource)
            {
                return;
            }
        }

        Transform t = GameObject.Find("Sounds").transform.Find(audioSourceName);
        if (t == null)
        {
            Debug.LogError("FGSoundManager Play - sound not exist in scene  : " + audioSourceName);
            return;
        }

        audioSubCounter++;
        globalCounter++;
        audioCounters[audioSourceName] = audioSubCounter;

        AudioSource source = t.GetComponent<AudioSource>();
        // Play restarts the same source, so the counters track calls rather than audible voices.
        source.Play();

        StartCoroutine(CoroutineWaitEndPlay(audioSourceName, source.clip));
    }

    public void PlayMusic(AudioClip clip)
    {
        // Looks up a child named after the clip, not the clip asset itself.
        PlayMusic(clip.name, 0f);
    }

    public void PlayMusic(AudioSource source)
    {
        PlayMusic(source, 0f, null);
    }

    public void PlayMusic(AudioSource audioSource, float fadeTime, CoroutineFadeEnd callback = null)
    {
        // The first music source starts at once, with no fade and no callback; every later one
        // crossfades from the current source.
        if (currentAudioSourceMusic == null)
        {
            audioSource.Play();
        }
        else
        {
            StartCoroutine(CoroutineFade(currentAudioSourceMusic, audioSource, fadeTime, callback));
        }
        currentAudioSourceMusic = audioSource;
    }

    public void PlayMusic(string audioSourceName)
    {
        PlayMusic(audioSourceName, 0f, null);
    }

    public delegate void CoroutineFadeEnd();
    public void PlayMusic(string audioSourceName, float fadeTime, CoroutineFadeEnd callback = null)
    {
        Transform t = GameObject.Find("Sounds").transform.Find(audioSourceName);
        if (t == null)
        {
            Debug.LogError("FGSoundManager Play - sound not exist in scene  : " + audioSourceName);
            return;
        }
        AudioSource audioSource = t.GetComponent<AudioSource>();

        PlayMusic(audioSource, fadeTime, callback);
    }

    IEnumerator CoroutineFade(AudioSource currentAudioSource, AudioSource nextAudioSource, float duration, CoroutineFadeEnd callback = null)
    {
        // Using real time keeps the fade running even when the time scale is zero.
        float startTime = Time.realtimeSinceStartup;
        float endTime = startTime + duration;

        if (!nextAudioSource.isPlaying)
        {
            nextAudioSource.Play();
        }

        float currentAudioStartVolume = currentAudioSource.volume;
        float nextAudioStartVolume = nextAudioSource.volume;
        float startMaxMusicVolume = nextAudioSource.volume;

        // A zero duration skips the loop and stops the old source at once. Otherwise the old
        // volume falls linearly: starting from 0.8 over 2 s, it reaches 0.4 at 1 s.
        while (Time.realtimeSinceStartup < endTime)
        {
            if (currentAudioSource != null && nextAudioSource != null)
            {
                float deltaPercent = (Time.realtimeSinceStartup - startTime) / duration;

                float currentAudioDeltaVolume = deltaPercent * currentAudioStartVolume;
                float nextAudioDeltaVolume = (deltaPercent) * (startMaxMusicVolume - nextAudioStartVolume);

                currentAudioSource.volume = Mathf.Clamp01(currentAudioStartVolume - currentAudioDeltaVolume);
                nextAudioSource.volume = Mathf.Clamp01(nextAudioDeltaVolume + nextAudioStartVolume);
            }

            yield return null;
        }

        // The old source is stopped and rewound unless it is the same as the new one, which would
        // otherwise silence the music just started.
        if (currentAudioSource != null && currentAudioSource != nextAudioSource)
        {
            currentAudioSource.volume = 0.0f;
            currentAudioSource.Stop();
            currentAudioSource.timeSamples = 0;
        }
        if (nextAudioSource != null)
        {
            nextAudioSource.volume = nextAudioStartVolume;
        }

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Stops playback without touching the counters; the pending coroutine still releases the slot
    /// later.
    /// </summary>
    public void Stop(string audioSourceName)
    {
        Transform t = GameObject.Find("Sounds").transform.Find(audioSourceName);
        if (t == null)
        {
            Debug.LogError("FGSoundManager Play - sound not exist in scene  : " + audioSourceName);
            return;
        }
        AudioSource source = t.GetComponent<AudioSource>();
        source.Stop();
    }

    public void PlayOneShot(string audioSourceName)
    {
        if (globalCounter >= nbSimultaneousGlobal)
        {
            return;
        }

        int audioSubCounter = 0;
        if (audioCounters.TryGetValue(audioSourceName, out audioSubCounter))
        {
            // One-shots allow at most two per name: counts 0 and 1 pass and 2 is refused.
            if (audioSubCounter > 1)
            {
                return;
            }
        }

        Transform t = GameObject.Find("Sounds").transform.Find(audioSourceName);
        if (t == null)
        {
            Debug.LogError("FGSoundManager Play - sound not exist in scene  : " + audioSourceName);
            return;
        }

        audioSubCounter++;
        globalCounter++;
        audioCounters[audioSourceName] = audioSubCounter;

        AudioSource source = t.GetComponent<AudioSource>();

        // PlayOneShot overlaps on the same source instead of restarting it.
        source.PlayOneShot(source.clip);
        StartCoroutine(CoroutineWaitEndPlay(audioSourceName, source.clip));
    }


    public void StopAll(string audioSourceName)
    {
        Transform t = GameObject.Find("Sounds").transform.Find(audioSourceName);
        if (t == null)
        {
            Debug.LogError("FGSoundManager Play - sound not exist in scene  : " + audioSourceName);
            return;
        }
        AudioSource source = t.GetComponent<AudioSource>();
        // Disabling and re-enabling the AudioSource stops everything it is playing, one-shots
        // included, while leaving it ready for later plays.
        source.enabled = false;
        source.enabled = true;
    }

    public void StopAllAudio()
    {

        // Covers every active AudioSource found, not only those under Sounds. The counters are
        // left for their coroutines to release.
        allAudioSources = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
        foreach (AudioSource aSource in allAudioSources)
        {
            aSource.enabled = false;
            aSource.enabled = true;
        }
    }

    IEnumerator CoroutineWaitEndPlay(string audioSourceName, AudioClip clip)
    {
        // WaitForSeconds uses scaled time, so slots are held longer in slow motion and are not
        // released while the game is paused.
        yield return new WaitForSeconds(clip.length);
        if (audioCounters.ContainsKey(audioSourceName))
        {
            audioCounters[audioSourceName]--;
        }
        globalCounter--;
    }
}
