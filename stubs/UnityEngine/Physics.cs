// Stand-in for the Unity engine (UnityEngine): 2D physics reduced to circle colliders, trigger
// enter messages after each fixed step, and ray / circle casts; plus the 3D Collider the UI uses.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public bool isKinematic;
        public float gravityScale = 1f;

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }
        /// <summary>
        /// Moves the body at once; Unity's MovePosition takes effect in the next physics step,
        /// interpolating the move, and isKinematic and gravityScale drive no simulation in this
        /// stub.
        /// </summary>
        public void MovePosition(Vector2 p) { position = p; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal virtual float WorldRadius { get { return 0f; } }
        internal Vector2 WorldCenter { get { return transform.TransformPoint(offset); } }

        internal bool Live
        {
            get { return !_destroyed && enabled && gameObject != null && !gameObject._template && gameObject.activeInHierarchy; }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            }
        }
    }

    public class Collider : Component
    {
        [SerializeField] private bool _enabled = true;

        public bool enabled { get { return _enabled; } set { _enabled = value; } }
    }

    public struct RaycastHit2D
    {
        public float distance;
        public Collider2D collider;
    }

    public static class Physics2D
    {
        public const int AllLayers = -1;

        private static HashSet<long> _overlaps = new HashSet<long>();
        // The project's layer collision matrix: pairs of layers whose colliders never touch.
        private static HashSet<int> _ignored_layers = new HashSet<int>();

        internal static void Reset() { _overlaps.Clear(); _ignored_layers.Clear(); }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            int key = System.Math.Min(layer1, layer2) * 32 + System.Math.Max(layer1, layer2);
            if (ignore) _ignored_layers.Add(key); else _ignored_layers.Remove(key);
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return _ignored_layers.Contains(System.Math.Min(layer1, layer2) * 32 + System.Math.Max(layer1, layer2));
        }

        // After each fixed step: OnTriggerEnter2D to both objects of every pair that starts overlapping.
        internal static void Step()
        {
            List<Collider2D> live = new List<Collider2D>();
            foreach (Collider2D c in Engine._colliders) if (c.Live) live.Add(c);
            int n = live.Count;
            Vector2[] centers = new Vector2[n];
            float[] radii = new float[n];
            for (int i = 0; i < n; i++)
            {
                centers[i] = live[i].WorldCenter;
                radii[i] = live[i].WorldRadius;
            }
            HashSet<long> now = new HashSet<long>();
            List<KeyValuePair<Collider2D, Collider2D>> entered = new List<KeyValuePair<Collider2D, Collider2D>>();
            // Every overlapping pair gets OnTriggerEnter2D, whether or not either collider is a
            // trigger or has a Rigidbody2D, and no exit or stay message is ever sent; Unity sends
            // trigger messages only when one collider is a trigger and a Rigidbody2D is involved,
            // and sends collision messages otherwise.
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    if (live[i].gameObject == live[j].gameObject) continue;
                    if (GetIgnoreLayerCollision(live[i].gameObject.layer, live[j].gameObject.layer)) continue;
                    float r = radii[i] + radii[j];
                    if ((centers[i] - centers[j]).sqrMagnitude > r * r) continue;
                    int a = live[i]._id, b = live[j]._id;
                    long key = a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a;
                    now.Add(key);
                    if (!_overlaps.Contains(key)) entered.Add(new KeyValuePair<Collider2D, Collider2D>(live[i], live[j]));
                }
            }
            _overlaps = now;
            foreach (var p in entered)
            {
                Send(p.Key, p.Value);
                Send(p.Value, p.Key);
            }
        }

        // To the collider's object, and to its Rigidbody2D's object up the hierarchy if that differs.
        private static void Send(Collider2D self, Collider2D other)
        {
            if (!self.Live || !other.Live) return;
            Engine.SendTrigger(self.gameObject, "OnTriggerEnter2D", other);
            Rigidbody2D body = self.GetComponentInParent<Rigidbody2D>();
            if (body != null && body.gameObject != self.gameObject && self.Live && other.Live)
                Engine.SendTrigger(body.gameObject, "OnTriggerEnter2D", other);
        }

        private static List<RaycastHit2D> Cast(Vector2 origin, float castRadius, Vector2 direction, float distance, int layerMask)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            Vector2 d = direction.normalized;
            if (d.sqrMagnitude == 0f) return hits;
            foreach (Collider2D c in Engine._colliders)
            {
                if (!c.Live || ((1 << c.gameObject.layer) & layerMask) == 0) continue;
                Vector2 center = c.WorldCenter;
                float R = c.WorldRadius, r = R + castRadius;
                Vector2 m = origin - center;
                float b = Vector2.Dot(m, d), cc = m.sqrMagnitude - r * r;
                float t;
                if (cc <= 0f) t = 0f;
                else
                {
                    float disc = b * b - cc;
                    if (b > 0f || disc < 0f) continue;
                    t = -b - (float)Math.Sqrt(disc);
                }
                if (t > distance) continue;
                hits.Add(new RaycastHit2D { collider = c, distance = t });
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        private static RaycastHit2D First(List<RaycastHit2D> hits) { return hits.Count > 0 ? hits[0] : new RaycastHit2D(); }

        private static int Fill(List<RaycastHit2D> hits, RaycastHit2D[] results)
        {
            int count = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < count; i++) results[i] = hits[i];
            return count;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            return First(Cast(origin, 0f, direction, distance, layerMask));
        }

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            return First(Cast(origin, radius, direction, distance, layerMask));
        }

        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = Mathf.Infinity, int layerMask = AllLayers)
        {
            return Fill(Cast(origin, 0f, direction, distance, layerMask), results);
        }

        public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance = Mathf.Infinity, int layerMask = AllLayers)
        {
            return Fill(Cast(origin, radius, direction, distance, layerMask), results);
        }
    }
}
