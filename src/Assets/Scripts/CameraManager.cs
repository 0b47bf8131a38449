/*
 * Drives the scene camera through three setups: a perspective main-menu view (optionally preceded
 * by an intro tilt), an orthographic top-down map view and a third-person perspective follow view.
 * Game events pick the setup: GameStarted plays a zoom tween, and GameViewToggled switches between
 * the two gameplay views and toggles depth of field. Each late update the camera follows the
 * player, or a selected entity, for the current view, unless the zoom tween is running. Touch
 * input reaches Pan, PanAndZoom and Zoom, which move the camera object itself while follow logic
 * moves its container. Leaving the top-down view stores its zoom and position so that returning
 * restores them.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using DG.Tweening;

public class CameraManager : ManagerBase {
    private const float MAIN_MENU_PERSPECTIVE_FOV = 34.9f;
    private const float MAIN_MENU_ORTHOGRAPHIC_SIZE = 8.8f;

    /// <summary>
    /// Range the top-down zoom eases back into once fewer than two touches are down; pinching can
    /// go past it, up to the 3..49 hard limits below.
    /// </summary>
    private const float MIN_VALID_PLAYER_ORTHOGRAPHIC_SIZE = 6f;
    private const float MAX_VALID_PLAYER_ORTHOGRAPHIC_SIZE = 46f;

    private const float INTRO_ORTHOGRAPHIC_SIZE = 21f; // STARTING ZOOM WHEN GAME INTRO CAMERA PLAYS
    private const float TOPDOWN_ORTHOGRAPHIC_SIZE = 46f; // INITIAL ZOOM SETTING UPON SWITCHING TO TOP DOWN GAMEPLAY VIEW
    private const float FOLLOW_PLAYER_ORTHOGRAPHIC_SIZE = 8f; // ZOOM SETTING UPON SWITCHING TO TOP DOWN GAMEPLAY VIEW IF 'FOLLOW PLAYER' CHEAT IS ON

    /// <summary>
    /// Hard clamp applied by PanAndZoom and Zoom on every change.
    /// </summary>
    private const float MIN_LIMIT_ZOOM_ORTHOGRAPHIC_SIZE = 3f;
    private const float MAX_LIMIT_ZOOM_ORTHOGRAPHIC_SIZE = 49f;

    /// <summary>
    /// A negative near plane lets the orthographic camera draw geometry that lies behind its own
    /// position, so nearby objects are not clipped.
    /// </summary>
    private const float ORTHO_NEAR_PLANE = -40f;
    private const float PERSPECTIVE_NEAR_PLANE = 0.01f;

    /// <summary>
    /// Top-down defaults, used only when no position was saved on leaving that view.
    /// </summary>
    private readonly Vector3 CAMERA_POSITION = new Vector3(20.7f, 22.46f, 20.45f);
    private readonly Vector3 CAMERA_ROTATION = new Vector3(40, -135, 0);

    private readonly Vector3 CAMERA_POSITION_MAIN_MENU = new Vector3(0, 5.3f, 9);
    private readonly Vector3 CAMERA_ROTATION_MAIN_MENU = new Vector3(-6.298f, -180, 0);

    private const string CAMERA_NAME = "Main Camera";
    /// <summary>
    /// The follow logic moves cameraContainer, and the oscillation components sit on it; cameraGO
    /// holds the Camera and is what panning moves.
    /// </summary>
    private GameObject cameraContainer;
    private GameObject cameraGO;
    private Camera camera;

    private bool isFirstPersonMode;
    /// <summary>
    /// True while the GameStarted zoom tween runs. It stops follow updates, Pan and PanAndZoom, and
    /// keeps ResetCameraToTopDownView from overwriting the tweened size.
    /// </summary>
    private bool isTweening = false;

    public GameObject CameraGO {
        get { return cameraGO; }
    }

    /// <summary>
    /// The sentinels -1 and zero mean nothing was saved. A saved position exactly at the origin is
    /// therefore treated as unsaved and replaced by CAMERA_POSITION.
    /// </summary>
    private float lastOrthoSize = -1;
    private Vector3 lastOrthoCamPos = Vector3.zero;

    /// <summary>
    /// SmoothDamp state: each smoothed quantity needs its own velocity, kept across frames, or the
    /// easing restarts from rest every frame.
    /// </summary>
    private float currentVelocity = 0f;
    private Vector3 currentCamContainerVelocity = Vector3.zero;
    private Vector3 currentVelocityPos = Vector3.zero;

    public override void Initialize() {
        isTweening = false;
        // The container and camera must be resolved before any reset method below, since they all
        // use them.
        cameraContainer = GameObject.Find(Constants.CAMERA_CONTAINER);
        cameraGO = Utils.FindGameObject(cameraContainer, CAMERA_NAME);
        camera = cameraGO.GetComponent<Camera>();

        // The intro tilt plays only if the app intro is enabled and the start menu is not skipped;
        // otherwise the static menu view is set.
        if (DebugEngine.Instance.ShouldPlayAppIntro && !DebugEngine.Instance.skipStartMenu) {
            ResetCameraToIntroView();
        } else {
            ResetCameraToMainMenuView();
        }
        isFirstPersonMode = false;

        CheckImageEffects();
    }

    /// <summary>
    /// Each effect follows the advanced-graphics setting, and an effect missing from the camera is
    /// skipped.
    /// </summary>
    private void CheckImageEffects() {
        VignetteAndChromaticAberration vignette = cameraGO.GetComponent<VignetteAndChromaticAberration>();
        if (vignette != null) {
            vignette.enabled = DebugEngine.Instance.HasAdvancedGraphics();
        }
        ColorCorrectionLookup colorLookup = cameraGO.GetComponent<ColorCorrectionLookup>();
        if (colorLookup != null) {
            colorLookup.enabled = DebugEngine.Instance.HasAdvancedGraphics();
        }
    }

    public override void RegisterEvents() {
        Context.Me.EventManager.RegisterObserver(EventId.GameViewToggled, OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.GameStarted, OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.BuildingSpawned, OnEvent);
    }

    public override void Destroy() {

    }

    public override void OnEvent(EventId eventid, GameEvent args) {
        switch (eventid) {
            case EventId.GameStarted:
                isTweening = true;
                // Snaps the size out to 56, then eases it to 21 over 4 seconds. isTweening is
                // cleared only in OnComplete, so follow and touch handling resume after the tween
                // ends.
                camera.orthographicSize = 56;

                camera.DOOrthoSize(INTRO_ORTHOGRAPHIC_SIZE, 4f)
                .SetEase(Ease.InOutSine)
                .OnComplete(() => isTweening = false);
                break;

            case EventId.BuildingSpawned:
                break;

            case EventId.GameViewToggled:
                // Any view type other than FirstPersonView selects the top-down view.
                isFirstPersonMode = args.GameViewType == GameViewType.FirstPersonView;
                if (isFirstPersonMode) {
                    ResetCameraToFirstPersonView();
                }
                else {
                    ResetCameraToTopDownView();
                }

                // Depth of field can be on only in the third-person view, and only with advanced
                // graphics.
                EnableDepthOfField(isFirstPersonMode);
                break;
        }
    }

    /// <summary>
    /// Builds on the menu view, then tilts the container 50 degrees about x and, after a 3-second
    /// delay, rotates it back to identity over 4 seconds. The oscillation components stay off
    /// during the tween so they don't fight it, and come back on when it completes.
    /// </summary>
    private void ResetCameraToIntroView() {
        ResetCameraToMainMenuView();

        OscillatePosition oscPosComp = cameraContainer.GetComponent<OscillatePosition>();
        if (oscPosComp != null) oscPosComp.enabled = false;
        OscillateRotation oscRotComp = cameraContainer.GetComponent<OscillateRotation>();
        if (oscRotComp != null) oscRotComp.enabled = false;
        cameraContainer.transform.rotation = Quaternion.Euler(50, 0, 0);
        cameraContainer.transform.DORotate(Vector3.zero, 4f)
            .SetEase(Ease.OutSine)
            .SetDelay(3f)
            .OnComplete(() => {
                if (oscPosComp != null) oscPosComp.enabled = true;
                if (oscRotComp != null) oscRotComp.enabled = true;
            });
    }

    /// <summary>
    /// The result is true only when enable is true and advanced graphics are available; any false
    /// input turns the effect off.
    /// </summary>
    private void EnableDepthOfField(bool enable) {
        bool isEnabled = false;
        if (enable) {
            isEnabled = DebugEngine.Instance.HasAdvancedGraphics();
        }

        gbFactory.DepthOfField dof = cameraGO.GetComponent<gbFactory.DepthOfField>();
        dof.enabled = isEnabled;
    }

    private void ResetCameraToMainMenuView() {
        camera.fieldOfView = MAIN_MENU_PERSPECTIVE_FOV;
        camera.orthographic = false;
        EnableDepthOfField(true);
        camera.nearClipPlane = 0.1f;
        // The container is reset to identity so the camera's own position and rotation below are
        // the only offsets from the world origin.
        cameraContainer.transform.position = Vector3.zero;
        cameraContainer.transform.rotation = Quaternion.identity;
        cameraContainer.transform.localScale = Vector3.one;

        OscillatePosition oscPosComp = cameraContainer.GetComponent<OscillatePosition>();
        if (oscPosComp != null) oscPosComp.enabled = true;
        OscillateRotation oscRotComp = cameraContainer.GetComponent<OscillateRotation>();
        if (oscRotComp != null) oscRotComp.enabled = true;

        cameraGO.transform.position = CAMERA_POSITION_MAIN_MENU;
        cameraGO.transform.rotation = Quaternion.Euler(CAMERA_ROTATION_MAIN_MENU);

        cameraGO.transform.localScale = Vector3.one;
    }

    // WORLD MAP
    private void ResetCameraToTopDownView() {
        camera.orthographic = true;

        bool last_orthoValid = lastOrthoSize > 0f;
        // During the intro tween the size is left alone so the tween keeps control. Otherwise the
        // size saved on leaving this view is used, or 46 the first time.
        if (!isTweening) camera.orthographicSize = last_orthoValid ? lastOrthoSize : TOPDOWN_ORTHOGRAPHIC_SIZE;
        // Switching views only changes the projection, not the position.
        camera.nearClipPlane = ORTHO_NEAR_PLANE;
        camera.clearFlags = CameraClearFlags.SolidColor;

        cameraContainer.transform.position = Vector3.zero;
        cameraContainer.transform.rotation = Quaternion.identity;
        cameraContainer.transform.localScale = Vector3.one;
        bool last_camPosValid = lastOrthoCamPos != Vector3.zero;
        cameraGO.transform.position = last_camPosValid ? lastOrthoCamPos : CAMERA_POSITION;
        cameraGO.transform.rotation = Quaternion.Euler(CAMERA_ROTATION);

        cameraGO.transform.localScale = Vector3.one;

        OscillatePosition oscPosComp = cameraContainer.GetComponent<OscillatePosition>();
        if (oscPosComp != null) oscPosComp.enabled = false;
        OscillateRotation oscRotComp = cameraContainer.GetComponent<OscillateRotation>();
        if (oscRotComp != null) oscRotComp.enabled = false;
    }

    // BASE MAP
    private void ResetCameraToFirstPersonView() {
        // Saving these values here lets ResetCameraToTopDownView restore the exact zoom and pan
        // when the player returns.
        lastOrthoSize = camera.orthographicSize;
        lastOrthoCamPos = cameraGO.transform.position;

        camera.orthographic = false;
        camera.fieldOfView = 60f;
        camera.nearClipPlane = PERSPECTIVE_NEAR_PLANE;
        camera.clearFlags = CameraClearFlags.Skybox;

        OscillatePosition oscPosComp = cameraContainer.GetComponent<OscillatePosition>();
        // Only position oscillation is turned off here; rotation oscillation keeps its current
        // state.
        if (oscPosComp != null) oscPosComp.enabled = false;
    }

    public override void DoLateUpdate(float dt) {
        if (isTweening) return;

        if (isFirstPersonMode) {
            FollowFirstPersonModePlayer(dt);
        }
        else {
            FollowTopDownModePlayer(dt);
        }
    }

    /// <summary>
    /// The container eases toward the player's position when the follow-player setting is on, and
    /// toward the origin otherwise; panning offsets live on the child camera object. Nothing moves
    /// while no player exists.
    /// </summary>
    private void FollowTopDownModePlayer(float dt) {
        if (Context.Me.PlayerManager.Player != null) {
            Vector3 followPosition = Vector3.zero;
            float followOrthoSize = TOPDOWN_ORTHOGRAPHIC_SIZE;
            if (DebugEngine.Instance.followPlayerTopDownView && Context.Me.PlayerManager.Player != null) {
                followPosition = Context.Me.PlayerManager.Player.Position;
                followOrthoSize = FOLLOW_PLAYER_ORTHOGRAPHIC_SIZE;
            }

            // With fewer than two touches, the target becomes the current size clamped into 6..46,
            // so a pinch that left the size at 3 eases back up to 6 over about 0.1 s. During a
            // multi-touch pinch the size is left to PanAndZoom.
            if (!Context.Me.InputManager.IsMoreThanOneTouchPresent()) {
                followOrthoSize = Mathf.Clamp(camera.orthographicSize, MIN_VALID_PLAYER_ORTHOGRAPHIC_SIZE, MAX_VALID_PLAYER_ORTHOGRAPHIC_SIZE);

                followOrthoSize = Mathf.SmoothDamp(camera.orthographicSize, followOrthoSize, ref currentVelocity, 0.1f);
                camera.orthographicSize = followOrthoSize;
            }

            followPosition = Vector3.SmoothDamp(cameraContainer.transform.position, followPosition, ref currentCamContainerVelocity, 0.1f);
            cameraContainer.transform.position = followPosition;
        }
    }

    /// <summary>
    /// Targets the player if one exists and otherwise the selected entity; with neither, the camera
    /// stays where it is.
    /// </summary>
    private void FollowFirstPersonModePlayer(float dt) {
        Transform playerTransform = null;
        Transform playerCamPosTransform = null;
        if (Context.Me.PlayerManager.Player != null) {
            playerTransform = Context.Me.PlayerManager.Player.transform;
            playerCamPosTransform = Context.Me.PlayerManager.CamPosGO.transform;
        }
        else if (Context.Me.SelectionManager.SelectedEntity != null) {
            playerTransform = Context.Me.SelectionManager.SelectedEntity.transform;
            playerCamPosTransform = Context.Me.SelectionManager.SelectedEntityCamPosGO.transform;
        }

        if (playerTransform != null) {
            float distance = DebugEngine.Instance.thirdPersonCamFollowDistance;
            float height = DebugEngine.Instance.thirdPersonCamHeight;
            // The camera sits behind the target along its facing and raised by the height. For
            // example, a target at the origin facing +z with distance 5 and height 2 gives (0, 2,
            // -5).
            Vector3 followPosition = playerTransform.position - distance * playerTransform.forward + Vector3.up * height;

            followPosition = Vector3.SmoothDamp(camera.transform.position, followPosition, ref currentVelocityPos, 0.12f);

            Quaternion lookAt;
            Vector3 beforeEuler = playerCamPosTransform.eulerAngles;
            // Pitch comes from the target's camera-position object and yaw from the target itself;
            // roll is zeroed.
            lookAt = Quaternion.Euler(beforeEuler.x, playerTransform.eulerAngles.y, 0f);
            {
                // The slerp fraction uses Time.deltaTime, not the dt argument. At 60 fps it is
                // about 5 × 0.0167 ≈ 0.083 of the remaining turn per frame, clamped so a long
                // frame can't overshoot.
                Quaternion slerp = Quaternion.Slerp(camera.transform.rotation, lookAt, Mathf.Clamp01(5.0f * Time.deltaTime));

                camera.transform.position = followPosition;
                camera.transform.rotation = slerp;
            }
        }
    }

    /// <summary>
    /// Converts a screen drag into world units. Orthographic size is half the view height, so one
    /// pixel spans 2 × size / pixelHeight world units. For example, a 100-pixel drag at size 10 on
    /// a 1000-pixel-high screen moves 2 units.
    /// </summary>
    public void Pan(Vector2? oldTouchPosition, Vector2 newTouchPosition) {
        if (isTweening) return;
        // Panning only applies in the free top-down view; the third-person view and the
        // follow-player setting control position themselves.
        if (isFirstPersonMode || DebugEngine.Instance.followPlayerTopDownView) return;

        Vector2? posChange = oldTouchPosition - newTouchPosition;
        Vector2? inches = posChange * camera.orthographicSize;
        Vector2? scaled = inches / camera.pixelHeight;
        Vector2? worldUnits = scaled * 2;
        // A null old touch makes every step null, which becomes a zero move.
        cameraGO.transform.position += cameraGO.transform.TransformDirection(worldUnits ?? Vector3.zero);
    }

    public void PanAndZoom(Vector2? oldTouchPosition0, Vector2? oldTouchPosition1, Vector2 newTouchPosition0, Vector2 newTouchPosition1, float oldTouchDistance, float newTouchDistance,
        Vector2 oldTouchVector, Vector2 newTouchVector) {
        if (isTweening) return;

        bool canChangeCameraForDebugGameplay = !isFirstPersonMode && !DebugEngine.Instance.followPlayerTopDownView;
        Vector2 cameraSize = new Vector2(camera.pixelWidth, camera.pixelHeight);
        if (canChangeCameraForDebugGameplay) {
            // pan
            Vector2? orthoPosDiff = (oldTouchPosition0 + oldTouchPosition1) - cameraSize;
            Vector2? inches = orthoPosDiff * camera.orthographicSize;
            Vector2? lens = inches / cameraSize.y;
            cameraGO.transform.position += cameraGO.transform.TransformDirection(lens ?? Vector3.zero);
        }

        // zoom
        camera.orthographicSize *= oldTouchDistance / newTouchDistance;
        camera.orthographicSize = Mathf.Clamp(camera.orthographicSize, MIN_LIMIT_ZOOM_ORTHOGRAPHIC_SIZE, MAX_LIMIT_ZOOM_ORTHOGRAPHIC_SIZE);

        if (canChangeCameraForDebugGameplay) {
            // move camera position to zoom towards position of pinching
            Vector2 scaled = (newTouchPosition0 + newTouchPosition1 - cameraSize) * camera.orthographicSize / cameraSize.y;
            cameraGO.transform.position -= cameraGO.transform.TransformDirection((Vector3)scaled);
        }
    }

    /// <summary>
    /// Unlike the touch methods, there is no tween or view check here; any amount is added and the
    /// result clamped to 3..49.
    /// </summary>
    public void Zoom(float amount) {
        camera.orthographicSize += amount;
        camera.orthographicSize = Mathf.Clamp(camera.orthographicSize, MIN_LIMIT_ZOOM_ORTHOGRAPHIC_SIZE, MAX_LIMIT_ZOOM_ORTHOGRAPHIC_SIZE);
    }
}
