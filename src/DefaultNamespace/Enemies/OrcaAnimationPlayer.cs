using System.Linq;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;

namespace DefaultNamespace.Enemies
{
    /// <summary>
    /// Plays the orca model's clips one at a time on its Animator, as ExaminerAnimationPlayer does.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public sealed class OrcaAnimationPlayer : MonoBehaviour
    {
        private AnimationClip[] clips;
        private PlayableGraph graph;
        private AnimationPlayableOutput output;
        private AnimationClipPlayable current;
        private AnimationClip playing;
        private bool playingLoops;
        /// <summary>When a one-shot clip reaches its end and is held on its last frame.</summary>
        private float holdAt = float.PositiveInfinity;

        private void Awake()
        {
            clips = Resources.LoadAll<AnimationClip>("Orca/Kasatk");
            Animator animator = GetComponent<Animator>();
            animator.applyRootMotion = false;
            graph = PlayableGraph.Create("Orca Animations");
            output = AnimationPlayableOutput.Create(graph, "Orca", animator);
        }

        public float Play(string name, bool loop = true)
        {
            // Same match as the Examiner's: the exact name or one ending in "|" plus it, any case.
            AnimationClip clip = clips.FirstOrDefault(candidate =>
                candidate.name.Equals(name, System.StringComparison.OrdinalIgnoreCase) ||
                candidate.name.EndsWith("|" + name, System.StringComparison.OrdinalIgnoreCase));
            if (clip == null)
            {
                Debug.LogWarning("Orca animation was not found: " + name, this);
                return 0f;
            }

            // OrcaBoss asks for its walk and run every frame; the loop already playing goes on.
            if (loop && playingLoops && clip == playing && current.IsValid()) return clip.length;

            if (current.IsValid()) graph.DestroyPlayable(current);
            current = AnimationClipPlayable.Create(graph, clip);
            output.SetSourcePlayable(current);
            graph.Play();
            playing = clip;
            playingLoops = loop;
            holdAt = loop ? float.PositiveInfinity : Time.time + clip.length;
            return clip.length;
        }

        private void Update()
        {
            // A one-shot clip stops on its last frame instead of starting over.
            if (Time.time < holdAt || !current.IsValid()) return;
            holdAt = float.PositiveInfinity;
            current.SetTime(playing.length);
            current.SetSpeed(0);
        }

        private void OnDestroy()
        {
            // The graph is created by hand, so it is destroyed here to free it.
            if (graph.IsValid()) graph.Destroy();
        }
    }
}
