/*
 * Shows health and stamina as fill bars by setting each fill's right anchor to the current/maximum
 * fraction. It subscribes to the player components' change events while enabled and unsubscribes
 * when disabled. It also redraws directly when enabled, when started and when rebound. References
 * come from the inspector, from Initialize, or from Bind, which keeps the already-set fill images.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DefaultNamespace.Player
{
    /// <summary>
    /// Updates player's health and stamina bars.
    /// </summary>
    public sealed class PlayerHud : MonoBehaviour
    {
        [SerializeField] private PlayerHealth _health;
        [SerializeField] private PlayerStats _stats;
        [SerializeField] private Image _healthFill;
        [SerializeField] private Image _staminaFill;

        /// <summary>
        /// Binds HUD to player components and UI fills.
        /// </summary>
        public void Bind(PlayerHealth health, PlayerStats stats) => Initialize(health, stats, _healthFill, _staminaFill);

        /// <summary>
        /// Initializes HUD with player references and UI elements.
        /// </summary>
        public void Initialize(PlayerHealth health, PlayerStats stats, Image healthFill, Image staminaFill)
        {
            // Old subscriptions are dropped before the references change; otherwise replaced
            // components would keep driving the bars.
            if (isActiveAndEnabled) Unsubscribe();
            _health = health;
            _stats = stats;
            _healthFill = healthFill;
            _staminaFill = staminaFill;
            // When inactive, OnEnable subscribes later, so subscribing here too would double the
            // handlers.
            if (isActiveAndEnabled) Subscribe();
            Refresh();
        }

        private void OnEnable()
        {
            Subscribe();
            Refresh();
        }

        /// <summary>
        /// Redraws after every Awake has run, so values set in the player components' Awake are
        /// shown even if OnEnable ran first.
        /// </summary>
        private void Start() => Refresh();

        private void OnDisable()
        {
            Unsubscribe();
        }

        private void Subscribe()
        {
            if (_health != null)
            {
                _health.HealthChanged += UpdateHealth;
            }

            if (_stats != null)
            {
                _stats.StaminaChanged += UpdateStamina;
            }
        }

        private void Unsubscribe()
        {
            if (_health != null)
            {
                _health.HealthChanged -= UpdateHealth;
            }

            if (_stats != null)
            {
                _stats.StaminaChanged -= UpdateStamina;
            }
        }

        private void Refresh()
        {
            if (_health != null)
            {
                UpdateHealth(_health.CurrentHealth, _health.MaxHealth);
            }

            if (_stats != null)
            {
                UpdateStamina(_stats.CurrentStamina, _stats.MaxStamina);
            }
        }

        private void UpdateHealth(float current, float maximum)
        {
            if (_healthFill == null) return;
            // The fraction sets the bar's right edge: 30 of 100 gives anchorMax.x 0.3, clamped to
            // 0–1.
            _healthFill.rectTransform.anchorMax = new Vector2(Mathf.Clamp01(current / maximum), 1f);
        }

        private void UpdateStamina(float current, float maximum)
        {
            if (_staminaFill == null) return;
            _staminaFill.rectTransform.anchorMax = new Vector2(Mathf.Clamp01(current / maximum), 1f);
        }
    }
}
