// Stand-in for the Spine runtime (Spine, Spine.Unity). There is no art: the state records the
// animation of each track and what is queued after it, and the host raises events by name.
using System.Collections.Generic;

namespace Spine
{
    public class EventData
    {
        public string Name;
    }

    public class Event
    {
        public EventData Data;
    }

    public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);

    public class AnimationState
    {
        public readonly Dictionary<int, string> current = new Dictionary<int, string>();
        public readonly Dictionary<int, string> queued = new Dictionary<int, string>();

        public event EventDelegate Event;

        public void SetAnimation(int trackIndex, string animationName, bool loop)
        {
            current[trackIndex] = animationName;
            queued.Remove(trackIndex);
        }

        public void AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            if (current.ContainsKey(trackIndex))
            {
                queued[trackIndex] = animationName;
            }
            else
            {
                current[trackIndex] = animationName;
            }
        }

        /// <summary>
        /// Host side: stands in for an event key of the playing animation on track 0.
        /// </summary>
        public void RaiseEvent(string name)
        {
            if (Event != null)
            {
                Event(this, 0, new Spine.Event { Data = new EventData { Name = name } });
            }
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : UnityEngine.MonoBehaviour
    {
        public AnimationState state = new AnimationState();
    }
}
