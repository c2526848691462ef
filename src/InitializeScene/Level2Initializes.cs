/*
 * Builds the second level. It spawns the player, passes it to PlayerSceneView for its camera and
 * HUD, attaches the boss behaviour to the scene's Kasatk object and sets the objective, completing
 * three loading steps. When the orca raises Defeated, the objective is completed. After its death
 * animation, or at least 0.5 s, the next scene loads if the player is still alive.
 */
using DefaultNamespace.Enemies;
using DefaultNamespace.Player;
using InitializeScene.Data;
using UnityEngine;
using System.Collections;
using DefaultNamespace.Localization;

namespace InitializeScene
{
    public sealed class Level2Initializes : MonoBehaviour
    {
        [SerializeField] private GameObject playerPrefab;
        [SerializeField] private Transform playerSpawn;
        [SerializeField] private SceneLoadData nextLevel;
        private GameObject player;
        private OrcaBoss orca;
        private ObjectiveTracker objectives;
        private bool transitionStarted;
        private IEnumerator Start()
        {
            var loading = LoadingScreen.Instance;

            loading?.SetStatus(LocalizationManager.Text("Загружаем тюленя...", "Loading the seal..."));
            SpawnPlayer();
            yield return null;
            loading?.CompleteStep();

            loading?.SetStatus(LocalizationManager.Text("Настраиваем камеру...", "Setting up camera..."));
            // Configure returns at once for a null player, so a failed spawn leaves the scene
            // without a camera rig or HUD.
            PlayerSceneView.Configure(player, 7f);
            yield return null;
            loading?.CompleteStep();

            loading?.SetStatus(LocalizationManager.Text("Пробуждаем касатку...", "Waking the orca..."));
            SetupOrca();
            objectives = ObjectiveTracker.Create();
            objectives.Set("Найти и победить касатку", "Find and defeat the orca");
            yield return null;
            loading?.CompleteStep();

            loading?.Close();
        }
        void SpawnPlayer()
        {
            if (playerPrefab == null || playerSpawn == null)
            {
                Debug.LogError("Level2 needs Seal2 and SpawnPlayer references.", this);
                return;
            }
            player = Instantiate(playerPrefab, playerSpawn.position, playerSpawn.rotation);
        }
        void SetupOrca()
        {
            // The object is looked up by name in the loaded scene, and OrcaBoss is added at
            // runtime when it is missing.
            var model = GameObject.Find("Kasatk");
            if (model == null || player == null)
            {
                Debug.LogError("The scene needs its Kasatk model and a spawned player.", this);
                return;
            }

            orca = model.GetComponent<OrcaBoss>();
            if (orca == null) orca = model.AddComponent<OrcaBoss>();
            // The handler is subscribed before Initialize and detached in OnDestroy.
            orca.Defeated += OnOrcaDefeated;
            orca.Initialize(player.transform);
            if (model.GetComponent<OrcaBossHud>() == null) model.AddComponent<OrcaBossHud>();
        }

        void OnOrcaDefeated()
        {
            // This flag stops repeated Defeated events from starting more than one scene load.
            if (transitionStarted) return;
            transitionStarted = true;
            objectives?.Complete();
            StartCoroutine(LoadShrimpScene());
        }

        IEnumerator LoadShrimpScene()
        {
            var delay = orca != null ? orca.DeathAnimationDuration : 0f;
            // The wait is the death animation length, never less than 0.5 s. A 2.3 s animation
            // waits 2.3 s, while a 0.2 s animation or a missing orca waits 0.5 s.
            yield return new WaitForSeconds(Mathf.Max(.5f, delay));
            if (player == null || !player.GetComponent<PlayerHealth>().IsAlive) yield break;

            if (nextLevel == null) { Debug.LogError("Shrimp office SceneLoadData is missing.", this); yield break; }
            SceneLoader.LoadScene(nextLevel);
        }
        void OnDestroy()
        {
            if (orca != null) orca.Defeated -= OnOrcaDefeated;
        }
    }
}
