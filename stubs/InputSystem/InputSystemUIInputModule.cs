// Stand-in for Unity (not the engine): the Input System's UI input module.
namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : Behaviour
    {
        /// <summary>Unity binds the default UI actions here; the stand-in's buttons are clicked by the host.</summary>
        public void AssignDefaultActions()
        {
        }
    }
}
