// Stand-in for the Unity engine's Animator. It holds bool, int and float parameters and the current
// state. The clips are not played; the events that they would send are sent by name from a small
// table that the start gives, when the parameter that plays the clip turns on.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string state;

        public bool IsName(string name) { return state == name; }
    }

    public abstract class StateMachineBehaviour
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>One row of the clip table: when parameter turns on, the state becomes state (if
        /// any), and the clip sends message (if any) at time seconds, while the parameter is still on.</summary>
        internal class Clip
        {
            public string parameter, state, message;
            public float time;
        }

        internal List<Clip> clips = new List<Clip>();
        internal List<KeyValuePair<string, StateMachineBehaviour>> stateBehaviours = new List<KeyValuePair<string, StateMachineBehaviour>>();
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] internal string state = "";

        public float speed = 1f;

        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            parameters[name] = value;
            if (was || !value) return;
            foreach (Clip clip in clips)
            {
                if (clip.parameter != name) continue;
                if (clip.state != null) state = clip.state;
                if (clip.message == null) continue;
                Clip row = clip;
                Engine.AddTimer(this, null, row.time / (speed > 0 ? speed : 1f), -1f, () =>
                {
                    if (!destroyed && gameObject.activeInHierarchy && GetBool(row.parameter)) gameObject.SendMessage(row.message);
                });
            }
        }

        public void SetInteger(string name, int value) { parameters[name] = value; }

        internal bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && (bool)v; }
        internal int GetInteger(string name) { return parameters.TryGetValue(name, out object v) ? (int)v : 0; }

        public void Play(string stateName)
        {
            state = stateName;
            foreach (var pair in stateBehaviours)
            {
                if (pair.Key == stateName) pair.Value.OnStateEnter(this, new AnimatorStateInfo { state = stateName }, 0);
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { state = state }; }
    }
}
