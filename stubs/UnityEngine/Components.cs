// Stand-in for UnityEngine's built-in components: Camera (perspective projection), colliders with
// trigger overlaps checked each fixed step (world-space boxes), Rigidbody, Animator (parameters
// only), AudioSource (plays for the clip's length; no sound), and NavMeshAgent
// (UnityEngine.AI: straight-line moves towards the destination at `speed`).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public Color backgroundColor = Color.black;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        static Camera s_main;

        public static Camera main
        {
            get
            {
                if (s_main != null && s_main.isActiveAndEnabled && s_main.tag == "MainCamera")
                {
                    return s_main;
                }
                s_main = null;
                foreach (GameObject go in Engine.AllObjects(true))
                {
                    Camera c = go.GetComponent<Camera>();
                    if (go.tag == "MainCamera" && c != null && c.enabled) return s_main = c;
                }
                return null;
            }
        }

        float aspect { get { return (float)Screen.width / Screen.height; } }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float halfH = local.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfW = halfH * aspect;
            if (Math.Abs(halfH) < 1e-6f)
            {
                return new Vector3(0.5f, 0.5f, local.z);
            }
            return new Vector3(0.5f + local.x / halfW * 0.5f, 0.5f + local.y / halfH * 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float halfH = v.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 local = new Vector3((v.x - 0.5f) * 2 * halfH * aspect, (v.y - 0.5f) * 2 * halfH, v.z);
            return transform.position + transform.rotation * local;
        }
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;
        public Vector3 center;

        internal virtual Vector3 LocalSize { get { return Vector3.one; } }

        public Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.Scale(transform.lossyScale, LocalSize);
                Vector3 c = transform.TransformPoint(center);
                Vector3 half = s * 0.5f;
                // The box turned with the object: its axis-aligned extent.
                Quaternion r = transform.rotation;
                Vector3 ax = r * new Vector3(half.x, 0, 0), ay = r * new Vector3(0, half.y, 0), az = r * new Vector3(0, 0, half.z);
                Vector3 ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                    Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                return new Bounds(c, ext * 2);
            }
        }

        static readonly HashSet<KeyValuePair<Collider, Collider>> s_touching = new HashSet<KeyValuePair<Collider, Collider>>();

        static Collider()
        {
            Engine.FixedStep += CheckTriggers;
        }

        /// <summary>Trigger pairs: OnTriggerEnter/Stay/Exit on both objects when a trigger overlaps another collider.</summary>
        static void CheckTriggers()
        {
            List<Collider> all = new List<Collider>();
            List<Bounds> boxes = new List<Bounds>();
            foreach (Component c in Engine.AllComponents(false))
            {
                if (c is Collider col && col.enabled)
                {
                    all.Add(col);
                    boxes.Add(col.bounds);
                }
            }
            HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    // Pairs are tested only by their world boxes, so rotated or capsule shapes
                    // overlap more often than their real shape would. Unity sends trigger messages
                    // only when one of the two has a Rigidbody, but this stub never looks for one.
                    if ((a.isTrigger || b.isTrigger) && a.m_go != b.m_go && boxes[i].Intersects(boxes[j]))
                    {
                        now.Add(new KeyValuePair<Collider, Collider>(a, b));
                    }
                }
            }
            foreach (KeyValuePair<Collider, Collider> p in now)
            {
                bool stay = s_touching.Contains(p);
                Notify(p, stay ? "OnTriggerStay" : "OnTriggerEnter");
            }
            foreach (KeyValuePair<Collider, Collider> p in s_touching)
            {
                if (!now.Contains(p) && p.Key != null && p.Value != null)
                {
                    Notify(p, "OnTriggerExit");
                }
            }
            s_touching.Clear();
            s_touching.UnionWith(now);
        }

        static void Notify(KeyValuePair<Collider, Collider> p, string message)
        {
            foreach (Component c in p.Key.m_go.m_components.ToArray())
            {
                if (c is MonoBehaviour m && m.enabled && p.Value != null) Engine.Send(c, message, p.Value);
            }
            foreach (Component c in p.Value.m_go.m_components.ToArray())
            {
                if (c is MonoBehaviour m && m.enabled && p.Key != null) Engine.Send(c, message, p.Key);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override Vector3 LocalSize { get { return size; } }
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2;
        internal override Vector3 LocalSize { get { return new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2); } }
    }

    public sealed class Rigidbody : Component
    {
        /// <summary>
        /// Only the flag is kept. Unlike Unity, no body here falls, moves or collides.
        /// </summary>
        public bool isKinematic;
    }

    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, object> m_params = new Dictionary<string, object>();

        /// <summary>
        /// The value is only stored. No state machine runs and nothing animates, unlike Unity's
        /// Animator.
        /// </summary>
        public void SetBool(string name, bool value) { m_params[name] = value; }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public int frequency { get; private set; }
        public int channels { get; private set; }
        public int samples { get; private set; }

        /// <summary>Reads the header of a PCM WAV file for its length.</summary>
        internal static AudioClip FromWav(string name, byte[] data)
        {
            AudioClip clip = new AudioClip { name = name, frequency = 8000, channels = 1 };
            int bits = 16, dataSize = 0;
            for (int i = 12; i + 8 <= data.Length;)
            {
                string id = System.Text.Encoding.ASCII.GetString(data, i, 4);
                int size = BitConverter.ToInt32(data, i + 4);
                if (id == "fmt ")
                {
                    clip.channels = BitConverter.ToInt16(data, i + 10);
                    clip.frequency = BitConverter.ToInt32(data, i + 12);
                    bits = BitConverter.ToInt16(data, i + 22);
                }
                else if (id == "data")
                {
                    dataSize = Math.Min(size, data.Length - i - 8);
                    break;
                }
                i += 8 + size + (size & 1);
            }
            clip.samples = dataSize / Math.Max(1, clip.channels * bits / 8);
            clip.length = (float)clip.samples / clip.frequency;
            return clip;
        }
    }

    /// <summary>No sound is made: a clip "plays" for its length in unscaled time unless it loops.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        [NonSerialized] float m_startedAt = -1;

        public bool isPlaying
        {
            get
            {
                if (m_startedAt < 0 || clip == null || !isActiveAndEnabled) return false;
                return loop || Time.unscaledTime - m_startedAt < clip.length;
            }
        }

        public void Play() { m_startedAt = Time.unscaledTime; }
        public void Stop() { m_startedAt = -1; }
    }
}

namespace UnityEngine.AI
{
    /// <summary>Moves straight at the destination at `speed`, turning to face the way it goes.</summary>
    public sealed class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        [NonSerialized] bool m_hasPath;
        [NonSerialized] Vector3 m_destination;

        /// <summary>
        /// This is always false because a destination takes effect at once, whereas Unity reports
        /// true while its path is being computed.
        /// </summary>
        public bool pathPending { get { return false; } }
        public float remainingDistance { get { return m_hasPath ? Vector3.Distance(Flat(transform.position), Flat(m_destination)) : 0; } }

        static Vector3 Flat(Vector3 v) { return new Vector3(v.x, 0, v.z); }

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            m_destination = target;
            m_hasPath = true;
            return true;
        }

        void Update()
        {
            if (!m_hasPath)
            {
                return;
            }
            Vector3 pos = transform.position;
            Vector3 to = new Vector3(m_destination.x, pos.y, m_destination.z) - pos;
            float step = speed * Time.deltaTime;
            // stoppingDistance is never read, so the agent moves all the way to the destination.
            // Unity's agent stops within that distance.
            if (to.magnitude <= step)
            {
                transform.position = new Vector3(m_destination.x, pos.y, m_destination.z);
                return;
            }
            transform.position = pos + to.normalized * step;
            transform.rotation = Quaternion.LookRotation(to);
        }
    }
}
