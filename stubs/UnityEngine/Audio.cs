// Stand-in for UnityEngine (Unity's engine API): plain AudioSource, AudioClip, Animator and TouchScreenKeyboard that keep their state.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }
        public int frequency { get; private set; } = 44100;

        /// <summary>
        /// Channels and stream are ignored here, while Unity's clip keeps its channel count.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, frequency = frequency, length = (float)lengthSamples / frequency };
    }

    // Plays nothing; isPlaying is true after Play until Stop or until the clip's length has passed in game time.
    public class AudioSource : Behaviour
    {
        double endTime = -1;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying => endTime >= 0 && (loop || Time.timeValue < endTime);
        public float time => isPlaying && clip != null ? (float)(Time.timeValue - (endTime - clip.length)) : 0f;
        public int timeSamples
        {
            get => clip == null ? 0 : (int)(time * clip.frequency);
            set { if (clip != null && isPlaying) endTime = Time.timeValue + clip.length - (double)value / clip.frequency; }
        }
        public void Play() { endTime = Time.timeValue + (clip != null ? clip.length : 0); }
        public void Stop() { endTime = -1; }
        public void PlayOneShot(AudioClip oneShot) => PlayOneShot(oneShot, 1f);
        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            if (oneShot != null && !loop) endTime = System.Math.Max(endTime, Time.timeValue + oneShot.length);
        }
        void OnDisable() => Stop();
    }

    // Keeps its parameters.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && (bool)v;
        /// <summary>
        /// The trigger stays set here because nothing consumes it. Unity's Animator resets a
        /// trigger once a transition uses it.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = true;
    }

    public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7 }

    // No on-screen keyboard here: it holds the text until someone marks it done.
    public class TouchScreenKeyboard
    {
        public string text { get; set; }
        public bool done { get; set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline,
            bool secure, bool alert, string textPlaceholder)
            => new TouchScreenKeyboard { text = text };
    }
}
