/*
 * Runs a boss fight around the BearEnemy on the same object. Each frame it checks the player's
 * distance, and once the player is inside the zone it closes the entrance door and shows a health
 * bar at the bottom of the screen. Health changes arrive through the bear's HealthChanged event,
 * which drives the bar, the minion-wave coroutine and the defeat handling. The player, door,
 * minion prefab and spawn points can be handed in through Initialize or SetPlayer; otherwise the
 * player is looked up by type. Defeated fires a single time when health reaches zero, after the
 * door has been reopened.
 */
using DefaultNamespace.Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace DefaultNamespace.Enemies
{
    [RequireComponent(typeof(BearEnemy))]
    public sealed class BearBossEncounter : MonoBehaviour
    {
        [SerializeField] private Transform player;
        [SerializeField] private GameObject entranceDoor;
        [SerializeField] private string bossName = "Медведь Предводитель";
        /// <summary>
        /// Horizontal distance from the boss at which the encounter starts; the same radius is
        /// drawn as the selection gizmo.
        /// </summary>
        [SerializeField, Min(1f)] private float zoneRadius = 35f;
        /// <summary>
        /// Horizontal distance from the door within which the player can count as having come
        /// through it.
        /// </summary>
        [SerializeField, Min(1f)] private float entranceRadius = 32f;

        private GameObject minionPrefab;
        private Transform spawnPoints;
        private BearEnemy bear;
        private GameObject hud;
        /// <summary>
        /// Set only when no player HUD canvas exists, and it decides what OnDestroy removes.
        /// </summary>
        private GameObject ownedCanvas;
        private RectTransform healthFill;
        private bool encounterStarted;
        /// <summary>
        /// Number of the next wave to summon, which is also how many minions it spawns; waves are
        /// compared against health phases 1 to 3.
        /// </summary>
        private int nextWave = 1;
        private bool doorClosed;
        /// <summary>
        /// True while the SummonWaves loop runs, so a second coroutine is not started on top of it.
        /// </summary>
        private bool summoning;
        private bool defeatedRaised;
        public event System.Action Defeated;

        public bool EncounterStarted => encounterStarted;

        /// <summary>
        /// bear is assigned in Awake, so this and Initialize rely on Awake having already run on
        /// this object.
        /// </summary>
        public void SetPlayer(Transform target)
        {
            player = target;
            bear.SetTarget(target, false);
        }

        public void Initialize(Transform target, GameObject door, GameObject bearPrefab, Transform waveSpawnPoints)
        {
            player = target;
            entranceDoor = door;
            minionPrefab = bearPrefab;
            spawnPoints = waveSpawnPoints;
            bear.SetTarget(target, false);
        }

        private void Awake()
        {
            bear = GetComponent<BearEnemy>();
            // The HUD is built here and left hidden, so healthFill exists before the first health
            // event arrives.
            CreateHud();
        }

        private void OnEnable()
        {
            bear.HealthChanged += UpdateHealth;
        }

        private void Start()
        {
            // A target handed in by Initialize or SetPlayer is kept.
            if (player == null) FindPlayer();
            // encounterStarted is still false here, so this call only syncs the bar and cannot
            // start a wave.
            UpdateHealth(bear.CurrentHealth, bear.MaxHealth);
        }

        private void Update()
        {
            // Once the bear is dead, door and zone checks stop entirely.
            if (!bear.IsAlive)
            {
                return;
            }

            if (player == null)
            {
                FindPlayer();
            }

            if (player == null)
            {
                return;
            }

            // The door can close as soon as the player passes through it, even before the zone
            // check below starts the encounter.
            if (!doorClosed && HasEnteredThroughDoor())
            {
                CloseDoor();
            }

            if (encounterStarted)
            {
                return;
            }

            Vector3 delta = player.position - transform.position;
            // Height is ignored, so a player above or below the boss is still measured by ground
            // distance.
            delta.y = 0f;
            // The radius is squared so it can be compared with sqrMagnitude and no square root is
            // needed. A radius of 35 gives 1225.
            if (delta.sqrMagnitude > zoneRadius * zoneRadius)
            {
                return;
            }

            // Set before UpdateHealth so that call can start wave 1: at full health the phase is 1
            // and nextWave is 1, so one minion is summoned as the fight begins.
            encounterStarted = true;

            CloseDoor();
            hud.SetActive(true);
            UpdateHealth(bear.CurrentHealth, bear.MaxHealth);
        }

        private bool HasEnteredThroughDoor()
        {
            if (entranceDoor == null)
            {
                return false;
            }

            Vector3 playerFromDoor = player.position - entranceDoor.transform.position;
            Vector3 bossFromDoor = transform.position - entranceDoor.transform.position;
            playerFromDoor.y = 0f;
            bossFromDoor.y = 0f;
            // The dot product projects the player's offset onto the unit direction from the door
            // to the boss. With the door at the origin, the boss at (0,0,20) and the player at
            // (0,0,3), the dot is 3, which is above 2, and the distance of 3 is within 32, so the
            // result is true.
            return playerFromDoor.sqrMagnitude <= entranceRadius * entranceRadius
                && Vector3.Dot(playerFromDoor, bossFromDoor.normalized) > 2f;
        }

        private void CloseDoor()
        {
            if (entranceDoor == null)
            {
                return;
            }

            // An active door object is what blocks the entrance; defeat deactivates it again.
            entranceDoor.SetActive(true);
            doorClosed = true;
        }

        private void OnDisable()
        {
            if (bear != null)
            {
                bear.HealthChanged -= UpdateHealth;
            }

            if (hud != null)
            {
                hud.SetActive(false);
            }
        }

        private void OnDestroy()
        {
            // The HUD is a child of an owned canvas, so destroying the canvas removes both. On a
            // shared player canvas, only the HUD itself is destroyed.
            if (ownedCanvas != null)
            {
                Destroy(ownedCanvas);
                return;
            }

            if (hud != null)
            {
                Destroy(hud);
            }
        }

        private void FindPlayer()
        {
            PlayerController detectedPlayer = FindAnyObjectByType<PlayerController>();
            if (detectedPlayer != null)
            {
                player = detectedPlayer.transform;
            }
        }

        private void CreateHud()
        {
            // The bar is placed on the player HUD's canvas when one exists, so both render
            // together.
            PlayerHud playerHud = FindAnyObjectByType<PlayerHud>();
            Canvas canvas = playerHud != null ? playerHud.GetComponent<Canvas>() : null;
            if (canvas == null)
            {
                // Fallback canvas: screen-space overlay scaled against a 1920×1080 reference.
                ownedCanvas = new GameObject("Boss HUD Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
                canvas = ownedCanvas.GetComponent<Canvas>();
                canvas.renderMode = RenderMode.ScreenSpaceOverlay;
                CanvasScaler scaler = ownedCanvas.GetComponent<CanvasScaler>();
                scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                scaler.referenceResolution = new Vector2(1920f, 1080f);
            }

            hud = new GameObject("Boss Health HUD", typeof(RectTransform));
            hud.transform.SetParent(canvas.transform, false);
            RectTransform root = (RectTransform)hud.transform;
            // Anchored at the bottom centre, 34 units up, in an 800×88 box.
            root.anchorMin = new Vector2(0.5f, 0f);
            root.anchorMax = new Vector2(0.5f, 0f);
            root.pivot = new Vector2(0.5f, 0f);
            root.anchoredPosition = new Vector2(0f, 34f);
            root.sizeDelta = new Vector2(800f, 88f);

            GameObject nameObject = new GameObject("Boss Name", typeof(RectTransform), typeof(TextMeshProUGUI));
            nameObject.transform.SetParent(root, false);
            RectTransform nameRect = (RectTransform)nameObject.transform;
            // The name fills the upper 45% of the box.
            nameRect.anchorMin = new Vector2(0f, 0.55f);
            nameRect.anchorMax = Vector2.one;
            nameRect.offsetMin = Vector2.zero;
            nameRect.offsetMax = Vector2.zero;
            TextMeshProUGUI label = nameObject.GetComponent<TextMeshProUGUI>();
            label.text = Localization.LocalizationManager.Text(bossName, "Bear Chieftain");
            label.fontSize = 28f;
            label.fontStyle = FontStyles.Bold;
            label.alignment = TextAlignmentOptions.Center;
            label.color = new Color(1f, 0.91f, 0.78f);
            label.raycastTarget = false;

            GameObject frame = new GameObject("Background", typeof(RectTransform), typeof(Image));
            frame.transform.SetParent(root, false);
            RectTransform frameRect = (RectTransform)frame.transform;
            frameRect.anchorMin = new Vector2(0f, 0f);
            frameRect.anchorMax = new Vector2(1f, 0f);
            frameRect.pivot = new Vector2(0.5f, 0f);
            // Full-width frame, 28 units tall, sitting 8 units above the box bottom.
            frameRect.anchoredPosition = new Vector2(0f, 8f);
            frameRect.sizeDelta = new Vector2(0f, 28f);
            Image background = frame.GetComponent<Image>();
            background.color = new Color(0.08f, 0.06f, 0.06f, 0.95f);
            background.raycastTarget = false;

            GameObject fill = new GameObject("Fill", typeof(RectTransform), typeof(Image));
            fill.transform.SetParent(frameRect, false);
            healthFill = (RectTransform)fill.transform;
            healthFill.anchorMin = Vector2.zero;
            healthFill.anchorMax = Vector2.one;
            // The fill is inset 3 units inside the frame; its width is later set through
            // anchorMax.x alone.
            healthFill.offsetMin = new Vector2(3f, 3f);
            healthFill.offsetMax = new Vector2(-3f, -3f);
            Image fillImage = fill.GetComponent<Image>();
            fillImage.color = new Color(0.72f, 0.12f, 0.09f);
            fillImage.raycastTarget = false;

            // Two dividers sit at 1/3 and 2/3 of the frame, matching the health phase thresholds.
            // They share the background colour, so they read as gaps in the fill.
            for (int index = 1; index < 3; index++)
            {
                GameObject marker = new GameObject("Phase Divider", typeof(RectTransform), typeof(Image));
                marker.transform.SetParent(frameRect, false);
                RectTransform rect = (RectTransform)marker.transform;
                rect.anchorMin = new Vector2(index / 3f, 0f);
                rect.anchorMax = new Vector2(index / 3f, 1f);
                rect.sizeDelta = new Vector2(4f, 0f);
                Image image = marker.GetComponent<Image>();
                image.color = background.color;
                image.raycastTarget = false;
            }

            hud.SetActive(false);
        }

        private void UpdateHealth(float current, float maximum)
        {
            if (healthFill == null)
            {
                return;
            }

            // For 150 of 300 health, anchorMax.x becomes 0.5 and the fill ends at the frame's
            // middle.
            healthFill.anchorMax = new Vector2(Mathf.Clamp01(current / maximum), 1f);
            if (encounterStarted && current > 0f && !summoning)
            {
                // Thirds of maximum health: with a maximum of 300, health above 200 is phase 1,
                // 101 to 200 is phase 2, and 100 or less is phase 3.
                int phase = current <= maximum / 3f ? 3 : current <= maximum * 2f / 3f ? 2 : 1;
                // A wave is due while its number is no higher than the phase reached, so one large
                // hit can make several waves due at once.
                if (nextWave <= phase)
                {
                    StartCoroutine(SummonWaves());
                }
            }

            // Reached on every event at zero health, but defeatedRaised keeps Defeated to a single
            // call.
            if (current <= 0f)
            {
                if (hud != null)
                {
                    hud.SetActive(false);
                }

                if (entranceDoor != null)
                {
                    entranceDoor.SetActive(false);
                }
                doorClosed = false;
                if (!defeatedRaised)
                {
                    defeatedRaised = true;
                    Defeated?.Invoke();
                }
            }
        }

        private System.Collections.IEnumerator SummonWaves()
        {
            if (summoning)
            {
                yield break;
            }

            summoning = true;
            while (bear.IsAlive)
            {
                // The phase is recomputed on each pass, so health lost during a roar can queue
                // further waves in the same run.
                int phase = bear.CurrentHealth <= bear.MaxHealth / 3f ? 3 : bear.CurrentHealth <= bear.MaxHealth * 2f / 3f ? 2 : 1;
                if (nextWave > phase)
                {
                    break;
                }

                // Wave n spawns n minions. After a drop straight to phase 3, the loop spawns 1,
                // then 2, then 3, with a roar before each.
                int count = nextWave++;
                // The roar's returned duration is waited out before spawning; a zero or negative
                // duration skips the wait.
                float roarDuration = bear.RoarForSummon();
                if (roarDuration > 0f)
                {
                    yield return new WaitForSeconds(roarDuration);
                }

                // The bear can die during the roar, and then no minions are spawned.
                if (!bear.IsAlive)
                {
                    break;
                }

                SpawnWave(count);
            }

            summoning = false;
        }

        private void SpawnWave(int count)
        {
            if (minionPrefab == null || spawnPoints == null || spawnPoints.childCount == 0)
            {
                Debug.LogError("Boss wave is missing the bear prefab or spawn points.", this);
                return;
            }

            // Points are removed as they are used, so no point is used twice in a wave, and a wave
            // larger than the number of points is cut short.
            var available = new List<Transform>();
            foreach (Transform point in spawnPoints)
            {
                available.Add(point);
            }

            for (int spawned = 0; spawned < count && available.Count > 0; spawned++)
            {
                int index = Random.Range(0, available.Count);
                Transform point = available[index];
                available.RemoveAt(index);

                BearEnemy spawnedBear = Instantiate(minionPrefab, point.position, point.rotation).GetComponent<BearEnemy>();
                if (spawnedBear != null)
                {
                    // Minions are aimed at whatever player transform the encounter holds at spawn
                    // time.
                    spawnedBear.SetTarget(player, true);
                }
            }
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = new Color(0.8f, 0.15f, 0.1f);
            Gizmos.DrawWireSphere(transform.position, zoneRadius);
        }
    }
}
