// Stand-in for Unity (not the engine): EventSystem and BaseInputModule.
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

    /// <summary>Base of the input modules that feed an EventSystem.</summary>
    public abstract class BaseInputModule : Behaviour
    {
    }
}
