/*
 * Turns mouse or touch input into first-person movement, aiming and shooting. Each update, unless
 * the pointer is over a UI button, a ray from the screen centre is cast at a fixed interval to
 * auto-shoot an enemy in view. A full-screen tap tracker runs next, and only when it reports no
 * tap does the right half of the screen drive the aim thumbstick. The left half always drives the
 * move thumbstick. Each tracker keeps its own touch id and pressed flag, so one finger can be
 * claimed by the tap tracker and a side tracker at once. Initialize must run first, since it
 * creates the thumbsticks and the hit buffer.
 */
using UnityEngine;

public class FirstPersonViewInputComponent : InputComponentBase
{
    private enum TouchSide
    {
        Left,
        Right,
        FullScreen
    }

    /// <summary>
    /// autoShootTimer grows only by the elapsed time of raycast ticks that hit an enemy, and it is
    /// not cleared when the ray loses the target. With 0.05 s ticks, the first enemy tick gives
    /// 0.05 &lt; 0.06 and no shot; the second gives 0.10, shoots and resets. A single slow tick of
    /// 0.07 s shoots at once.
    /// </summary>
    private const float AUTO_SHOOT_TIME = 0.06f;
    private float autoShootTimer = 0f;
    private bool isLeftPressed = false;
    private int leftTouchId = -1;

    private bool isRightPressed = false;
    private int rightTouchId = -1;

    private const float SHOOT_RAYCAST_TIME = 0.05f;
    private float shootRaycastTimer = 0f;

    /// <summary>
    /// Reused by every raycast so no array is allocated per cast; at most ten hits are reported.
    /// </summary>
    private RaycastHit[] hitResults = null;

    /// <summary>
    /// On a 1080 pixel tall screen a press may move up to 108 pixels and still count as a tap.
    /// </summary>
    private const float TAP_THRESHOLD_DIST_RATIO = 0.1f; // Relative to screen height
    private const float TAP_THRESHOLD_TIME = 0.25f; // seconds
    private float tapTimer = 0f;
    private Vector2 tapFirstPos;
    private Vector2 tapReleasePos;
    private int touchTapId = -1;
    private bool isTapPressed = false;

    private object[] shootParams;
    private ThumbstickInputController movementThumbstick;
    private ThumbstickInputController aimThumbstick;

    private bool isAutoShootEnabled = true;
    private bool isTapToShootEnabled = true;

    public override void Initialize()
    {
        touchTapId = -1;
        isTapPressed = false;
        tapFirstPos = -Vector2.one;
        tapReleasePos = -Vector2.one;
        tapTimer = 0f;

        autoShootTimer = 0f;
        shootRaycastTimer = 0f;

        isLeftPressed = false;
        isRightPressed = false;
        leftTouchId = -1;
        rightTouchId = -1;

        // The move stick keeps its first press point, so the offset from where the finger landed
        // gives the direction; its scale is irrelevant because GetPlayerMoveInput normalizes the
        // result.
        movementThumbstick = new ThumbstickInputController();
        movementThumbstick.ResetPosEveryFrame = false;
        movementThumbstick.IsMoveInput = true;
        movementThumbstick.Sensitivity = 1f;
        
        // The aim stick moves its origin on each drag frame, so it reports the per-frame finger
        // movement scaled by the default sensitivity.
        aimThumbstick = new ThumbstickInputController();
        aimThumbstick.ResetPosEveryFrame = true;

        hitResults = new RaycastHit[10];
    }

    public override void DoUpdate(float dt)
    {
        if (!CanUpdate())
        {
            return;
        }

        if (Utils.IsMouseOverButton())
        {
            return;
        }

        ShootRayCast(dt);

        bool tapDetected;
        // Tap detection runs before aiming so a tap released this frame is not also applied as an
        // aim drag.
        DetectTap(dt, out tapDetected);
        if (!tapDetected)
        {
            GetPlayerAimInput(dt);
        }

        GetPlayerMoveInput(dt);
    }

    private void DetectTap(float dt, out bool tapDetected)
    {
        tapDetected = false;
        InputState inputState = InputState.None;
        Vector2 screenPosition;
        if (!isTapPressed)
        {
            if (IsNewTouchAvailable(TouchSide.FullScreen, out touchTapId, out screenPosition))
            {
                inputState = InputState.Pressed;
                tapFirstPos = screenPosition;
                tapReleasePos = screenPosition;
                isTapPressed = true;
                tapTimer = 0f;
            }
        }
        else
        {
            tapTimer += dt;
            if (IsCurrentTouchStillValid(touchTapId, out screenPosition))
            {
                tapReleasePos = screenPosition;
                inputState = InputState.Dragged;
            }
            else
            {
                inputState = InputState.Released;
                touchTapId = -1;
                isTapPressed = false;
            }
        }

        if (inputState == InputState.Released)
        {
            // Drag is measured as a fraction of screen height. On a 1000 pixel tall screen, 50
            // pixels gives 0.05, under the 0.1 limit; held 0.2 s, under 0.25 s, it counts as a
            // tap.
            float tapDragAmount = (tapFirstPos - tapReleasePos).magnitude / Screen.height;
            if (tapTimer < TAP_THRESHOLD_TIME && tapDragAmount < TAP_THRESHOLD_DIST_RATIO)
            {
                tapDetected = true;

                // TapHandler is invoked without a null check, so it must have been set through
                // SetTapHandler before any tap.
                TapHandler.Invoke();

                Entity entity = null;
                bool isEnemy;
                RaycastHit hit;
                // The target comes from the centre-screen ray, not from where the tap landed.
                IsRayCastEntityFound(ref entity, out isEnemy, out hit);
                ShootEntity(entity, hit);
            }
        }
    }

    private void ShootEntity(Entity entity, RaycastHit hit)
    {
    }

    private void ShootRayCast(float dt)
    {
        shootRaycastTimer += dt;
        if (shootRaycastTimer >= SHOOT_RAYCAST_TIME)
        {
            float elapsed = shootRaycastTimer;
            shootRaycastTimer = 0f;

            Entity entity = null;
            bool isEnemy;
            RaycastHit hit;
            if (IsRayCastEntityFound(ref entity, out isEnemy, out hit))
            {
                if (isEnemy)
                {
                    if (isAutoShootEnabled)
                    {
                        autoShootTimer += elapsed;
                        if (autoShootTimer >= AUTO_SHOOT_TIME)
                        {
                            autoShootTimer = 0f;
                            ShootEntity(entity, hit);
                        }
                    }
                }
            }
        }
    }

    private bool IsRayCastEntityFound(ref Entity entity, out bool isEnemy, out RaycastHit hit)
    {
        bool entityFound = false;
        isEnemy = false;

        const float distance = 200f;
        LayerMask layerMask = LayerMask.GetMask(Constants.LAYER_USER_INPUT);

        // The ray starts at the screen centre, reaches 200 units and only tests colliders on the
        // LAYER_USER_INPUT layer.
        Ray ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 0f));

        int length = Physics.RaycastNonAlloc(ray, hitResults, distance, layerMask);
        hit = new RaycastHit();
        if (length > 0)
        {
            // Non-alloc raycast results are not sorted by distance, so the nearest hit is picked
            // by a linear scan.
            hit = hitResults[0];
            for (int i = 1; i < length; i++)
            {
                if (hitResults[i].distance < hit.distance)
                {
                    hit = hitResults[i];
                }
            }
            // The EntityRef is looked up on the root of the hit collider's hierarchy, so a
            // collider on any child of the entity resolves to it. entity may already be set when
            // the method returns false, if that entity is not valid and alive.
            EntityRef entityRef = hit.collider.transform.root.GetComponent<EntityRef>();
            if (entityRef != null)
            {
                entity = entityRef.Entity;
                if (EntityUtils.IsValidAndAlive(entity))
                {
                    entityFound = true;
                    if (entity.TeamId == TeamID.Enemy)
                    {
                        isEnemy = true;
                    }
                }
            }
        }
        return entityFound;
    }

    private void GetPlayerMoveInput(float dt, bool isSingleTapMode = false)
    {
        Vector3 movementVector = Vector3.zero;
        InputState inputState = InputState.None;
        Vector2 screenPosition;
        if (!isLeftPressed)
        {
            if (IsNewTouchAvailable(TouchSide.Left, out leftTouchId, out screenPosition))
            {
                inputState = InputState.Pressed;
                isLeftPressed = true;                
            }
        }
        else
        {
            if (IsCurrentTouchStillValid(leftTouchId, out screenPosition))
            {
                inputState = InputState.Dragged;                
            }
            else
            {
                inputState = InputState.Released;
                leftTouchId = -1;
                isLeftPressed = false;                
            }
        }

        // Standalone input simulation
        if (Utils.IsEditorOrNonMobilePlatform())
        {
            // Keyboard axes take over only when the mouse produced no press, drag or release this
            // frame, and the early return skips the thumbstick path. Move is then called every
            // frame, with a zero vector when no key is held.
            if (inputState == InputState.None)
            {
                float inputHor = Input.GetAxisRaw("Horizontal");
                float inputVer = Input.GetAxisRaw("Vertical");
                if (isSingleTapMode)
                {
                    if (Input.GetKey(KeyCode.W))
                    {
                        movementVector = new Vector3(0f, 0f, 1f);
                    }
                    else
                    {
                        movementVector = new Vector3(inputHor, 0f, inputVer);
                    }
                }
                else
                {
                    movementVector = new Vector3(inputHor, 0f, inputVer);
                }                
                Context.Me.PlayerManager.Move(movementVector, dt);
                return;
            }
        }

        if (inputState != InputState.None)
        {
            // In single-tap mode any press or drag walks straight forward; only the release goes
            // through the thumbstick, which returns zero then.
            if (isSingleTapMode)
            {
                if (inputState == InputState.Pressed || inputState == InputState.Dragged)
                {
                    movementVector = new Vector3(0f, 0f, 1f);                    
                }
                else
                {
                    movementVector = movementThumbstick.HandleInput(inputState, screenPosition, dt).normalized;
                    movementVector = new Vector3(movementVector.x, 0f, movementVector.y);
                }
            }
            else
            {
                // Normalize the result to only use the direction knowing the magnitude is already relative to screen height
                movementVector = movementThumbstick.HandleInput(inputState, screenPosition, dt).normalized;
                // The stick's x and y screen axes become world x and z. A drag of 100 pixels right
                // and 0 up yields (1, 0, 0) whatever its length, and the zero vector of a release
                // stays zero.
                movementVector = new Vector3(movementVector.x, 0f, movementVector.y);
            }            
            Context.Me.PlayerManager.Move(movementVector, dt);
        }
    }

    private void GetPlayerAimInput(float dt)
    {
        Vector3 aimVector = Vector3.zero;
        InputState inputState = InputState.None;
        Vector2 screenPosition;

        if (!isRightPressed)
        {
            if (IsNewTouchAvailable(TouchSide.Right, out rightTouchId, out screenPosition))
            {
                inputState = InputState.Pressed;
                isRightPressed = true;                
            }
        }
        else
        {
            if (IsCurrentTouchStillValid(rightTouchId, out screenPosition))
            {
                inputState = InputState.Dragged;                
            }
            else
            {
                inputState = InputState.Released;
                rightTouchId = -1;
                isRightPressed = false;                
            }
        }

        Utils.IsEditorOrNonMobilePlatform();

        if (inputState != InputState.None)
        {
            aimVector = aimThumbstick.HandleInput(inputState, screenPosition, dt);
            Context.Me.PlayerManager.Aim(aimVector, dt);
        }
    }

    private bool IsMouseDown()
    {
        if (Input.GetMouseButtonDown(0))
        {
            return true;
        }
        return false;
    }

    private bool IsTouchPosValid(Vector2 touchPosition, TouchSide side)
    {
        // Integer division halves the width, and the midpoint column belongs to the left side: on
        // a 1081 pixel wide screen x = 540 is left and 541 is right.
        float screenHalfWidth = Screen.width / 2;
        return (side == TouchSide.Left && touchPosition.x <= screenHalfWidth)
                || (side == TouchSide.Right && touchPosition.x > screenHalfWidth)
                || side == TouchSide.FullScreen;
    }

    /// <summary>
    /// On failure the out id is -1, which also overwrites the caller's touch id field. On touch
    /// devices only the first newly begun touch on the wanted side is taken.
    /// </summary>
    private bool IsNewTouchAvailable(TouchSide side, out int touchId, out Vector2 screenPosition)
    {
        touchId = -1;
        screenPosition = -Vector2.one;
        if (Utils.IsEditorOrNonMobilePlatform())
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (IsTouchPosValid(Input.mousePosition, side))
                {
                    screenPosition = Input.mousePosition;
                    touchId = 0;
                }
            }
        }
        else
        {
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Began)
                {
                    if (IsTouchPosValid(touch.position, side))
                    {
                        screenPosition = touch.position;
                        touchId = touch.fingerId;
                        break;
                    }
                }
            }
        }
        return (touchId != -1);
    }

    private bool IsCurrentTouchStillValid(int touchId, out Vector2 screenPosition)
    {
        bool touchOk = false;
        screenPosition = -Vector2.one;

        if (Utils.IsEditorOrNonMobilePlatform())
        {
            // On desktop the stored id 0 is used as a mouse button index, so this tests the left
            // button that started the press.
            touchOk = Input.GetMouseButton(touchId);
            screenPosition = Input.mousePosition;
        }
        else
        {
            foreach (Touch touch in Input.touches)
            {
                // A finger whose id is no longer listed, or that has ended or been cancelled,
                // makes the touch invalid and leads the caller to a release.
                if (touch.fingerId == touchId)
                {
                    if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
                    {
                        screenPosition = touch.position;
                        touchOk = true;
                        break;
                    }
                }
            }
        }
        return touchOk;
    }
}
