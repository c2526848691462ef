/*
 * Keeps one audio manager alive across scenes: it is created before the first scene loads, loads
 * clips from Resources into per-cue lists in Awake, and loops forest ambience only in scenes named
 * "Game" or "Level1". Non-positional effects share one 2D source through PlayOneShot. PlayAt
 * instead spawns a temporary 3D source object that destroys itself after its clip ends. Both
 * volumes are read from PlayerPrefs at startup and saved whenever changed. A duplicate instance
 * destroys itself in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DefaultNamespace.Audio
{
    public sealed class AudioManager : MonoBehaviour
    {
        private const string BackgroundVolumeKey = "BackgroundVolume";
        private const string EffectsVolumeKey = "EffectsVolume";
        /// <summary>
        /// Cleared in OnDestroy, so the next access to Instance builds a fresh manager.
        /// </summary>
        private static AudioManager _instance;

        /// <summary>
        /// Serialized defaults, used only when PlayerPrefs holds no saved value.
        /// </summary>
        [SerializeField, Range(0f, 1f)] private float _backgroundVolume = .3f;
        [SerializeField, Range(0f, 1f)] private float _effectsVolume = .8f;

        private readonly Dictionary<AudioCue, AudioClip[]> _clips = new();
        private AudioSource _backgroundSource;
        private AudioSource _effectsSource;
        private AudioClip _forestAmbience;
        private AudioClip _dialogueBlip;

        public float BackgroundVolume => _backgroundVolume;
        public float EffectsVolume => _effectsVolume;

        public static AudioManager Instance
        {
            get
            {
                // AddComponent runs Awake at once, which also assigns _instance and sets up both
                // sources before this getter returns.
                if (_instance == null)
                {
                    _instance = new GameObject("Audio Manager").AddComponent<AudioManager>();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Touching Instance before the first scene loads creates the manager, so its sceneLoaded
        /// handler is in place when that scene arrives.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void Initialize() => _ = Instance;

        private void Awake()
        {
            // A second manager, such as one placed in a scene, removes itself and returns before
            // subscribing, so the existing instance keeps its state.
            if (_instance != null && _instance != this)
            {
                Destroy(gameObject);
                return;
            }

            _instance = this;
            DontDestroyOnLoad(gameObject);
            _backgroundVolume = PlayerPrefs.GetFloat(BackgroundVolumeKey, _backgroundVolume);
            _effectsVolume = PlayerPrefs.GetFloat(EffectsVolumeKey, _effectsVolume);

            _backgroundSource = gameObject.AddComponent<AudioSource>();
            _backgroundSource.playOnAwake = false;
            _backgroundSource.loop = true;
            // A spatial blend of 0 makes the source fully 2D, heard the same from any position.
            _backgroundSource.spatialBlend = 0f;

            _effectsSource = gameObject.AddComponent<AudioSource>();
            _effectsSource.playOnAwake = false;
            _effectsSource.spatialBlend = 0f;

            _forestAmbience = Resources.Load<AudioClip>("Audio/ForestAmbience");
            _dialogueBlip = CreateDialogueBlip();

            Add(AudioCue.PlayerSwing, "PlayerSwing");
            Add(AudioCue.PlayerHit, "Impact1", "Impact2");
            Add(AudioCue.PlayerHurt, "PlayerHurt");
            Add(AudioCue.Dash, "Dash");
            Add(AudioCue.BearRoar, "BearRoar");
            Add(AudioCue.BearSwing, "BearSwing");
            Add(AudioCue.BearHurt, "BearHurt");
            Add(AudioCue.BearDeath, "BearDeath");

            SceneManager.sceneLoaded += OnSceneLoaded;
            UpdateBackground(SceneManager.GetActiveScene());
        }

        private void OnDestroy()
        {
            // A duplicate destroyed in Awake never subscribed and must not clear the live
            // instance.
            if (_instance != this) return;
            SceneManager.sceneLoaded -= OnSceneLoaded;
            _instance = null;
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            UpdateBackground(scene);
        }

        private void UpdateBackground(Scene scene)
        {
            // Any other scene name stops the ambience. If the ambience clip failed to load,
            // PlayBackground returns early and nothing changes.
            if (scene.name == "Game" || scene.name == "Level1")
            {
                PlayBackground(_forestAmbience);
            }
            else
            {
                StopBackground();
            }
        }

        public void PlayBackground(AudioClip clip)
        {
            // Moving between "Game" and "Level1" hits this check, so the ambience loop continues
            // instead of restarting.
            if (clip == null || (_backgroundSource.clip == clip && _backgroundSource.isPlaying)) return;
            _backgroundSource.clip = clip;
            _backgroundSource.volume = _backgroundVolume;
            _backgroundSource.Play();
        }

        public void StopBackground()
        {
            _backgroundSource.Stop();
        }

        public void SetBackgroundVolume(float volume)
        {
            _backgroundVolume = Mathf.Clamp01(volume);
            // The new value is applied at once to the looping source, unlike the effects volume.
            _backgroundSource.volume = _backgroundVolume;
            PlayerPrefs.SetFloat(BackgroundVolumeKey, _backgroundVolume);
            PlayerPrefs.Save();
        }

        public void SetEffectsVolume(float volume)
        {
            // Stored only and read at each play, so sounds already playing keep their old volume.
            _effectsVolume = Mathf.Clamp01(volume);
            PlayerPrefs.SetFloat(EffectsVolumeKey, _effectsVolume);
            PlayerPrefs.Save();
        }

        public void Play2D(AudioCue cue) => Play2D(cue, 1f);

        public void PlayDialogueBlip()
        {
            // The blip plays at 35% of the effects volume, for example 0.28 when effects are 0.8.
            if (_dialogueBlip != null) _effectsSource.PlayOneShot(_dialogueBlip, _effectsVolume * .35f);
        }

        private static AudioClip CreateDialogueBlip()
        {
            const int sampleRate = 22050;
            // 2205 mono samples at 22050 Hz give a 0.1-second clip.
            var clip = AudioClip.Create("Dialogue Signal", 2205, 1, sampleRate, false);
            var data = new float[2205];
            var phase = 0f;
            for (var i = 0; i < 2205; i++)
            {
                var t = i / 2205f;
                // Pitch slides linearly from 420 Hz to 260 Hz while the amplitude fades from 0.15
                // to 0; at the middle sample (t ≈ 0.5) that is about 340 Hz at 0.075.
                var frequency = Mathf.Lerp(420f, 260f, t);
                // The phase advances by each sample's own frequency, so the heard pitch follows it.
                phase += frequency * 2f * Mathf.PI / sampleRate;
                data[i] = Mathf.Sin(phase) * (1f - t) * .15f;
            }

            clip.SetData(data, 0);
            return clip;
        }

        public void Play2D(AudioCue cue, float volumeScale)
        {
            var clip = Choose(cue);
            // The scale is clamped to 0..1, so it can only lower the volume: 0.5 with effects at
            // 0.8 plays at 0.4.
            if (clip != null) _effectsSource.PlayOneShot(clip, _effectsVolume * Mathf.Clamp01(volumeScale));
        }

        /// <summary>
        /// A cue with no loaded clips makes Choose return null, and the overload below then plays
        /// nothing.
        /// </summary>
        public void PlayAt(AudioCue cue, Vector3 position) => PlayAt(Choose(cue), position);

        public void PlayAt(AudioClip clip, Vector3 position)
        {
            if (clip == null) return;

            var go = new GameObject("Sound " + clip.name) { transform = { position = position } };
            var source = go.AddComponent<AudioSource>();
            source.playOnAwake = false;
            // The sound is fully 3D and fades logarithmically between 2 and 30 units from the
            // listener.
            source.spatialBlend = 1f;
            source.minDistance = 2f;
            source.maxDistance = 30f;
            source.rolloffMode = AudioRolloffMode.Logarithmic;
            source.volume = _effectsVolume;
            // A random pitch of ±6% keeps repeated sounds from sounding identical.
            source.pitch = Random.Range(.94f, 1.06f);
            source.clip = clip;
            source.Play();
            // Pitch changes playback length: a 1.2 s clip at pitch 1.06 lasts about 1.13 s, so the
            // object is removed after about 1.23 s.
            Destroy(go, clip.length / source.pitch + .1f);
        }

        private void Add(AudioCue cue, params string[] names)
        {
            var list = new List<AudioClip>(names.Length);
            foreach (var name in names)
            {
                var clip = Resources.Load<AudioClip>("Audio/" + name);
                // Missing clips are skipped, so a cue can end up with an empty array.
                if (clip != null) list.Add(clip); else Debug.LogWarning("Audio clip not found: " + name, this);
            }

            // Calling Add again for the same cue replaces its clip list.
            _clips[cue] = list.ToArray();
        }

        private AudioClip Choose(AudioCue cue)
        {
            // With the int overload of Random.Range the upper bound is exclusive, so the index
            // falls between 0 and Length-1.
            return _clips.TryGetValue(cue, out var list) && list.Length > 0 ? list[Random.Range(0, list.Length)] : null;
        }
    }
}
