/*
 * Plays a sound at this object's position when a collider enters its trigger, or when Play is
 * called directly, optionally only for objects with a PlayerController in their parents, limited
 * by a cooldown and optionally only once.
 */
using DefaultNamespace.Player;
using UnityEngine;

namespace DefaultNamespace.Audio
{
    [RequireComponent(typeof(Collider))]
    public sealed class AudioTrigger : MonoBehaviour
    {
        [SerializeField] private AudioCue _cue = AudioCue.BearRoar;
        [SerializeField] private AudioClip _customClip;
        [SerializeField] private bool _onlyPlayer = true;
        [SerializeField, Min(0f)] private float _cooldown = 1f;
        [SerializeField] private bool _playOnce;

        private float _nextPlayAt;
        private bool _played;

        /// <summary>
        /// Runs when the component is added or reset in the editor, so the required collider starts
        /// as a trigger.
        /// </summary>
        private void Reset()
        {
            GetComponent<Collider>().isTrigger = true;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (_onlyPlayer && other.GetComponentInParent<PlayerController>() == null)
            {
                return;
            }

            Play();
        }

        public void Play()
        {
            // Since && binds tighter than ||, a play-once trigger stays silent after its first
            // play; otherwise, with a cooldown of 1 played at time 5, calls are ignored until time
            // 6.
            if (_playOnce && _played || Time.time < _nextPlayAt)
            {
                return;
            }

            // A custom clip, when set, takes precedence over the cue.
            if (_customClip != null)
            {
                AudioManager.Instance.PlayAt(_customClip, transform.position);
            }
            else
            {
                AudioManager.Instance.PlayAt(_cue, transform.position);
            }

            _played = true;
            _nextPlayAt = Time.time + _cooldown;
        }
    }
}
