/*
 * Runs a looping clock, currentTimeOfDay, from 0 to 1, where the first half is day and the second
 * is night, and each half lasts its own number of real seconds. Each DoUpdate first aims and dims
 * the sun and eases ambient, fog, light and sky colours toward the preset for the current phase,
 * then advances the clock and the sky-texture cross-fade. UpdateColors detects phase changes
 * through lastSetTimeOfDay and starts the matching texture fade, while UpdateTime raises
 * NightStarted and DayStarted for other managers. Reset must run before any update, because it
 * finds the sun and the sky material that every later step uses.
 */
using UnityEngine;

public class DayNightManager : ManagerBase, ISaveable, IPrefsSaveable {

  private const float END_OF_DAWN = .05f;
  private const float END_OF_DAY = .45f;
  private const float END_OF_DUSK = .55f;
  private const float END_OF_NIGHT = .95f;
  /// <summary>
  /// Splits the clock into a light half (up to and including 0.5) and a dark half; IsDay,
  /// UpdateTime and the elapsed-seconds count all measure from it.
  /// </summary>
  private const float END_OF_WHOLE_DAY = .5f;

  // current day cycle for tracking date
  private GameObject sun;
  public Light sunLight;
  /// <summary>
  /// Real seconds the clock takes to cover the day half. RefreshDayNightSeconds and Load overwrite
  /// this value and secondsInANight.
  /// </summary>
  public float secondsInADay = 30f; // real-time
  public float secondsInANight = 30f;
  public float currentTimeOfDay = 0; // percentage (0-1), 0 = 12am, 1/2 = 12pm, 1 = 12am;
  /// <summary>
  /// Captured once, when the sun is first found; the intensity targets in UpdateSun are fractions
  /// of it.
  /// </summary>
  private float sunInitialIntensity;
  private float currentSunIntensity;
  public bool IsShadowsOn { get; private set; }

  /// <summary>
  /// Phase code: 0 dawn, 1 day, 2 dusk, 3 night. UpdateColors starts a transition only when the
  /// clock's phase differs from this code.
  /// </summary>
  private int lastSetTimeOfDay = 0; // 0.05-0.45 is day, 0.55-0.95 is night

  // color lerp timer
  public float colorLerpTimer = 0f;
  /// <summary>
  /// After a phase change, colorLerpTimer counts up to this many seconds, and colours are eased
  /// only while it is below this value.
  /// </summary>
  public float COLOR_LERP_TIME = 10f;
  /// <summary>
  /// Each current colour is the start point of the next easing step and is rewritten every frame
  /// while a transition runs.
  /// </summary>
  private Color targetAmbientColor;
  private Color currentAmbientColor;

  private Color targetFogColor;
  private Color currentFogColor;
  private Color targetLightColor;
  private Color currentLightColor;
  private Color targetSkyTopColor;
  private Color targetSkyMidColor;
  private Color targetSkyBottomColor;
  private Color currentSkyTopColor;
  private Color currentSkyMidColor;
  private Color currentSkyBottomColor;
  private Texture newTexture;
  /// <summary>
  /// While this is set, UpdateSkyTexture raises _Blend by dt times skyBlendSpeed, so at 0.1 per
  /// second a fade lasts 10 seconds.
  /// </summary>
  private bool skyCrossFadeTrigger = false;
  private float skyCrossFader = 0f;
  private float skyBlendSpeed = 0.1f;
  /// <summary>
  /// Taken from sharedMaterial, so texture and blend changes apply to the material asset itself and
  /// to anything else that renders with it.
  /// </summary>
  private Material skyCylinderMaterial;

  // is it day or night
  public bool IsDay { get { return currentTimeOfDay <= END_OF_WHOLE_DAY; } }

  public override void Initialize() {
    Reset();
  }

  public override void RegisterEvents() {
    base.RegisterEvents();
    ObserveEvent(EventId.GameViewToggled);
    ObserveEvent(EventId.ToggleShadowsOnOff);
    ObserveEvent(EventId.RemoteSettingsUpdated);
  }

  public override void OnEvent(EventId eventId, GameEvent args) {
    switch (eventId) {
      case EventId.RemoteSettingsUpdated: {
          RefreshDayNightSeconds();
          break;
        }
      case EventId.GameViewToggled: {
          GameViewType viewType = args.GameViewType;
          // Fog shows only in first-person view; until this event arrives, Reset has set fog from
          // the advanced-graphics check.
          RenderSettings.fog = (viewType == GameViewType.FirstPersonView);
          break;
        }

      case EventId.ToggleShadowsOnOff: {
          // Flips and applies the shadow setting, then stores it so that LoadPrefs restores it on
          // the next Reset.
          IsShadowsOn = !IsShadowsOn;
          if (sunLight != null) {
            sunLight.shadows = IsShadowsOn ? LightShadows.Hard : LightShadows.None;
          }

          SavePrefs();
          break;
        }


      default: {
          break;
        }
    }
  }


  /// <summary>
  /// Restores the start state: render settings, the sun and sky-material lookups, the starting
  /// textures, the period lengths, and a clock at midnight in the dawn phase.
  /// </summary>
  public void Reset() {
    // whether to show shadows onSt or not
    IsShadowsOn = DebugEngine.Instance.HasAdvancedGraphics();
    // Runs after the hardware default, so a stored preference overrides it.
    LoadPrefs();

    RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
    RenderSettings.fog = DebugEngine.Instance.HasAdvancedGraphics();
    RenderSettings.fogMode = FogMode.Linear;
    RenderSettings.fogStartDistance = 31.5f;
    RenderSettings.fogEndDistance = 220f;

    RenderSettings
      .fogColor = DayNightHelper.Instance.dayFogColor;

    // The sun is looked up only on the first Reset; later Resets keep the captured initial and
    // current intensities and do not reapply shadows here.
    if (sun == null) {
      sun = SceneObjectContainer.Instance.Light;

      sunLight = sun.GetComponent<Light>();
      sunInitialIntensity = sunLight.intensity;
      currentSunIntensity = sunInitialIntensity;
      if (sunLight != null) {
        sunLight.shadows = IsShadowsOn ? LightShadows.Hard : LightShadows.None;
      }
    }

    if (skyCylinderMaterial == null) {
      skyCylinderMaterial = SceneObjectContainer.Instance.SkyCylinder
        .GetComponent<Renderer>().sharedMaterial;
    }

    // Starts with the day texture fully shown (_Blend 0) and dawn in the second slot.
    skyCylinderMaterial.SetTexture("_MainTex", DayNightHelper.Instance.dayTexture);
    skyCylinderMaterial.SetTexture("_Texture2", DayNightHelper.Instance.dawnTexture);
    skyCylinderMaterial.SetFloat("_Blend", 0f);

    RefreshDayNightSeconds();
    currentTimeOfDay = 0;
    // A clock at 0 with phase code 0 means no dawn transition fires; the first change comes when
    // the clock reaches the day phase at 0.05.
    lastSetTimeOfDay = 0;
    // A full timer means no colour easing runs until the first phase change.
    colorLerpTimer = COLOR_LERP_TIME;
  }

  /// <summary>
  /// Day length is the base seconds plus a bonus while GameplayManager.Days is 0 or less. For
  /// example, 30 base seconds and a 15-second bonus give a 45-second first day and 30-second days
  /// after it. Night length has no bonus.
  /// </summary>
  private void RefreshDayNightSeconds() {
    secondsInADay =
      (DebugEngine.Instance.gameSecsInDay +
       ((Context.Me.GameplayManager.Days <= 0)
        ? DebugEngine.Instance.extraGameSecsInFirstDay : 0));

    secondsInANight = DebugEngine.Instance.gameSecsInNight;
  }

  // Destroy is called before the next reset and when exiting a level
  public override void Destroy() {
    // Teardown returns everything to its Reset state.
    Reset();
  }

  /// <summary>
  /// The sun and colours follow the clock every frame. When the cycle is disabled, the clock is
  /// pinned to the debug time, and neither the clock nor the sky cross-fade advances.
  /// </summary>
  public override void DoUpdate(float dt) {
    UpdateSun(dt);

    if (!DebugEngine.Instance.isDayNightEnabled) {
      currentTimeOfDay = DebugEngine.Instance.debugDayNightTime;
    } else {
      UpdateTime(dt);
      UpdateSkyTexture(dt);
    }
  }

  /// <summary>
  /// Advances the blend from _MainTex toward _Texture2. When the blend reaches 1, the new texture
  /// becomes _MainTex and the blend drops back to 0, so the picture does not jump.
  /// </summary>
  private void UpdateSkyTexture(float dt) {
    if (skyCrossFadeTrigger) {
      skyCrossFader += dt * skyBlendSpeed;
      skyCylinderMaterial.SetFloat("_Blend", skyCrossFader);

      if (skyCrossFader >= 1f) {
        skyCrossFadeTrigger = false;
        skyCrossFader = 0f;
        skyCylinderMaterial.SetTexture("_MainTex", newTexture);
        skyCylinderMaterial.SetFloat("_Blend", 0f);
      }
    }
  }

  /// <summary>
  /// Puts the next texture in the second slot and starts the fade. A call during a running fade
  /// swaps the target texture but keeps the fader's progress.
  /// </summary>
  private void CrossFadeSkyTexture(Texture curTexture) {
    newTexture = curTexture;
    skyCylinderMaterial.SetTexture("_Texture2", curTexture);
    skyCrossFadeTrigger = true;
  }


  /// <summary>
  /// Length in real seconds of whichever half the clock is in.
  /// </summary>
  public float GetTotalSecondsInCurrentPeriod() {
    return IsDay ? secondsInADay : secondsInANight;
  }

  /// <summary>
  /// Scales the period length by the clock value in the day half, or by its offset past 0.5 at
  /// night. For example, clock 0.75 with 30-second nights gives 30 × 0.25 = 7.5.
  /// </summary>
  public float GetElapsedSecondsInCurrentPeriod() {
    float seconds = 0;
    if (IsDay) {
      seconds = secondsInADay * (currentTimeOfDay);
    } else {
      seconds = secondsInANight * (currentTimeOfDay - END_OF_WHOLE_DAY);
    }
    return seconds;
  }

  /// <summary>
  /// The half is chosen before the step, so the frame that crosses 0.5 or 1 is still timed at the
  /// old half's rate.
  /// </summary>
  private void UpdateTime(float dt) {
    // t can either be secondsInADay or secondsInANight depending on the time
    float t = IsDay ? secondsInADay : secondsInANight;
    // our updated "currentTimeOfDay" needs half a day's worth of added seconds
    // so convert dt/t to [0,0.5] range
    float timeStep = dt / t * END_OF_WHOLE_DAY;

    // For example, dt 0.1 with 30-second days steps 0.1 / 30 × 0.5 ≈ 0.00167, so the day half
    // lasts 30 seconds.
    float newTimeOfDay = currentTimeOfDay + timeStep;
    // Start counting nights here
    if ((currentTimeOfDay <= END_OF_WHOLE_DAY)
      && (newTimeOfDay > END_OF_WHOLE_DAY)) {
      // Fires only on the frame that crosses from 0.5 or below to above it.
      Context.Me.EventManager.SendEvent(EventId.NightStarted);
    }

    currentTimeOfDay += timeStep;

    // Start counting days off of here
    if (newTimeOfDay > 1f){
      // Sent when a step passes 1. The period lengths are then recomputed, so the current Days
      // count decides whether the first-day bonus still applies.
      Context.Me.EventManager.SendEvent(EventId.DayStarted);
      RefreshDayNightSeconds();
    }

    
    // Wraps to midnight and discards any overshoot; for example, 0.998 + 0.004 lands on 0, not
    // 0.002.
    if (currentTimeOfDay >= 1f) {
      currentTimeOfDay = 0;
    }
  }



  /// <summary>
  /// By day the angle is clock × 180 + 45, pulled back by 90 once it reaches 135, so clock 0.25
  /// gives 90 and 0.5 gives 45. By night it is (1 − clock) × 180 − 45, raised by 90 at 45 or less,
  /// so 0.75 gives 90.
  /// </summary>
  private void UpdateSun(float dt) {
    float sunAngleX = 0;
    if (IsDay) {
      sunAngleX = (currentTimeOfDay * 180) + (180 / 4);
      if (sunAngleX >= (180 - 180 / 4)) {
        sunAngleX -= (180 / 2);
      }
    } else {
      sunAngleX = (1f - (currentTimeOfDay)) * 180 - (180 / 4);
      if (sunAngleX <= (180 / 4)) {
        sunAngleX += (180 / 2);
      }
    }

    // Adjust sun's rotation
    sun.transform.eulerAngles = new Vector3(sunAngleX, -60f, 0f);

    // Update Colors
    UpdateColors(dt);

    // A clock from 0.5 through 1 aims at 0.3 of the initial intensity; a clock below 0.5 matches
    // no branch and keeps the full 1.
    float newIntensity = 1f;
    if ((currentTimeOfDay >= END_OF_WHOLE_DAY) && (currentTimeOfDay <= 1f)) {
      newIntensity = 0.3f;
    } else if (currentTimeOfDay >= 0.9f) {
      newIntensity = Mathf.Clamp01((currentTimeOfDay - 0.23f) * 50);
    } else if (currentTimeOfDay >= END_OF_WHOLE_DAY) {
      newIntensity = Mathf.Clamp01(1f - (currentTimeOfDay - 0.73f) * 50);
    }

    // Moves 5% (END_OF_DAWN) of the remaining gap each frame; for example, going from 1.0 toward
    // 0.3, the first frame gives 0.965.
    currentSunIntensity = Mathf.Lerp(currentSunIntensity, sunInitialIntensity * newIntensity, END_OF_DAWN);
    sunLight.intensity = currentSunIntensity;
  }

  /// <summary>
  /// Picks the phase from the clock. On entering a phase, it snapshots the live ambient, fog, sun
  /// and sky colours as start points, loads that phase's presets as targets, restarts the timer and
  /// starts the matching sky-texture fade.
  /// </summary>
  private void UpdateColors(float dt) {
    // 0.55 -> 0.95 night
    if ((currentTimeOfDay >= END_OF_DUSK)
      && (currentTimeOfDay < END_OF_NIGHT)
      && (lastSetTimeOfDay != 3)) {

      lastSetTimeOfDay = 3;
      targetAmbientColor = DayNightHelper.Instance.nightAmbientColor;
      currentAmbientColor = RenderSettings.ambientLight;

      targetFogColor = DayNightHelper.Instance.nightFogColor;
      currentFogColor = RenderSettings.fogColor;

      targetLightColor = DayNightHelper.Instance.nightLightColor;
      currentLightColor = sunLight.color;

      targetSkyTopColor = DayNightHelper.Instance.nightTopColor;
      targetSkyMidColor = DayNightHelper.Instance.nightMidColor;
      targetSkyBottomColor = DayNightHelper.Instance.nightBottomColor;
      GetCurrentSkyColors();
      colorLerpTimer = 0f;

      CrossFadeSkyTexture(DayNightHelper.Instance.nightTexture);
    } else if (((currentTimeOfDay >= END_OF_NIGHT)
      || (currentTimeOfDay < END_OF_DAWN))
      && (lastSetTimeOfDay != 0)) {
      // 0.95 - 0.05 dawn
      lastSetTimeOfDay = 0;
      targetAmbientColor = DayNightHelper.Instance.dawnAmbientColor;
      currentAmbientColor = RenderSettings.ambientLight;

      targetFogColor = DayNightHelper.Instance.dawnFogColor;
      currentFogColor = RenderSettings.fogColor;

      targetLightColor = DayNightHelper.Instance.dawnLightColor;
      currentLightColor = sunLight.color;

      targetSkyTopColor = DayNightHelper.Instance.dawnTopColor;
      targetSkyMidColor = DayNightHelper.Instance.dawnMidColor;
      targetSkyBottomColor = DayNightHelper.Instance.dawnBottomColor;
      GetCurrentSkyColors();
      colorLerpTimer = 0f;

      CrossFadeSkyTexture(DayNightHelper.Instance.dawnTexture);
    } else if ((currentTimeOfDay >= END_OF_DAWN)
      && (currentTimeOfDay < END_OF_DAY)
      && (lastSetTimeOfDay != 1)) {
      // 0.05 -> 0.45 cyan
      lastSetTimeOfDay = 1;
      targetAmbientColor = DayNightHelper.Instance.dayAmbientColor;
      currentAmbientColor = RenderSettings.ambientLight;

      targetFogColor = DayNightHelper.Instance.dayFogColor;
      currentFogColor = RenderSettings.fogColor;

      targetLightColor = DayNightHelper.Instance.dayLightColor;
      currentLightColor = sunLight.color;

      targetSkyTopColor = DayNightHelper.Instance.dayTopColor;
      targetSkyMidColor = DayNightHelper.Instance.dayMidColor;
      targetSkyBottomColor = DayNightHelper.Instance.dayBottomColor;

      GetCurrentSkyColors();
      colorLerpTimer = 0f;

      CrossFadeSkyTexture(DayNightHelper.Instance.dayTexture);
    } else if ((currentTimeOfDay >= END_OF_DAY)
      && (currentTimeOfDay < END_OF_DUSK)
      && (lastSetTimeOfDay != 2)) {
      // 0.45 -> 0.55 orange
      lastSetTimeOfDay = 2;
      targetAmbientColor = DayNightHelper.Instance.duskAmbientColor;
      currentAmbientColor = RenderSettings.ambientLight;

      targetFogColor = DayNightHelper.Instance.duskFogColor;
      currentFogColor = RenderSettings.fogColor;

      targetLightColor = DayNightHelper.Instance.duskLightColor;
      currentLightColor = sunLight.color;

      targetSkyTopColor = DayNightHelper.Instance.duskTopColor;
      targetSkyMidColor = DayNightHelper.Instance.duskMidColor;
      targetSkyBottomColor = DayNightHelper.Instance.duskBottomColor;

      GetCurrentSkyColors();
      colorLerpTimer = 0f;

      CrossFadeSkyTexture(DayNightHelper.Instance.duskTexture);
    }


    // Eases with the factor timer / COLOR_LERP_TIME, applied to colours already moved last frame.
    // The approach therefore speeds up and lands exactly on the targets once the timer reaches
    // COLOR_LERP_TIME, because Color.Lerp clamps the factor to 1.
    if (colorLerpTimer < COLOR_LERP_TIME) {
      colorLerpTimer += dt;

      currentAmbientColor = Color.Lerp(currentAmbientColor, targetAmbientColor, colorLerpTimer / COLOR_LERP_TIME);
      RenderSettings.ambientLight = currentAmbientColor;

      currentFogColor = Color.Lerp(currentFogColor, targetFogColor, colorLerpTimer / COLOR_LERP_TIME);
      RenderSettings.fogColor = currentFogColor;

      currentLightColor = Color.Lerp(currentLightColor, targetLightColor, colorLerpTimer / COLOR_LERP_TIME);
      sunLight.color = currentLightColor;

      currentSkyTopColor = Color.Lerp(currentSkyTopColor, targetSkyTopColor, colorLerpTimer / COLOR_LERP_TIME);
      currentSkyMidColor = Color.Lerp(currentSkyMidColor, targetSkyMidColor, colorLerpTimer / COLOR_LERP_TIME);
      currentSkyBottomColor = Color.Lerp(currentSkyBottomColor, targetSkyBottomColor, colorLerpTimer / COLOR_LERP_TIME);
      DayNightHelper.Instance.SetSkyColors(currentSkyTopColor, currentSkyMidColor, currentSkyBottomColor);
    }
  }

  /// <summary>
  /// Reads the sky colours the helper currently shows, so a transition starts from wherever the
  /// previous one stopped.
  /// </summary>
  private void GetCurrentSkyColors() {
    DayNightHelper.Instance.GetSkyColors(out currentSkyTopColor, out currentSkyMidColor, out currentSkyBottomColor);
  }

  #region serializable interface
  // value of currentTimeOfDay
  public void Load(ES2Reader reader) {
    // Values are read in the order Save writes them: clock, day seconds, night seconds.
    currentTimeOfDay = reader.Read<float>();
    secondsInADay = reader.Read<float>();
    secondsInANight = reader.Read<float>();
  }

  public void Save(ES2Writer writer) {
    writer.Write<float>(currentTimeOfDay);
    writer.Write<float>(secondsInADay);
    writer.Write<float>(secondsInANight);
  }

  /// <summary>
  /// Changes IsShadowsOn only when a stored value exists; otherwise the default set in Reset stays.
  /// </summary>
  public void LoadPrefs() {
    var key = Utils.GetPrefTag("pref_shadows_on");
    if (ES2.Exists(key)) {
      IsShadowsOn = ES2.Load<bool>(key);
    }
  }

  public void SavePrefs() {
    ES2.Save(IsShadowsOn, Utils.GetPrefTag("pref_shadows_on"));
  }
  #endregion
}
