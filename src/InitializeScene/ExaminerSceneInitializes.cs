/*
 * Sets up the Examiner arena in three loading-screen steps. Each step ends with a one-frame yield
 * so its status text can show: first the player is spawned, then the camera and objective are
 * configured, then the boss object is found and given its behaviour and HUD. The boss's Defeated
 * event completes the objective and starts a delayed victory screen, and OnDestroy removes that
 * subscription. Start, the victory coroutine and OnDestroy all share the player and boss fields.
 */
using System.Collections;
using DefaultNamespace.Enemies;
using DefaultNamespace.Localization;
using DefaultNamespace.Player;
using UnityEngine;

namespace InitializeScene
{
    public sealed class ExaminerSceneInitializes : MonoBehaviour
    {
        [SerializeField] private GameObject playerPrefab;
        [SerializeField] private GameObject examinerObject;
        [SerializeField] private Vector3 playerSpawn = new Vector3(8f, 0.4f, -10f);
        private GameObject player;
        private ExaminerBoss boss;
        private ObjectiveTracker objectives;

        private IEnumerator Start()
        {
            var loading = LoadingScreen.Instance;
            loading?.SetStatus(LocalizationManager.Text("Загружаем тюленя...", "Loading the seal..."));
            if (playerPrefab != null)
                player = Instantiate(playerPrefab, playerSpawn, Quaternion.Euler(0f, -90f, 0f));
            else Debug.LogError("Scene3 needs the Seal2 prefab.", this);
            yield return null;
            loading?.CompleteStep();

            loading?.SetStatus(LocalizationManager.Text("Настраиваем арену...", "Setting up the arena..."));
            PlayerSceneView.Configure(player, cameraRadius: 11f, horizontalAngle: 90f);
            objectives = ObjectiveTracker.Create();
            objectives.Set("Победить Проверяющего", "Defeat the Examiner");
            yield return null;
            loading?.CompleteStep();

            loading?.SetStatus(LocalizationManager.Text("Проверяющий ждёт...", "The Examiner awaits..."));
            // The serialized reference wins, and the scene is searched by name only when it is
            // unset.
            var bossObject = examinerObject != null ? examinerObject : GameObject.Find("DistributingCtylCtol_Anim");
            if (bossObject != null && player != null)
            {
                boss = bossObject.GetComponent<ExaminerBoss>();
                // Reuses an ExaminerBoss already on the model and adds one only if none is there,
                // so the model works with or without a preset component.
                if (boss == null) boss = bossObject.AddComponent<ExaminerBoss>();
                boss.Initialize(player.GetComponent<PlayerController>());
                boss.Defeated += OnBossDefeated;
                if (bossObject.GetComponent<ExaminerBossHud>() == null) bossObject.AddComponent<ExaminerBossHud>();
            }
            else Debug.LogError("Scene3 needs the Examiner model and the seal.", this);
            yield return null;
            loading?.CompleteStep();
            loading?.Close();
        }

        private void OnBossDefeated()
        {
            objectives?.Complete();
            StartCoroutine(ShowVictory());
        }

        private IEnumerator ShowVictory()
        {
            var wait = boss != null ? boss.DeathAnimationDuration : 0f;
            // Waits for the boss's death animation, but at least half a second. A duration of 0.2
            // gives 0.5, and 1.8 gives 1.8.
            yield return new WaitForSeconds(Mathf.Max(0.5f, wait));
            // No victory screen appears if the player died during that wait.
            if (player != null && player.GetComponent<PlayerHealth>().IsAlive)
                GameResultScreen.ShowVictory(
                    GameSlideshow.PlayAfterExaminer,
                    "Проверяющий побеждён!",
                    "The Examiner is defeated!");
        }

        private void OnDestroy()
        {
            if (boss != null) boss.Defeated -= OnBossDefeated;
        }
    }
}
