/*
 * Routes player input to game actions. Adding the manager creates two view-specific input
 * components, and each one gets OnTapDetected as its tap handler. A tap casts a ray from the main
 * camera through the pointer against the user-input layer. By what the ray hits, it moves the
 * selected unit, selects a friendly unit, targets another entity or raises a tap event.
 * GameViewToggled switches which component is active, and Escape is checked every frame against
 * the game state.
 */
using UnityEngine;

public class InputManager : ManagerBase
{
	// PRIVATE FIELDS =======================================================
	private TopDownViewInputComponent topDownInputComponent;
	private FirstPersonViewInputComponent firstPersonInputComponent;

	private int layerMask;

	// METHODS ==============================================================
	public override void OnAddedToContainer(GameObject parentGO)
	{
		base.OnAddedToContainer(parentGO);

		// Top-down input starts active and first-person input inactive, until the first
		// GameViewToggled.
		topDownInputComponent = Add<TopDownViewInputComponent>();
		topDownInputComponent.SetActive(true);

		firstPersonInputComponent = Add<FirstPersonViewInputComponent>();
		firstPersonInputComponent.SetActive(false);
	}

	private void ToggleInput(GameViewType gameViewType)
	{
		// Any view type other than these two leaves both components inactive.
		topDownInputComponent.SetActive(gameViewType == GameViewType.TopDownView);
		firstPersonInputComponent.SetActive(gameViewType == GameViewType.FirstPersonView);
	}

	public bool IsMoreThanOneTouchPresent()
	{
		return topDownInputComponent.IsMoreThanOneTouchPresent() || firstPersonInputComponent.IsMoreThanOneTouchPresent();
	}

	public override void Initialize()
	{
		base.Initialize();

		// Taps depend on this mask, so Initialize must run before the first tap is handled.
		layerMask = LayerMask.GetMask(Constants.LAYER_USER_INPUT);
	}

	protected override void OnComponentAdded<T>(T component)
	{
		var inputComponent = component as InputComponentBase;
		inputComponent.SetTapHandler(OnTapDetected);
	}

	private void OnTapDetected()
	{
		var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hitInfo;
		// Only colliders on the user-input layer within 500 units of the camera count; a miss does
		// nothing.
		if (Physics.Raycast(ray, out hitInfo, 500f, layerMask))
		{
			var hitPosition = hitInfo.point;
			if (hitInfo.collider.CompareTag(Constants.TAG_GROUND))
			{
				//if we're tapping on the ground then clear the target
				if (Context.Me.GameplayManager.IsTopDownView())
				{
					// In top-down view a ground tap drops the selected unit's manual target and
					// sends the unit to the tapped point.
					var entity = EntityUtils.GetSelectedEntity();
					
					EntityUtils.TrySetManualTargetIfValid(entity, null);
					EntityUtils.SetManualDestination(entity, hitPosition);
				}

				// GroundTapped is sent in every view, not only in top-down.
				Context.Me.EventManager.SendEvent(EventId.GroundTapped, hitPosition);
			}
			else if (hitInfo.collider.CompareTag("Ship"))
			{
				Context.Me.EventManager.SendEvent(EventId.FinalShipTapped, hitPosition);
			}
			else //if we tapped on the entity
			{
				// The EntityRef is read from the hit collider's root object, so colliders on child
				// objects still resolve to their entity.
				var entityRef = hitInfo.collider.transform.root.gameObject.GetComponent<EntityRef>();
				if(entityRef != null)
				{
					var targetEntity = entityRef.Entity;

					var selectedEntity = EntityUtils.GetSelectedEntity();
					if (Context.Me.GameplayManager.IsTopDownView())
					{
						if (EntityUtils.IsSelectable(targetEntity))
						{
							if (targetEntity.TeamId == TeamID.Friendly || targetEntity.TeamId == TeamID.FriendlyNeutral)
							{
								Context.Me.EventManager.SendEvent(EventId.EntitySelected, entityRef.Entity);
								return; // just return, since we don't want to change the manual target
							}
						}
						// Any other entity becomes the selected unit's manual target if
						// EntityUtils accepts it; the unit then heads to the target, and a reticle
						// effect is parented to the target.
						if (EntityUtils.TrySetManualTargetIfValid(selectedEntity, targetEntity))
						{
							EntityUtils.SetDestination(selectedEntity, targetEntity.Position);
							Utils.PlayVFX("vfxTargetReticle", targetEntity.Position, Quaternion.identity, targetEntity.Transform);
						}
					}
				}
			}
		}
	}

	public override void RegisterEvents()
	{
		base.RegisterEvents();

		ObserveEvent(EventId.GameViewToggled);
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		base.OnEvent(eventId, args);

		switch (eventId)
		{
			case EventId.GameViewToggled:
			{
				ToggleInput(args.GameViewType);
				break;
			}
		}
	}

	public override void DoUpdate(float dt)
	{
		base.DoUpdate(dt);
	}

	public override void DoAlwaysOnUpdate(float dt)
	{
		base.DoAlwaysOnUpdate(dt);

		// The first matching state wins: the main menu quits, a running game pauses and an ended
		// game exits.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (Context.Me.GameplayManager.IsGameInMainMenu())
			{
				Application.Quit();
			}
			else if (Context.Me.GameplayManager.HasGameStarted())
			{
				Context.Me.EventManager.SendEvent(EventId.UIPauseClicked);
			}
			else if (Context.Me.GameplayManager.HasGameEnded())
			{
				Context.Me.EventManager.SendEvent(EventId.UIGameExitClicked);
			}
		}
	}
}
