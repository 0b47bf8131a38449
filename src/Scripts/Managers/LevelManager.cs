/*
 * Caches the level's scene roots and child objects and toggles their visibility by game phase and
 * view. The main menu root stays shown until GameStarted swaps it for the level root, and
 * Mountains and Sky appear only in first-person view.
 */
using UnityEngine;

public class LevelManager : ManagerBase
{
	public GameObject LevelRootGo { get; private set; }
	public GameObject MainMenuLevelRootGo { get; private set; }
	public GameObject Mountains { get; private set; }
	public GameObject Sky{ get; private set; }
	public GameObject CreepSpawnRoot{ get; private set; }
	public PlayerBase EnemyBase { get; private set; }

	public override void Initialize()
	{
		// Each lookup runs only while its property is null, so repeated Initialize calls reuse the
		// cached objects; the child lookups need LevelRootGo to be set first.
		if (LevelRootGo == null)
		{
			LevelRootGo = SceneObjectContainer.Instance.LevelRoot;
		}

		if (MainMenuLevelRootGo == null)
		{
			MainMenuLevelRootGo = SceneObjectContainer.Instance.MainMenuLevelRoot;
		}

		if (Mountains == null)
		{
			Mountains = Utils.FindGameObject(LevelRootGo, "Mountains");
		}

		if (Sky == null)
		{
			Sky = Utils.FindGameObject(LevelRootGo, "Sky");
		}

		if (CreepSpawnRoot == null)
		{
			CreepSpawnRoot = Utils.FindGameObject(LevelRootGo, "CreepSpawnRoot");
		}
	

		LevelRootGo.SetActive(false);
		MainMenuLevelRootGo.SetActive(true);
	}

	public override void RegisterEvents()
	{
		base.RegisterEvents();

		Context.Me.EventManager.RegisterObserver(EventId.GameViewToggled, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.GameStarted, OnEvent);
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		switch (eventId)
		{
			case EventId.GameStarted:
			{
				MainMenuLevelRootGo.SetActive(false);
				LevelRootGo.SetActive(true);
				break;
			}
			case EventId.GameViewToggled:
			{
				GameViewType viewType = args.GameViewType;
				bool isFirstPersonView = viewType == GameViewType.FirstPersonView;
				Mountains.SetActive(isFirstPersonView);
				Sky.SetActive(isFirstPersonView);
				break;
			}
		}
	}

	private PlayerBase GetBase(string baseId)
	{
		// Builds a base record from the level-root child named by baseId and that object's
		// SpawnPoint child.
		var playerBase = new PlayerBase();
		playerBase.BasePoint = Utils.FindGameObject(LevelRootGo, baseId);
		playerBase.SpawnPoint = Utils.FindGameObject(playerBase.BasePoint, "SpawnPoint");
		return playerBase;
	}

	public override void Destroy()
	{
	}
}
