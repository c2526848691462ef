/*
 * Sets up the office scene over three loading steps. It spawns a scaled-down player, then
 * configures camera and HUD through PlayerSceneView. It then creates the objective tracker and
 * wires the shrimp's ShrimpConversation to the player, the examiner scene and that tracker. If the
 * shrimp object or the player is missing, only an error is logged and loading still finishes.
 */
using DefaultNamespace.Dialogue;
using DefaultNamespace.Localization;
using InitializeScene.Data;
using UnityEngine;
using System.Collections;

namespace InitializeScene
{
    public sealed class OfficeSceneInitializes : MonoBehaviour
    {
        [SerializeField] private GameObject playerPrefab;
        [SerializeField] private Transform playerSpawn;
        [SerializeField] private GameObject shrimpObject;
        [SerializeField] private SceneLoadData examinerScene;
        IEnumerator Start()
        {
            var loading = LoadingScreen.Instance;
            loading?.SetStatus(LocalizationManager.Text("Загружаем офис...", "Loading the office..."));
            var player = SpawnPlayer();
            yield return null;
            loading?.CompleteStep();

            loading?.SetStatus(LocalizationManager.Text("Настраиваем камеру...", "Setting up camera..."));
            // A radius of 4.5 keeps the orbit closer than the 7 used in level 2.
            PlayerSceneView.Configure(player, 4.5f);
            yield return null;
            loading?.CompleteStep();

            loading?.SetStatus(LocalizationManager.Text("Готовим диалог...", "Preparing dialogue..."));
            var objectives = DefaultNamespace.Player.ObjectiveTracker.Create();
            objectives.Set("Поговорить с креветкой", "Talk to the shrimp");

            // The serialized reference takes priority; otherwise the object is looked up by name
            // in the scene.
            var shrimp = shrimpObject != null
                ? shrimpObject
                : GameObject.Find("KrevetkaKresloStol_Anim");

            if (shrimp != null && player != null)
            {
                var conversation = shrimp.GetComponent<ShrimpConversation>();
                // The component is added at runtime if the model lacks it, then given the player
                // transform, the scene to load and the tracker.
                if (conversation == null) conversation = shrimp.AddComponent<ShrimpConversation>();
                conversation.Initialize(player.transform, examinerScene, objectives);
            }
            else
            {
                Debug.LogError("Office needs the shrimp model and a spawned seal.", this);
            }
            yield return null;
            loading?.CompleteStep();

            loading?.Close();
        }
        GameObject SpawnPlayer()
        {
            if (playerPrefab == null || playerSpawn == null)
            {
                Debug.LogError("Office needs Seal2 and SpawnPlayer references.", this);
                return null;
            }

            var seal = Instantiate(playerPrefab, playerSpawn.position, playerSpawn.rotation);
            // The spawned copy is scaled to 0.4 of the prefab's size, so a scale of 1 becomes 0.4.
            seal.transform.localScale *= 0.4f;
            return seal;
        }
    }
}
