// Plain stand-in for Unity's physics values (Rigidbody, RigidbodyConstraints, ForceMode, Collider,
// Collision), written from the game's callers. No physics engine: Engine.Frame moves bodies by
// their velocity, and contacts come from Engine.Collide / Engine.Trigger.
using System;

namespace UnityEngine
{
    public enum ForceMode { Impulse = 1 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionY = 4, FreezeRotation = 112
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public RigidbodyConstraints constraints { get; set; }

        /// <summary>Impulse, the one mode: the velocity changes at once by force / mass.</summary>
        public void AddForce(Vector3 _force, ForceMode _mode)
        {
            velocity += _force / mass;
        }
    }

    public class Collider : Component
    {
        public bool isTrigger { get; set; }
    }

    public class Collision
    {
        internal Collision(GameObject _other) { gameObject = _other; }

        public GameObject gameObject { get; }
    }
}
