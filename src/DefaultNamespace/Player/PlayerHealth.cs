/*
 * Holds the player's health, starting full, and changes it through damage, instant kills and
 * healing. Every change raises HealthChanged with current and maximum values; reaching zero raises
 * the C# Died event and then the inspector onDeath event. Damage is ignored while the
 * PlayerController on the same object is dashing. Awake adds a PlayerDeathPresenter if none is
 * present.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using DefaultNamespace.Audio;

namespace DefaultNamespace.Player
{
    /// <summary>
    /// Player health with damage, death, and healing mechanics.
    /// </summary>
    public sealed class PlayerHealth : MonoBehaviour, IDamageable
    {
        [SerializeField, Min(1f)] private float maxHealth = 100f;
        [SerializeField] private UnityEvent onDeath;

        public event Action<float, float> HealthChanged;
        public event Action Died;

        public float MaxHealth => maxHealth;
        public float CurrentHealth { get; private set; }
        public bool IsAlive => CurrentHealth > 0f;
        private PlayerController controller;

        private void Awake()
        {
            CurrentHealth = maxHealth;
            controller = GetComponent<PlayerController>();
            if (GetComponent<PlayerDeathPresenter>() == null) gameObject.AddComponent<PlayerDeathPresenter>();
        }

        /// <summary>
        /// Applies damage to player. Damage is ignored during dash invulnerability.
        /// </summary>
        public void TakeDamage(float amount)
        {
            // Damage is skipped when already dead, for zero or negative amounts, and while
            // dashing.
            if (!IsAlive || amount <= 0f || (controller != null && controller.IsDashing)) return;

            // Floors at zero: 10 health taking 25 damage ends at 0 and triggers death.
            CurrentHealth = Mathf.Max(0f, CurrentHealth - amount);
            AudioManager.Instance.PlayAt(AudioCue.PlayerHurt, transform.position);
            HealthChanged?.Invoke(CurrentHealth, maxHealth);

            if (!IsAlive)
            {
                Died?.Invoke();
                onDeath?.Invoke();
            }
        }

        /// <summary>
        /// Instantly kills player (for hazards).
        /// </summary>
        public void Kill()
        {
            // Unlike TakeDamage, this ignores dash state and plays no hurt sound.
            if (!IsAlive) return;
            CurrentHealth = 0f;
            HealthChanged?.Invoke(CurrentHealth, maxHealth);
            Died?.Invoke();
            onDeath?.Invoke();
        }

        /// <summary>
        /// Restores health up to maximum.
        /// </summary>
        public void Heal(float amount)
        {
            // Healing never revives a dead player.
            if (!IsAlive || amount <= 0f) return;

            // Capped at maximum: 90 healed by 25 becomes 100.
            CurrentHealth = Mathf.Min(maxHealth, CurrentHealth + amount);
            HealthChanged?.Invoke(CurrentHealth, maxHealth);
        }
    }
}
