// Stand-in for Unity (not the engine): a playable graph that plays one clip and advances its time each frame.
using System.Collections.Generic;
using UnityEngine.Animations;

namespace UnityEngine.Playables
{
    // Per-graph state behind the struct handles.
    internal sealed class GraphData
    {
        internal bool playing, destroyed;
        internal readonly List<OutputData> outputs = new List<OutputData>();
    }

    internal sealed class ClipData
    {
        internal GraphData graph;
        internal AnimationClip clip;
        internal double time, speed = 1d;
        internal bool destroyed;
    }

    internal sealed class OutputData
    {
        internal Animator animator;
        internal ClipData source;
    }

    public struct PlayableGraph
    {
        static readonly List<GraphData> graphs = new List<GraphData>();
        internal GraphData data;

        public static PlayableGraph Create(string name)
        {
            var graph = new GraphData();
            graphs.Add(graph);
            return new PlayableGraph { data = graph };
        }

        public bool IsValid() => data != null && !data.destroyed;
        public void Play() { if (IsValid()) data.playing = true; }

        public void Destroy()
        {
            if (!IsValid()) return;
            data.destroyed = true;
            graphs.Remove(data);
        }

        public void DestroyPlayable(AnimationClipPlayable playable)
        {
            if (playable.data != null) playable.data.destroyed = true;
        }

        // Each frame, after LateUpdate: a playing graph's clip time moves by scaled frame time at its speed;
        // the output's Animator shows the clip's name.
        internal static void FrameUpdate()
        {
            foreach (var graph in graphs.ToArray())
            {
                if (!graph.playing) continue;
                foreach (var output in graph.outputs)
                {
                    var source = output.source;
                    if (source == null || source.destroyed) continue;
                    source.time += Time.deltaTime * source.speed;
                    // Only the clip time advances and the state name is set; no pose is evaluated
                    // onto the model's transforms, which a Unity animation graph does.
                    if (output.animator != null) output.animator.CurrentState = source.clip != null ? source.clip.name : null;
                }
            }
        }
    }
}

namespace UnityEngine.Animations
{
    using UnityEngine.Playables;

    public struct AnimationClipPlayable
    {
        internal ClipData data;

        public static AnimationClipPlayable Create(PlayableGraph graph, AnimationClip clip) =>
            new AnimationClipPlayable { data = new ClipData { graph = graph.data, clip = clip } };

        public bool IsValid() => data != null && !data.destroyed && data.graph != null && !data.graph.destroyed;
        public double GetTime() => data != null ? data.time : 0d;
        public void SetTime(double value) { if (data != null) data.time = value; }
        public void SetSpeed(double value) { if (data != null) data.speed = value; }
    }

    public struct AnimationPlayableOutput
    {
        internal OutputData data;

        public static AnimationPlayableOutput Create(PlayableGraph graph, string name, Animator target)
        {
            var output = new OutputData { animator = target };
            graph.data?.outputs.Add(output);
            return new AnimationPlayableOutput { data = output };
        }

        public void SetSourcePlayable(AnimationClipPlayable playable)
        {
            if (data == null) return;
            data.source = playable.data;
            if (data.animator != null && playable.data?.clip != null) data.animator.CurrentState = playable.data.clip.name;
        }
    }
}
