// Plain stand-in for Unity's navigation (UnityEngine.AI: NavMeshAgent, NavMeshSurface), written
// from the game's callers: an agent walks straight toward its destination in the XZ plane.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        bool hasDestination;
        Vector3 target;

        public float speed { get; set; } = 3.5f;

        public bool SetDestination(Vector3 _target)
        {
            target = _target;
            hasDestination = true;
            return true;
        }

        /// <summary>
        /// One frame's walk, without overshooting.
        /// </summary>
        internal void Move(float _dt)
        {
            if (!hasDestination) return;
            Vector3 pos = transform.position;
            Vector3 next = Vector3.MoveTowards(new Vector3(pos.x, 0, pos.z), new Vector3(target.x, 0, target.z), speed * _dt);
            transform.position = new Vector3(next.x, pos.y, next.z);
        }
    }

    /// <summary>
    /// Nothing to build without an engine.
    /// </summary>
    public class NavMeshSurface : Behaviour
    {
        public void BuildNavMesh() { }
    }
}
