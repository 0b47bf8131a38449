/*
 * Drives a timed, step-by-step tutorial that shows hint text through ShowTutorialText events. Each
 * state has a delay; DoUpdate counts it down and then calls that state's Show method with true.
 * The matching gameplay event calls the same method with false, which hides the text and moves to
 * the next state. The order is Warrior, Building, Villager, MoveWarrior, ToggleView,
 * ToggleViewBack, Ended, LastState, and then the tips are switched off. Whether tips are on is
 * kept as a preference, and the current state goes through the ISaveable reader and writer.
 */
using UnityEngine;
using DG.Tweening;

public class TutorialManager : ManagerBase, ISaveable {
	#region enums
	/// <summary>
	/// Save and Load store these numeric values, so reordering the members changes how saved states
	/// are read back.
	/// </summary>
	private enum TutorialState {
		Building = 0,
		Villager,
		Warrior,
		MoveWarrior,
		ToggleView,
		ToggleViewBack,
		Ended,
		LastState,
	}
	#endregion
	#region fields
	private const string TAP = "Tap";
	private const string CLICK = "Click";

	private float tutorialTimer;

	/// <summary>
	/// Set once the site selector starts shrinking, so later hide calls don't restart the shrink.
	/// </summary>
	private bool isHidingSiteSelector;

	private TutorialState state;

	/// <summary>
	/// Seconds before the current state's hint appears. SwitchState sets it for each state.
	/// </summary>
	private float tutorialTime = 5.0f;
	#endregion
	#region properties
	public bool IsTutorialTipsOn { get; private set; }

	private GameObject SelectedSiteGO { get; set; }
	#endregion
	#region methods
	public TutorialManager() {
	}

	public override void Initialize() {
		this.tutorialTimer = 0;
		this.isHidingSiteSelector = false;
		// Starts at Warrior, not at Building, the first enum value.
		this.SwitchState(TutorialState.Warrior);

		GameObject selectorsGO = SceneObjectContainer.Instance.Selectors;
		this.SelectedSiteGO = Utils.FindGameObject(selectorsGO, "TutorialSiteSelector");
		if (this.SelectedSiteGO != null) {
			this.SelectedSiteGO.SetActive(false);
		}

		// Turns tips on before LoadPrefs, so a saved preference wins and a missing one leaves tips
		// on.
		this.IsTutorialTipsOn = true;
		this.LoadPrefs();
	}

	private string ReplaceTap(string original) {
		// Fills the {0} placeholder. For example, "{0} the Warrior button." becomes "Tap the
		// Warrior button." on mobile and "Click the Warrior button." elsewhere.
		return string.Format(original, (Utils.IsMobilePlatform() ? TAP : CLICK));
	}

	private void SwitchState(TutorialState nextState) {
		this.state = nextState;
		this.tutorialTimer = 0;
		switch (this.state) {
			case TutorialState.Building:
				this.tutorialTime = 2.0f;
				break;

			case TutorialState.Villager:
				this.tutorialTime = 2.0f;
				break;

			case TutorialState.MoveWarrior:
				this.tutorialTime = 2.0f;
				break;

			case TutorialState.ToggleView:
				// On non-mobile platforms without the debug flag, both view-toggle steps jump
				// straight to Ended. The return stops the outer switch from replacing Ended's
				// 1-second delay with 2.
				if (!DebugEngine.Instance.showToggleViewButtonOnNonMobilePlatform && Utils.IsNonMobilePlatform()) {
					// Skip this state
					this.SwitchState(TutorialState.Ended);
					return;
				}
				this.tutorialTime = 2.0f;
				break;

			case TutorialState.ToggleViewBack:
				if (!DebugEngine.Instance.showToggleViewButtonOnNonMobilePlatform && Utils.IsNonMobilePlatform()) {
					// Skip this state
					this.SwitchState(TutorialState.Ended);
					return;
				}
				this.tutorialTime = 4.0f;
				break;

			case TutorialState.Warrior:
				this.tutorialTime = 3.0f;
				break;

			case TutorialState.Ended:
				this.tutorialTime = 1.0f;
				break;

			case TutorialState.LastState:
				// This is how long the closing message stays before DoUpdate switches the tips
				// off.
				this.tutorialTime = 12.0f;
				break;
		}
	}

	#region events
	public override void RegisterEvents() {
		this.ObserveEvent(EventId.EntitySelected);
		this.ObserveEvent(EventId.GroundTapped);
		this.ObserveEvent(EventId.GameViewToggled);
		this.ObserveEvent(EventId.EntityInitialized);
		this.ObserveEvent(EventId.BuildingCreated);
		this.ObserveEvent(EventId.ToggleTutorialTipsOnOff);
	}

	public override void OnEvent(EventId eventId, GameEvent args) {
		// State changes here happen whether or not tips are on; turning tips off only stops the
		// timed hints in DoUpdate.
		switch (eventId) {
			case EventId.EntityInitialized:
				Entity entity = args.Entity;
				// The player entity also completes the Warrior step.
				if ((EntityUtils.IsWarrior(entity) || EntityUtils.IsPlayer(entity)) && this.state == TutorialState.Warrior) {
					this.ShowWarriorTutorial(false);
				}
				else if (EntityUtils.IsVillager(entity) && this.state == TutorialState.Villager) {
					this.ShowVillagerTutorial(false);
				}
				else if (EntityUtils.IsBuilding(entity) && this.state == TutorialState.Building) {
					this.ShowBuildingSiteTutorial(false);
				}
				break;

			case EventId.GroundTapped:
				if (this.state == TutorialState.MoveWarrior) {
					this.ShowMoveWarriorTutorial(false);
				}
				break;

			case EventId.GameViewToggled:
				if (this.state == TutorialState.ToggleView) {
					this.ShowToggleViewTutorial(false);
				}
				else if (this.state == TutorialState.ToggleViewBack) {
					this.ShowToggleViewBackTutorial(false);
				}
				break;

			case EventId.EntitySelected:
				Entity selectedEntity = args.Entity;
				// Selecting a friendly empty site only hides the selector. The Building step moves
				// on when a building is initialized.
				if (EntityUtils.IsBuilding(selectedEntity) && EntityUtils.IsBuildingType(selectedEntity, BuildingType.EmptySite, TeamID.Friendly) && (this.state == TutorialState.Building)) {
					this.ShowSiteSelector(false);
				}
				break;

			case EventId.ToggleTutorialTipsOnOff:
				// ShowTutorialEndedMessage(false) also sends this event, so the last step turns
				// tips off through here.
				this.IsTutorialTipsOn = !this.IsTutorialTipsOn;
				this.SavePrefs();
				break;
		}
	}
	#endregion
	#region functional methods
	public void ShowBuildingSiteTutorial(bool show) {
		this.ShowSiteSelector(show);
		if (show) {
			// Check if there's a building other than site
			System.Collections.Generic.List<Entity> friendlyEntities = Context.Me.TeamManager.GetTeam(TeamID.Friendly).EntityList;
			for (int i = 0; i < friendlyEntities.Count; i++) {
				Entity entity = friendlyEntities[i];
				// A friendly building other than an empty site, the town center or a base turret
				// means a building already exists, so the step is skipped without showing text.
				if (EntityUtils.IsBuilding(entity) && !EntityUtils.IsBuildingType(entity, BuildingType.EmptySite, TeamID.Friendly) && !EntityUtils.IsBuildingType(entity, BuildingType.TownCenter, TeamID.Friendly) && !EntityUtils.IsBuildingType(entity, BuildingType.BaseTurret, TeamID.Friendly)) {
					this.ShowSiteSelector(false);
					this.SwitchState(TutorialState.Villager);
					return;
				}
			}
			Entity emptySiteEntity = null;
			// Puts the selector on a random empty site. If there is none, it stays where it was.
			if (Context.Me.BuildingManager.TryGetRandomEmptySiteEntity(out emptySiteEntity)) {
				this.SelectedSiteGO.transform.position = emptySiteEntity.Position;
			}
			Context.Me.EventManager.SendEvent(EventId.ShowTutorialText, true, this.ReplaceTap("{0} on an empty site and create a farm, tree or stone mine"));
		}
		else {
			Context.Me.EventManager.SendEvent(EventId.ShowTutorialText, false);
			this.SwitchState(TutorialState.Villager);
		}
	}

	public void ShowWarriorTutorial(bool show) {
		if (show) {
			System.Collections.Generic.List<Entity> friendlyEntities = Context.Me.TeamManager.GetTeam(TeamID.Friendly).EntityList;
			for (int i = 0; i < friendlyEntities.Count; i++) {
				Entity entity = friendlyEntities[i];
				// An existing friendly warrior skips the step without showing text.
				if (EntityUtils.IsWarrior(entity)) {
					this.SwitchState(TutorialState.Building);
					return;
				}
			}
			Context.Me.EventManager.SendEvent(EventId.ShowTutorialText, true, this.ReplaceTap("{0} the Warrior button."));
		}
		else {
			Context.Me.EventManager.SendEvent(EventId.ShowTutorialText, false);
			this.SwitchState(TutorialState.Building);
		}
	}

	public void ShowVillagerTutorial(bool show) {
		// Sent with both true and false, so listeners see the step start and end.
		Context.Me.EventManager.SendEvent(EventId.TutorialVillagerStepShown, show);
		if (show) {
			Context.Me.EventManager.SendEvent(EventId.ShowTutorialText, true, this.ReplaceTap("{0} the Villager button.\nVillager needs a farm, tree or stone mine to start working."));
		}
		else {
			Context.Me.EventManager.SendEvent(EventId.ShowTutorialText, false);
			this.SwitchState(TutorialState.MoveWarrior);
		}
	}

	public void ShowMoveWarriorTutorial(bool show) {
		if (show) {
			Context.Me.EventManager.SendEvent(EventId.ShowTutorialText, true, this.ReplaceTap("{0} anywhere on the ground to move selected unit.\nWarriors, deers and captured enemies can be selected and moved."));
		}
		else {
			Context.Me.EventManager.SendEvent(EventId.ShowTutorialText, false);
			this.SwitchState(TutorialState.ToggleView);
		}
	}

	public void ShowToggleViewTutorial(bool show) {
		// Both view-toggle steps send this same event.
		Context.Me.EventManager.SendEvent(EventId.TutorialToggleViewShown, show);
		if (show) {
			Context.Me.EventManager.SendEvent(EventId.ShowTutorialText, true, this.ReplaceTap("{0} the camera icon on bottom left of the screen to toggle view."));
		}
		else {
			Context.Me.EventManager.SendEvent(EventId.ShowTutorialText, false);
			this.SwitchState(TutorialState.ToggleViewBack);
		}
	}

	public void ShowToggleViewBackTutorial(bool show) {
		Context.Me.EventManager.SendEvent(EventId.TutorialToggleViewShown, show);
		if (show) {
			Context.Me.EventManager.SendEvent(EventId.ShowTutorialText, true, this.ReplaceTap("Use the virtual joystick to move.\nDrag the right side of the screen to look around.\n{0} the camera icon again to go back to top down view."));
		}
		else {
			Context.Me.EventManager.SendEvent(EventId.ShowTutorialText, false);
			this.SwitchState(TutorialState.Ended);
		}
	}

	public void ShowTutorialEndedMessage(bool show) {
		if (show) {
			Context.Me.EventManager.SendEvent(EventId.ShowTutorialText, true, "That's it! Collect resources, kill/hire pirates and defend the village fire from enemies.");
			// Switching state restarts the timer, and after LastState's delay DoUpdate calls this
			// method with false.
			this.SwitchState(TutorialState.LastState);
		}
		else {
			Context.Me.EventManager.SendEvent(EventId.ShowTutorialText, false);
			// This manager's own OnEvent handles this: it flips IsTutorialTipsOn to false and
			// saves it, which stops DoUpdate.
			Context.Me.EventManager.SendEvent(EventId.ToggleTutorialTipsOnOff);
		}
	}
	#endregion
	#region interface implementations
	public override void DoUpdate(float dt) {
		if (!this.IsTutorialTipsOn) {
			return;
		}
		// Once the timer passes the delay it stops growing, so each state's hint fires once until
		// SwitchState resets the timer. Example: a delay of 2 with dt 0.5 fires on the fourth
		// frame and never again.
		if (this.tutorialTimer < this.tutorialTime) {
			this.tutorialTimer += dt;
			if (this.tutorialTimer >= this.tutorialTime) {
				switch (this.state) {
					case TutorialState.Warrior:
						this.ShowWarriorTutorial(true);
						break;

					case TutorialState.Building:
						this.ShowBuildingSiteTutorial(true);
						break;

					case TutorialState.Villager:
						this.ShowVillagerTutorial(true);
						break;

					case TutorialState.MoveWarrior:
						this.ShowMoveWarriorTutorial(true);
						break;

					case TutorialState.ToggleView:
						this.ShowToggleViewTutorial(true);
						break;

					case TutorialState.ToggleViewBack:
						this.ShowToggleViewBackTutorial(true);
						break;

					case TutorialState.Ended:
						this.ShowTutorialEndedMessage(true);
						break;

					case TutorialState.LastState:
						this.ShowTutorialEndedMessage(false);
						break;
				}
			}
		}
	}
	#endregion
	private void ShowSiteSelector(bool show) {
		if (this.SelectedSiteGO == null) {
			return;
		}
		if (show) {
			// DOKill(false) stops running tweens without completing them, so a half-done shrink is
			// dropped before the pulse starts.
			this.SelectedSiteGO.transform.DOKill(false);
			this.SelectedSiteGO.SetActive(true);
			this.SelectedSiteGO.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
			// Pulses from scale 0.8 to 1 over 2 seconds, going back and forth forever (-1 loops).
			this.SelectedSiteGO.transform.DOScale(1f, 2f).SetEase(Ease.OutElastic).SetLoops(-1, LoopType.Yoyo);
		}
		else if (this.SelectedSiteGO.activeSelf && !this.isHidingSiteSelector) {
			this.isHidingSiteSelector = true;
			this.SelectedSiteGO.transform.Reset();
			this.SelectedSiteGO.transform.DOKill(false);
			this.SelectedSiteGO.transform.localScale = Vector3.one;
			// Shrinks to near zero in 0.4 seconds and deactivates the object only when the tween
			// completes.
			this.SelectedSiteGO.transform.DOScale(new Vector3(0.01f, 0.01f, 0.01f), 0.4f).SetEase(Ease.InOutCubic).OnComplete(delegate() {
				this.SelectedSiteGO.SetActive(false);
				return;
			});
		}
	}
	#endregion

	#region ISaveable
	public void LoadPrefs() {
		string key = Utils.GetPrefTag("pref_tutorial_tips_on");
		// Only a stored key replaces the current value.
		if (ES2.Exists(key)) {
			this.IsTutorialTipsOn = ES2.Load<bool>(key);
		}
	}

	public void SavePrefs() {
		ES2.Save<bool>(this.IsTutorialTipsOn, Utils.GetPrefTag("pref_tutorial_tips_on"));
	}

	public void Load(ES2Reader reader) {
		int stateInt = reader.Read<int>();
		// Sets the state directly instead of through SwitchState, so the timer and delay keep
		// their current values.
		this.state = (TutorialState)stateInt;
	}

	public void Save(ES2Writer writer) {
		writer.Write<int>((int)this.state);
	}
	#endregion
}
