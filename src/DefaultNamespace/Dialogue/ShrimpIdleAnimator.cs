/*
 * Loops the shrimp's idle animation by cycling clips through a hand-built PlayableGraph. Awake
 * loads every clip under one Resources path, picks the ones named 1 and 2 (or ending in |1 and |2)
 * in that order, builds a graph whose output drives the Animator, and starts the first clip.
 * Update switches to the next clip round-robin once the current one has run its length, and
 * OnDestroy tears the graph down.
 */
#nullable enable

using System.Linq;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;

namespace DefaultNamespace.Dialogue
{
    /// <summary>
    /// Plays the two imported idle clips one after another, looping them forever.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public sealed class ShrimpIdleAnimator : MonoBehaviour
    {
        PlayableGraph graph;
        AnimationPlayableOutput output;
        AnimationClipPlayable current;
        AnimationClip[] idleClips;
        AnimationClip active;
        int nextClip;

        void Awake()
        {
            var all = Resources.LoadAll<AnimationClip>("Shrimp/KrevetkaKresloStol_Anim");
            idleClips = new[] { "1", "2" }
                .Select(name => all.FirstOrDefault(clip => clip.name.Equals(name, System.StringComparison.OrdinalIgnoreCase) ||
                    clip.name.EndsWith("|" + name, System.StringComparison.OrdinalIgnoreCase)))
                .Where(clip => clip != null)
                .ToArray();
            // With no match the component disables itself, so Update never runs; with a single
            // match that clip simply repeats.
            if (idleClips.Length == 0)
            {
                Debug.LogError("Shrimp idle clips Armature|1 and Armature|2 were not found.", this);
                enabled = false;
                return;
            }

            var animator = GetComponent<Animator>();
            // Root motion is off, so the clips cannot move the shrimp's transform.
            animator.applyRootMotion = false;
            graph = PlayableGraph.Create("Shrimp Idle");
            output = AnimationPlayableOutput.Create(graph, "Shrimp", animator);
            PlayNext();
        }

        void Update()
        {
            // Switches once the playable's local time reaches the clip length.
            if (active != null && current.IsValid() && current.GetTime() >= active.length) PlayNext();
        }

        void PlayNext()
        {
            // The old playable is destroyed so the graph does not gain a new one every cycle.
            if (current.IsValid()) graph.DestroyPlayable(current);
            // With two clips, nextClip 0, 1, 2 selects clip 1, clip 2, then clip 1 again.
            active = idleClips[nextClip++ % idleClips.Length];
            current = AnimationClipPlayable.Create(graph, active);
            output.SetSourcePlayable(current);
            graph.Play();
        }

        void OnDestroy()
        {
            // A PlayableGraph is not freed with its component, so it must be destroyed explicitly.
            if (graph.IsValid()) graph.Destroy();
        }
    }
}
