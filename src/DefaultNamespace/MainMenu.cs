/*
 * Builds and runs the main menu at runtime. Awake finds the menu canvas and its named buttons in
 * this scene, adds background art, styles the buttons, and wires the load, settings, credits and
 * exit buttons. It also builds one hidden popup window. The three pages share that popup, and
 * Toggle empties and rebuilds the content area on each opening, so a page keeps no state except
 * values read back from the localization and audio managers. StartGame and the chapter buttons
 * both end in LoadChapter, which passes the chapter to SceneLoader or, for one scene name, to
 * GameSlideshow. The generated UI is built from top-left anchored rectangles made by Rectangle,
 * Label and MakeButton.
 */
using System;
using InitializeScene.Data;
using DefaultNamespace.Localization;
using DefaultNamespace.Audio;
using InitializeScene;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DefaultNamespace
{
    public sealed class MainMenu : MonoBehaviour
    {
        /// <summary>
        /// Fallback chapter for StartGame when the saved last scene matches no entry in chapters.
        /// </summary>
        [SerializeField] private SceneLoadData gameScene;
        /// <summary>
        /// Entries listed on the Load page in array order; null entries are skipped but still take
        /// their row position, leaving a gap.
        /// </summary>
        [SerializeField] private SceneLoadData[] chapters;
        /// <summary>
        /// Used only when it is an object in this menu's own scene; otherwise Awake searches the
        /// scene for a canvas with a direct child named Buttons.
        /// </summary>
        [SerializeField] private Canvas menuCanvas;
        /// <summary>
        /// Same rule as menuCanvas: used only when it is in this scene, otherwise the canvas child
        /// named Buttons is taken.
        /// </summary>
        [SerializeField] private Transform buttonsGroup;

        private Button _startButton;
        private Button _loadButton;
        private Button _settingsButton;
        private Button _creditsButton;
        private Button _exitButton;
        /// <summary>
        /// Full-canvas transparent layer created in BuildWindow and opened and closed through
        /// _panelBlur.
        /// </summary>
        private GameObject _popup;
        private UiPanelBlur _panelBlur;
        /// <summary>
        /// Area inside the window that Toggle empties and refills for each page.
        /// </summary>
        private RectTransform _content;
        private TMP_Text _windowTitle;
        /// <summary>
        /// Page shown in the window, or None when closed; Toggle compares it to choose between
        /// closing and switching.
        /// </summary>
        private Page _currentPage;

        private void Awake()
        {
            // Unlocks and shows the cursor so the menu can be used after a scene that locked it.
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;

            Canvas canvas = menuCanvas != null && menuCanvas.gameObject.scene == gameObject.scene
                ? menuCanvas
                : FindMenuCanvas();
            if (canvas == null)
            {
                Debug.LogError("Main menu Canvas is missing.", this);
                return;
            }
            canvas.transform.localScale = Vector3.one;
            Transform panel = canvas.transform.Find("Panel");
            // Hides an existing child named Panel if there is one; the window used by this menu is
            // the one built in BuildWindow.
            if (panel != null) panel.gameObject.SetActive(false);
            // The background is placed as the first sibling, so it draws behind everything already
            // on the canvas.
            AddMenuBackground(canvas.transform);

            Transform buttons = buttonsGroup != null && buttonsGroup.gameObject.scene == gameObject.scene
                ? buttonsGroup
                : canvas.transform.Find("Buttons");
            // An early return here, or after a missing button below, leaves no listeners and no
            // window; _panelBlur stays null, which CloseWindow tolerates.
            if (buttons == null)
            {
                Debug.LogError("Main menu Buttons group is missing.", this);
                return;
            }

            // Each name must match a direct child of the buttons group exactly; FindButton logs
            // each missing one before the combined check returns.
            _startButton = FindButton(buttons, "StartButtton");
            _loadButton = FindButton(buttons, "LoadButton");
            _settingsButton = FindButton(buttons, "SettingButton");
            _creditsButton = FindButton(buttons, "CreatorsButton");
            _exitButton = FindButton(buttons, "ExitButton");

            if (_startButton == null || _loadButton == null || _settingsButton == null ||
                _creditsButton == null || _exitButton == null)
                return;

            // Runs only once all five buttons exist, so the backgrounds are not added to an
            // incomplete menu.
            AddButtonsBackground(buttons);

            UiVisuals.StyleButton(_startButton.image);
            UiVisuals.StyleButton(_loadButton.image);
            UiVisuals.StyleButton(_settingsButton.image);
            UiVisuals.StyleButton(_creditsButton.image);
            UiVisuals.StyleButton(_exitButton.image);
            // Each page button toggles its page, so a second click on the open page closes the
            // window.
            _loadButton.onClick.AddListener(() => Toggle(Page.Chapters));
            _settingsButton.onClick.AddListener(() => Toggle(Page.Settings));
            _creditsButton.onClick.AddListener(() => Toggle(Page.Credits));
            _exitButton.onClick.AddListener(ExitGame);

            // The window must exist before CloseWindow, which needs _panelBlur, and before any
            // Toggle call, which uses _content and _windowTitle; the menu starts with it closed.
            BuildWindow(canvas.transform);
            RefreshButtonLabels();
            CloseWindow();
        }

        /// <summary>
        /// The null-conditional call skips Close when there is no LoadingScreen instance.
        /// </summary>
        private void Start()
            => LoadingScreen.Instance?.Close();

        /// <summary>
        /// Searches every root object of this scene, including inactive children, and returns the
        /// first canvas with a direct child named Buttons, or null.
        /// </summary>
        private Canvas FindMenuCanvas()
        {
            foreach (GameObject root in gameObject.scene.GetRootGameObjects())
            {
                foreach (Canvas candidate in root.GetComponentsInChildren<Canvas>(true))
                {
                    if (candidate.transform.Find("Buttons") != null)
                        return candidate;
                }
            }

            return null;
        }

        /// <summary>
        /// Resumes the chapter whose scene name equals the saved last scene; when nothing was saved
        /// or no chapter matches, FindChapter gives null and gameScene is loaded.
        /// </summary>
        public void StartGame()
            => LoadChapter(FindChapter(SceneLoader.LastSceneName) ?? gameScene);
        /// <summary>
        /// A chapter whose SceneName is Scene3 goes to GameSlideshow.PlayBeforeExaminer instead of
        /// loading directly; any other value, including null, goes to SceneLoader.LoadScene, which
        /// logs and returns on null.
        /// </summary>
        private static void LoadChapter(SceneLoadData chapter)
        {
            if (chapter != null && chapter.SceneName == "Scene3")
            {
                GameSlideshow.PlayBeforeExaminer(chapter);
                return;
            }

            SceneLoader.LoadScene(chapter);
        }

        /// <summary>
        /// Looks only at direct children of parent; logs and returns null when the child is absent
        /// or has no Button.
        /// </summary>
        private static Button FindButton(Transform parent, string name)
        {
            if (parent.Find(name) is { } child && child.TryGetComponent(out Button button))
                return button;
            Debug.LogError($"Main menu button is missing: {name}");
            return null;
        }

        /// <summary>
        /// Linear search returning the first non-null entry with an exactly equal scene name, or
        /// null when chapters is unset or nothing matches.
        /// </summary>
        private SceneLoadData FindChapter(string sceneName)
        {
            if (chapters == null)
                return null;

            foreach (SceneLoadData chapter in chapters)
            {
                if (chapter != null && chapter.SceneName == sceneName)
                    return chapter;
            }

            return null;
        }

        private static string T(string russian, string english)
            => LocalizationManager.Text(russian, english);

        /// <summary>
        /// Creates a new sprite covering the whole texture with a centre pivot on every call;
        /// returns null when no texture exists at the Resources path.
        /// </summary>
        private static Sprite MenuSprite(string path)
        {
            Texture2D texture = Resources.Load<Texture2D>(path);
            return texture == null ? null : Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));
        }

        /// <summary>
        /// Stretches a full-canvas image with zero offsets behind the other children; it ignores
        /// raycasts so clicks reach the buttons. Nothing is added when the sprite is missing.
        /// </summary>
        private static void AddMenuBackground(Transform canvas)
        {
            Sprite sprite = MenuSprite("Menu/StartBackground");
            if (sprite == null) return;
            GameObject background = new("Landscape Background", typeof(RectTransform), typeof(Image));
            background.transform.SetParent(canvas, false);
            background.transform.SetAsFirstSibling();
            RectTransform rect = (RectTransform)background.transform;
            rect.anchorMin = Vector2.zero; rect.anchorMax = Vector2.one;
            rect.offsetMin = rect.offsetMax = Vector2.zero;
            Image image = background.GetComponent<Image>();
            image.sprite = sprite;
            image.raycastTarget = false;
        }

        /// <summary>
        /// Adds two images inside the buttons group, both behind the buttons: a coloured panel
        /// stretched over the whole group at index 0, and a sprite strip at index 1. The position
        /// and size passed to Rectangle are replaced by the anchor and offset settings that follow.
        /// </summary>
        private static void AddButtonsBackground(Transform buttons)
        {
            Sprite sprite = MenuSprite("Menu/ButtonsBackground");
            if (sprite == null) return;
            RectTransform panel = Rectangle(buttons, "Buttons Background", 0, 0, 500, 540, new Color(.37f, .51f, .66f));
            panel.anchorMin = Vector2.zero; panel.anchorMax = Vector2.one;
            panel.offsetMin = panel.offsetMax = Vector2.zero;
            panel.SetAsFirstSibling();
            RectTransform border = Rectangle(buttons, "Snow Border", 0, 0, 500, 105, Color.white);
            border.anchorMin = new Vector2(0, 1); border.anchorMax = Vector2.one;
            // With both anchors on the top edge, an offsetMin y of -105 gives the strip a fixed
            // height of 105 whatever the group's height.
            border.offsetMin = new Vector2(0, -105); border.offsetMax = Vector2.zero;
            border.GetComponent<Image>().sprite = sprite;
            border.SetSiblingIndex(1);
        }

        /// <summary>
        /// Relies on SceneLoadData falling back to the scene name when a title is empty.
        /// </summary>
        private static string ChapterTitle(SceneLoadData chapter)
            => LocalizationManager.IsEnglish ? chapter.TitleEnglish : chapter.TitleRussian;

        /// <summary>
        /// Called again after a language change, because the captions are plain text set once.
        /// </summary>
        private void RefreshButtonLabels()
        {
            SetButtonText(_startButton, T("Старт", "Start"));
            SetButtonText(_loadButton, T("Загрузить", "Load"));
            SetButtonText(_settingsButton, T("Настройки", "Settings"));
            SetButtonText(_creditsButton, T("Авторы", "Credits"));
            SetButtonText(_exitButton, T("Выйти", "Exit"));
        }

        private static void SetButtonText(Button button, string caption)
        {
            // Writes to the first TMP_Text under the button; a button without one keeps its text.
            TMP_Text text = button.GetComponentInChildren<TMP_Text>();
            if (text != null)
                text.text = caption;
        }

        /// <summary>
        /// Builds the shared window: a transparent full-canvas popup driven by a UiPanelBlur on
        /// this object, a centred panel shifted 270 units right, a title, a close button at the top
        /// right and an empty content area.
        /// </summary>
        private void BuildWindow(Transform canvas)
        {
            RectTransform popup = Rectangle(canvas, "Menu Popup", 0, 0, 0, 0, Color.clear);
            popup.anchorMin = Vector2.zero; popup.anchorMax = Vector2.one;
            popup.offsetMin = popup.offsetMax = Vector2.zero;
            _popup = popup.gameObject;
            _panelBlur = gameObject.AddComponent<UiPanelBlur>();
            _panelBlur.Initialize(_popup);

            RectTransform panel = Rectangle(popup, "Menu Window", 0, 0, 720, 600, new Color(.95f, .95f, .95f, .96f));
            panel.anchorMin = panel.anchorMax = new Vector2(.5f, .5f);
            panel.pivot = new Vector2(.5f, .5f);
            panel.anchoredPosition = new Vector2(270, 0);
            Image panelImage = panel.GetComponent<Image>();
            Sprite backgroundSprite = MenuSprite("Menu/PanelBackground");
            if (backgroundSprite != null)
            {
                panelImage.sprite = backgroundSprite;
                panelImage.color = Color.white;
            }
            // Unlike other Rectangle images, the panel catches raycasts, so clicks on its empty
            // area do not pass through to the menu behind.
            panelImage.raycastTarget = true;

            _windowTitle = Label(panel, "Window Title", 30, 20, 590, 48, "", 32);
            // The close button starts at left 648 and is 50 wide, so it ends at 698 inside the
            // 720-wide panel.
            MakeButton(panel, "Close", "", 648, 14, 50, 50, CloseWindow, true);
            // Content starts 88 units down, below the 48-unit title that begins at 20, and is 660
            // by 480.
            _content = Rectangle(panel, "Content", 30, 88, 660, 480, Color.clear);
            _content.GetComponent<Image>().raycastTarget = false;
        }

        /// <summary>
        /// Clicking the page that is already open or opening closes the window; any other page
        /// opens it and replaces the content.
        /// </summary>
        private void Toggle(Page page)
        {
            if (_panelBlur.IsOpenOrOpening && _currentPage == page)
            {
                CloseWindow();
                return;
            }

            _currentPage = page;
            _panelBlur.Open();

            foreach (Transform child in _content)
            {
                // Destroy takes effect at the end of the frame, so each child is deactivated first
                // to keep the old page from showing under the new one during that frame; the
                // deferred removal also leaves the foreach intact.
                child.gameObject.SetActive(false);
                Destroy(child.gameObject);
            }

            switch (page)
            {
                case Page.Chapters: ShowChapters(); break;
                case Page.Settings: ShowSettings(); break;
                case Page.Credits: ShowCredits(); break;
            }
        }

        private void CloseWindow()
        {
            _currentPage = Page.None;
            if (_panelBlur != null) _panelBlur.Close();
        }

        private void ShowChapters()
        {
            _windowTitle.text = T("Загрузить", "Load");
            if (chapters == null) return;

            // The viewport masks the list and scrolls it vertically only, clamped at both ends.
            RectTransform viewport = Rectangle(_content, "Chapter Viewport", 0, 0, 660, 460, Color.clear);
            viewport.GetComponent<Image>().raycastTarget = true;
            viewport.gameObject.AddComponent<RectMask2D>();
            ScrollRect scroll = viewport.gameObject.AddComponent<ScrollRect>();
            scroll.viewport = viewport;
            scroll.horizontal = false;
            scroll.vertical = true;
            scroll.movementType = ScrollRect.MovementType.Clamped;
            scroll.scrollSensitivity = 35f;

            // Each row takes 78 units, a 64-unit button plus a 14-unit gap, and the list is at
            // least as tall as the 460 viewport. For example, 8 chapters give 624 and scroll by
            // 164, while 4 chapters give 312, which is raised to 460, so nothing scrolls.
            RectTransform list = Rectangle(viewport, "Chapters", 0, 0, 650, Mathf.Max(460, chapters.Length * 78), Color.clear);
            scroll.content = list;

            for (int i = 0; i < chapters.Length; i++)
            {
                SceneLoadData chapter = chapters[i];
                if (chapter == null) continue;
                // chapter is a fresh local in each iteration, so each lambda loads its own
                // chapter.
                MakeButton(list, chapter.SceneName, ChapterTitle(chapter), 0, i * 78, 630, 64, () => LoadChapter(chapter));
            }
        }

        private void ShowSettings()
        {
            _windowTitle.text = T("Настройки", "Settings");
            Label(_content, "Language Label", 0, 0, 620, 40, T("Язык", "Language"), 25);
            MakeButton(_content, "Russian", "Русский", 0, 48, 310, 58, () => ChangeLanguage("ru_RU"));
            MakeButton(_content, "English", "English", 330, 48, 310, 58, () => ChangeLanguage("en_US"));
            // The sliders start from the current AudioManager.Instance values and report each
            // change back through its setters.
            AddVolumeSlider(T("Фоновый звук", "Background audio"), 145, AudioManager.Instance.BackgroundVolume, AudioManager.Instance.SetBackgroundVolume);
            AddVolumeSlider(T("Звуковые эффекты", "Sound effects"), 285, AudioManager.Instance.EffectsVolume, AudioManager.Instance.SetEffectsVolume);
        }

        /// <summary>
        /// Resetting _currentPage keeps Toggle from treating Settings as the open page and closing
        /// it, so the page is rebuilt in the new language.
        /// </summary>
        private void ChangeLanguage(string language)
        {
            LocalizationManager.SetLanguage(language);
            RefreshButtonLabels();
            _currentPage = Page.None;
            Toggle(Page.Settings);
        }

        /// <summary>
        /// Adds a caption, a percentage readout and a slider at the given top offset in _content.
        /// With the slider's default 0 to 1 range, the readout is the value times 100, rounded:
        /// 0.456 shows 46%.
        /// </summary>
        private void AddVolumeSlider(string caption, int top, float value, Action<float> onChange)
        {
            Label(_content, caption + " Label", 0, top, 550, 40, caption, 25);
            TMP_Text amount = Label(_content, caption + " Value", 555, top, 85, 40, Mathf.RoundToInt(value * 100) + "%", 22);
            RectTransform sliderRect = Rectangle(_content, caption + " Slider", 0, top + 55, 640, 26, new Color(.75f, .75f, .75f));
            sliderRect.GetComponent<Image>().raycastTarget = true;
            Slider slider = sliderRect.gameObject.AddComponent<Slider>();

            RectTransform fill = Rectangle(sliderRect, "Fill", 0, 0, 640, 26, new Color(.22f, .55f, .90f));
            fill.anchorMin = Vector2.zero; fill.anchorMax = Vector2.one;
            fill.offsetMin = fill.offsetMax = Vector2.zero;
            // The handle is 38 tall against the 26-unit track and starts 6 units above it, so it
            // overhangs by 6 on each side.
            RectTransform handle = Rectangle(sliderRect, "Handle", 0, -6, 18, 38, Color.white);
            slider.fillRect = fill;
            slider.handleRect = handle;
            slider.targetGraphic = handle.GetComponent<Image>();
            // Sets the start value without invoking onValueChanged, so building the page does not
            // call onChange.
            slider.SetValueWithoutNotify(value);
            slider.onValueChanged.AddListener(next => { onChange(next); amount.text = Mathf.RoundToInt(next * 100) + "%"; });
        }

        /// <summary>
        /// Role headings are localized; the names below them are fixed text.
        /// </summary>
        private void ShowCredits()
        {
            _windowTitle.text = T("Авторы", "Credits");
            Label(_content, "Programmer", 0, 0, 630, 42, T("Программист", "Programmer"), 25);
            Label(_content, "Programmer Name", 0, 47, 630, 42, "Петров Иван", 25);
            Label(_content, "Modelers", 0, 132, 630, 42, T("Моделеры", "3D artists"), 25);
            Label(_content, "Modeler One", 0, 179, 630, 42, "Сидорова Анна", 25);
            Label(_content, "Modeler Two", 0, 226, 630, 42, "Кузнецова Мария", 25);
            Label(_content, "Modeler Three", 0, 273, 630, 42, "Орлова Дарья", 25);
        }

        /// <summary>
        /// Creates an image anchored and pivoted at the parent's top-left corner. top is measured
        /// downward, so top 88 becomes anchoredPosition y -88. Raycasts start off, and callers turn
        /// them on where clicks are needed.
        /// </summary>
        private static RectTransform Rectangle(Transform parent, string name, float left, float top, float width, float height, Color color)
        {
            GameObject go = new(name, typeof(RectTransform), typeof(Image));
            go.transform.SetParent(parent, false);
            RectTransform rect = (RectTransform)go.transform;
            rect.anchorMax = rect.anchorMin = new Vector2(0, 1);
            rect.pivot = new Vector2(0, 1);
            rect.anchoredPosition = new Vector2(left, -top);
            rect.sizeDelta = new Vector2(width, height);
            Image image = go.GetComponent<Image>();
            image.color = color;
            image.raycastTarget = false;
            return rect;
        }

        /// <summary>
        /// Same top-left placement as Rectangle, with a text component that uses the default TMP
        /// font, stays on one line and shows an ellipsis when the caption is too wide.
        /// </summary>
        private static TMP_Text Label(Transform parent, string name, float left, float top, float width, float height, string caption, float size)
        {
            GameObject go = new(name, typeof(RectTransform), typeof(TextMeshProUGUI));
            go.transform.SetParent(parent, false);
            RectTransform rect = (RectTransform)go.transform;
            rect.anchorMax = rect.anchorMin = new Vector2(0, 1);
            rect.pivot = new Vector2(0, 1);
            rect.anchoredPosition = new Vector2(left, -top);
            rect.sizeDelta = new Vector2(width, height);
            TextMeshProUGUI text = go.GetComponent<TextMeshProUGUI>();
            text.text = caption;
            text.font = TMP_Settings.defaultFontAsset;
            text.fontSize = size;
            text.color = new Color(.2f, .2f, .2f);
            text.textWrappingMode = TextWrappingModes.NoWrap;
            text.overflowMode = TextOverflowModes.Ellipsis;
            text.raycastTarget = false;
            return text;
        }

        /// <summary>
        /// The close variant gets the close sprite with its aspect kept and no label; other buttons
        /// get a centred caption filling the whole rect.
        /// </summary>
        private Button MakeButton(Transform parent, string name, string caption, float left, float top, float width, float height, Action action, bool close = false)
        {
            RectTransform rect = Rectangle(parent, name, left, top, width, height, Color.white);
            Image image = rect.GetComponent<Image>();
            UiVisuals.StyleButton(image, close);
            image.raycastTarget = true;
            Button button = rect.gameObject.AddComponent<Button>();
            button.targetGraphic = image;
            if (!close)
                Label(rect, "Text", 0, 0, width, height, caption, 24).alignment = TextAlignmentOptions.Center;
            button.onClick.AddListener(() => action());
            return button;
        }

        private static void ExitGame()
        {
            Application.Quit();
        }

        /// <summary>
        /// None means the window is closed.
        /// </summary>
        private enum Page { None, Chapters, Settings, Credits }
    }
}
