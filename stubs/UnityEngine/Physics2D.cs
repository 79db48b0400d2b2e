// Stand-in for the engine's 2D physics components: colliders keep their shape, a rigidbody's velocity, forces and gravity move its
// transform in the frame loop; no collisions are simulated (the host sends the trigger messages). LayerMask reads the project's layers.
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
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class Rigidbody2D : Component
    {
        const float Gravity = -9.81f;

        public Vector2 velocity;
        public float angularVelocity;
        public bool isKinematic;
        public float gravityScale = 1f;
        public float mass = 1f;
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
                velocity += force / mass;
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
                velocity += (pendingForce / mass + new Vector2(0f, Gravity * gravityScale)) * dt;
                angularVelocity += pendingTorque / mass * dt;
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
