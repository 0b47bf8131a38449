/*
 * Manages the UI root: it finds the main menu and game HUD screens, creates the screen and popup
 * controllers under them, and plays DOTween sequences for the intro and the HUD reveal.
 * OnAddedToContainer must run first, since it fills the GameObject fields the other methods use.
 * Events then drive the flow: AllManagersInitialized starts the intro, GameStarted fades to the
 * HUD, and popup and view events decide whether the main build popup is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIManager : ManagerBase
{

	GameObject screenMainMenu;
	GameObject screenGameHUD;

	GameObject subScreenResourceHUD;

	GameObject imageBg;
	GameObject textCompanyTitle;
	GameObject textPresents;
	GameObject textGameTitle;

	GameObject populationContainer;
	GameObject foodContainer;
	GameObject woodContainer;
	GameObject stoneContainer;

	PopupGameOverController popupGameOverController;
	PopupGamePauseController popupGamePauseController;
	PopupInfoController popupInfoController;
	PopupBuildController popupBuildController;
	PopupShipBuildController popupShipBuildController;
	PopupMainBuildController popupMainBuildController;

	ScreenControllerBase startMenuScreen;

	public UIManager()
		: base()
	{

	}

	public override void RegisterEvents()
	{
		base.RegisterEvents();
		ObserveEvent(EventId.UIPauseClicked);
		ObserveEvent(EventId.UIPausePopupCloseClicked);

		ObserveEvent(EventId.AllManagersInitialized);

		ObserveEvent(EventId.GameViewToggled);
		ObserveEvent(EventId.UIPopupShownOrHidden);
		ObserveEvent(EventId.GameStarted);
	}

	public void HideAllPopups(ScreenControllerBase exception = null)
	{
		// Every entry in ComponentList must be a ScreenControllerBase, since the as-cast result is
		// used without a null check.
		for (int i = 0; i < ComponentList.Count; i++) 
		{
			
			ScreenControllerBase scb = ComponentList[i] as ScreenControllerBase;
			if (scb.IsPopup == true && scb != exception)
			{
				scb.Show(false);
			}
		}
	}
		

	/// <summary>
	/// Observed events without a case here, such as the pause clicks, are handled only by
	/// base.OnEvent, which every event reaches after the switch.
	/// </summary>
	public override void OnEvent(EventId eventId, GameEvent args)
	{
		switch (eventId)
		{


		case EventId.UIPopupShownOrHidden:
			// Events raised by the main build popup itself are ignored. When another popup is
			// shown (BoolValue true) the main build popup hides; when one hides, it returns only
			// in top-down view before the game has ended.
			if (args.Cookie != popupMainBuildController)
			{
				bool shouldShow = args.BoolValue;
				bool show = !shouldShow && ShouldShowMainBuildPopup();
				popupMainBuildController.Show(show);
			}
			break;

		case EventId.GameViewToggled:
			popupMainBuildController.Show(ShouldShowMainBuildPopup());
			break;

		case EventId.GameStarted:
			ShowGameHUD();
			// Shown unconditionally, without the top-down or game-over check.
			popupMainBuildController.Show(true);
			break;

		case EventId.AllManagersInitialized:
			// With skipStartMenu set, ShowIntro is skipped, so UIIntroStarted is not sent from
			// here.
			if (!DebugEngine.Instance.skipStartMenu) {
				ShowIntro();
			}
			break;
		}
		base.OnEvent(eventId, args);

	}

	bool ShouldShowMainBuildPopup()
	{
		return (Context.Me.GameplayManager.IsTopDownView() 
					&& !Context.Me.GameplayManager.HasGameEnded());
	}

	void ShowUIScreen(GameObject screenGO)
	{
		screenMainMenu.SetActive(false);
		screenGameHUD.SetActive(false);
		screenGO.SetActive(true);
	}

	/// <summary>
	/// Timeline: a 0.4 s pause, then the background fades out over 2 s and is deactivated at 2.4 s;
	/// with ShouldPlayAppIntro set, the start menu waits 4 s more and fades in over 1 s, ending at
	/// 7.4 s. Otherwise the start menu already starts at full alpha.
	/// </summary>
	void ShowIntro()
	{
		Context.Me.EventManager.SendEvent(EventId.UIIntroStarted);
		var sequence = DOTween.Sequence();

		screenGameHUD.SetActive(false);
		screenGameHUD.GetComponent<CanvasGroup>().alpha = 0.0f;

		screenMainMenu.GetComponent<CanvasGroup>().alpha = 1.0f;
		screenMainMenu.GetComponent<CanvasGroup>().blocksRaycasts = true;

		imageBg.GetComponent<CanvasGroup>().alpha = 1.0f;
		imageBg.SetActive(true);

		// The title texts start invisible and are not faded in by this sequence.
		textCompanyTitle.GetComponent<CanvasGroup>().alpha = 0.0f;
		textPresents.GetComponent<CanvasGroup>().alpha = 0.0f;
		textGameTitle.GetComponent<CanvasGroup>().alpha = 0.0f;

		startMenuScreen.ScreenGO.GetComponent<CanvasGroup>().alpha = (DebugEngine.Instance.ShouldPlayAppIntro) ? 0.0f : 1.0f;

		var scaleTitleTo = 0.95f;
		textGameTitle.transform.localScale = new Vector3(scaleTitleTo, scaleTitleTo, scaleTitleTo);


		var scaleDuration = 1.5f;
		var fadeDuration = 1.0f; 

		sequence.AppendInterval(0.4f);

		sequence.Append(imageBg.GetComponent<CanvasGroup>().DOFade(0.0f, fadeDuration * 2.0f).SetEase(Ease.InOutSine));

		sequence.AppendCallback(() =>
		{
			imageBg.SetActive(false);
		}
		);

		if (DebugEngine.Instance.ShouldPlayAppIntro)
		{
			sequence.AppendInterval(4f);
			sequence.Append(startMenuScreen.ScreenGO.GetComponent<CanvasGroup>().DOFade(1, fadeDuration).SetEase(Ease.InOutSine));
		}
		sequence.Play();
	}

	/// <summary>
	/// Insert positions are absolute: the menu and background fade out from 0 to 2 s, the HUD fades
	/// in from 1 to 2 s and the resource sub-screen from 2 to 3 s, so the sequence lasts 3 s.
	/// </summary>
	void ShowGameHUD()
	{
		var sequence = DOTween.Sequence();

		imageBg.GetComponent<CanvasGroup>().alpha = 1.0f;

		screenGameHUD.SetActive(true);
		screenGameHUD.GetComponent<CanvasGroup>().alpha = 0.0f;

		screenMainMenu.GetComponent<CanvasGroup>().alpha = 1.0f;
		// Stops the fading menu from catching input while the HUD appears.
		screenMainMenu.GetComponent<CanvasGroup>().blocksRaycasts = false;

		var populationGroup = populationContainer.GetComponent<HorizontalLayoutGroup>();
		var foodGroup = foodContainer.GetComponent<HorizontalLayoutGroup>();
		var woodGroup = woodContainer.GetComponent<HorizontalLayoutGroup>();
		var stoneGroup = stoneContainer.GetComponent<HorizontalLayoutGroup>();

		populationContainer.GetComponent<CanvasGroup>().alpha = 0.0f;
		foodContainer.GetComponent<CanvasGroup>().alpha = 0.0f;
		woodContainer.GetComponent<CanvasGroup>().alpha = 0.0f;
		stoneContainer.GetComponent<CanvasGroup>().alpha = 0.0f;

		// Each container starts shifted left by a padding of -100 and slides to 7 during its
		// reveal.
		populationGroup.padding.left = -100;
		foodGroup.padding.left = -100;
		woodGroup.padding.left = -100;
		stoneGroup.padding.left = -100;

		var scaleDuration = 1.5f;
		var fadeDuration = 1.0f; 

		var totalFadeTime = 2.0f;

		sequence.Append(screenMainMenu.GetComponent<CanvasGroup>().DOFade(0.0f, totalFadeTime).SetEase(Ease.OutSine));

		sequence.Insert(0.0f, imageBg.GetComponent<CanvasGroup>().DOFade(0.0f, totalFadeTime).SetEase(Ease.OutSine));
		sequence.Insert(1f, screenGameHUD.GetComponent<CanvasGroup>().DOFade(1.0f, fadeDuration).SetEase(Ease.InSine));

		sequence.Insert(2.0f, subScreenResourceHUD.GetComponent<CanvasGroup>().DOFade(1.0f, fadeDuration).SetEase(Ease.InSine));


		var resourceFadeTime = 0.3f;
		var resourceDelay = 0.3f;

		// Containers start 0.3 s apart: food at 0.3, wood at 0.6, stone at 0.9 and population at
		// 1.2, each sliding for 1.6 s and fading for 1 s. They sit under the game HUD, whose
		// CanvasGroup alpha stays 0 until 1 s, and nested CanvasGroup alphas multiply, so the
		// earliest part is not visible.
		sequence.Insert(resourceFadeTime, DOTween.To(() => foodGroup.padding.left, x => foodGroup.padding.left = x, 7, 1.6f));
		sequence.Insert(resourceFadeTime,  foodContainer.GetComponent<CanvasGroup>().DOFade(1.0f, fadeDuration));

		sequence.Insert(resourceFadeTime + resourceDelay, DOTween.To(() => woodGroup.padding.left, x => woodGroup.padding.left = x, 7, 1.6f));
		sequence.Insert(resourceFadeTime + resourceDelay, woodContainer.GetComponent<CanvasGroup>().DOFade(1.0f, fadeDuration));

		sequence.Insert(resourceFadeTime + 2 * resourceDelay, DOTween.To(() => stoneGroup.padding.left, x => stoneGroup.padding.left = x, 7, 1.6f));
		sequence.Insert(resourceFadeTime + 2 * resourceDelay, stoneContainer.GetComponent<CanvasGroup>().DOFade(1.0f, fadeDuration));

		sequence.Insert(resourceFadeTime + 3 * resourceDelay, DOTween.To(() => populationGroup.padding.left, x => populationGroup.padding.left = x, 7, 1.6f));
		sequence.Insert(resourceFadeTime + 3 * resourceDelay, populationContainer.GetComponent<CanvasGroup>().DOFade(1.0f, fadeDuration));


		sequence.Play();
	}
		
	public override void OnAddedToContainer(GameObject parentGO)
	{
		// Without a GameObject yet, the scene's UI root is activated and adopted as this manager's
		// GO.
		if (GO == null) 
		{
			GameObject uiRoot = SceneObjectContainer.Instance.UIRoot;
			uiRoot.SetActive(true);
			SetGO(uiRoot);
		}

		screenMainMenu = Utils.FindGameObject(GO, "MainMenu");
		screenGameHUD = Utils.FindGameObject(GO, "GameHUD");

		// Searched inside the game HUD, so the game HUD must be found first; the food, wood and
		// stone containers are then searched within it.
		subScreenResourceHUD = Utils.FindGameObject(screenGameHUD, "ResourceHUD");

		imageBg = Utils.FindGameObject(screenMainMenu, "BgImage");

		textCompanyTitle = Utils.FindGameObject(screenMainMenu, "CompanyTitle");
		textPresents = Utils.FindGameObject(screenMainMenu, "TextPresents");
		textGameTitle = Utils.FindGameObject(screenMainMenu, "GameTitle");

		populationContainer = Utils.FindGameObject(screenGameHUD, "PopulationContainer");
		foodContainer = Utils.FindGameObject(subScreenResourceHUD, "FoodContainer");
		woodContainer = Utils.FindGameObject(subScreenResourceHUD, "WoodContainer");
		// The stone field is bound to the object named GoldContainer.
		stoneContainer = Utils.FindGameObject(subScreenResourceHUD, "GoldContainer");

		startMenuScreen = CreateScreen<ScreenStartMenuController>("StartMenu", false, screenMainMenu, true);

		CreateScreen<ScreenGameHUDController>("BaseHUD", false, screenGameHUD);
		CreateScreen<ScreenResourceHUDController>("ResourceHUD", false, screenGameHUD);
		CreateScreen<ScreenHealthBarController>("BaseHUD", false, screenGameHUD, true);
		CreateScreen<ScreenFlyTextController>("BaseHUD", false, screenGameHUD, true);

		popupGameOverController = CreateScreen<PopupGameOverController>("GameOverPopup", true, screenGameHUD);
		popupGamePauseController = CreateScreen<PopupGamePauseController>("GamePausePopup", true, screenGameHUD);
		popupInfoController = CreateScreen<PopupInfoController>("InfoPopup", true, screenGameHUD);
		popupBuildController = CreateScreen<PopupBuildController>("BuildPopup", true, screenGameHUD);
		popupShipBuildController = CreateScreen<PopupShipBuildController>("ShipBuildPopup", true, screenGameHUD);
		popupMainBuildController = CreateScreen<PopupMainBuildController>("MainBuildPopup", true, screenGameHUD, true);
		CreateScreen<PopupOptionsController>("OptionsPopup", true, screenMainMenu);
	}
		

	protected override void OnInitialized()
	{
		// Hides every popup in ComponentList, the main build popup included even though it was
		// created with show set to true; GameStarted shows it again.
		HideAllPopups(null);
	}
		

	/// <summary>
	/// Adds the controller through the base Add&lt;T&gt;, then binds it to its parent screen and
	/// this manager's root GO.
	/// </summary>
	T CreateScreen<T>(string screenName, bool isPopup, GameObject screenParentGo, bool show = false) where T : ScreenControllerBase {

		T newScreen = Add<T>();
		newScreen.SetupScreen(screenParentGo, GO, screenName, isPopup, show);

		return newScreen;
	}

}
