/*
 * Drives the top-down camera from touch or mouse input and reports quick taps. Each update it
 * times the first press for a possible tap, then compares this frame's touch positions with those
 * kept from the last frame. One touch pans the camera; two touches pan and zoom using the previous
 * and current positions and the distance and vector between them. The kept positions are cleared
 * when no touch is present or a tap was just detected, so the next touch starts a new baseline. On
 * desktop the mouse is the first touch, and holding LeftAlt adds a simulated second touch fixed at
 * (0, 0).
 */
using UnityEngine;

public class TopDownViewInputComponent : InputComponentBase
{
    #region Private Fields

    // Shoot by tap variables
    private const float TAP_DRAG_SENSITIVITY = 0.008f;
    private const float TAP_THRESHOLD_TIME = 0.25f;
    private const float TAP_THRESHOLD_DIST_RATIO = 0.1f; // Relative to screen height
    private Vector3 tapPressedPos;
    private Vector3 tapDragStartedPos;
    private Vector3 tapReleasedPos;
    private float tapTimer;

    // Input Vars
    private Vector2?[] oldTouchPositions = new Vector2?[2];
    private bool isTouchingScreen;
    private Vector2 oldTouchVector;
    private float oldTouchDistance;

    // Editor Simulation
    private Vector2 simulatedSecondTouch;
    private bool isSimulatedSecondTouchPresent;

    #endregion

    #region Public Methods

    public override void Initialize()
    {
    }

    private bool IsEditorOrNonMobilePlatform()
    {
        return Utils.IsEditorOrNonMobilePlatform();
    }

    public override void DoUpdate(float dt)
    {
        if (!CanUpdate())
        {
            return;
        }

        if (IsEditorOrNonMobilePlatform())
        {
            if (Input.GetKeyDown(KeyCode.LeftAlt))
            {
                simulatedSecondTouch = Vector2.zero;
                isSimulatedSecondTouchPresent = true;
            }
            else
            {
                // Simulate a second touch pressed on editor mode
                isSimulatedSecondTouchPresent = Input.GetKey(KeyCode.LeftAlt);
            }
        }

        bool tapDetected = false;

        if ((IsEditorOrNonMobilePlatform() && Input.GetMouseButtonDown(0))
            || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
        {
            // A press over a UI button is ignored, so isTouchingScreen stays false and no tap can
            // follow from it.
            if (!Utils.IsMouseOverButton())
            {
                HandlePress();
            }
        }
        else if (isTouchingScreen)
        {
            // The tap timer runs only between a counted press and its release.
            tapTimer += dt;

            if ((IsEditorOrNonMobilePlatform() && Input.GetMouseButtonUp(0))
                || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
            {
                tapDetected = HandleRelease();
            }
        }

        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Canceled)
            {
                HandleTouchCancel();
            }
        }

        // Returning early on a tap frame keeps a tap from also panning the camera.
        if (IsNoTouchPresent() || tapDetected)
        {
            oldTouchPositions[0] = null;
            oldTouchPositions[1] = null;
            return;
        }
        if (IsOnlyOneTouchPresent())
        {
            // The first one-touch frame, or the first after two touches, only records a baseline,
            // so the camera does not jump by the distance between the old and new finger.
            if ((oldTouchPositions[0] == null || oldTouchPositions[1] != null))
            {
                oldTouchPositions[0] = GetFirstTouchPosition();
                oldTouchPositions[1] = null;
            }
            else
            {
                Vector2 newTouchPosition = GetFirstTouchPosition();
                Context.Me.CameraManager.Pan(oldTouchPositions[0], newTouchPosition);
                oldTouchPositions[0] = newTouchPosition;
            }
        }
        else
        {
            if (oldTouchPositions[1] == null)
            {
                oldTouchPositions[0] = GetFirstTouchPosition();
                oldTouchPositions[1] = GetSecondTouchPosition();
                // Example: touches at (300, 400) and (100, 400) give vector (200, 0) and distance
                // 200; if the next frame measures 250, PanAndZoom receives 200 and 250.
                oldTouchVector = oldTouchPositions[0].Value - oldTouchPositions[1].Value;
                oldTouchDistance = oldTouchVector.magnitude;
            }
            else
            {
                Vector2[] screenPositions = new Vector2[] { GetFirstTouchPosition(), GetSecondTouchPosition() };

                Vector2 currentTouchVector = screenPositions[0] - screenPositions[1];
                float currentTouchDistance = currentTouchVector.magnitude;

                Context.Me.CameraManager.PanAndZoom(oldTouchPositions[0], oldTouchPositions[1], 
                    screenPositions[0], screenPositions[1], oldTouchDistance, currentTouchDistance, oldTouchVector, currentTouchVector);

                oldTouchPositions[0] = screenPositions[0];
                oldTouchPositions[1] = screenPositions[1];

                oldTouchVector = currentTouchVector;
                oldTouchDistance = currentTouchDistance;
            }
        }
    }

    #endregion

    #region Private Methods
    private void HandlePress()
    {
        tapPressedPos = Input.mousePosition;
        tapDragStartedPos = tapPressedPos;
        tapReleasedPos = tapPressedPos;
        tapTimer = 0f;
        isTouchingScreen = true;
    }

    private void HandleDrag()
    { 
        Vector3 draggedPos = Input.mousePosition;

        if (tapTimer >= TAP_THRESHOLD_TIME)
        {
            Vector3 dragAmount = tapDragStartedPos - draggedPos;
            dragAmount = dragAmount.normalized * Screen.dpi * TAP_DRAG_SENSITIVITY;
        }

        tapDragStartedPos = draggedPos;
    }

    private bool HandleRelease()
    {
        bool tapDetected = false;

        tapReleasedPos = Input.mousePosition;
        // On a 1000 pixel tall screen, a release 80 pixels from the press point after 0.2 s gives
        // 0.08 and counts as a tap. TapHandler must be set beforehand, since it is invoked without
        // a null check.
        float tapDragAmount = (tapPressedPos - tapReleasedPos).magnitude / Screen.height;
        if (tapTimer < TAP_THRESHOLD_TIME && tapDragAmount < TAP_THRESHOLD_DIST_RATIO)
        {
            tapDetected = true;
            TapHandler.Invoke();
        }
        tapTimer = 0;
        isTouchingScreen = false;
        return tapDetected;
    }

    private void HandleTouchCancel()
    {
        // Clears the press like a release but never reports a tap.
        tapPressedPos = Vector2.zero;
        tapDragStartedPos = tapPressedPos;
        tapReleasedPos = tapPressedPos;
        tapTimer = 0;
        isTouchingScreen = false;
    }

    public override bool IsNoTouchPresent()
    {
        return Input.touchCount == 0 && !IsMouseClickPresent();
    }

    public override bool IsOnlyOneTouchPresent()
    {
        // With the mouse held, LeftAlt decides between one and two touches, so the desktop can
        // reach both pan and pan-and-zoom.
        return Input.touchCount == 1 || (IsMouseClickPresent() && !isSimulatedSecondTouchPresent);
    }

    public override bool IsMoreThanOneTouchPresent()
    {
        return Input.touchCount > 1 || (IsMouseClickPresent() && isSimulatedSecondTouchPresent);
    }

    private bool IsMouseClickPresent()
    {
        bool mouseClickPresent = IsEditorOrNonMobilePlatform() && Input.GetMouseButton(0);
        return mouseClickPresent;
    }

    private Vector2 GetFirstTouchPosition()
    {
        if (Input.touchCount > 0)
        {
            return Input.GetTouch(0).position;
        }
        else if (IsEditorOrNonMobilePlatform())
        {
            return Input.mousePosition;
        }
        // Reached only on a touch device with no touch; the caller then works with (0, 0).
        Debug.LogError("Cannot find first touch!");
        return Vector2.zero;
    }

    private Vector2 GetSecondTouchPosition()
    {
        if (Input.touchCount > 1)
        {
            return Input.GetTouch(1).position;
        }
        else if (IsEditorOrNonMobilePlatform())
        {
            return simulatedSecondTouch;
        }
        Debug.LogError("Cannot find second touch!");
        return Vector2.zero;
    }

    #endregion
}
