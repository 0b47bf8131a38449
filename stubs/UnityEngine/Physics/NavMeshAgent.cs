// Stand-in for UnityEngine.AI.NavMeshAgent (Unity engine): the flat ground (y = 0) is the navmesh; the agent goes straight to its destination.
namespace UnityEngine.AI
{
    public enum ObstacleAvoidanceType { NoObstacleAvoidance = 0, LowQualityObstacleAvoidance = 1, MedQualityObstacleAvoidance = 2, GoodQualityObstacleAvoidance = 3, HighQualityObstacleAvoidance = 4 }

    public sealed class NavMeshAgent : Behaviour
    {
        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;   // degrees per second
        public float stoppingDistance { get; set; }
        public float baseOffset { get; set; }             // height of the transform above the ground
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        /// <summary>
        /// Stored only: this stub steers no agent around others, unlike Unity, which uses this
        /// setting to avoid other agents.
        /// </summary>
        public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;

        bool path, stopped;
        Vector3 target, vel;

        public bool isOnNavMesh { get { return enabled && gameObject.activeInHierarchy; } }
        public bool hasPath { get { return path; } }
        /// <summary>
        /// Always false in this stub because the route is known at once, whereas Unity computes
        /// paths asynchronously, so it can be true for a while after SetDestination.
        /// </summary>
        public bool pathPending { get { return false; } }
        public Vector3 velocity { get { return vel; } set { vel = value; } }
        public bool isStopped { get { return stopped; } set { stopped = value; } }
        public float remainingDistance { get { return path ? Vector3.Distance(transform.position, Goal) : 0f; } }

        Vector3 Goal { get { return new Vector3(target.x, baseOffset, target.z); } }

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            this.target = target;
            path = true;
            return true;
        }

        public void Resume() { stopped = false; }
        public void Stop(bool stopUpdates) { stopped = true; vel = Vector3.zero; }
        public void ResetPath() { path = false; vel = Vector3.zero; }

        // Places the agent on the ground below/above the point; the path is dropped.
        public bool Warp(Vector3 newPosition)
        {
            if (!isOnNavMesh) return false;
            transform.position = new Vector3(newPosition.x, baseOffset, newPosition.z);
            ResetPath();
            return true;
        }

        void OnDisable() { ResetPath(); }

        void Update()
        {
            if (!path || stopped || !updatePosition) { vel = Vector3.zero; return; }
            var pos = transform.position;
            var to = Goal - pos;
            float dist = to.magnitude, stop = Mathf.Max(stoppingDistance, 0.001f);
            if (dist <= stop) { ResetPath(); return; }
            float dt = Time.deltaTime;
            if (dt <= 0f) return;
            var dir = to / dist;
            float step = Mathf.Min(speed * dt, dist - stoppingDistance);
            transform.position = pos + dir * step;
            // Velocity is full speed from the first frame in this stub, where Unity's agent speeds
            // up and slows down at its acceleration rate.
            vel = dir * speed;
            var flat = new Vector3(dir.x, 0f, dir.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat, Vector3.up), angularSpeed * dt);
            if (dist - step <= stop) ResetPath();
        }
    }
}
