/*
 * Turns a press, drag and release sequence into an axis. On drag it returns the offset from the
 * press origin, scaled by sensitivity over screen height; on press and release it returns zero.
 * With ResetPosEveryFrame the origin follows the finger, giving per-frame deltas. With IsMoveInput
 * each phase is also broadcast as an event.
 */
using UnityEngine;


public class ThumbstickInputController
{
    public float Sensitivity
    {
        get
        {
            return sensitivity;
        }

        set
        {
            sensitivity = value;
        }
    }

    public bool ResetPosEveryFrame { get; set; }

    public bool IsMoveInput { get; set; }
    #region Private

    private Vector3 firstPressPos;
    private Vector3 currentPressPos;
    private float sensitivity = 200f;

    #endregion

    public Vector3 HandleInput(InputState inputState, Vector2 screenPosition, float dt)
    {

        Vector3 axis = Vector3.zero;

        switch (inputState)
        {
            case InputState.Pressed:
                firstPressPos = screenPosition;
                if (IsMoveInput)
                {
                    Context.Me.EventManager.SendEvent(EventId.MovementThumbstickPressed, screenPosition);
                }
                break;
            case InputState.Dragged:
                currentPressPos = screenPosition;

                axis = currentPressPos - firstPressPos;
                // Example: with sensitivity 200 and a screen height of 1000, a 50 pixel drag gives
                // 50 × 200 / 1000 = 10; z stays 0 because the positions come from Vector2 values.
                axis *= sensitivity / Screen.height;

                if (ResetPosEveryFrame)
                {
                    firstPressPos = currentPressPos;
                }
                
                if (IsMoveInput)
                {
                    Context.Me.EventManager.SendEvent(EventId.MovementThumbstickDragged, screenPosition);
                }
                break;
            case InputState.Released:
                firstPressPos = Vector3.zero;
                if (IsMoveInput)
                {
                    Context.Me.EventManager.SendEvent(EventId.MovementThumbstickReleased, screenPosition);
                }
                break;
        }

        return axis;
    }
}
