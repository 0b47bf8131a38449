using System;
using UnityEngine;
using DG.Tweening;

public static class TweenUtils
{
    private const float FADE_DURATION = 0.25f;

    // Fades go's CanvasGroup in (setVisible(true) first) or out (setVisible(false) when faded out).
    // The running fade of the same popup, kept in sequence, is stopped first so the last call wins.
    public static void AnimateFadeInOut(bool show, ref Sequence sequence, GameObject go, Action<bool> setVisible)
    {
        if (sequence != null)
        {
            sequence.Kill();
            sequence = null;
        }

        if (!show && !go.activeSelf)
        {
            setVisible(false);
            return;
        }

        CanvasGroup canvasGroup = go.GetComponent<CanvasGroup>();
        if (canvasGroup == null)
        {
            canvasGroup = go.AddComponent<CanvasGroup>();
        }

        Sequence fadeSequence = DOTween.Sequence();
        if (show)
        {
            if (!go.activeSelf)
            {
                canvasGroup.alpha = 0f;
            }
            setVisible(true);
            fadeSequence.Append(canvasGroup.DOFade(1f, FADE_DURATION).SetEase(Ease.OutQuad));
        }
        else
        {
            fadeSequence.Append(canvasGroup.DOFade(0f, FADE_DURATION).SetEase(Ease.InQuad));
            fadeSequence.AppendCallback(() =>
            {
                setVisible(false);
                // hidden at full alpha, so showing it by other means shows it whole
                canvasGroup.alpha = 1f;
            });
        }
        fadeSequence.Play();

        sequence = fadeSequence;
    }
}
