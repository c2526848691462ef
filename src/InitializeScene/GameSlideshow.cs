/*
 * Plays a numbered series of full-screen images from Resources between scenes, then moves on.
 * Callers queue a sequence through static methods, which store it and its destination in static
 * fields and load the slideshow scene. Start on the new scene's instance then takes and clears
 * that state, loads the textures, builds an overlay canvas and steps through the slides. Each
 * slide holds for a set time, or until Update sees Space, Enter or the left mouse button, then
 * cross-fades into the next. The prologue then loads the serialized next scene, the pre-boss slide
 * loads the queued boss scene, and the post-boss slides return to the main menu.
 */
using System.Collections;
using DefaultNamespace.Localization;
using DefaultNamespace.Player;
using InitializeScene.Data;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace InitializeScene
{
    [RequireComponent(typeof(Camera))]
    public sealed class GameSlideshow : MonoBehaviour
    {
        private enum Sequence { Prologue, BeforeExaminer, AfterExaminer }

        /// <summary>
        /// The numbers are file names under Resources/Slideshow, so each entry needs a matching
        /// texture.
        /// </summary>
        private static readonly int[] PrologueSlides = { 1, 2, 3, 4, 5, 6 };
        private static readonly int[] BeforeExaminerSlides = { 7 };
        private static readonly int[] AfterExaminerSlides = { 8, 9 };

        /// <summary>
        /// These are static so the choice survives the scene load started in Queue, and only Start
        /// reads and clears them.
        /// </summary>
        private static Sequence pendingSequence;
        private static SceneLoadData pendingNextScene;

        /// <summary>
        /// Runs at subsystem registration, before the first scene loads, so a sequence queued in an
        /// earlier play session does not carry into a new one when static fields are not reset by a
        /// domain reload.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetSequence()
        {
            pendingSequence = Sequence.Prologue;
            pendingNextScene = null;
        }

        /// <summary>
        /// True from Queue until the slideshow's Start takes the value, and only for the two boss
        /// sequences.
        /// </summary>
        public static bool IsExaminerSequencePending =>
            pendingSequence != Sequence.Prologue;

        public static void PlayBeforeExaminer(SceneLoadData bossScene)
        {
            if (bossScene == null)
            {
                Debug.LogError("Examiner SceneLoadData is missing.");
                return;
            }
            Queue(Sequence.BeforeExaminer, bossScene);
        }

        public static void PlayAfterExaminer() => Queue(Sequence.AfterExaminer, null);

        private static void Queue(Sequence sequence, SceneLoadData destinationScene)
        {
            var slideshow = Resources.Load<SceneLoadData>("SlideshowSceneLoadData");
            // If the slideshow scene data is missing, the static state stays unchanged and no
            // scene is loaded.
            if (slideshow == null)
            {
                Debug.LogError("Slideshow SceneLoadData is missing.");
                return;
            }
            // The state is written before the load so the slideshow instance finds it in Start.
            pendingSequence = sequence;
            pendingNextScene = destinationScene;
            SceneLoader.LoadScene(slideshow);
        }

        [SerializeField] private SceneLoadData nextScene;
        /// <summary>
        /// The minimums keep each slide visible for a while and keep fadeDuration above zero, since
        /// the fade divides by it.
        /// </summary>
        [SerializeField, Min(0.5f)] private float slideDuration = 4.5f;
        [SerializeField, Min(0.1f)] private float fadeDuration = 0.7f;

        private RawImage currentImage;
        private RawImage incomingImage;
        private TMP_Text hintText;
        private int currentSlide;
        private int slideCount;
        private bool lastEnglish;
        private bool advanceRequested;
        private bool changingScene;
        private Sequence currentSequence;
        private SceneLoadData destination;

        private IEnumerator Start()
        {
            currentSequence = pendingSequence;
            destination = pendingNextScene;
            // Clearing right after copying means a later load of this scene without a new Queue
            // call falls back to the prologue.
            pendingSequence = Sequence.Prologue;
            pendingNextScene = null;

            var slideNumbers = currentSequence switch
            {
                Sequence.BeforeExaminer => BeforeExaminerSlides,
                Sequence.AfterExaminer => AfterExaminerSlides,
                _ => PrologueSlides
            };
            var textures = new Texture2D[slideNumbers.Length];
            for (var i = 0; i < textures.Length; i++)
            {
                textures[i] = Resources.Load<Texture2D>("Slideshow/" + slideNumbers[i]);
                // One missing image ends the coroutine before the canvas is built or the loading
                // screen is completed, and no further scene is loaded.
                if (textures[i] == null)
                {
                    Debug.LogError("Game slideshow image is missing: " + slideNumbers[i], this);
                    yield break;
                }
            }
            BuildCanvas();
            currentImage.texture = textures[0];
            // The loading screen closes only once the first slide is on screen.
            var loading = LoadingScreen.Instance;
            loading?.CompleteStep();
            loading?.Close();

            for (var index = 0; index < textures.Length; index++)
            {
                UpdateHint(index, textures.Length);
                // Reset for each slide so presses made during the previous fade do not skip the
                // new slide at once.
                advanceRequested = false;
                for (var elapsed = 0f; elapsed < slideDuration && !advanceRequested; )
                {
                    // Unscaled time keeps the timer independent of Time.timeScale, while paused
                    // frames add nothing.
                    if (!GamePauseMenu.IsPaused) elapsed += Time.unscaledDeltaTime;
                    yield return null;
                }
                // The last slide never fades. After its hold the loop exits to the scene change.
                if (index == textures.Length - 1) break;

                incomingImage.texture = textures[index + 1];
                for (var elapsed = 0f; elapsed < fadeDuration; )
                {
                    if (GamePauseMenu.IsPaused)
                    {
                        yield return null;
                        continue;
                    }
                    elapsed += Time.unscaledDeltaTime;
                    // Alpha rises linearly. With fadeDuration 0.7, after 0.35 seconds the incoming
                    // slide sits at 0.5 over the current one.
                    incomingImage.color = new Color(1f, 1f, 1f, Mathf.Clamp01(elapsed / fadeDuration));
                    yield return null;
                }
                // The incoming texture becomes the current one, and the incoming image goes
                // transparent again so the next fade starts from zero.
                currentImage.texture = incomingImage.texture;
                incomingImage.color = new Color(1f, 1f, 1f, 0f);
            }

            if (currentSequence == Sequence.AfterExaminer)
            {
                // Set before loading so Update stops toggling the pause menu and collecting input.
                changingScene = true;
                SceneLoader.LoadMainMenu();
                yield break;
            }
            // The prologue uses the inspector's nextScene, and the pre-boss slide uses the scene
            // passed to PlayBeforeExaminer.
            var next = currentSequence == Sequence.BeforeExaminer ? destination : nextScene;
            if (next == null)
            {
                Debug.LogError("Next SceneLoadData is missing from Game slideshow.", this);
                yield break;
            }
            changingScene = true;
            SceneLoader.LoadScene(next);
        }

        private void Update()
        {
            // Rebuilds the hint when the language switches mid-slide, using the index and count
            // stored by UpdateHint.
            if (hintText != null && lastEnglish != LocalizationManager.IsEnglish)
                UpdateHint(currentSlide, slideCount);
            // No seal is here to take Escape, so the slideshow opens and closes the pause menu itself.
            if (!changingScene && Keyboard.current?.escapeKey.wasPressedThisFrame == true) GamePauseMenu.Toggle();
            if (changingScene || GamePauseMenu.IsPaused) return;
            // Presses are ORed in and held until Start resets the flag, so a press between Start's
            // checks is not lost.
            advanceRequested = advanceRequested ||
                (Keyboard.current?.spaceKey.wasPressedThisFrame ?? false) ||
                (Keyboard.current?.enterKey.wasPressedThisFrame ?? false) ||
                (Mouse.current?.leftButton.wasPressedThisFrame ?? false);
        }

        private void BuildCanvas()
        {
            var canvasObject = new GameObject("Slideshow Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
            canvasObject.transform.SetParent(transform, false);
            var canvas = canvasObject.GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            // Sorting order 20 draws this canvas above overlay canvases with a lower order.
            canvas.sortingOrder = 20;
            var scaler = canvasObject.GetComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920f, 1080f);
            var camera = GetComponent<Camera>();
            camera.clearFlags = CameraClearFlags.SolidColor;
            camera.backgroundColor = Color.black;

            currentImage = MakeImage(canvasObject.transform, "Current Slide");
            // Created after the current image, so as a later sibling it is drawn on top during the
            // cross-fade.
            incomingImage = MakeImage(canvasObject.transform, "Incoming Slide");
            incomingImage.color = new Color(1f, 1f, 1f, 0f);
            BuildHint(canvasObject.transform);
        }

        private void UpdateHint(int index, int total)
        {
            currentSlide = index;
            slideCount = total;
            lastEnglish = LocalizationManager.IsEnglish;
            // For the six prologue slides in English, index 2 gives "Space / Enter / LMB — next
            // 3/6", and index 5 ends with "start the game     6/6".
            var last = index == total - 1
                ? currentSequence switch
                {
                    Sequence.BeforeExaminer => LocalizationManager.Text("начать бой", "start the fight"),
                    Sequence.AfterExaminer => LocalizationManager.Text("в меню", "to menu"),
                    _ => LocalizationManager.Text("начать игру", "start the game")
                }
                : LocalizationManager.Text("дальше", "next");
            hintText.text = LocalizationManager.Text("Пробел / Enter / ЛКМ", "Space / Enter / LMB")
                + " — " + last + "     " + (index + 1) + "/" + total;
        }

        private void BuildHint(Transform parent)
        {
            var panel = new GameObject("Slideshow Hint", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            panel.transform.SetParent(parent, false);
            var rectTransform = (RectTransform)panel.transform;
            // Anchored to the bottom centre, 24 units above the edge. Sizes are in the scaler's
            // 1920×1080 reference units.
            rectTransform.anchorMin = rectTransform.anchorMax = new Vector2(0.5f, 0f);
            rectTransform.pivot = new Vector2(0.5f, 0f);
            rectTransform.anchoredPosition = new Vector2(0f, 24f);
            rectTransform.sizeDelta = new Vector2(870f, 58f);
            panel.color = new Color(0.06f, 0.1f, 0.13f, 0.72f);
            // Raycasts are off because input is read from the devices in Update, not through UI
            // events.
            panel.raycastTarget = false;

            var text = new GameObject("Hint Text", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            text.transform.SetParent(rectTransform, false);
            var textRect = (RectTransform)text.transform;
            textRect.anchorMin = Vector2.zero;
            textRect.anchorMax = Vector2.one;
            textRect.offsetMin = textRect.offsetMax = Vector2.zero;
            text.font = TMP_Settings.defaultFontAsset;
            text.fontSize = 27f;
            text.color = Color.white;
            text.alignment = TextAlignmentOptions.Center;
            text.textWrappingMode = TextWrappingModes.NoWrap;
            text.raycastTarget = false;
            hintText = text;
        }

        private static RawImage MakeImage(Transform parent, string name)
        {
            var image = new GameObject(name, typeof(RectTransform), typeof(RawImage), typeof(AspectRatioFitter)).GetComponent<RawImage>();
            image.transform.SetParent(parent, false);
            var rect = (RectTransform)image.transform;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = rect.offsetMax = Vector2.zero;
            var fitter = image.GetComponent<AspectRatioFitter>();
            // EnvelopeParent at 16:9 makes each slide cover the whole canvas and crops the
            // overflow. On a 4:3 screen, for example, the left and right edges are cut off.
            fitter.aspectMode = AspectRatioFitter.AspectMode.EnvelopeParent;
            fitter.aspectRatio = 16f / 9f;
            image.raycastTarget = false;
            return image;
        }
    }
}
