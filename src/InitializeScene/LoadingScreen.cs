/*
 * A persistent loading overlay shared across scene loads through the static Instance. Begin sets
 * the step total, each CompleteStep fills the slider by one step, and Close destroys it and clears
 * Instance. After Close, callers that use null-conditional calls simply skip their updates.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DefaultNamespace.Localization;
namespace InitializeScene
{
    public class LoadingScreen : MonoBehaviour
    {
        public static LoadingScreen Instance;
        [SerializeField] private TMP_Text loadingText;

        [SerializeField] private Slider loadingSlider;

        private int _currentStep;
        private int _totalSteps;

        void Awake()
        {
            Instance = this;
            // The overlay survives the scene switch started by LevelLoad, so the level's
            // initializer can keep reporting progress on it.
            DontDestroyOnLoad(gameObject);
            loadingSlider.value = 0f;
            loadingText.text = LocalizationManager.Text("Подготавливаем игру...", "Preparing game...");
        }

        public void SetStatus(string message)
        {
            loadingText.text = message;
        }
        public void Begin(int steps)
        {
            _totalSteps = steps;
            _currentStep = 0;
            loadingSlider.value = 0f;
        }

        public void CompleteStep()
        {
            _currentStep++;
            // The slider shows the fraction of steps done, so 3 of 5 gives 0.6. This relies on
            // Begin having set a non-zero total.
            loadingSlider.value = (float)_currentStep / _totalSteps;
        }

        public void Close()
        {
            Instance = null;
            Destroy(gameObject);
        }
    }
}
