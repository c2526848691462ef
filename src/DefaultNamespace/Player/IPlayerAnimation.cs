/*
 * Defines how player code drives animation: a movement blend, resuming movement, and timed dash
 * and combo-attack playback.
 */
using UnityEngine;

namespace DefaultNamespace.Player
{
    public interface IPlayerAnimation
    {
        void SetMovement(Vector2 movement, bool running);
        void ResumeMovement();
        void PlayDash(float duration);
        void PlayAttack(int comboIndex, float duration);
    }
}
