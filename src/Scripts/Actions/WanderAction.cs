/*
 * Keeps a NavMeshAgent wandering. OnExecute picks a random destination, and OnUpdate waits for
 * arrival and then either picks another or ends the action; pause and stop clear the path.
 * Destinations go through EntityUtils.SetDestination for the blackboard entity, while arrival is
 * read from the agent itself.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using UnityEngine.AI;
using NodeCanvas;

namespace NodeCanvas.Tasks.Actions
{
    [Category("Movement/Pathfinding")]
    [Description("Makes the agent wander randomly within the navigation map")]
    public class WanderAction : ActionTask<NavMeshAgent>
    {
        public bool wanderAroundCenter;
        public BBParameter<float> keepDistance = 0.1f;
        public BBParameter<float> minWanderDistance = 5f; //no lower than 0.01
        public BBParameter<float> maxWanderDistance = 20f;
        public BBParameter<float> percentWanderCancelChance = 0f;
        public bool repeat = true;

        protected override void OnExecute()
        {
            DoWander();
        }

        protected override void OnUpdate()
        {
            // While the agent is disabled the action neither advances nor ends; it just waits.
            if (!agent.enabled)
            {
                return;
            }

            if ( !agent.pathPending && agent.remainingDistance <= agent.stoppingDistance + keepDistance.value) 
            {
                // Random.value lies in [0,1], so the cancel chance acts as a fraction: at 0.25 the
                // wander continues only when the roll exceeds 0.25, roughly three arrivals in
                // four.
                if (repeat && UnityEngine.Random.value > percentWanderCancelChance.value)
                {
                    DoWander();
                }
                else
                {
                    EndAction();
                }
            }
        }

        void DoWander()
        {
            if (!agent.enabled)
            {
                return;
            }

            float minWander = minWanderDistance.value;
            float maxWander = maxWanderDistance.value;

            // For example, min 5 and max 20 stay unchanged, while min 30 and max 20 give min 20.
            minWander = Mathf.Clamp(minWander, 0.01f, maxWander);
            maxWander = Mathf.Clamp(maxWander, minWander, maxWander);

            Vector3 destination = agent.transform.position;
            Vector3 direction;

            if (wanderAroundCenter)
            {
                // This point lies around the world origin, not around the agent, and no minimum
                // distance is applied to it.
                destination = Random.insideUnitSphere * maxWander;
            }
            else
            {
                direction = destination - agent.transform.position;
                // Destination starts at the agent, so with a positive min the loop runs at least
                // once. It resamples points within max of the agent until one is at least min
                // away, with height counted.
                while (direction.magnitude < minWander)
                {
                    destination = Random.insideUnitSphere * maxWander + agent.transform.position;
                    direction = destination - agent.transform.position;
                }
            }

            Entity entity = blackboard.GetEntity();
            if (entity != null)
            {
                EntityUtils.SetDestination(entity, destination);
            }
        }

        protected override void OnPause()
        {
            OnStop();
        }

        protected override void OnStop()
        {
            if (agent.gameObject.activeSelf)
            {
                agent.ResetPath();
            }
        }
    }
}
