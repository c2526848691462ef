/*
 * Inspector-edited asset that describes one loadable scene: its name, a step count, and Russian
 * and English titles and descriptions.
 */
using UnityEngine;

namespace InitializeScene.Data
{
    [CreateAssetMenu(fileName = "SceneLoadData", menuName = "Scene Loading\\Scene Load Data")]
    public class SceneLoadData : ScriptableObject
    {
        [SerializeField] private string _sceneName;
        [SerializeField] private int _initializationSteps;
        [SerializeField] private string _titleRussian;
        [SerializeField] private string _titleEnglish;
        [SerializeField, TextArea] private string _descriptionRussian;
        [SerializeField, TextArea] private string _descriptionEnglish;

        public string SceneName => _sceneName;
        public int InitializationSteps => _initializationSteps;
        /// <summary>
        /// An empty title falls back to the scene name, so the menus still have a caption; the
        /// descriptions have no fallback.
        /// </summary>
        public string TitleRussian => string.IsNullOrEmpty(_titleRussian) ? _sceneName : _titleRussian;
        public string TitleEnglish => string.IsNullOrEmpty(_titleEnglish) ? _sceneName : _titleEnglish;
        public string DescriptionRussian => _descriptionRussian;
        public string DescriptionEnglish => _descriptionEnglish;
    }
}
