// Stand-in for Unity (not the engine): EventSystem.
namespace UnityEngine.EventSystems
{
    /// <summary>The scene's UI event system; current is the one enabled last.</summary>
    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; private set; }

        private void OnEnable() => current = this;

        private void OnDisable()
        {
            if (current == this) current = null;
        }
    }
}
