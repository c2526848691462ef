/*
 * Shows one timed speech banner at the top of the screen for bear, boss or orca lines, built
 * entirely in code on first request. The static entry points create a single GameObject on demand;
 * its Awake registers it as the shared instance and builds the panel and two labels. Each
 * successful show is gated by one shared cooldown, fills the labels in the current language, makes
 * the panel opaque and plays a sound. Update then fades the panel out over the last 0.35 seconds.
 */
using DefaultNamespace.Audio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DefaultNamespace.Enemies
{
    public sealed class BearBattleDialogue : MonoBehaviour
    {
        /// <summary>
        /// Russian and English arrays are read in parallel with one index chosen in Show, so each
        /// pair must keep the same length and order: 16 bear lines and 10 boss lines.
        /// </summary>
        private static readonly string[] BearLinesRussian =
        {
            "Ты такой аппетитный!", "У нас сегодня гость!", "Эй, куда ты спешишь?",
            "Постой, познакомимся!", "Лёд скользкий, осторожнее!", "Пахнет вкусным обедом!",
            "Кажется, ты заблудился!", "Не забудь про разминку!", "Вот это ловкий тюлень!",
            "Проверим, кто быстрее?", "Медведи любят гостей!", "Не прячься за сугробом!",
            "Так просто не проскочишь!", "Сыграем в догонялки?", "Наш лёд, наши правила!",
            "О, свежие следы!"
        };

        private static readonly string[] BearLinesEnglish =
        {
            "You look so tasty!", "We have a guest today!", "Hey, where are you going?",
            "Wait, let's get acquainted!", "The ice is slippery. Careful!", "Smells like a lovely lunch!",
            "I think you're lost!", "Don't skip your warm-up!", "What a nimble seal!",
            "Let's see who's faster!", "Bears love visitors!", "Don't hide behind the snow!",
            "You won't slip by so easily!", "Want to play chase?", "Our ice, our rules!",
            "Oh, fresh tracks!"
        };

        private static readonly string[] BossLinesRussian =
        {
            "Ты добрался до меня? Смело!", "Гости сами ко мне приходят!", "Посмотрим, на что ты способен.",
            "Ты выглядишь аппетитно!", "Мои медведи уже заждались!", "Попробуй обойти меня!",
            "Ловкий, но хватит ли сил?", "На этом льду я главный!", "Удиви меня, тюлень!",
            "Хорошая разминка для вожака!"
        };

        private static readonly string[] BossLinesEnglish =
        {
            "You reached me? Bold move!", "My guests come to me!", "Let's see what you can do.",
            "You look rather tasty!", "My bears have been waiting!", "Try to get past me!",
            "Quick, but can you keep up?", "I'm in charge on this ice!", "Impress me, little seal!",
            "A nice warm-up for a leader!"
        };

        /// <summary>
        /// The cooldown is measured from the start of a line, so after a banner hides at 3.2
        /// seconds no other line, from any bear, boss or orca, can appear until 6.5 seconds.
        /// </summary>
        private const float DisplayDuration = 3.2f;
        private const float GlobalCooldown = 6.5f;

        private static BearBattleDialogue instance;
        private CanvasGroup group;
        private TMP_Text speakerLabel;
        private TMP_Text lineLabel;
        private float shownAt;
        private float hideAt;
        private float nextLineAt;
        /// <summary>
        /// -1 means no line has been shown yet from that pool, so the first pick is uniform over
        /// the whole array.
        /// </summary>
        private int lastBearLine = -1;
        private int lastBossLine = -1;

        /// <summary>
        /// Returns false for a null or dead speaker or while the cooldown runs. Adding the
        /// component in the GameObject constructor runs Awake at once, so instance is set before
        /// the return line reads it.
        /// </summary>
        public static bool TryShow(BearEnemy speaker, bool boss)
        {
            if (speaker == null || !speaker.IsAlive) return false;
            if (instance == null)
                new GameObject("Bear Battle Dialogue", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler), typeof(BearBattleDialogue));
            return instance != null && instance.Show(speaker, boss);
        }

        /// <summary>
        /// The caller supplies both translations and LocalizationManager chooses one. This path
        /// repeats Show's cooldown and timing steps but plays the dialogue blip instead of a roar.
        /// </summary>
        public static bool TryShowOrca(string russianLine, string englishLine)
        {
            if (instance == null)
                new GameObject("Battle Dialogue", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler), typeof(BearBattleDialogue));
            if (instance == null || Time.time < instance.nextLineAt) return false;
            instance.nextLineAt = Time.time + GlobalCooldown;
            instance.shownAt = Time.time;
            instance.hideAt = instance.shownAt + DisplayDuration;
            instance.speakerLabel.text = Localization.LocalizationManager.Text("КАСАТКА", "ORCA");
            instance.lineLabel.text = Localization.LocalizationManager.Text(russianLine, englishLine);
            instance.group.alpha = 1f;
            AudioManager.Instance.PlayDialogueBlip();
            return true;
        }

        /// <summary>
        /// Raycasts are disabled on the image and group so the banner never intercepts clicks.
        /// Alpha starts at 0, which keeps the panel hidden and lets Update skip work.
        /// </summary>
        private void Awake()
        {
            instance = this;
            var canvas = GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = 30;
            var scaler = GetComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920f, 1080f);
            scaler.matchWidthOrHeight = 0.5f;

            var panel = new GameObject("Dialogue Panel", typeof(RectTransform), typeof(Image), typeof(CanvasGroup));
            panel.transform.SetParent(transform, false);
            var rect = (RectTransform)panel.transform;
            // Anchored to the top centre and pivoting from its top edge, the 960 by 126 panel
            // hangs 72 reference units below the top of a 1920 by 1080 scaled canvas.
            rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 1f);
            rect.pivot = new Vector2(0.5f, 1f);
            rect.anchoredPosition = new Vector2(0f, -72f);
            rect.sizeDelta = new Vector2(960f, 126f);
            var image = panel.GetComponent<Image>();
            image.color = new Color(0.06f, 0.07f, 0.08f, 0.82f);
            image.raycastTarget = false;
            group = panel.GetComponent<CanvasGroup>();
            group.alpha = 0f;
            group.blocksRaycasts = false;
            group.interactable = false;

            // The speaker label fills the top 28 percent of the panel and the line label the lower
            // 74 percent, so the two overlap slightly.
            speakerLabel = CreateLabel(rect, "Speaker", new Vector2(0f, 0.72f), new Vector2(1f, 1f), 22f, new Color(1f, 0.78f, 0.55f));
            lineLabel = CreateLabel(rect, "Line", Vector2.zero, new Vector2(1f, 0.74f), 36f, Color.white);
        }

        /// <summary>
        /// Stretches the label between the given anchors with 20 units of horizontal padding. With
        /// no wrapping, a long line stays on one row and is cut off with an ellipsis.
        /// </summary>
        private static TMP_Text CreateLabel(Transform parent, string name, Vector2 anchorMin, Vector2 anchorMax, float size, Color color)
        {
            var go = new GameObject(name, typeof(RectTransform), typeof(TextMeshProUGUI));
            go.transform.SetParent(parent, false);
            var rt = (RectTransform)go.transform;
            rt.anchorMin = anchorMin;
            rt.anchorMax = anchorMax;
            rt.offsetMin = new Vector2(20f, 0f);
            rt.offsetMax = new Vector2(-20f, 0f);
            var text = go.GetComponent<TextMeshProUGUI>();
            text.font = TMP_Settings.defaultFontAsset;
            text.fontSize = size;
            text.color = color;
            text.alignment = TextAlignmentOptions.Center;
            text.textWrappingMode = TextWrappingModes.NoWrap;
            text.overflowMode = TextOverflowModes.Ellipsis;
            text.raycastTarget = false;
            return text;
        }

        private bool Show(BearEnemy speaker, bool boss)
        {
            if (Time.time < nextLineAt) return false;
            nextLineAt = Time.time + GlobalCooldown;
            shownAt = Time.time;
            hideAt = shownAt + DisplayDuration;
            var ru = boss ? BossLinesRussian : BearLinesRussian;
            var en = boss ? BossLinesEnglish : BearLinesEnglish;
            int previous = boss ? lastBossLine : lastBearLine;
            // Random.Range with ints excludes its maximum, so the offset is 1 to Length-1 and the
            // result never repeats the previous index. Example with 16 bear lines: previous 15
            // plus offset 3 gives 18 % 16 = 2.
            int index = previous < 0 ? Random.Range(0, ru.Length) : (previous + Random.Range(1, ru.Length)) % ru.Length;
            if (boss) lastBossLine = index;
            else lastBearLine = index;
            speakerLabel.text = boss ? Localization.LocalizationManager.Text("МЕДВЕДЬ ПРЕДВОДИТЕЛЬ", "BEAR CHIEFTAIN") :
                Localization.LocalizationManager.Text("МЕДВЕДЬ", "BEAR");
            // Reads IsEnglish directly so both arrays use the same index.
            lineLabel.text = Localization.LocalizationManager.IsEnglish ? en[index] : ru[index];
            group.alpha = 1f;
            AudioManager.Instance.Play2D(AudioCue.BearRoar, 0.55f);
            return true;
        }

        private void Update()
        {
            // Nothing happens while hidden or until 0.35 seconds before hideAt. After that, alpha
            // is the remaining time over 0.35: 0.175 seconds left gives 0.5, and once past hideAt
            // the clamp gives 0, which ends the fade.
            if (group.alpha <= 0f || Time.time < hideAt - 0.35f) return;
            group.alpha = Mathf.Clamp01((hideAt - Time.time) / 0.35f);
        }

        private void OnDestroy()
        {
            // Clears the static only if this object is the registered one, so the next show call
            // builds a fresh banner.
            if (instance == this) instance = null;
        }
    }
}
