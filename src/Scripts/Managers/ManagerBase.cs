/*
 * Managers bind themselves to their container's GameObject when added, after the base setup runs.
 */
using UnityEngine;

public abstract class ManagerBase : GameComponentBase
{
	// METHODS ==============================================================
	public override void OnAddedToContainer(GameObject parentGO)
	{
		base.OnAddedToContainer(parentGO);

		SetGO(parentGO);
	}
}
