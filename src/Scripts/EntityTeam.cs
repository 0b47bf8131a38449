/*
 * Team of entities that updates its active members each frame and returns finished ones to the
 * pool manager. LateUpdate does this cleanup after the entities' own late update, removing only
 * those that are both inactive and cleaned up, while Destroy forces every entity back to the pool
 * and drops the base building.
 */
using System.Collections.Generic;

public class EntityTeam
{
    #region Member Variables

    Context context;

    #endregion

    #region Constructor

    public EntityTeam(TeamID team)
    {
        context = Context.Me;

        this.TeamID = team;
        this.EntityList = new List<Entity>();
    }

    #endregion

    #region Properties

    public TeamID TeamID { get; private set; }
    public List<Entity> EntityList { get; private set; }
    public Entity BaseBuilding { get; private set; }

    /// <summary>
    /// Friendly and FriendlyNeutral share one enemy list, and any team ID other than these, Enemy
    /// and Hostile gets the TeamManager's empty enemy list.
    /// </summary>
    public List<EntityTeam> EnemyTeams
    {
        get
        {
            if (TeamID == TeamID.Friendly || TeamID == TeamID.FriendlyNeutral)
            {
                return context.TeamManager.EnemiesOfFriendlyTeam;
            }
            else if (TeamID == TeamID.Enemy)
            {
                return context.TeamManager.EnemiesOfEnemyTeam;
            }
            else if (TeamID == TeamID.Hostile)
            {
                return context.TeamManager.EnemiesOfHostileTeam;
            }

            return context.TeamManager.EmptyEnemyList;
        }
    }

    #endregion

    #region Public

    public void SetBaseBuilding(Entity baseEntity)
    {
        BaseBuilding = baseEntity;
    }

    public bool IsFriendly() { return this.TeamID == TeamID.Friendly; }
    public bool IsEnemy() { return this.TeamID == TeamID.Enemy; }
    public bool IsFriendlyNeutral() { return this.TeamID == TeamID.FriendlyNeutral; }

    public void Update(float dt)
    {
        for (int i = 0; i < EntityList.Count; i++)
        {
            var entity = EntityList[i];

            // Inactive entities stay in the list but are skipped until the pool cleanup removes
            // them.
            if (entity.IsActive)
            {
                entity.DoUpdate(dt);
            }
        }
    }

    public void LateUpdate(float dt)
    {
        for (int i = 0; i < EntityList.Count; i++)
        {
            var entity = EntityList[i];

            if (entity.IsActive)
            {
                entity.DoLateUpdate(dt);
            }
        }

        ReturnEntitiesToPool();
    }

    void ReturnEntitiesToPool(bool force = false)
    {
        // Walks backwards so RemoveAt does not shift the entries still to be visited.
        for (int i = EntityList.Count - 1; i >= 0; --i)
        {
            Entity entity = EntityList[i];

            if (force || (!entity.IsActive && entity.IsCleanedUp))
            {
                EntityList.RemoveAt(i);
                context.PoolManager.ReturnEntity(entity);
            }
        }
    }

    public void Destroy()
    {
        if (EntityList != null)
        {
            // Deactivates and flags each entity as cleaned up before the forced pass returns all
            // of them to the pool.
            foreach (var entity in EntityList)
            {
                entity.Deactivate();
                entity.SetCleanedUpFlag();
            }

            ReturnEntitiesToPool(true);
            EntityList.Clear();
        }

        BaseBuilding = null;
    }
    #endregion
}
