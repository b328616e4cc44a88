// Stand-in for the Unity engine (UnityEngine): AudioSource, AudioClip, Animator (state only, nothing is heard or animated). Not Unity's code; written from what the game calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name };
        }
    }

    // Play keeps isPlaying true until Stop; PlayOneShot records the clip in StubPlayed.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        bool playing;

        public List<AudioClip> StubPlayed { get; } = new List<AudioClip>();
        public bool isPlaying { get { return playing; } }

        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        public void PlayOneShot(AudioClip clip, float volumeScale) { StubPlayed.Add(clip); }
    }

    // Nothing is animated: the calls keep their state (parameters by name; StubStopped after Stop).
    public class Animator : Behaviour
    {
        public Dictionary<string, bool> StubBools = new Dictionary<string, bool>();
        public bool StubStopped;

        public void SetBool(string name, bool value) { StubBools[name] = value; }
        public void Stop() { StubStopped = true; }
    }
}
