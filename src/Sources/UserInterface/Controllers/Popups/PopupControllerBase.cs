/*
 * Base for popups: shows one popup at a time and fades it in or out.
 */
using UnityEngine;
using DG.Tweening;

public class PopupControllerBase : ScreenControllerBase 
{
    private Sequence popupSequence;

    public override void Show(bool show)
    {
        // A call that matches the current state returns at once, so no fade restarts and no other
        // popup is closed.
        if (show == ScreenGO.activeSelf)
            return;

        if (show)
        {
            // close every popup before showing this one
            Context.Me.UIManager.HideAllPopups(this);
        }

        TweenUtils.AnimateFadeInOut(show, ref popupSequence, ScreenGO, base.Show);
    }

}
