// Stand-in for the Behavior Designer package: a tree holds the tasks that the start gives it; the
// tasks themselves are not run here.
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public class Task
    {
        internal string FriendlyName;
    }

    public class SharedGameObject
    {
        public GameObject Value;
    }

    public class BehaviorTree : MonoBehaviour
    {
        internal List<Task> tasks = new List<Task>();

        public Task FindTaskWithName(string taskName) { return tasks.Find(t => t.FriendlyName == taskName); }

        public T FindTask<T>() where T : Task { return (T)tasks.Find(t => t is T); }
    }
}

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    public class LeaderFollow : Task
    {
        public SharedGameObject leader;
        public SharedGameObject[] agents;
    }
}
