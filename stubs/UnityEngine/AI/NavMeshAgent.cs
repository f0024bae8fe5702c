// Stand-in for UnityEngine (Unity's engine API): UnityEngine.AI.NavMeshAgent, moving straight to its destination on the ground plane.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed { get; set; } = 3.5f;
        public bool isStopped { get; set; }
        public bool updateRotation { get; set; } = true;
        public bool hasPath { get; private set; }
        public Vector3 velocity { get; set; }
        Vector3 target;

        /// <summary>
        /// Here the target is set as a straight line with no path search, and the call always
        /// returns true. Unity's agent plans a path on the NavMesh and can fail away from it.
        /// </summary>
        public bool SetDestination(Vector3 target)
        {
            this.target = target;
            hasPath = true;
            return true;
        }
        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            target = newPosition;
            hasPath = false;
            velocity = Vector3.zero;
            return true;
        }

        Vector3 ToTarget
        {
            get { Vector3 d = target - transform.position; d.y = 0; return d; }
        }
        public Vector3 desiredVelocity => hasPath && ToTarget.magnitude > 0f ? ToTarget.normalized * speed : Vector3.zero;

        // Called by the host each frame while the agent is active and enabled.
        internal void Move(float dt)
        {
            if (isStopped || !hasPath) { velocity = Vector3.zero; return; }
            Vector3 d = ToTarget;
            float dist = d.magnitude;
            if (dist <= 0f) { velocity = Vector3.zero; return; }
            float step = Mathf.Min(speed * dt, dist);
            Vector3 move = d / dist * step;
            transform.position += move;
            velocity = dt > 0 ? move / dt : Vector3.zero;
            if (updateRotation && move.sqrMagnitude > 0) transform.rotation = Quaternion.LookRotation(move);
        }
    }
}
