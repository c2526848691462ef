// Stand-in for Unity (not the engine): Animator and RuntimeAnimatorController, keeping state only.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        internal readonly string[] stateNames;
        public AnimationClip[] animationClips { get; }

        // Stand-in extra: the host builds a controller from its state names and clips.
        public RuntimeAnimatorController(string[] stateNames, AnimationClip[] clips)
        {
            this.stateNames = stateNames ?? new string[0];
            animationClips = clips ?? new AnimationClip[0];
        }
    }

    public class Animator : Behaviour
    {
        const string BaseLayer = "Base Layer.";

        public RuntimeAnimatorController runtimeAnimatorController;
        public bool applyRootMotion;
        public float speed = 1f;

        [System.NonSerialized] Dictionary<int, float> floats;

        // Stand-in extra: the state (or playable clip) now shown, for the host's `show` and tests.
        [field: System.NonSerialized] public string CurrentState { get; internal set; }

        // FNV-1a over the characters: stable across runs.
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name) { hash ^= c; hash *= 16777619; }
                return (int)hash;
            }
        }

        string FindState(int hash)
        {
            if (runtimeAnimatorController == null) return null;
            foreach (var state in runtimeAnimatorController.stateNames)
                if (StringToHash(BaseLayer + state) == hash || StringToHash(state) == hash) return state;
            return null;
        }

        public bool HasState(int layerIndex, int stateID) => layerIndex == 0 && FindState(stateID) != null;

        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration)
        {
            var state = FindState(stateHashName);
            if (state != null) CurrentState = state;
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            var state = FindState(StringToHash(stateName));
            if (state != null) CurrentState = state;
        }

        // Moves the value toward its target over dampTime, as a damped parameter does.
        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            floats ??= new Dictionary<int, float>();
            floats.TryGetValue(id, out var current);
            floats[id] = dampTime > 0f ? Mathf.Lerp(current, value, deltaTime / dampTime) : value;
        }
    }
}
