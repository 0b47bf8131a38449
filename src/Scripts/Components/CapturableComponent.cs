/*
 * Moves a character onto a team and marks it captured, which happens in one of three ways: it is
 * hired, it is brought to zero health, or a matching trigger-zone action runs. IsCaptured blocks
 * each of these paths once any of them has run. For hiring, when the selected entity targets this
 * one, the component reports through HireableTargetChanged whether it can be hired. A later hire
 * request checks IsHireable and affordability, captures the character for the Friendly team, and
 * then consumes the cost. CaptureEntity scales health, attack and vision by DebugEngine
 * multipliers and logs an analytics event naming whether the character was hired or captured.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class CapturableComponent : EntityComponentBase
{
    public const float WANDER_DISTANCE = 25f;

    public bool IsCaptured { get; private set; }


    public override void RegisterEvents()
    {
        Context.Me.EventManager.RegisterObserver (EventId.EntityAboutToDie, OnEvent);
        Context.Me.EventManager.RegisterObserver (EventId.TriggerZoneActionPerformed, OnEvent);

        ObserveEvent (EventId.EntityTargetSet);
        ObserveEvent (EventId.SelectedEntitySet);
        ObserveEvent (EventId.EntityHireRequested);
    }

    public override void Initialize()
    {
        IsCaptured = false;
    }

    public override void OnEvent (EventId eventid, GameEvent args)
    {
        switch (eventid)
        {
            case EventId.EntityTargetSet:
                if (!IsCaptured)
                {
                    var args1 = args as TargetSetEvent;
                    // The hire check runs only when the entity that set the target is the one the
                    // player currently has selected.
                    if (args1.Target != null && args1.Target == Entity && args1.Entity == Context.Me.SelectionManager.SelectedEntity)
                    {
                        CheckIfTargetCanBeHired();
                    }
                }

                break;

            case EventId.HireableTargetChanged:
                break;

            case EventId.EntityHireRequested:
                if (!IsCaptured)
                {
                    if (args.Entity != null && args.Entity == Entity)
                    {
                        var charComp = Entity.Get<CharacterComponent> ();
                        var costId = charComp.CharacterRow.HireCostId;
                        if (charComp.CharacterRow.IsHireable && Context.Me.ResourceManager.IsCostAffordable (costId))
                        {
                            // The order is capture, then the EntityHired event, then payment.
                            // Affordability was already checked on the line above.
                            CaptureEntity (TeamID.Friendly, true);
                            Context.Me.EventManager.SendEvent (EventId.EntityHired, Entity);
                            Context.Me.ResourceManager.TryConsumingCost (costId, Entity);
                        }
                    }
                }

                break;

            case EventId.EntityAboutToDie:
                if (!IsCaptured)
                {
                    if (args.Entity != null && args.Entity == Entity && Entity.Get<CharacterComponent>().CharacterRow.IsCapturable)
                    {
                        // HealthComponent.TakeDamage sends its DamageReceivedEvent with
                        // EntityAboutToDie, which is why the cast is used and why Attacker is read
                        // from it.
                        var args1 = args as DamageReceivedEvent;
                        var attackerTeamId = args1.Attacker.TeamId;

                        // Not sure about that, as it makes hireable entities attackable by player if no active bountyhunter on map
                        if (attackerTeamId == TeamID.FriendlyNeutral)
                        {
                            attackerTeamId = TeamID.Friendly;
                        }
                        // CaptureEntity sets current health to the scaled maximum. When TakeDamage
                        // checks health again after this event, it calls Die only if the value is
                        // still at or below zero.
                        CaptureEntity (attackerTeamId, false);
                        Context.Me.EventManager.SendEvent (EventId.EntityCaptured, Entity);
                    }
                }

                break;

            case EventId.TriggerZoneActionPerformed:
                HandleTriggerZoneAction (args.StringValue);
                break;

            case EventId.SelectedEntitySet:
                // Any change of selection clears the hireable-target display by sending a null
                // entity.
                Context.Me.EventManager.SendEvent (EventId.HireableTargetChanged, (Entity) null);
                break;
        }
    }

    private void CaptureEntity (TeamID teamId, bool isHired)
    {
        IsCaptured = true;

        // SetAllHealth replaces MaxHealth as well as current health. For example, a max of 100
        // with a multiplier of 1.5 gives 150 for both. Attack power is multiplied in place, while
        // vision is recomputed from the data row's base range. IsCaptured keeps this from running
        // twice.
        Entity.Get<HealthComponent> ().SetAllHealth (Entity.Get<HealthComponent> ().MaxHealth * DebugEngine.Instance.capturedHealthStatMultiplier);
        Entity.Get<WeaponComponent> ().AttackPower *= DebugEngine.Instance.capturedAttackStatMultiplier;
        Entity.Get<TargetComponent> ().VisionRange = Entity.Get<CharacterComponent> ().CharacterRow.TargetVisionRange * DebugEngine.Instance.capturedVisionRangeMultiplier;
        Utils.SwitchToTeam (teamId, Entity);

        // The analytics event name is "hired-" or "captured-" followed by the entity's TypeId.
        var eventName = string.Format ("{0}-{1}", isHired ? "hired" : "captured", Entity.TypeId);
        Analytics.CustomEvent (eventName, new Dictionary<string, object>
        {
            { "dayNumber" , Context.Me.GameplayManager.Days }
        });
    }

    private void CheckIfTargetCanBeHired()
    {
        var visible = false;

        var charComp = Entity.Get<CharacterComponent> ();
        if (charComp.CharacterRow.IsHireable)
        {
            visible = true;
        }

        // A null entity is sent when the character is not hireable, which hides the hire option.
        Context.Me.EventManager.SendEvent (EventId.HireableTargetChanged, visible ? Entity : null);
    }

    private void HandleTriggerZoneAction (string triggerZoneId)
    {
        if (string.IsNullOrEmpty (triggerZoneId))
        {
            return;
        }

        var characterType = CharacterType.Nothing;
        var eventId = EventId.Nothing;

        // An unknown zone id leaves characterType as Nothing, so the check below does nothing.
        switch (triggerZoneId)
        {
            case "bountyHunter":
                characterType = CharacterType.BountyHunter;
                eventId = EventId.BountyHunterHired;
                break;

            case "monster":
                characterType = CharacterType.Monster;
                eventId = EventId.EntityCaptured;
                break;
        }

        if (!IsCaptured && characterType != CharacterType.Nothing && Entity.Get<CharacterComponent> ().CharacterType == characterType)
        {
            // Unlike CaptureEntity, this path only refills current health to the existing maximum.
            // It applies no stat multipliers and sends no analytics.
            Entity.Get<HealthComponent> ().SetCurHealth (Entity.Get<HealthComponent> ().MaxHealth);
            Utils.SwitchToTeam (TeamID.Friendly, Entity);

            IsCaptured = true;

            Context.Me.EventManager.SendEvent (eventId, Entity);
        }
    }
}
