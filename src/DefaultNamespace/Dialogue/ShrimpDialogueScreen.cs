/*
 * Runs a modal quiz-and-story screen for the shrimp conversation. Open lazily creates one shared
 * instance, whose Awake builds a hidden overlay canvas; Open then saves the cursor and
 * camera-input state, renders the current page and shows the panel. Pages move Intro → Question →
 * Dossier → Question … → Finale: a correct answer shows the matching dossier chapter and Continue
 * advances questionIndex, while a wrong answer only sets the feedback text. Each Render rebuilds
 * the page's buttons from page and questionIndex, which persist across Close and Open, so
 * reopening resumes where the player left off.
 */
#nullable enable

using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;
using Unity.Cinemachine;
using DefaultNamespace.Audio;
using DefaultNamespace.Localization;

namespace DefaultNamespace.Dialogue
{
    /// <summary>
    /// Keyboard/mouse sequential dialogue screen with six knowledge questions.
    /// Each correct answer opens the next chapter of the dossier.
    /// </summary>
    public sealed class ShrimpDialogueScreen : MonoBehaviour
    {
        /// <summary>
        /// Single shared screen, assigned in Awake and cleared in OnDestroy; every Open reuses it,
        /// which is why quiz progress survives closing.
        /// </summary>
        static ShrimpDialogueScreen instance;
        /// <summary>
        /// Each entry's Correct indexes its three answers; Render always shows exactly three
        /// choices and the intro promises six questions, so entries must keep three answers and
        /// the table must stay at six.
        /// </summary>
        static readonly Question[] Questions = new[]
        {
            new Question("Чем тюлени дышат?", "What do seals breathe with?",
                new[] { "Жабрами", "Лёгкими", "Через кожу" }, new[] { "Gills", "Lungs", "Through their skin" }, 1,
                "Начало", "The beginning",
                "Когда-то Проверяющий был хорошим сотрудником: приходил вовремя, внимательно читал документы и почти никогда не ошибался.",
                "The Examiner used to be a good employee. He arrived on time, read documents carefully, and almost never made mistakes."),
            new Question("Что такое баг в игре?", "What is a bug in a game?",
                new[] { "Ошибка в программе", "Игровой предмет", "Новый уровень" }, new[] { "A programming error", "An item", "A new level" }, 0,
                "Повышение", "The promotion",
                "За хорошую работу его повысили. Он получил отдельный кабинет, больше полномочий и понял, что теперь за ним почти никто не следит.",
                "His good work earned him a promotion, a private office, and more authority. He realized almost no one was watching him anymore."),
            new Question("Для чего тюленю толстый слой жира?", "Why does a seal have a thick layer of fat?",
                new[] { "Чтобы сохранять тепло", "Чтобы быстрее плавать", "Чтобы лучше видеть под водой" }, new[] { "To stay warm", "To swim faster", "To see better underwater" }, 0,
                "Лень", "Laziness",
                "Постепенно Проверяющий начал опаздывать, всё реже вставал из кресла и стал есть прямо за рабочим столом. Его любимой фразой стало: «И так сойдёт».",
                "The Examiner began arriving late, rarely left his chair, and ate at his desk. His favorite phrase became: ‘Good enough.’"),
            new Question("Что важнее всего на геймджеме?", "What matters most at a game jam?",
                new[] { "Закончить рабочую игру", "Сделать огромный открытый мир", "Добавить как можно больше механик" }, new[] { "Finish a working game", "Build a huge open world", "Add as many mechanics as possible" }, 0,
                "Ошибка", "The mistake",
                "Со временем он перестал нормально проверять документы. В день появления тюленя Проверяющий ел бургер, мельком посмотрел направление и нажал не ту клавишу. Исправлять ошибку ему было лень.",
                "He stopped checking documents properly. The day the seal appeared, he was eating a burger, glanced at the assignment, and pressed the wrong key. He was too lazy to fix it."),
            new Question("Что лучше делать после собственной ошибки?", "What should you do after making a mistake?",
                new[] { "Признать её и исправить", "Сделать вид, что ничего не произошло", "Обвинить кого-нибудь другого" }, new[] { "Admit and fix it", "Pretend nothing happened", "Blame someone else" }, 0,
                "Еда", "Food",
                "Креветка: «Раз уж ты всё равно собираешься к нему идти… Если Проверяющий попадёт в тебя бургером — будет больно. Если попадёт колой — станешь липким и будешь двигаться медленнее. А если словишь и бургер, и колу — будет совсем неприятно». ",
                "Shrimp: ‘If you're going to see him anyway… A burger will hurt. Cola will make you sticky and slow. Getting hit by both will be even worse.’"),
            new Question("Что полезнее для человека?", "What is healthier for a person?",
                new[] { "Иногда двигаться и отдыхать от работы", "Никогда не вставать с кресла", "Есть только пончики" }, new[] { "Move and take breaks sometimes", "Never leave the chair", "Eat only doughnuts" }, 0,
                "Стол", "The desk",
                "Креветка: «И ещё кое-что. Когда Проверяющий сильно злится, он бьёт по столу. От удара расходится мощная волна, которая может отбросить тебя далеко назад. Если увидишь, что он замахивается — готовься». ",
                "Shrimp: ‘One more thing. When the Examiner gets angry, he slams his desk. A powerful wave can throw you far back. When he winds up, get ready.’")
        };

        /// <summary>
        /// Root of the dialogue UI, created as its own scene object rather than as a child of this
        /// one, so OnDestroy destroys it explicitly.
        /// </summary>
        GameObject canvasObject;
        UiPanelBlur panelBlur;
        RectTransform panel;
        TMP_Text title, body, feedback;
        /// <summary>
        /// Owner from the latest Open; told when the sixth chapter is finished and when the player
        /// chooses to face the Examiner.
        /// </summary>
        ShrimpConversation shrimp;
        /// <summary>
        /// Starts at Intro by default and is never reset, so a finished quiz reopens on the Finale
        /// page.
        /// </summary>
        Page page;
        /// <summary>
        /// Index into Questions for both the Question and Dossier pages; it reaches
        /// Questions.Length only on the Finale page, which does not index the table.
        /// </summary>
        int questionIndex;
        /// <summary>
        /// Cursor state captured by Open and restored by Close.
        /// </summary>
        CursorLockMode previousLock;
        bool previousCursorVisible;
        /// <summary>
        /// Both languages are kept so Render can rewrite the line through LocalizationManager; they
        /// stay set until a correct answer, so a reopened screen still shows the last wrong-answer
        /// message.
        /// </summary>
        string feedbackRussian, feedbackEnglish;
        /// <summary>
        /// Camera input controller that is switched off while the screen is open; its prior enabled
        /// flag is kept so Close restores it instead of forcing it on.
        /// </summary>
        CinemachineInputAxisController cameraInput;
        bool cameraInputWasEnabled;

        /// <summary>
        /// False when no instance exists yet; otherwise it defers to the blur panel's
        /// open-or-opening state.
        /// </summary>
        public static bool IsOpen => instance != null && instance.panelBlur != null && instance.panelBlur.IsOpenOrOpening;

        /// <summary>
        /// AddComponent runs Awake immediately, which assigns instance and builds the UI, so
        /// panelBlur and the text fields exist before Render is called below.
        /// </summary>
        public static void Open(ShrimpConversation owner)
        {
            if (instance == null) instance = new GameObject("Shrimp Dialogue").AddComponent<ShrimpDialogueScreen>();
            instance.shrimp = owner;
            instance.previousLock = Cursor.lockState;
            instance.previousCursorVisible = Cursor.visible;
            // Only the first controller found is disabled.
            instance.cameraInput = FindAnyObjectByType<CinemachineInputAxisController>();
            if (instance.cameraInput != null)
            {
                instance.cameraInputWasEnabled = instance.cameraInput.enabled;
                instance.cameraInput.enabled = false;
            }
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            // Rendering before panelBlur.Open means the panel already shows the current page when
            // it appears.
            instance.Render();
            instance.panelBlur.Open();
            AudioManager.Instance.PlayDialogueBlip();
        }

        void Awake()
        {
            instance = this;
            // Buttons need an EventSystem to receive clicks, so one with the Input System UI
            // module and its default actions is created only when the scene has none.
            if (EventSystem.current == null)
            {
                var eventSystem = new GameObject("Dialogue EventSystem", typeof(EventSystem));
                eventSystem.AddComponent<InputSystemUIInputModule>().AssignDefaultActions();
            }
            BuildUi();
        }

        void Update()
        {
            // Escape closes the screen only while it is open or opening.
            if (IsOpen && Keyboard.current?.escapeKey.wasPressedThisFrame == true) Close();
        }

        void BuildUi()
        {
            // A screen-space overlay canvas scaled against a 1920x1080 reference, so the fixed
            // pixel layout below scales with the window size.
            canvasObject = new GameObject("Dialogue Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));
            var canvas = canvasObject.GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = 80;
            var scaler = canvasObject.GetComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920f, 1080f);
            // The blur component lives on this object and is given the canvas; IsOpen, Open and
            // Close all go through it.
            panelBlur = gameObject.AddComponent<UiPanelBlur>();
            panelBlur.Initialize(canvasObject);

            // The centered 1080x720 dossier panel is the parent that Place positions every text
            // and button against, from its top-left corner.
            panel = new GameObject("Dossier", typeof(RectTransform), typeof(Image)).GetComponent<RectTransform>();
            panel.SetParent(canvasObject.transform, false);
            panel.anchorMin = panel.anchorMax = new Vector2(0.5f, 0.5f);
            panel.pivot = new Vector2(0.5f, 0.5f);
            panel.sizeDelta = new Vector2(1080f, 720f);
            panel.GetComponent<Image>().color = new Color(0.06f, 0.10f, 0.15f, 0.98f);

            title = MakeText("Title", 55f, 35f, 910f, 62f, 38f);
            body = MakeText("Body", 60f, 120f, 960f, 430f, 30f);
            feedback = MakeText("Feedback", 60f, 638f, 940f, 48f, 25f);
            feedback.color = new Color(1f, 0.67f, 0.55f);

            // With close set, MakeButton applies the close style and adds no label, hence the
            // empty caption; this button is kept out of the buttons list, so it survives every
            // re-render.
            MakeButton("Close", 980f, 26f, 58f, 48f, "", Close, true);
            // The canvas starts hidden until Open shows it.
            canvasObject.SetActive(false);
        }

        /// <summary>
        /// The text ignores raycasts, so overlapping text never swallows clicks meant for the
        /// buttons.
        /// </summary>
        TMP_Text MakeText(string name, float x, float y, float width, float height, float fontSize)
        {
            var tmp = new GameObject(name, typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            var rect = (RectTransform)tmp.transform;
            rect.SetParent(panel, false);
            Place(rect, x, y, width, height);
            tmp.font = TMP_Settings.defaultFontAsset;
            tmp.fontSize = fontSize;
            tmp.color = Color.white;
            tmp.alignment = TextAlignmentOptions.TopLeft;
            tmp.textWrappingMode = TextWrappingModes.Normal;
            tmp.raycastTarget = false;
            return tmp;
        }

        /// <summary>
        /// Every click first plays the dialogue blip and then runs the action; only non-close
        /// buttons get a centered caption label inset 10 by 3 units.
        /// </summary>
        Button MakeButton(string name, float x, float y, float width, float height, string caption, Action action, bool close = false)
        {
            var button = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
            var rect = (RectTransform)button.transform;
            rect.SetParent(panel, false);
            Place(rect, x, y, width, height);
            var image = button.GetComponent<Image>();
            UiVisuals.StyleButton(image, close);
            button.targetGraphic = image;
            button.onClick.AddListener(() => { AudioManager.Instance.PlayDialogueBlip(); action(); });
            if (!close)
            {
                var label = new GameObject("Label", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
                label.transform.SetParent(rect, false);
                var labelRect = (RectTransform)label.transform;
                labelRect.anchorMin = Vector2.zero;
                labelRect.anchorMax = Vector2.one;
                labelRect.offsetMin = new Vector2(10f, 3f);
                labelRect.offsetMax = new Vector2(-10f, -3f);
                label.font = TMP_Settings.defaultFontAsset;
                label.fontSize = 25f;
                label.color = new Color(0.04f, 0.08f, 0.12f);
                label.alignment = TextAlignmentOptions.Center;
                label.textWrappingMode = TextWrappingModes.Normal;
                label.text = caption;
                label.raycastTarget = false;
            }
            return button;
        }

        /// <summary>
        /// Anchors and pivots at the parent's top-left and negates y, so x and y are offsets right
        /// and down; for example, the title at (55, 35) gets anchoredPosition (55, -35).
        /// </summary>
        static void Place(RectTransform rect, float x, float y, float width, float height)
        {
            rect.anchorMin = rect.anchorMax = new Vector2(0f, 1f);
            rect.pivot = new Vector2(0f, 1f);
            rect.anchoredPosition = new Vector2(x, -y);
            rect.sizeDelta = new Vector2(width, height);
        }

        /// <summary>
        /// Holds only the page-specific buttons made by AddButton, so Render can clear them without
        /// touching the close button.
        /// </summary>
        readonly List<GameObject> buttons = new List<GameObject>();
        void AddButton(string name, float y, string caption, Action action)
        {
            // Every page button shares x 70, width 940 and height 55; only its vertical offset
            // varies.
            buttons.Add(MakeButton(name, 70f, y, 940f, 55f, caption, action).gameObject);
        }

        void Render()
        {
            // Destroy takes effect at the end of the frame, so a button whose click handler calls
            // Render stays intact while the handler finishes, and clearing the list right away
            // lets the new page's buttons be added.
            foreach (var button in buttons) Destroy(button);
            buttons.Clear();
            // Reprints whatever feedback is stored, which is empty after a correct answer.
            feedback.text = LocalizationManager.Text(feedbackRussian, feedbackEnglish);
            switch (page)
            {
                case Page.Intro:
                    title.text = LocalizationManager.Text("КРЕВЕТКА", "SHRIMP");
                    body.text = LocalizationManager.Text(
                        "Креветка: «Хочешь узнать, что случилось с Проверяющим и как с ним бороться? Сыграем в игру. Ответь правильно на шесть вопросов — и я открою тебе его досье».",
                        "Shrimp: ‘Want to know what happened to the Examiner and how to fight him? Let's play. Answer six questions correctly and I'll open his dossier.’");
                    AddButton("Start Quiz", 555f, LocalizationManager.Text("Сыграть", "Play"), () => { page = Page.Question; Render(); });
                    break;

                case Page.Question:
                    var q = Questions[questionIndex];
                    title.text = LocalizationManager.Text($"ВОПРОС {questionIndex + 1} / {Questions.Length}", $"QUESTION {questionIndex + 1} / {Questions.Length}");
                    body.text = LocalizationManager.Text(q.Russian, q.English);
                    // Always three rows, at y 405, 474 and 543 (69 apart, 55 high); the last ends
                    // at 598, above the feedback line at 638.
                    for (int i = 0; i < 3; i++)
                    {
                        // The for-loop variable is shared by all iterations, so each lambda
                        // captures its own copy; otherwise every button would answer with 3.
                        int choice = i;
                        string answer = LocalizationManager.Text(q.AnswersRussian[i], q.AnswersEnglish[i]);
                        // Each caption gets a letter prefix computed by offsetting a character
                        // code by i.
                        AddButton($"Answer {i}", 405f + i * 69f, $"{(char)('\u0410' + i)}) {answer}", () => Answer(choice));
                    }
                    break;

                case Page.Dossier:
                    // Uses the same questionIndex as the question just answered, so chapter N
                    // follows question N; Next increments it only afterwards.
                    var story = Questions[questionIndex];
                    title.text = LocalizationManager.Text(
                        $"ДОСЬЕ {questionIndex + 1} / {Questions.Length} — {story.ChapterRussian}",
                        $"DOSSIER {questionIndex + 1} / {Questions.Length} — {story.ChapterEnglish}");
                    body.text = LocalizationManager.Text(story.StoryRussian, story.StoryEnglish);
                    AddButton("Next", 565f, LocalizationManager.Text("Дальше", "Continue"), Next);
                    break;

                case Page.Finale:
                    title.text = LocalizationManager.Text("ДОСЬЕ ЗАКРЫТО", "DOSSIER CLOSED");
                    body.text = LocalizationManager.Text(
                        "Креветка закрывает досье.\n\n«Вот и вся история. Когда-то он был хорошим работником. Потом решил, что ему всё можно. Перестал следить за работой. Потом — за собой. А потом ему стало всё равно».\n\nКреветка смотрит на тюленя.\n\n«Поэтому, что бы с тобой ни произошло дальше… не становись ленивым».",
                        "The shrimp closes the dossier.\n\n‘That's the whole story. He was once a good worker. Then he thought he could do anything. He stopped caring about his work, then himself, until he cared about nothing.’\n\nThe shrimp looks at the seal.\n\n‘Whatever happens next, don't become lazy.’");
                    AddButton("Face Examiner", 585f, LocalizationManager.Text("Встретиться лицом к лицу", "Face the Examiner"), () =>
                    {
                        // Closes first, so the cursor and camera are restored before the owner
                        // takes over.
                        Close();
                        shrimp?.FaceExaminer();
                    });
                    break;
            }
        }

        /// <summary>
        /// A wrong answer only updates the feedback text and keeps the same buttons, so the player
        /// retries the same question until the answer matches Correct.
        /// </summary>
        void Answer(int choice)
        {
            if (choice != Questions[questionIndex].Correct)
            {
                feedbackRussian = "Неверно. Попробуй ещё раз.";
                feedbackEnglish = "Not quite. Try again.";
                feedback.text = LocalizationManager.Text(feedbackRussian, feedbackEnglish);
                return;
            }
            // The feedback is cleared before the dossier page so the message does not carry over
            // to later questions.
            feedbackRussian = feedbackEnglish = "";
            page = Page.Dossier;
            Render();
        }

        void Next()
        {
            // After the sixth dossier, questionIndex goes from 5 to 6, which equals
            // Questions.Length, so the Finale shows and the owner is told the story is complete.
            questionIndex++;
            if (questionIndex >= Questions.Length)
            {
                page = Page.Finale;
                shrimp?.StoryComplete();
            }
            else page = Page.Question;
            Render();
        }

        void Close()
        {
            // Only hides the panel; the instance, page and questionIndex remain for the next Open.
            panelBlur.Close();
            if (cameraInput != null) cameraInput.enabled = cameraInputWasEnabled;
            Cursor.lockState = previousLock;
            Cursor.visible = previousCursorVisible;
        }

        void OnDestroy()
        {
            // Clears the static only if it still points here, so a newer instance is not orphaned.
            if (instance == this) instance = null;
            if (canvasObject != null) Destroy(canvasObject);
        }

        /// <summary>
        /// Listed in the order the player moves through them.
        /// </summary>
        enum Page { Intro, Question, Dossier, Finale }
        /// <summary>
        /// Immutable quiz entry; Correct indexes both answer arrays, which must match position by
        /// position.
        /// </summary>
        sealed class Question
        {
            public readonly string Russian, English, ChapterRussian, ChapterEnglish, StoryRussian, StoryEnglish;
            public readonly string[] AnswersRussian, AnswersEnglish;
            public readonly int Correct;
            public Question(string russian, string english, string[] answersRussian, string[] answersEnglish, int correct, string chapterRussian, string chapterEnglish, string storyRussian, string storyEnglish)
            {
                Russian = russian;
                English = english;
                AnswersRussian = answersRussian;
                AnswersEnglish = answersEnglish;
                Correct = correct;
                ChapterRussian = chapterRussian;
                ChapterEnglish = chapterEnglish;
                StoryRussian = storyRussian;
                StoryEnglish = storyEnglish;
            }
        }
    }
}
