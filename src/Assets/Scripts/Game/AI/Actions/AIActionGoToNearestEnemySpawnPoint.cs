/*
 * Sends the entity toward the nearest SpawnPoint building among all enemy teams of its own team,
 * compared by squared distance, and finishes in one Perform.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIActionGoToNearestEnemySpawnPoint : AIActionBase
{
    public AIActionGoToNearestEnemySpawnPoint()
    {

    }

    public override void Evaluate(out float rank, out float weight)
    {
        rank = 0f;
        weight = 1f;
        if (AIGenericConsiderations.IsMoving(Entity) == false &&
            AIGenericConsiderations.HasValidTarget(Entity) == false)
        {
            rank = 0.5f;
        }
    }

    public override void Perform(float dt)
    {
        base.Perform(dt);

        // The best candidate and its distance live outside the team loop, so the search covers
        // every enemy team together.
        Entity nearestEnemySpawnPoint = null;

        float nearestDistance = float.PositiveInfinity;

        List<EntityTeam> enemyTeams = Context.Me.TeamManager.GetTeam(Entity.TeamId).EnemyTeams;

        for (int i = 0; i < enemyTeams.Count; ++i)
        {
            EntityTeam enemyTeam = enemyTeams[i];
            if (enemyTeam.EntityList != null)
            {
                for (int e = 0; e < enemyTeam.EntityList.Count; ++e)
                {
                    Entity entity = enemyTeam.EntityList[e];

                    if (entity.Has<BuildingComponent>())
                    {
                        BuildingComponent building = entity.Get<BuildingComponent>();
                        if (building.BuildingType == BuildingType.SpawnPoint)
                        {
                            float dist = (entity.Position - Entity.Position).sqrMagnitude;
                            if (dist < nearestDistance)
                            {
                                nearestDistance = dist;
                                nearestEnemySpawnPoint = entity;
                            }
                        }
                    }
                }

                // Because this sits inside the team loop, it runs after each team with the best
                // found so far. The last call carries the nearest over all teams, and earlier
                // calls may start moves toward points that were only nearest so far.
                if (nearestEnemySpawnPoint != null)
                {
                    Entity.Get<MoveComponent>().StartMovingTo(nearestEnemySpawnPoint.Position);
                }
            }
        }

        // If no enemy spawn point exists, no move starts and the action still ends.
        IsDone = true;
    }
}
