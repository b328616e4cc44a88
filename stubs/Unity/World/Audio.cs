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

    // Play keeps isPlaying true until Stop or Pause; PlayOneShot records the clip in StubPlayed.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool loop;
        bool playing;

        public List<AudioClip> StubPlayed { get; } = new List<AudioClip>();
        public bool isPlaying { get { return playing; } }

        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        public void Pause() { playing = false; }
        public void PlayOneShot(AudioClip clip) { StubPlayed.Add(clip); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { StubPlayed.Add(clip); }
    }

    // Parameters are kept by name; Play/Stop keep the state name being played (StubState, null when stopped).
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public string StubState;

        public void SetBool(string name, bool value) { Values[name] = value; }
        public bool GetBool(string name) { return Values.TryGetValue(name, out object v) && v is bool b && b; }
        public void SetTrigger(string name) { Values[name] = true; }
        public void SetFloat(string name, float value) { Values[name] = value; }
        public void SetInteger(string name, int value) { Values[name] = value; }
        public void Play(string stateName) { StubState = stateName; }
        public void Stop() { StubState = null; }
    }
}
