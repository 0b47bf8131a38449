/*
 * Controls the unit the player steers in third-person view. A new game, meaning GameStarted with a
 * false BoolValue, spawns the player character at the origin and caches its CamPos child.
 * GetSelectedUnit picks that player while it is alive, and otherwise the selection manager's
 * entity. Move and Aim act on that unit on each call. Selection and view events switch characters
 * between CharacterController steering and NavMeshAgent pathing.
 */
using UnityEngine;

public class PlayerManager : ManagerBase
{
	// CONSTANTS ============================================================
	private const string CAM_POS_GO = "CamPos";

	// PRIVATE FIELDS =======================================================
	private CharacterController characterController;

	// PROPERTIES ===========================================================
	public Entity Player { get; private set; }
	public GameObject CamPosGO { get; private set; }

	// METHODS ==============================================================
	public override void Initialize()
	{
		base.Initialize();
	}

	public override void RegisterEvents()
	{
		Context.Me.EventManager.RegisterObserver(EventId.GameStarted, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.GameViewToggled, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.EntitySelected, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.EntityAboutToBeDeselected, OnEvent);
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		base.OnEvent(eventId, args);

		switch (eventId)
		{
			case EventId.GameStarted:
			{
				// A true BoolValue means the game is resuming, so the existing player is kept.
				var resume = args.BoolValue;
				if (!resume)
				{
					CreatePlayer();
				}
				break;
			}
			case EventId.GameViewToggled:
			{
				TogglePlayerControlMode(args.GameViewType);
				break;
			}
			case EventId.EntityAboutToBeDeselected:
			{
				if (EntityUtils.IsValid(args.Entity))
				{
					//disable controller, enable nav agent
					ConfigureCharacterControllers(args.Entity, false);
				}
				break;
			}
			case EventId.EntitySelected:
			{
				if (EntityUtils.IsValid(args.Entity))
				{
					//enable controller, disable nav agent
					ConfigureCharacterControllers(args.Entity, true);
				}
				break;
			}
		}
	}

	private void CreatePlayer()
	{
		Player = Context.Me.SpawnManager.SpawnCharacter("charPlayer", Vector3.zero);
		characterController = Player.GO.GetComponent<CharacterController>();
		CamPosGO = Utils.FindGameObject(Player.GO, CAM_POS_GO);
	}

	private void TogglePlayerControlMode(GameViewType gameViewType)
	{
		Entity selectedUnit;
		GameObject selectedCamPosGO;
		GetSelectedUnit(out selectedUnit, out selectedCamPosGO);

		ConfigureCharacterControllers(selectedUnit, true);
	}

	private void ConfigureCharacterControllers(Entity entity, bool isSelected)
	{
		// Third-person and selected enables the controller and disables the agent. Third-person
		// and not selected disables both. Any other view disables the controller and enables the
		// agent. Non-character entities are left untouched.
		if (entity != null && EntityUtils.IsCharacter(entity))
		{
			bool isThirdPersonView = Context.Me.GameplayManager.IsThirdPersonView();
			
			//enable character controller if it's a character, not a building
			var characterController = entity.GO.GetComponent<CharacterController>();
			characterController.enabled = isThirdPersonView && isSelected;

			var navMeshAgent = entity.GO.GetComponent<UnityEngine.AI.NavMeshAgent>();
			navMeshAgent.enabled = !isThirdPersonView;
		}
	}

	public void Move(Vector3 moveDirection, float dt)
	{
		bool isThirdPersonView = Context.Me.GameplayManager.IsThirdPersonView();
		// Outside third-person view nothing moves and no EntityThumbstickMoved event is sent.
		if(!isThirdPersonView)
		{
			return;
		}

		Entity selectedUnit;
		GameObject selectedCamPosGO;
		GetSelectedUnit(out selectedUnit, out selectedCamPosGO);
		
		if (selectedUnit != null && selectedUnit.GO != null)
		{
			if (moveDirection != Vector3.zero)
			{
				characterController = selectedUnit.GO.GetComponent<CharacterController>();
				
				//enable controller
				if (!characterController.enabled)
				{
					ConfigureCharacterControllers(selectedUnit, true);
				}

				// Input is local to the unit, then scaled by its speed and by dt: forward (0,0,1)
				// with Speed 4 and dt 0.02 moves 0.08 units along the unit's facing.
				moveDirection = selectedUnit.GO.transform.TransformDirection(moveDirection);

				float moveSpeed = selectedUnit.Get<CharacterComponent>().CharacterRow.Speed;
				moveDirection *= moveSpeed;

				characterController.Move(moveDirection * dt);
			}
		}

		// Sent on every third-person call, even with zero input or no unit; the direction is
		// world-space and speed-scaled only when a move happened.
		Context.Me.EventManager.SendEvent(EventId.EntityThumbstickMoved, selectedUnit, moveDirection);
	}

	private void GetSelectedUnit(out Entity selectedUnit, out GameObject selectedCamPosGO)
	{
		selectedUnit = null;
		selectedCamPosGO = null;

		// The player character takes priority; the selection manager's entity is used only when
		// the player is not valid and alive.
		if (EntityUtils.IsValidAndAlive(Player))
		{
			selectedUnit = Player;
			selectedCamPosGO = CamPosGO;
		}
		else if (EntityUtils.IsValidAndAlive(Context.Me.SelectionManager.SelectedEntity))
		{
			selectedUnit = Context.Me.SelectionManager.SelectedEntity;
			selectedCamPosGO = Context.Me.SelectionManager.SelectedEntityCamPosGO;
		}
	}

	public void Aim(Vector3 aimDirection, float dt)
	{
		Entity selectedUnit;
		GameObject selectedCamPosGO;
		GetSelectedUnit(out selectedUnit, out selectedCamPosGO);

		if (selectedUnit != null && selectedUnit.GO != null)
		{
			if (aimDirection != Vector3.zero)
			{
				var rotation = selectedUnit.GO.transform.eulerAngles;
				// Horizontal aim turns the whole unit, while vertical aim, inverted, pitches only
				// the camera anchor.
				rotation.y += aimDirection.x;
				selectedUnit.GO.transform.rotation = Quaternion.Euler(rotation);

				var rotationCamPos = selectedCamPosGO.transform.eulerAngles;
				float newRotation = -aimDirection.y;
				rotationCamPos.x += newRotation;
				//clamp since the initial rotation is 0, not 360
				if (rotationCamPos.x > 45f && rotationCamPos.x < 90f)
				{
					rotationCamPos.x = 45f;
				}
				else if (rotationCamPos.x < 315f && rotationCamPos.x > 270f)
				{
					rotationCamPos.x = 315f;
				}
				selectedCamPosGO.transform.rotation = Quaternion.Euler(rotationCamPos);
			}
		}
	}

	public override void Destroy()
	{
		base.Destroy();

		if (EntityUtils.IsValidAndAlive(Player))
		{
			Player.Deactivate();
		}
	}
}
