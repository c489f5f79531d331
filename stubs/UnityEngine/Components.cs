/*
 * Stand-in for UnityEngine's built-in components, plain and without drawing: Renderer (a material
 * of its own on first access), MeshFilter, Camera (main is the enabled one tagged MainCamera),
 * Light, Projector, Canvas, CanvasGroup, colliders, CharacterController (moves and stops on a
 * collider below it), Rigidbody, Physics.Raycast against collider bounds, Animator (keeps what is
 * set on it) and AudioSource (playing until its clip's length has passed; volume kept in 0..1).
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material instance;
        [NonSerialized] private Renderer instanceOwner;

        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }

        public Material material
        {
            get
            {
                if (instanceOwner != this)
                {
                    instance = new Material(sharedMaterial ?? new Material(Shader.Find("Standard")));
                    instanceOwner = this;
                    sharedMaterial = instance;
                }
                return instance;
            }
            set
            {
                sharedMaterial = instance = value;
                instanceOwner = this;
            }
        }

        /// <summary>
        /// This stub keeps only one material slot, so the array holds at most that one instanced
        /// material, while a Unity renderer can carry several materials and returns one entry for
        /// each.
        /// </summary>
        public Material[] materials { get { return sharedMaterial == null ? new Material[0] : new[] { material }; } }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Camera : Behaviour
    {
        private float? m_aspect;

        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); } }
        public float aspect { get { return m_aspect ?? (float)Screen.width / Screen.height; } set { m_aspect = value; } }
        public float fieldOfView { get; set; } = 60;
        public float orthographicSize { get; set; } = 5;
        public RenderTexture targetTexture { get; set; }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1;
    }

    public class Projector : Behaviour
    {
        public Material material { get; set; }
        public float aspectRatio { get; set; } = 1;
        public float fieldOfView { get; set; } = 60;
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        /// <summary>
        /// These bounds scale the box but ignore the transform's rotation, unlike Unity, whose
        /// collider bounds enclose the rotated box in world space.
        /// </summary>
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); } }
    }

    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float height { get; set; } = 2;
        public float radius { get; set; } = 0.5f;
        public bool isGrounded { get; private set; }

        public override Bounds bounds { get { return new Bounds(transform.position + center, new Vector3(2 * radius, height, 2 * radius)); } }

        /// <summary>
        /// Only level or downward motion is checked, and only against collider tops under the moved
        /// footprint, lifting onto the highest one it would sink into; sideways motion passes
        /// through walls and nothing is returned, unlike Unity, which slides along colliders and
        /// returns CollisionFlags.
        /// </summary>
        public void Move(Vector3 motion)
        {
            Bounds from = bounds;
            Vector3 target = transform.position + motion;
            float bottom = from.min.y, lowest = bottom + motion.y;
            isGrounded = false;
            if (motion.y <= 0)
                foreach (Collider other in Physics.Active().Where(c => c != this))
                {
                    Bounds b = other.bounds;
                    bool over = from.min.x + motion.x <= b.max.x && from.max.x + motion.x >= b.min.x
                        && from.min.z + motion.z <= b.max.z && from.max.z + motion.z >= b.min.z;
                    if (!over || b.max.y > bottom + 1e-4f || b.max.y < lowest) continue;
                    lowest = b.max.y;
                    target.y = transform.position.y + (lowest - bottom);
                    isGrounded = true;
                }
            transform.position = target;
        }
    }

    /// <summary>
    /// No simulation runs in this stub, so velocity and gravity are only stored, whereas Unity
    /// moves a non-kinematic body on each physics step.
    /// </summary>
    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public Vector3 velocity { get; set; }
    }

    public static class Physics
    {
        internal static IEnumerable<Collider> Active() { return Object.FindObjectsOfType<Collider>().Where(c => c.enabled); }

        // A ray hits a collider whose bounds it enters within maxDistance; a ray that starts inside
        // a collider does not hit that one, as in Unity.
        public static bool Raycast(Ray ray, float maxDistance)
        {
            foreach (Collider c in Active())
            {
                Bounds b = c.bounds;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                bool miss = false;
                for (int axis = 0; axis < 3 && !miss; axis++)
                {
                    float o = Axis(ray.origin, axis), d = Axis(ray.direction, axis), min = Axis(b.min, axis), max = Axis(b.max, axis);
                    if (Math.Abs(d) < 1e-8f)
                    {
                        miss = o < min || o > max;
                        continue;
                    }
                    float t1 = (min - o) / d, t2 = (max - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                    miss = near > far;
                }
                if (!miss && near >= 0 && near <= maxDistance) return true;
            }
            return false;
        }

        private static float Axis(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }
    }

    public class Animator : Behaviour
    {
        public List<string> triggers = new List<string>();
        public List<string> trueBools = new List<string>();
        public string state;
        public float speed { get; set; } = 1;

        public void SetTrigger(string name) { triggers.Add(name); }
        public void SetBool(string name, bool value) { trueBools.Remove(name); if (value) trueBools.Add(name); }
        public void Play(string stateName) { state = stateName; }
        /// <summary>
        /// Layer and normalizedTime are ignored here, unlike Unity, which starts the state on that
        /// layer at that point of its timeline.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) { state = stateName; }
    }

    public class AudioSource : Behaviour
    {
        private bool playing;
        private double endTime, oneShotEnd;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        private float m_volume = 1;
        public float volume { get { return m_volume; } set { m_volume = Mathf.Clamp01(value); } }
        public int plays;

        public bool isPlaying { get { return playing && (loop || Engine.time < endTime) || Engine.time < oneShotEnd; } }

        public void Play()
        {
            playing = clip != null;
            if (playing) endTime = Engine.time + clip.length;
            plays++;
        }

        public void Stop()
        {
            playing = false;
            oneShotEnd = 0;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            oneShotEnd = Math.Max(oneShotEnd, Engine.time + oneShot.length);
            plays++;
        }
    }
}
