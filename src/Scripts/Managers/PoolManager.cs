/*
 * Keeps returned entities in one LIFO stack per type id for reuse. HasEntity creates an empty
 * stack for an unknown id, and ReturnEntity refuses an entity that is already pooled.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : ManagerBase
{
	private Dictionary<string, Stack<Entity>> entityPools;

	public PoolManager()
	{
		entityPools = new Dictionary<string, Stack<Entity>>();
	}

	public bool HasEntity(string assetId)
	{
		CreateEntryIfNeeded(assetId);
		return entityPools[assetId].Count > 0;
	}

	private void CreateEntryIfNeeded(string assetId)
	{
		if (!entityPools.ContainsKey(assetId))
		{
			entityPools.Add(assetId, new Stack<Entity>());
		}
	}

	/// <summary>
	/// Callers must check HasEntity first: an unknown id throws KeyNotFoundException and an empty
	/// stack throws InvalidOperationException.
	/// </summary>
	public Entity GetEntity(string assetId)
	{
		return entityPools[assetId].Pop();
	}

	public void ReturnEntity(Entity entity)
	{
		CreateEntryIfNeeded(entity.TypeId);
		if (entityPools[entity.TypeId].Contains(entity))
		{
			Debug.LogWarningFormat("Entity already exists in pool: {0}", entity.TypeId);
			return;
		}

		entityPools[entity.TypeId].Push(entity);
	}

	public override void DoUpdate(float dt)
	{

	}
}
