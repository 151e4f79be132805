// Plain stand-in for Unity's physics values (Rigidbody, RigidbodyConstraints, ForceMode, Collider,
// Collision), written from the game's callers. No physics engine: Engine.Frame moves bodies by
// their velocity, and contacts come from Engine.Collide / Engine.Trigger.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionY = 4, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public RigidbodyConstraints constraints { get; set; }

        public void AddForce(Vector3 _force, ForceMode _mode = ForceMode.Force)
        {
            switch (_mode)
            {
                case ForceMode.Force: velocity += _force / mass * Engine.FrameTime; break;
                case ForceMode.Impulse: velocity += _force / mass; break;
                case ForceMode.VelocityChange: velocity += _force; break;
            }
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public class Collision
    {
        internal Collision(GameObject _other) { gameObject = _other; }

        public GameObject gameObject { get; }
        public Transform transform => gameObject.transform;
    }
}
