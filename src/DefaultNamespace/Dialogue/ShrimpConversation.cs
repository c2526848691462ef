/*
 * Shows a talk prompt near each shrimp and opens the shrimp dialogue for whichever one the player
 * is closest to. Awake makes sure a ShrimpIdleAnimator is attached. Initialize supplies the
 * player, the next scene's load data and the objective tracker. TryInteractNearest hands the
 * chosen shrimp to ShrimpDialogueScreen, and the dialogue can then call back into StoryComplete or
 * FaceExaminer.
 */
using DefaultNamespace.Player;
using InitializeScene;
using InitializeScene.Data;
using UnityEngine;
using DefaultNamespace.Localization;

namespace DefaultNamespace.Dialogue
{
    public sealed class ShrimpConversation : MonoBehaviour
    {
        [SerializeField, Min(1f)] private float interactionRadius = 4.5f;

        /// <summary>
        /// Set by Initialize or by TryInteractNearest; while it is null, OnGUI draws no prompt.
        /// </summary>
        private Transform player;
        private SceneLoadData bossScene;
        private ObjectiveTracker objectives;
        private ShrimpIdleAnimator idle;

        private void Awake()
        {
            idle = GetComponent<ShrimpIdleAnimator>();
            if (idle == null) idle = gameObject.AddComponent<ShrimpIdleAnimator>();
        }

        public void Initialize(Transform target, SceneLoadData nextScene, ObjectiveTracker tracker)
        {
            player = target;
            bossScene = nextScene;
            objectives = tracker;
        }

        /// <summary>
        /// Scans every active, enabled instance and compares squared distances with each shrimp's
        /// own squared radius, so no square root is needed. The `&gt;= best` test means that of two
        /// shrimps at equal distance the first one found wins. It returns false when none is in
        /// range.
        /// </summary>
        public static bool TryInteractNearest(Transform target)
        {
            ShrimpConversation nearest = null;
            float best = float.PositiveInfinity;
            foreach (ShrimpConversation shrimp in FindObjectsByType<ShrimpConversation>())
            {
                if (shrimp == null || !shrimp.isActiveAndEnabled) continue;
                float distance = (shrimp.transform.position - target.position).sqrMagnitude;
                if (distance > shrimp.interactionRadius * shrimp.interactionRadius || distance >= best)
                    continue;
                nearest = shrimp;
                best = distance;
            }
            if (nearest == null) return false;
            // Setting the player here lets the prompt work on a shrimp even if Initialize was
            // never called for it.
            nearest.player = target;
            ShrimpDialogueScreen.Open(nearest);
            return true;
        }

        public void StoryComplete()
        {
            // Does nothing when Initialize received no tracker.
            objectives?.Complete();
        }

        public void FaceExaminer()
        {
            if (bossScene == null)
            {
                Debug.LogError("The Examiner scene load data is missing.", this);
                return;
            }

            GameSlideshow.PlayBeforeExaminer(bossScene);
        }

        private void OnGUI()
        {
            // The prompt is hidden while the dialogue is open or the game is paused, and also when
            // the player is outside the radius.
            if (player == null || ShrimpDialogueScreen.IsOpen || GamePauseMenu.IsPaused)
                return;
            if ((player.position - transform.position).sqrMagnitude >
                interactionRadius * interactionRadius)
                return;
            string prompt = LocalizationManager.Text("E — Поговорить с креветкой",
                "E — Talk to the shrimp");
            GUI.Box(new Rect(Screen.width / 2f - 180f, Screen.height - 108f, 360f, 48f), prompt);
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.cyan;
            Gizmos.DrawWireSphere(transform.position, interactionRadius);
        }
    }
}
