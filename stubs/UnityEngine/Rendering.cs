// Stand-in for the Unity engine's camera, renderers and particle systems. Nothing is drawn: a renderer
// holds what the scripts set on it (material, colour, property block), and the start's `show` prints
// it; a particle system only keeps the time its object shows.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        internal float fieldOfView = 60f;

        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in Engine.cameras)
                {
                    if (!camera.destroyed && camera.enabled && camera.gameObject.activeInHierarchy && camera.CompareTag("MainCamera")) return camera;
                }
                return null;
            }
        }

        float TanHalf { get { return (float)Math.Tan(fieldOfView * Math.PI / 360.0); } }
        float Aspect { get { return Screen.width / (float)Screen.height; } }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            return new Ray(transform.position, transform.rotation * ViewPoint(pos, 1f));
        }

        /// <summary>The point pos.z units in front of the camera under the screen pixel.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 pos)
        {
            return transform.position + transform.rotation * ViewPoint(pos, pos.z);
        }

        Vector3 ViewPoint(Vector3 pos, float depth)
        {
            float nx = pos.x / Screen.width * 2 - 1, ny = pos.y / Screen.height * 2 - 1;
            return new Vector3(nx * TanHalf * Aspect * depth, ny * TanHalf * depth, depth);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float nx = local.x / (local.z * TanHalf * Aspect), ny = local.y / (local.z * TanHalf);
            return new Vector3((nx + 1) / 2 * Screen.width, (ny + 1) / 2 * Screen.height, local.z);
        }
    }

    public class Material : Object
    {
    }

    public class Shader : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value) { colors[name] = value; }
    }

    public class Renderer : Component
    {
        [NonSerialized] internal MaterialPropertyBlock block = new MaterialPropertyBlock();
        public bool enabled = true;

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.colors.Clear();
            foreach (var pair in block.colors) properties.colors[pair.Key] = pair.Value;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            block = new MaterialPropertyBlock();
            foreach (var pair in properties.colors) block.colors[pair.Key] = pair.Value;
        }
    }

    public class MeshRenderer : Renderer
    {
        public Material material;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class TrailRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
    }

    /// <summary>A one-shot effect whose stop action is Disable: it plays when its object turns on and
    /// turns the object off again once its duration has run, as the engine's effects end themselves.</summary>
    public sealed class ParticleSystem : Behaviour
    {
        internal float duration = 5f;

        void OnEnable()
        {
            Engine.AddTimer(this, "Stop", duration, -1f, () => gameObject.SetActive(false));
        }

        void OnDisable()
        {
            Engine.CancelTimers(this, null);
        }
    }
}
