/*
 * Builds the first level at runtime and runs its objectives. The coroutine Start moves the loading
 * screen through four steps. It spawns the player (with camera and a healing pickup), then up to
 * two starting bears plus the boss, then binds the HUD and creates the objective tracker. Enemy
 * spawning needs the player to exist, and Update does nothing until the tracker exists, so that
 * order matters. Update moves objectiveStage from 0 to 1 when the starting bears die and to 2 when
 * the boss encounter starts. The boss Defeated event leads to a victory screen whose continue
 * action loads the next scene.
 */
using DefaultNamespace.Enemies;
using DefaultNamespace.Localization;
using DefaultNamespace.Player;
using InitializeScene.Data;
using Unity.Cinemachine;
using UnityEngine;
using System.Collections;
using UnityEngine.AI;

namespace InitializeScene
{
    public sealed class Level1Initializes : MonoBehaviour
    {
        [Header("Prefabs")]
        [SerializeField] private GameObject miniSealPrefab;
        [SerializeField] private GameObject bearPrefab;
        [SerializeField] private GameObject bossPrefab;
        [SerializeField] private GameObject healingPickupPrefab;

        [Header("Spawn points")]
        [SerializeField] private Transform playerSpawn;
        /// <summary>
        /// Parent object whose direct child transforms are the candidate bear spawn points that
        /// SpawnEnemies picks from.
        /// </summary>
        [SerializeField] private Transform bearSpawnPoints;
        [SerializeField] private Transform bossSpawn;
        [SerializeField] private Transform bossBearSpawnPoints;

        [Header("Scene")]
        [SerializeField] private BearArenaEncounter bearArena;
        /// <summary>
        /// SetupBossDoor disables this object and gives it a collider and a carving obstacle, and
        /// SpawnEnemies then hands it to the boss encounter.
        /// </summary>
        [SerializeField] private GameObject bossDoor;
        [SerializeField] private PlayerHud playerHud;
        [SerializeField] private CinemachineCamera playerCamera;
        [SerializeField] private SceneLoadData nextLevel;

        private GameObject player;
        private BearBossEncounter bossEncounter;
        private BearEnemy[] startingBears;
        private ObjectiveTracker objectives;
        /// <summary>
        /// 0 means defeat the starting bears, 1 means find the chieftain and 2 means defeat it. It
        /// only ever increases, so each objective text is set once.
        /// </summary>
        private int objectiveStage;
        private void Update()
        {
            // objectives is created in SetupPlayerView, the last loading step, so no stage
            // advances while the level is still loading.
            if (objectives == null) return;
            if (objectiveStage == 0 && StartingBearsDefeated())
            {
                objectiveStage = 1;
                objectives.Set("Найти вожака", "Find the chieftain");
            }
            // This is checked after the first branch in the same frame, so if the boss encounter
            // has already started, both stages can pass in one Update.
            if (objectiveStage == 1 && bossEncounter != null && bossEncounter.EncounterStarted)
            {
                objectiveStage = 2;
                objectives.Set("Победить вожака", "Defeat the chieftain");
            }
        }

        private bool StartingBearsDefeated()
        {
            // A missing or empty array returns false, so with no starting bears the stage never
            // leaves 0. Destroyed bears compare equal to null in Unity and are skipped, so they
            // count as defeated.
            if (startingBears == null || startingBears.Length == 0) return false;
            foreach (var bear in startingBears)
                if (bear != null && bear.IsAlive) return false;
            return true;
        }

        /// <summary>
        /// Each step yields one frame so the loading screen can redraw before the next step runs.
        /// Each CompleteStep advances the shared loading bar by one step.
        /// </summary>
        private IEnumerator Start()
        {
            var loading = LoadingScreen.Instance;
            loading?.SetStatus(LocalizationManager.Text("Загружаем мир...", "Loading world..."));
            yield return null;
            loading?.CompleteStep();

            loading?.SetStatus(LocalizationManager.Text("Загружаем игрока...", "Loading player..."));
            SpawnPlayer();
            yield return null;
            loading?.CompleteStep();

            loading?.SetStatus(LocalizationManager.Text("Загружаем медведей...", "Loading bears..."));
            // This must follow SpawnPlayer, because SpawnEnemies logs an error and spawns nothing
            // when player is null.
            SpawnEnemies();
            yield return null;
            loading?.CompleteStep();

            loading?.SetStatus(LocalizationManager.Text("Настраиваем интерфейс...", "Setting up interface..."));
            SetupPlayerView();
            yield return null;
            loading?.CompleteStep();

            loading?.SetStatus(LocalizationManager.Text("Готово!", "Ready!"));
            yield return null;
            // Close destroys the persistent loading screen and clears LoadingScreen.Instance, so
            // the null-conditional calls above become no-ops afterwards.
            loading?.Close();
        }
        void SpawnPlayer()
        {
            if (miniSealPrefab == null || playerSpawn == null)
            {
                Debug.LogError("Level1 MINI prefab or player spawn point is missing.", this);
                return;
            }

            // The spawn rotation is multiplied by the prefab's own root rotation, so any authored
            // tilt of the prefab is kept while it is turned to the spawn direction.
            player = Instantiate(miniSealPrefab, playerSpawn.position, playerSpawn.rotation * miniSealPrefab.transform.rotation);
            SetupCamera();
            SpawnHealingPickup();
        }
        void SpawnHealingPickup()
        {
            // The target point is 4 units to the spawn point's right. If a NavMesh point lies
            // within 6 units it snaps there, otherwise the raw position is kept, and the pickup is
            // then raised 0.5 units.
            var position = playerSpawn.position + playerSpawn.right * 4f;
            if (NavMesh.SamplePosition(position, out var hit, 6f, NavMesh.AllAreas)) position = hit.position;
            GameObject pickup;
            if (healingPickupPrefab != null)
            {
                pickup = Instantiate(healingPickupPrefab, position + Vector3.up * 0.5f, Quaternion.identity);
            }
            else
            {
                // When no prefab is assigned, the fallback is a green sphere at 0.8 scale, and its
                // built-in SphereCollider is turned into a trigger.
                pickup = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                pickup.name = "Healing Pickup";
                pickup.transform.position = position + Vector3.up * 0.5f;
                pickup.transform.localScale = Vector3.one * 0.8f;
                pickup.GetComponent<SphereCollider>().isTrigger = true;
                var renderer = pickup.GetComponent<Renderer>();
                // A property block tints only this renderer without creating a material instance.
                // Both _BaseColor and _Color are set so the tint applies whichever of the two
                // names the shader uses.
                var block = new MaterialPropertyBlock();
                block.SetColor("_BaseColor", new Color(0.2f, 0.9f, 0.4f));
                block.SetColor("_Color", new Color(0.2f, 0.9f, 0.4f));
                renderer.SetPropertyBlock(block);
            }

            // This makes sure the pickup behaviour exists whether or not the prefab already
            // carried it.
            if (pickup.GetComponent<HealingPickup>() == null) pickup.AddComponent<HealingPickup>();
        }
        void SpawnEnemies()
        {
            // All of these are needed together. If any is missing, nothing is spawned,
            // startingBears stays null and the objective never passes stage 0.
            if (player == null || bearPrefab == null || bossPrefab == null ||
                bearSpawnPoints == null || bossSpawn == null || bossBearSpawnPoints == null)
            {
                Debug.LogError("Level1 enemy prefabs or spawn points are missing.", this);
                return;
            }

            var bears = new System.Collections.Generic.List<BearEnemy>();
            var spawnPoints = new System.Collections.Generic.List<Transform>();
            // Iterating a Transform enumerates its direct children.
            foreach (Transform spawnPoint in bearSpawnPoints) spawnPoints.Add(spawnPoint);
            // At most two bears spawn, each at a distinct random child, because every chosen point
            // is removed from the list. With one child only one bear spawns, and with none the
            // loop does not run.
            for (var i = 0; i < 2 && spawnPoints.Count > 0; i++)
            {
                var index = Random.Range(0, spawnPoints.Count);
                var spawnPoint = spawnPoints[index];
                spawnPoints.RemoveAt(index);
                var copy = Instantiate(bearPrefab, spawnPoint.position, spawnPoint.rotation);
                var bear = copy.GetComponent<BearEnemy>();
                if (bear != null)
                {
                    bear.SetTarget(player.transform, false);
                    bears.Add(bear);
                }
            }
            // ToArray is called twice, so the arena and startingBears get separate arrays holding
            // the same bear instances. Copies whose prefab lacks BearEnemy are spawned but tracked
            // by neither.
            bearArena?.Initialize(player.transform, bears.ToArray());
            startingBears = bears.ToArray();
            // The door is configured before the boss is spawned, so the encounter receives it
            // already disabled and carving.
            SetupBossDoor();

            var boss = Instantiate(bossPrefab, bossSpawn.position, bossSpawn.rotation);
            bossEncounter = boss.GetComponent<BearBossEncounter>();
            if (bossEncounter != null)
            {
                // This handler is detached again in OnDestroy.
                bossEncounter.Defeated += OnBossDefeated;
                bossEncounter.Initialize(player.transform, bossDoor, bearPrefab, bossBearSpawnPoints);
            }
            else Debug.LogError("Boss prefab needs BearBossEncounter.", boss);
        }

        void SetupPlayerView()
        {
            if (player == null) return;
            if (playerHud != null)
                playerHud.Bind(player.GetComponent<PlayerHealth>(), player.GetComponent<PlayerStats>());
            // Creating the tracker here is what lets Update start running its objective checks.
            objectives = ObjectiveTracker.Create();
            objectives.Set("Победить медведей", "Defeat the bears");
            Level1ControlsHint.Create();
        }

        void OnBossDefeated()
        {
            objectives?.Complete();
            StartCoroutine(ShowBossVictory());
        }

        /// <summary>
        /// Waits each frame until no living BearEnemy is found anywhere in the scene, not only the
        /// starting bears, then waits 1.5 s more. If the player has died or been destroyed by then,
        /// no victory screen is shown.
        /// </summary>
        IEnumerator ShowBossVictory()
        {
            while (HasLivingBears()) yield return null;
            yield return new WaitForSeconds(1.5f);
            if (player == null || !player.GetComponent<PlayerHealth>().IsAlive) yield break;
            GameResultScreen.ShowVictory(ContinueToLevel2,
                "Медведи побеждены. Впереди касатка!",
                "The bears are defeated. The orca awaits!");
        }

        static bool HasLivingBears()
        {
            // FindObjectsByType scans all loaded objects on every call, and ShowBossVictory calls
            // this once per frame while it waits.
            foreach (var bear in FindObjectsByType<BearEnemy>())
                if (bear != null && bear.IsAlive) return true;
            return false;
        }

        void ContinueToLevel2()
        {
            if (nextLevel == null) { Debug.LogError("Level2 SceneLoadData is missing.", this); return; }
            SceneLoader.LoadScene(nextLevel);
        }
        void OnDestroy()
        {
            // Detaching here stops the boss event from calling back into a destroyed initializer.
            if (bossEncounter != null) bossEncounter.Defeated -= OnBossDefeated;
        }

        void SetupBossDoor()
        {
            if (bossDoor == null) return;

            // The door starts inactive, and the same object is passed to the boss encounter in
            // SpawnEnemies.
            bossDoor.SetActive(false);
            var collider = bossDoor.GetComponent<BoxCollider>();
            if (collider == null) collider = bossDoor.AddComponent<BoxCollider>();
            collider.center = Vector3.zero;
            // The box is 7.5 × 8 × 0.5 and centred on the door. The NavMeshObstacle below copies
            // these values so physics and navigation block the same area.
            collider.size = new Vector3(7.5f, 8f, 0.5f);

            var obstacle = bossDoor.GetComponent<NavMeshObstacle>();
            if (obstacle == null) obstacle = bossDoor.AddComponent<NavMeshObstacle>();
            obstacle.shape = NavMeshObstacleShape.Box;
            obstacle.center = collider.center;
            obstacle.size = collider.size;
            // Carving cuts the box out of the NavMesh while the door is active, so agents path
            // around it rather than into it.
            obstacle.carving = true;
        }
        void SetupCamera()
        {
            if (playerCamera == null || player == null)
            {
                Debug.LogError("Level1 Cinemachine camera reference is missing.", this);
                return;
            }

            // A MiniSealPlayer sets up the camera itself, and the manual setup below is only for
            // other player prefabs.
            var miniSeal = player.GetComponent<MiniSealPlayer>();
            if (miniSeal != null)
            {
                miniSeal.ConfigureCamera(playerCamera);
                return;
            }

            var target = player.transform.Find("CameraTarget");
            if (target == null)
            {
                Debug.LogWarning("Seal2 CameraTarget was not found; using player root.", player);
                target = player.transform;
            }

            // Without a CameraTarget child the camera aims 5 units above the player root; with one
            // it aims at the child directly.
            var offset = target == player.transform ? Vector3.up * 5f : Vector3.zero;
            playerCamera.Follow = target;
            playerCamera.LookAt = target;
            var orbital = playerCamera.GetComponent<CinemachineOrbitalFollow>();
            if (orbital != null)
            {
                orbital.TargetOffset = offset;
                orbital.Radius = 7f;
                // Radius 7 and a horizontal axis value of -180 give the orbit a fixed starting
                // distance and angle around the target.
                orbital.HorizontalAxis.Value = -180f;
            }
            var lookAt = playerCamera.GetComponent<CinemachineHardLookAt>();
            if (lookAt != null) lookAt.LookAtOffset = offset;
            // Invalidating the previous state makes the camera cut to the new target instead of
            // blending from its old pose.
            playerCamera.PreviousStateIsValid = false;
        }
    }
}
