// Stand-in for the Unity engine's Transform hierarchy and the UI's RectTransform.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        public Transform parent { get { return parentTransform; } }
        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }
        public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { World(out Vector3 p, out Quaternion r, out Vector3 s); return p; }
            set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { World(out Vector3 p, out Quaternion r, out Vector3 s); return r; }
            set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        /// <summary>The world position, rotation and scale, in one walk up the hierarchy.</summary>
        internal void World(out Vector3 worldPosition, out Quaternion worldRotation, out Vector3 worldScale)
        {
            if (parentTransform == null)
            {
                worldPosition = localPos;
                worldRotation = localRot;
                worldScale = localScl;
                return;
            }
            parentTransform.World(out Vector3 p, out Quaternion r, out Vector3 s);
            worldPosition = p + r * Vector3.Scale(s, localPos);
            worldRotation = r * localRot;
            worldScale = Vector3.Scale(s, localScl);
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        internal Vector3 lossyScale
        {
            get { World(out Vector3 p, out Quaternion r, out Vector3 s); return s; }
        }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            World(out Vector3 p, out Quaternion r, out Vector3 s);
            Vector3 local = Quaternion.Inverse(r) * (point - p);
            return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
        }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            AttachTo(newParent);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                localScl = newParent == null ? scale : new Vector3(scale.x / newParent.lossyScale.x, scale.y / newParent.lossyScale.y, scale.z / newParent.lossyScale.z);
            }
            bool now = gameObject.activeInHierarchy;
            if (!was && now) Engine.Activate(gameObject);
            else if (was && !now) Engine.Deactivate(gameObject);
        }

        internal void AttachTo(Transform newParent)
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            else Engine.roots.Add(gameObject);
        }

        internal virtual void CopyLocal(Transform source)
        {
            localPos = source.localPos;
            localRot = source.localRot;
            localScl = source.localScl;
        }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : rotation * translation;
        }

        public void LookAt(Transform target) { LookAt(target.position); }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction.magnitude > 1e-6f) rotation = Quaternion.LookRotation(direction);
        }

        /// <summary>Finds a child by a path of names separated by '/', inactive children included.</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null) return null;
                current = next;
            }
            return current;
        }
    }

    public class RectTransform : Transform
    {
        internal Vector2 size;

        public Vector2 anchoredPosition
        {
            // Read and written as the local x and y, which matches the engine only when the
            // anchors sit at the parent's pivot; the engine measures it from the anchors.
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>
        /// Always centred here, as if the pivot were (0.5, 0.5); the engine places the rect by the
        /// actual pivot.
        /// </summary>
        public Rect rect { get { return new Rect(-size.x / 2, -size.y / 2, size.x, size.y); } }

        internal override void CopyLocal(Transform source)
        {
            base.CopyLocal(source);
            size = ((RectTransform)source).size;
        }
    }
}
