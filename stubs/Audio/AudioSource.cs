// Stand-in for Unity (not the engine): AudioSource, AudioListener and AudioRolloffMode; sounds are printed, not heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic }

    public class AudioListener : Behaviour
    {
        public static bool pause;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public float pitch = 1f;
        public bool playOnAwake = true;
        public float spatialBlend;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;

        // Sounds started and the seconds each has left; the clip of Play() is marked main.
        sealed class Sound { internal AudioClip clip; internal float left; internal bool main; }
        [System.NonSerialized] List<Sound> sounds;
        List<Sound> Sounds => sounds ??= new List<Sound>();

        public bool isPlaying => Sounds.Count > 0;

        // Stand-in extra for the host's `show`: names of the clips playing.
        public string[] PlayingClips => Sounds.ConvertAll(sound => sound.clip.name).ToArray();

        void OnEnable() { if (playOnAwake && clip != null) Play(); }

        public void Play()
        {
            if (clip == null) return;
            Sounds.RemoveAll(sound => sound.main);
            Begin(clip, true);
        }

        public void Stop() => Sounds.Clear();

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null) Begin(clip, false);
        }

        void Begin(AudioClip started, bool main)
        {
            Sounds.Add(new Sound { clip = started, left = started.length, main = main });
            Debug.Log("sound: " + started.name);
        }

        // Playback follows unscaled time at the pitch's rate; a looping Play() lasts until Stop.
        void Update()
        {
            if (AudioListener.pause || sounds == null) return;
            float step = Time.unscaledDeltaTime * Mathf.Abs(pitch);
            foreach (var sound in sounds) sound.left -= step;
            sounds.RemoveAll(sound => sound.left <= 0f && !(sound.main && loop));
        }
    }
}
