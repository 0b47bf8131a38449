/*
 * Turns trigger-zone enter and exit events into game events. A team's entity in its own base
 * raises EntityReachedBase with the enter/exit flag. The first friendly entity at the crystal mine
 * raises CrystalMineCaptured, once. IsMineCaptured is the only state, and Initialize and Destroy
 * clear it.
 */
using UnityEngine;

public class TriggerZoneManager : ManagerBase {
	#region fields
	#endregion
	#region properties
	public bool IsMineCaptured;
	#endregion
	#region methods
	public TriggerZoneManager() : base() {
	}

	#region events
	public override void RegisterEvents() {
		Context.Me.EventManager.RegisterObserver(EventId.TriggerZoneEntered, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.TriggerZoneExited, OnEvent);
	}

	public override void OnEvent(EventId eventid, GameEvent args) {
		switch (eventid) {
			case EventId.TriggerZoneEntered:
				HandleTriggerZoneEntered(true, args.Entity, args.StringValue);
				break;

			case EventId.TriggerZoneExited:
				HandleTriggerZoneEntered(false, args.Entity, args.StringValue);
				break;
		}
	}
	#endregion

	#region functional methods
	private void HandleTriggerZoneEntered(bool entered, Entity entity, string triggerZoneId) {
		if (!EntityUtils.IsValidAndAlive(entity)) {
			return;
		}

		TeamID zoneTeamId = TeamID.Neutral;
		bool isBase = true;
		// An unknown id keeps Neutral and isBase true, so only a Neutral-team entity passes the
		// check below and raises EntityReachedBase for that zone.
		switch (triggerZoneId) {
			case "friendlyBase":
				zoneTeamId = TeamID.Friendly;
				break;

			case "enemyBase":
				zoneTeamId = TeamID.Enemy;
				break;

			case "crystalMine":
				zoneTeamId = TeamID.Friendly;
				isBase = false;
				// Gets called once first time entering the zone
				if (!IsMineCaptured && entity.TeamId == zoneTeamId) {
					IsMineCaptured = true;
					Context.Me.EventManager.SendEvent(EventId.CrystalMineCaptured, true);
				}
				break;

			default:
				// Not defined
				break;
		}

		// Only want team zones to process
		if (entity.TeamId != zoneTeamId && isBase) {
			return;
		}

		if (isBase) {
			Context.Me.EventManager.SendEvent(EventId.EntityReachedBase, entity, entered);
		}
	}
	#endregion
	#endregion

	#region interface implementations
	public override void Initialize() {
		IsMineCaptured = false;
	}

	public override void Destroy() {
		IsMineCaptured = false;
	}
	#endregion
}
