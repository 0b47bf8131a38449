/*
 * Drives the in-game HUD. Initialize wires named buttons, text boxes and images through the base
 * class dictionaries, and most button handlers just forward clicks as game events. OnEvent updates
 * the HUD from game events such as thumbstick input, population, day and night changes, hires,
 * captures and character deaths. DoUpdate refills the progress bar image every frame from the
 * day/night period, while game events change its colour and the days text. The hire button follows
 * a cached hireable entity, and the cache is cleared when that entity is hired, captured or dies.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Extensions = Beebyte.Obfuscator.Extensions;
using DG.Tweening;

public class ScreenGameHUDController : ScreenControllerBase {

	/// <summary>
	/// Image alpha of the view toggle button as authored; it is restored when the tutorial pulse on
	/// that button stops.
	/// </summary>
	private float toggleButtonAlpha;

	private const float UNSELECTED_ALPHA = 0.5f;
	private const float ALPHA_DURATION = 0.2f;
	
	/// <summary>
	/// Per-character death flags indexed 0 to 2, set by DisableCharacter and cleared by
	/// ReviveCharacter.
	/// </summary>
	private bool[] disabledCharacterButtons;
	private string lastTriggerZoneTriggered;
	private Entity lastHireableEntity;
	/// <summary>
	/// -1 means no character is pending revival; OnReviveYesButtonClicked sends a request only for
	/// other values.
	/// </summary>
	private int lastDisabledCharacterButtonClicked = -1;
	private Sequence divMainBuildSequence;

	public GameObject thumbstickInner;
	public GameObject thumbstickOuter;
	public GameObject thumbstickContainer;

	/// <summary>
	/// Maximum travel of the thumbstick knob, as a fraction of screen height.
	/// </summary>
	private const float INNER_CIRLCE_DIST = 0.15f;

	private RectTransform innerRect;
	private RectTransform outerRect;

	public override void Initialize()
	{
		disabledCharacterButtons = new bool[3];	
		lastTriggerZoneTriggered = null;
		lastDisabledCharacterButtonClicked = -1;
		lastHireableEntity = null;

		// Buttons
		//----------------
		AddButtonHandler("Reset", OnResetClicked);
		AddButtonHandler("PauseButton", OnPauseClicked);
		AddButtonHandler("InfoButton", OnInfoClicked);

		AddButtonHandler("TriggerZoneButton", OnTriggerZoneButtonClicked);
		// Context buttons start hidden and are shown only when an event makes them relevant.
		buttonDictionary["TriggerZoneButton"].gameObject.SetActive(false);

		AddButtonHandler("HireTargetButton", OnHireButtonClicked);
		buttonDictionary["HireTargetButton"].gameObject.SetActive(false);

		AddButtonHandler("PlayerViewToggle", OnViewToggleClicked);
		toggleButtonAlpha = GetButtonGO("PlayerViewToggle").GetComponent<Image>().color.a;
		
		AddButtonHandler("AttackButton", OnAttackButtonClicked);
		AddButtonHandler("SpecialAttackButton", OnSpecialAttackButtonClicked);
		
		// Text
		//--------------
		RegisterTextBox("GameTimeSecs");
		AddButtonHandler("ShipProgressBarButton", OnShipProgressButtonClicked);
		RegisterImage("ShipProgressBar");
		RegisterTextBox("ShipProgressText");
		RegisterTextBox("PopulationValue");
		RegisterTextBox("DaysLeft");

		RegisterTextBox("NotificationText");

		RegisterTextBox("TutorialText");

		RegisterGameObject ("ReviveCharacterSlideInPopup");
		ShowReviveCharacterSlideInPopup (false);
		AddButtonHandler ("ReviveYes", OnReviveYesButtonClicked);
		AddButtonHandler ("ReviveNo", OnReviveNoButtonClicked);

		thumbstickContainer = Utils.FindGameObject(ScreenGO, "ThumbstickContainer");
		thumbstickOuter = Utils.FindGameObject(thumbstickContainer, "Outer");
		thumbstickInner = Utils.FindGameObject(thumbstickContainer, "Inner");
		innerRect = thumbstickInner.GetComponent<RectTransform>();
		// The thumbstick events in OnEvent use these cached rects, so these lookups must succeed
		// before any of those events arrive.
		outerRect = thumbstickOuter.GetComponent<RectTransform>();
		
		UIUtils.ShowCosts(GetButtonGO("SpecialAttackButton"), "costWarriorSpecialAttack");

		RefreshDebugStates();
		Show (true);
	}

	/// <summary>
	/// Sends a hire request for the cached entity, then keeps the button visible only while that
	/// entity is still not captured; an invalid cache is dropped and the button hidden.
	/// </summary>
	private void OnHireButtonClicked()
	{
		if (EntityUtils.IsValid(lastHireableEntity))
		{
			Entity hireableEntity = lastHireableEntity;
			Context.Me.EventManager.SendEvent(EventId.EntityHireRequested, lastHireableEntity);
			CapturableComponent captureComponent = hireableEntity.Get<CapturableComponent>();
			ShowButton("HireTargetButton", !captureComponent.IsCaptured);
		}
		else
		{
			lastHireableEntity = null;
			ShowButton("HireTargetButton", false);
		}
	}

	private void OnInfoClicked()
	{
		Context.Me.EventManager.SendEvent(EventId.UIInfoClicked);
	}
	
	private void OnShipProgressButtonClicked()
	{
		Context.Me.EventManager.SendEvent(EventId.UIFinalShipProgressClicked);
	}


	public override void RegisterEvents()
	{
		ObserveEvent(EventId.MovementThumbstickPressed);
		ObserveEvent(EventId.MovementThumbstickDragged);
		ObserveEvent(EventId.MovementThumbstickReleased);
		ObserveEvent(EventId.GameViewToggled);
		ObserveEvent(EventId.ButtonUnityInputFire1Pressed);
		ObserveEvent(EventId.ButtonUnityInputFire2Pressed);

		ObserveEvent(EventId.GameTimeChanged);
		ObserveEvent(EventId.DaysSurvivedChanged);
		ObserveEvent(EventId.EnemyTeamScoreChanged);
		ObserveEvent(EventId.GameStarted);
		ObserveEvent(EventId.DayStarted);
		ObserveEvent(EventId.NightStarted);
		ObserveEvent (EventId.SelectedEntitySet);

		ObserveEvent(EventId.PopulationValueChanged);
		ObserveEvent(EventId.PopulationLimitReached);

		// Tutorial text
		ObserveEvent(EventId.ShowTutorialText);
		ObserveEvent(EventId.ShowNotificationText);

		// Balance/Difficulty settings
		ObserveEvent(EventId.NextWaveSecondsChanged);

		ObserveEvent(EventId.PlayerCharacterDied);
		ObserveEvent(EventId.PlayerCharacterRevived);
		
		ObserveEvent(EventId.TriggerZoneEntered);
		ObserveEvent(EventId.TriggerZoneExited);

		ObserveEvent(EventId.BountyHunterHired);
		ObserveEvent(EventId.EntityCaptured);
		ObserveEvent(EventId.EntityHired);

		ObserveEvent(EventId.CrystalMineCaptured);

		ObserveEvent(EventId.FinalShipBuildPercent);

		//debug stuff:
		ObserveEvent (EventId.DebugAutoSpawnMinionsSet);
		ObserveEvent(EventId.HireableTargetChanged);
		ObserveEvent(EventId.EntityDied);

		ObserveEvent(EventId.TutorialToggleViewShown);
	}

	private void ShowReviveCharacterSlideInPopup(bool show)
	{
		gameObjectDictionary ["ReviveCharacterSlideInPopup"].SetActive (show);
	}

	private void OnReviveYesButtonClicked()
	{
		if (lastDisabledCharacterButtonClicked != -1) {
			Context.Me.EventManager.SendEvent (EventId.ReviveCharacterRequested, lastDisabledCharacterButtonClicked);
		}
		ShowReviveCharacterSlideInPopup (false);
		lastDisabledCharacterButtonClicked = -1;
	}

	private void OnReviveNoButtonClicked()
	{
		ShowReviveCharacterSlideInPopup (false);
		lastDisabledCharacterButtonClicked = -1;
	}

	private void SetShipBuildProgress(int progressPercent)
	{
		SetText("ShipProgressText", string.Format("ship: {0}%", progressPercent));
		
		// Maps percent 0-100 to fill 0-1, so 45 gives 0.45; zero or negative values give an empty
		// bar.
		SetImageFillAmount("ShipProgressBar", progressPercent <= 0 ? 0f : ((float)progressPercent/100f));
	}

	private void SetDaysSurvived(int days)
	{
		// The total is shown only in fixed-days modes, as in "days: 3/10"; other modes show just
		// the count.
		int totalDays = DebugEngine.Instance.GetDaysLeftToWin();

		string str = string.Empty;
		
		if (Context.Me.GameplayManager.IsGameModeFixedDays ()) {
			str = string.Format("days: {0}/{1}", days, totalDays);
		} else {
			str = string.Format("days: {0}", days);
		}
		
		// Writes into the same text box as the ship progress label.
		SetText("ShipProgressText", str);
	}

	private void SetDayProgressPercent()
	{
		var dayNightManager = Context.Me.DayNightManager;
		float totalSeconds = dayNightManager.GetTotalSecondsInCurrentPeriod();
		float elapsedSeconds = dayNightManager.GetElapsedSecondsInCurrentPeriod ();
		
		// A zero-length period is handled by dividing by 1 instead.
		float percent = elapsedSeconds / ((totalSeconds > 0) ? totalSeconds : 1f);
		
		// Doubling fills the bar halfway through the period and keeps it full afterwards: 30 of
		// 120 elapsed seconds gives 0.5, and 60 or more gives 1.
		percent *= 2;
		percent = Mathf.Clamp01(percent);

		SetImageFillAmount("ShipProgressBar", percent);
	}

	private void ShowSelectedEntityButtons()
	{
		var isMobilePlatform = Utils.IsMobilePlatform();
		// The toggle is available on any mobile platform, and elsewhere only when the DebugEngine
		// setting allows it; both buttons hide while no valid entity is selected.
		var enableToggleButton = isMobilePlatform || (!isMobilePlatform && DebugEngine.Instance.showToggleViewButtonOnNonMobilePlatform);
		ShowButton("PlayerViewToggle", !EntityUtils.IsValid(Context.Me.SelectionManager.SelectedEntity) ? false : enableToggleButton);
		ShowButton("SpecialAttackButton", EntityUtils.IsValid(Context.Me.SelectionManager.SelectedEntity));
	}
	
	public override void DoUpdate(float dt)
	{
		base.DoUpdate(dt);

		// Refreshes the progress bar fill every frame, overwriting any fill set from events.
		SetDayProgressPercent();
	}
	
	public override void OnEvent(EventId eventid, GameEvent args)
	{
		switch (eventid) {

		case EventId.MovementThumbstickPressed:
			// A press moves the outer ring to the touch point; drags then move the knob relative
			// to that ring.
			outerRect.position = args.Vector3Value;
			break;
		case EventId.MovementThumbstickDragged:
			innerRect.position = args.Vector3Value;
			var dist = innerRect.position - outerRect.position;
			// The knob is clamped onto a circle of radius 0.15 screen heights around the ring,
			// keeping its direction; on a 1080-pixel-high screen that is 162 pixels.
			var maxMag = INNER_CIRLCE_DIST * Screen.height;
			if(dist.magnitude > maxMag)
			{
				innerRect.position = outerRect.position + dist.normalized * maxMag;
			}
			break;
		case EventId.MovementThumbstickReleased:
			// Release recenters the knob inside the ring.
			innerRect.localPosition = Vector3.zero;
			break;


			//tutorial stuff:
		case EventId.ShowTutorialText:
		{
			bool show = args.BoolValue;

			if (show) {
				ShowTutorialText(args.StringValue);
			} else {
				HideTutorialText();
			}

			break;
		}

		case EventId.PlayerCharacterDied:
		{
			int num = args.IntValue;
			DisableCharacter(num);
			break;
		}

		case EventId.PlayerCharacterRevived:
		{
			int num = args.IntValue;
			ReviveCharacter(num);
			break;
		}

		case EventId.TriggerZoneEntered:
		{
			break;
		}
			
		case EventId.TriggerZoneExited:
		{
			break;
		}

		case EventId.HireableTargetChanged:
		{
			Entity entity = args.Entity;
			// Cached even when invalid, so HideHireButtonIfCachedEntity and the click handler
			// compare against the latest target.
			lastHireableEntity = entity;
			// The label and cost are updated only for characters; a valid non-character keeps the
			// previous label but still shows the button.
			if(EntityUtils.IsValid(entity) && EntityUtils.IsCharacter(entity))
			{
				EntityVO entityVO = entity.Get<CharacterComponent>().CharacterRow;
				SetButtonText("HireTargetButton", string.Format("hire {0}", entityVO.Name.ToLower()));
				UIUtils.ShowCosts(GetButtonGO("HireTargetButton"), entityVO.HireCostId);
			}
			ShowButton("HireTargetButton", EntityUtils.IsValid(entity));
			break;
		}

		case EventId.BountyHunterHired:
		{
			ShowNotificationText("Hired Bounty Hunter!");
			break;
		}

		case EventId.EntityCaptured:
        {
			var entity = args.Entity;
			if (EntityUtils.IsValid(entity) && EntityUtils.IsCharacter(entity)) {
				var entityVO = entity.Get<CharacterComponent>().CharacterRow;

				// Notification message
				var message = string.Empty;
				var color = Color.white;
				// Captures by the enemy team are shown in red, and own captures in white.
				if (entity.TeamId == TeamID.Enemy)
				{
					message = string.Format("Enemies captured {0}!", entityVO.Name);
					color = Color.red;
				}
				else
				{
					message = string.Format("Captured {0}!", entityVO.Name);
				}
				ShowNotificationText(message, color);

				HideHireButtonIfCachedEntity(entity);
			}
			break;
		}

		case EventId.EntityHired:
        {
            var entity = args.Entity;
            if (EntityUtils.IsValid(entity) && EntityUtils.IsCharacter(entity)) {
                var entityVO = entity.Get<CharacterComponent>().CharacterRow;

                // Notification message
                var message = string.Format("Hired {0}!", entityVO.Name);
                ShowNotificationText(message);

                HideHireButtonIfCachedEntity(entity);
            }
			break;
		}

		case EventId.DebugAutoSpawnMinionsSet:
			RefreshDebugStates();
			break;
		case EventId.NextWaveSecondsChanged:
			break;
		case EventId.NightStarted:
			SetImageColor("ShipProgressBar", DebugEngine.Instance.nightProgressBarColor);
			// The wave number shown is the current day count from the gameplay manager.
			ShowNotificationText(string.Format("Wave: {0}, Enemies: {1}", Context.Me.GameplayManager.Days, Context.Me.EnemyWaveManager.WaveNumEnemies), Color.red);
			break;
		case EventId.DayStarted:
			SetImageColor("ShipProgressBar", DebugEngine.Instance.dayProgressBarColor);
			break;
		case EventId.GameStarted:
			SetDaysSurvived(Context.Me.GameplayManager.Days);
			ShowSelectedEntityButtons();
			// At game start the bar colour is taken from the current phase instead of waiting for
			// the next day or night event.
			SetImageColor("ShipProgressBar",  Context.Me.DayNightManager.IsDay ? DebugEngine.Instance.dayProgressBarColor : DebugEngine.Instance.nightProgressBarColor);
			break;
		case EventId.DaysSurvivedChanged:
			SetDaysSurvived(args.IntValue);
			break;
		case EventId.PopulationValueChanged:
			// Shows current population against the manager's maximum, for example "7/12".
			SetText("PopulationValue", string.Format("{0}/{1}", args.IntValue, Context.Me.PopulationManager.PopulationMax));
			break;
		case EventId.PopulationLimitReached:
			ShowNotificationText("Build more houses!");
			break;
		case EventId.SelectedEntitySet:
			ShowSelectedEntityButtons();
			break;
		case EventId.EntityDied:
			{
				var entity = args.Entity;
				HideHireButtonIfCachedEntity(entity);
			}
			break;
		case EventId.WorkerVillagerNeeded:
			break;
		case EventId.WarriorNeeded:
			break;
		case EventId.UIViewToggleButtonClicked:
			break;
			
		case EventId.GameViewToggled:
			{
				// The attack button is shown only in third-person view; the special attack button
				// sits at x -189 in that view and at x -24 otherwise, always at y 21.
				buttonDictionary["AttackButton"].gameObject.SetActive(Context.Me.GameplayManager.IsThirdPersonView());

				var isThirdPersonView = Context.Me.GameplayManager.IsThirdPersonView();
				float specialAttackButtonX = !isThirdPersonView ? -24f : -189f;
				buttonDictionary["SpecialAttackButton"].GetComponent<RectTransform>().anchoredPosition = new Vector3(specialAttackButtonX, 21, 0);

				var showThumbstick = false;
				// Because showThumbstick is false, this shows the thumbstick exactly when the view
				// is third-person.
				thumbstickContainer.SetActive(Context.Me.GameplayManager.IsThirdPersonView() && !showThumbstick);
				if(thumbstickContainer.activeSelf)
				{
					// Each time the thumbstick appears, the ring returns to its default position
					// and the knob is centered.
					outerRect.anchoredPosition = new Vector2(150, 140);
					innerRect.anchoredPosition = Vector2.zero;
				}
				break;
			}

		case EventId.ShowNotificationText:
        {
            ShowNotificationText(args.StringValue);
            break;
        }

		case EventId.TutorialToggleViewShown:
			{
				bool show = args.BoolValue;
				var playerSwitchButtonGO = GetButtonGO("PlayerViewToggle");
				// The pulse applies only while the toggle button is visible; a hidden button is
				// left unchanged.
				if (playerSwitchButtonGO.activeSelf) {
					if (show) {
						var img = playerSwitchButtonGO.GetComponent<Image>();
						// Loops between the current alpha and 0.1 with no end, until DOKill in the
						// other branch stops it.
						img.DOFade(0.1f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutQuart);
					} else {
						var img = playerSwitchButtonGO.GetComponent<Image>();
						// Stopping the tween leaves whatever alpha it had reached, so the stored
						// original alpha is restored explicitly.
						img.DOKill();
						var alphaCol = img.color;
						alphaCol.a = toggleButtonAlpha;
						img.color = alphaCol;
					}
				}


				break;
			}
			
		case EventId.CrystalMineCaptured:
			ShowNotificationText(args.BoolValue ? "Crystal Mine Captured!" : "Lost Crystal Mine!");
			break;
		case EventId.ButtonUnityInputFire1Pressed:
			// Fire1 attacks only in third-person view, while Fire2 triggers the special attack in
			// any view.
			if (Context.Me.GameplayManager.IsThirdPersonView()) {
				OnAttackButtonClicked();
			}
			break;
		case EventId.ButtonUnityInputFire2Pressed:
			OnSpecialAttackButtonClicked();
			break;
		case EventId.FinalShipBuildPercent:
			break;
		}
	}

	/// <summary>
	/// Hides the hire button only when the event concerns the entity currently offered, so
	/// unrelated deaths, hires or captures leave it alone.
	/// </summary>
	private void HideHireButtonIfCachedEntity(Entity entity)
	{
		if (entity == lastHireableEntity) {
			ShowButton("HireTargetButton", false);
			lastHireableEntity = null;
		}
	}
	
	private void ShowTutorialText(string text)
	{
		// Empty text is ignored, leaving the current tutorial text and its animation as they are.
		if (string.IsNullOrEmpty(text)) {
			return;
		}

		var txt = SetText("TutorialText", text);

		// Resetting any pending Hide trigger first keeps a queued hide from cancelling this show.
		ResetTrigger("Hide", txt);
		TriggerAnimation("Show", txt);
		
		Context.Me.EventManager.SendEvent(EventId.PlaySFX, null, "UITutorialText");
	}
	
	private void HideTutorialText()
	{
		var txt = textBoxDictionary["TutorialText"];
		TriggerAnimation("Hide", txt);
	}
	
	private void ShowNotificationText(string text)
	{
		ShowNotificationText(text, Color.white);
	}
	
	private void ShowNotificationText(string text, Color color)
	{
		var txt = SetText("NotificationText", text);
		txt.color = color;
		// Each call replays the popup animation and sound, so repeated notifications restart it
		// with the latest text and colour.
		TriggerAnimation("TriggerAction", txt);
		
		Context.Me.EventManager.SendEvent(EventId.PlaySFX, null, "UIMessagePopup");
	}
	
	private void OnAttackButtonClicked()
	{
		Context.Me.EventManager.SendEvent(EventId.UIAttackButtonClicked);
	}

	private void OnSpecialAttackButtonClicked()
	{
		Context.Me.EventManager.SendEvent(EventId.UISpecialAttackButtonClicked);
	}
	
	private void OnViewToggleClicked()
	{
		Context.Me.EventManager.SendEvent(EventId.UIViewToggleButtonClicked);
	}

	private void TriggerZoneTriggered(string triggerZoneId, bool entered)
	{
		// Stored so that a click on the trigger zone button reports which zone it acts on.
		lastTriggerZoneTriggered = triggerZoneId;

		// Only the two known zone ids change the button; any other id leaves it as it is.
		if (triggerZoneId == "bountyHunter") {
			int cost = 50;
			SetButtonText(buttonDictionary["TriggerZoneButton"], string.Format("Hire Bounty Hunter ({0})", cost));
			buttonDictionary["TriggerZoneButton"].gameObject.SetActive(entered);
		} else if (triggerZoneId == "monster") {
			int cost = 80;
			SetButtonText(buttonDictionary["TriggerZoneButton"], string.Format("Capture Monster ({0})", cost));
			buttonDictionary["TriggerZoneButton"].gameObject.SetActive(entered);
		}
	}

	private void DisableCharacter(int num) 
	{
		// num must be 0 to 2 to fit the flag array; image names are one-based, so character 0 uses
		// ImageCharacter1.
		disabledCharacterButtons [num] = true;

		// Fades the portrait to 0.1 alpha over 0.2 s; ReviveCharacter brings it back to the
		// unselected alpha of 0.5.
		imageDictionary["ImageCharacter" + (num+1).ToString()].CrossFadeAlpha(0.1f, ALPHA_DURATION, true);
	}
	
	private void ReviveCharacter(int num)
	{
		disabledCharacterButtons [num] = false;	

		imageDictionary["ImageCharacter" + (num+1).ToString()].CrossFadeAlpha(UNSELECTED_ALPHA, ALPHA_DURATION, true);
	}

	private void OnResetClicked()
	{
		Context.Me.EventManager.SendEvent(EventId.UIResetClicked);
	}

	private void OnPauseClicked()
	{
		Context.Me.EventManager.SendEvent(EventId.UIPauseClicked);
	}

	private void OnTriggerZoneButtonClicked()
	{
		// Reports the last zone, then hides the button and forgets the zone, so another click
		// needs a new trigger.
		Context.Me.EventManager.SendEvent(EventId.TriggerZoneActionPerformed, lastTriggerZoneTriggered);
		this.buttonDictionary["TriggerZoneButton"].gameObject.SetActive(false);
		lastTriggerZoneTriggered = null;
	}

	private void RefreshDebugStates()
	{

	}
}
