/*
 * Tracks stamina, which regenerates only after a delay following the last spend. It also exposes
 * fixed combat costs and damage, and passes health values through from the required PlayerHealth.
 * StaminaChanged fires on every spend and on every frame of regeneration.
 */
using System;
using UnityEngine;

namespace DefaultNamespace.Player
{
    [RequireComponent(typeof(PlayerHealth))]
    public sealed class PlayerStats : MonoBehaviour
    {
        [Header("Stamina")]
        [SerializeField, Min(1f)] private float _maxStamina = 100f;
        [SerializeField, Min(0f)] private float _staminaRegenPerSecond = 20f;
        /// <summary>
        /// Seconds after each successful spend before regeneration resumes.
        /// </summary>
        [SerializeField, Min(0f)] private float _regenDelay = 0.75f;
        [SerializeField, Min(0f)] private float _dashCost = 25f;
        [SerializeField, Min(0f)] private float _attackCost = 15f;

        [Header("Combat")]
        [SerializeField, Min(0f)] private float _attackDamage = 20f;

        private PlayerHealth _health;
        private float _regenAt;

        public event Action<float, float> StaminaChanged;
        public float CurrentStamina { get; private set; }
        public float MaxStamina => _maxStamina;
        public float DashCost => _dashCost;
        public float AttackCost => _attackCost;
        public float AttackDamage => _attackDamage;
        /// <summary>
        /// Relies on _health set in Awake; RequireComponent ensures it exists.
        /// </summary>
        public float CurrentHealth => _health.CurrentHealth;
        public float MaxHealth => _health.MaxHealth;
        public bool IsAlive => _health.IsAlive;

        private void Awake()
        {
            _health = GetComponent<PlayerHealth>();
            CurrentStamina = _maxStamina;
        }

        private void Update()
        {
            // No regeneration while dead, during the delay, or when full.
            if (!IsAlive || Time.time < _regenAt || CurrentStamina >= _maxStamina) return;

            // At 20 per second and a 0.02s frame, stamina rises by 0.4, capped at the maximum.
            CurrentStamina = Mathf.Min(_maxStamina, CurrentStamina + _staminaRegenPerSecond * Time.deltaTime);
            StaminaChanged?.Invoke(CurrentStamina, _maxStamina);
        }

        public bool TrySpendStamina(float amount)
        {
            // No partial spends: with 20 left, a cost of 25 fails and changes nothing.
            if (!IsAlive || amount < 0f || CurrentStamina < amount) return false;

            CurrentStamina -= amount;
            // Each spend pushes the regeneration start back, even for a zero amount.
            _regenAt = Time.time + _regenDelay;
            StaminaChanged?.Invoke(CurrentStamina, _maxStamina);
            return true;
        }
    }
}
