// Stand-in for the engine's 2D physics components: colliders keep their shape, a rigidbody's velocity, forces and gravity move its
// transform in the frame loop; no collisions are simulated (the host sends the trigger messages). LayerMask reads the project's layers;
// a ray query tests the enabled colliders' bounds.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1,
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        /// <summary>The world box around the shape (axis-aligned; the transform's rotation is left out).</summary>
        public Bounds bounds
        {
            get { return new Bounds(transform.TransformPoint(offset), ScaledSize()); }
        }

        internal virtual Vector3 ScaledSize()
        {
            return Vector3.zero;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override Vector3 ScaledSize()
        {
            Vector3 scale = transform.lossyScale;
            return new Vector3(size.x * Math.Abs(scale.x), size.y * Math.Abs(scale.y), 0f);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Vector3 ScaledSize()
        {
            Vector3 scale = transform.lossyScale;
            float diameter = 2f * radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
            return new Vector3(diameter, diameter, 0f);
        }
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        public Vector3 min
        {
            get { return center - extents; }
        }

        public Vector3 max
        {
            get { return center + extents; }
        }
    }

    /// <summary>What a ray met: the point, how far along the ray and the collider; a miss leaves them at zero and null.</summary>
    public struct RaycastHit2D
    {
        public Vector2 point;
        public float distance;
        public Collider2D collider;
    }

    public static class Physics2D
    {
        /// <summary>
        /// The nearest enabled collider on an active object of a layer in the mask that the ray meets within distance, tested
        /// against the collider's bounds; a ray starting inside one meets it at distance 0.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction * (1f / direction.magnitude);
            var nearest = new RaycastHit2D();
            float best = float.PositiveInfinity;
            foreach (Collider2D collider in Object.FindObjectsOfType<Collider2D>())
            {
                if (!collider.enabled || (layerMask & (1 << collider.gameObject.layer)) == 0)
                {
                    continue;
                }
                Bounds b = collider.bounds;
                float enter = 0f, exit = distance;
                if (Slab(origin.x, dir.x, b.min.x, b.max.x, ref enter, ref exit) && Slab(origin.y, dir.y, b.min.y, b.max.y, ref enter, ref exit)
                    && enter < best)
                {
                    best = enter;
                    nearest = new RaycastHit2D { point = origin + dir * enter, distance = enter, collider = collider };
                }
            }
            return nearest;
        }

        /// <summary>Narrows the ray's [enter, exit] span to where it lies between min and max on one axis; false when empty.</summary>
        static bool Slab(float start, float dir, float min, float max, ref float enter, ref float exit)
        {
            if (dir == 0f)
            {
                return start >= min && start <= max;
            }
            float t1 = (min - start) / dir, t2 = (max - start) / dir;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }
    }

    public class Rigidbody2D : Component
    {
        const float Gravity = -9.81f;

        public Vector2 velocity;
        public float angularVelocity;
        public bool isKinematic;
        public float gravityScale = 1f;
        Vector2 pendingForce;
        float pendingTorque;

        public void AddForce(Vector2 force)
        {
            AddForce(force, ForceMode2D.Force);
        }

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (mode == ForceMode2D.Impulse)
            {
                velocity += force;
            }
            else
            {
                pendingForce += force;
            }
        }

        public void AddTorque(float torque)
        {
            pendingTorque += torque;
        }

        /// <summary>One physics step: forces and gravity change a dynamic body's velocity; every body moves by its velocity.</summary>
        internal void Simulate(float dt)
        {
            if (!isKinematic)
            {
                velocity += (pendingForce + new Vector2(0f, Gravity * gravityScale)) * dt;
                angularVelocity += pendingTorque * dt;
            }
            pendingForce = Vector2.zero;
            pendingTorque = 0f;
            transform.position += (Vector3)(velocity * dt);
            transform.rotation = transform.rotation * Quaternion.Euler(0f, 0f, angularVelocity * dt);
        }
    }

    [Serializable]
    public struct LayerMask
    {
        static Dictionary<string, int> layers;
        [SerializeField] int mask;

        public static implicit operator int(LayerMask mask)
        {
            return mask.mask;
        }

        public static implicit operator LayerMask(int value)
        {
            return new LayerMask { mask = value };
        }

        /// <summary>The layer's index from ProjectSettings/Layers.csv beside the assemblies (index,name), or -1.</summary>
        public static int NameToLayer(string layerName)
        {
            if (layers == null)
            {
                layers = new Dictionary<string, int>();
                foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "Layers.csv")))
                {
                    string[] cells = line.Split(',');
                    if (cells.Length == 2 && int.TryParse(cells[0], out int index))
                    {
                        layers[cells[1].Trim()] = index;
                    }
                }
            }
            return layers.TryGetValue(layerName, out int layer) ? layer : -1;
        }
    }
}
