/*
 * Keeps the music and sound-effect on/off flags, stores them as preferences, and turns sound
 * events into calls on SFXEngine. Initialize sets both flags to true, then LoadPrefs overwrites
 * each one that has a stored value. Each toggle event flips one flag, applies it, and saves both
 * flags together. The sound-effect flag is applied by turning the scene's EverLoopController
 * object on or off, both on toggle and once AllManagersInitialized arrives.
 */
using UnityEngine;

public class FXManager : ManagerBase, IPrefsSaveable {
	public bool IsMusicOn { get; private set; }
	public bool IsSFXOn { get; private set; }

	public override void Initialize() {
		IsMusicOn = true;
		IsSFXOn = true;
		LoadPrefs();
	}

	public override void RegisterEvents() {
		ObserveEvent(EventId.AnimationEventSFXReceived);
		ObserveEvent(EventId.AnimationEventVFXReceived);
		ObserveEvent(EventId.PlaySFX);
		ObserveEvent(EventId.ToggleMusicOnOff);
		ObserveEvent(EventId.ToggleSFXOnOff);
		ObserveEvent(EventId.AllManagersInitialized);
	}

	public override void OnEvent(EventId eventid, GameEvent args) {
		// A null args gives a null entity, so the settings events in the first switch work without
		// a payload.
		Entity entity = args == null ? null : args.Entity;

		switch (eventid) {
		case EventId.ToggleMusicOnOff:
			IsMusicOn = !IsMusicOn;
			SFXEngine.Instance.PlayMusic(IsMusicOn);
			SavePrefs();
			break;
		case EventId.ToggleSFXOnOff:
			IsSFXOn = !IsSFXOn;
			ResetEverloopController();
			SavePrefs();
			break;
		case EventId.AllManagersInitialized:
			ResetEverloopController();
			break;
		}

		switch (eventid) {
		case EventId.PlaySFX:
			SFXEngine.Instance.PlaySFX(args.Cookie as AudioSource, args.StringValue);
			break;
		case EventId.AnimationEventSFXReceived:
			string sfxId = args.StringValue;
			PlaySFX(sfxId, entity);
			break;
		case EventId.AnimationEventVFXReceived:
			AnimationVFXReceivedEvent animVFXReceivedEvent = args as AnimationVFXReceivedEvent;
			PlayVFX(animVFXReceivedEvent.VFXId, animVFXReceivedEvent.LocatorId, entity);
			break;
		}
	}

	private void ResetEverloopController() {
		// The controller is optional in the scene. When it is absent, the flag is only stored.
		if (SceneObjectContainer.Instance.EverLoopController != null) {
			SceneObjectContainer.Instance.EverLoopController.SetActive(IsSFXOn);
		}
	}

	private void PlaySFX(string sfxId, Entity entity) {
		SFXEngine.Instance.PlaySFX(entity.AudioSource, sfxId);
	}

	private void PlayVFX(string vfxId, string locatorId, Entity entity) {

	}

	public void LoadPrefs() {
		string prefString = Utils.GetPrefTag("pref_music_on");
		// A key is read only if it exists, so a missing preference keeps the true set in
		// Initialize.
		if (ES2.Exists(prefString)) {
			IsMusicOn = ES2.Load<bool>(prefString);
		}
		prefString = Utils.GetPrefTag("pref_sfx_on");
		if (ES2.Exists(prefString)) {
			IsSFXOn = ES2.Load<bool>(prefString);
		}
	}

	public void SavePrefs() {
		ES2.Save(IsMusicOn, Utils.GetPrefTag("pref_music_on"));
		ES2.Save(IsSFXOn, Utils.GetPrefTag("pref_sfx_on"));
	}
}
