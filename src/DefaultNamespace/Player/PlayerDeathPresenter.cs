using InitializeScene;
using UnityEngine;

namespace DefaultNamespace.Player
{
    /// <summary>
    /// Answers the seal's death with the defeat screen, whose continue starts the chapter again.
    /// </summary>
    [RequireComponent(typeof(PlayerHealth))]
    public sealed class PlayerDeathPresenter : MonoBehaviour
    {
        private PlayerHealth health;

        private void Awake() => health = GetComponent<PlayerHealth>();
        private void OnEnable() => health.Died += ShowDefeat;
        private void OnDisable() => health.Died -= ShowDefeat;

        private static void ShowDefeat() => GameResultScreen.ShowDefeat(Restart);

        /// <summary>TargetScene is the SceneLoadData that brought the seal into this scene.</summary>
        private static void Restart() => SceneLoader.LoadScene(SceneLoader.TargetScene);
    }
}
