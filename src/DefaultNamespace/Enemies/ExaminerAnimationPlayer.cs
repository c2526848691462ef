/*
 * Plays single animation clips on an Animator through a PlayableGraph rather than an Animator
 * controller. Awake loads every clip under one Resources path, connects a graph output to the
 * Animator and freezes one clip at its first frame. Play finds a clip by name, swaps it in as the
 * only source and returns its length; OnDestroy frees the graph.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;

namespace DefaultNamespace.Enemies
{
[RequireComponent(typeof(Animator))]
public sealed class ExaminerAnimationPlayer : MonoBehaviour
{
    private AnimationClip[] clips;

    private PlayableGraph graph;

    private AnimationPlayableOutput output;

    private AnimationClipPlayable current;

    private void Awake()
    {
        clips=Resources.LoadAll<AnimationClip>("Examiner/DistributingCtylCtol_Anim");
        Animator animator=GetComponent<Animator>();
        animator.applyRootMotion=false;
        graph=PlayableGraph.Create("Examiner Animations");
        output=AnimationPlayableOutput.Create(graph,"Examiner",animator);
        HoldIdle();
    }

    public float Play(string name)
    {
        // The first clip whose name matches exactly, or ends in "|" plus the name, is used,
        // ignoring case.
        AnimationClip clip=clips.FirstOrDefault(candidate=>candidate.name.Equals(name,System.StringComparison.OrdinalIgnoreCase)||
            candidate.name.EndsWith("|"+name,System.StringComparison.OrdinalIgnoreCase));
        if(clip==null)
        {
            Debug.LogWarning("Examiner animation was not found: "+name,this);return 0f;
        }

        // The previous playable is destroyed, so the output plays only one clip at a time.
        if(current.IsValid())graph.DestroyPlayable(current);
        current=AnimationClipPlayable.Create(graph,clip);
        output.SetSourcePlayable(current);
        graph.Play();
        // The returned length is the clip's length in seconds, at normal speed.
        return clip.length;
    }

    public void HoldIdle()
    {
        if(clips==null||clips.Length==0)return;
        Play("BURGER");
        if(!current.IsValid())return;
        current.SetTime(0);
        // Time zero with speed zero holds the clip on its first frame.
        current.SetSpeed(0);
    }

    private void OnDestroy()
    {
        if(graph.IsValid())graph.Destroy();
    }
}
}
