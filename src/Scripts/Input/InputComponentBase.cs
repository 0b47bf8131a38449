/*
 * Base for input components: holds an active flag and a tap callback, lets updates run only when
 * active and gameplay is active and unpaused, and answers false to every touch-count query unless
 * overridden.
 */
using System;
using UnityEngine;

public abstract class InputComponentBase : GameComponentBase
{
    public bool IsActive { get; private set; }
    public Action TapHandler { get; private set; }

    public void SetActive(bool isActive)
    {
        IsActive = isActive;
    }

    public void SetTapHandler(Action tapHandler)
    {
        TapHandler = tapHandler;
    }

    protected override bool CanUpdate()
    {
        return IsActive && Context.Me.IsGameplayActive();
    }

    public virtual bool IsNoTouchPresent()
    {
        return false;
    }

    public virtual bool IsOnlyOneTouchPresent()
    {
        return false;
    }

    public virtual bool IsMoreThanOneTouchPresent()
    {
        return false;
    }
}
