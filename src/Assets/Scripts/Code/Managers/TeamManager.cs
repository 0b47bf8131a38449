/*
 * Keeps one fixed team object for each TeamID, plus ready-made enemy lists for three of those
 * teams. GetTeam is the lookup other code uses to reach a team, for example its EntityList.
 * Update, LateUpdate and Destroy are passed to the five teams in one fixed order: Friendly,
 * FriendlyNeutral, Enemy, Neutral, Hostile.
 */
using System.Collections.Generic;

public class TeamManager : ManagerBase {
	#region variables
	#endregion
	#region properties

	private EntityTeam FriendlyTeam { get; set; }

	private EntityTeam FriendlyNeutralTeam { get; set; }

	private EntityTeam EnemyTeam { get; set; }

	private EntityTeam NeutralTeam { get; set; }

	private EntityTeam HostileTeam { get; set; }

	public List<EntityTeam> EnemiesOfFriendlyTeam { get; private set; }

	public List<EntityTeam> EnemiesOfEnemyTeam { get; private set; }

	public List<EntityTeam> EnemiesOfHostileTeam { get; private set; }

	public List<EntityTeam> EmptyEnemyList { get; private set; }

	#endregion
	#region methods
	public TeamManager() : base() {
		this.FriendlyTeam = new EntityTeam(TeamID.Friendly);
		this.FriendlyNeutralTeam = new EntityTeam(TeamID.FriendlyNeutral);
		this.EnemyTeam = new EntityTeam(TeamID.Enemy);
		this.NeutralTeam = new EntityTeam(TeamID.Neutral);
		this.HostileTeam = new EntityTeam(TeamID.Hostile);

		// The enemy lists hold the same team objects as the properties above, not copies, so they
		// always show each team's current state.
		this.EnemiesOfFriendlyTeam = new List<EntityTeam> { this.EnemyTeam, this.HostileTeam };
		this.EnemiesOfEnemyTeam = new List<EntityTeam> { this.FriendlyTeam, this.HostileTeam };
		// Hostile lists itself, so hostile entities count as enemies of one another as well as of
		// Friendly and Enemy.
		this.EnemiesOfHostileTeam = new List<EntityTeam> { this.FriendlyTeam, this.EnemyTeam, this.HostileTeam };
		// A shared empty list that isn't tied to any team. FriendlyNeutral and Neutral have no
		// enemy list of their own.
		this.EmptyEnemyList = new List<EntityTeam>();
	}

	public EntityTeam GetTeam(TeamID teamId) {
		// Friendly is the fallback, so a TeamID with no case below returns the friendly team
		// rather than null.
		EntityTeam team = this.FriendlyTeam;
		switch (teamId) {
			case TeamID.Friendly:
				team = this.FriendlyTeam;
				break;

			case TeamID.FriendlyNeutral:
				team = this.FriendlyNeutralTeam;
				break;

			case TeamID.Enemy:
				team = this.EnemyTeam;
				break;

			case TeamID.Neutral:
				team = this.NeutralTeam;
				break;

			case TeamID.Hostile:
				team = this.HostileTeam;
				break;
		}
		return team;
	}

	public override void Destroy() {
		this.FriendlyTeam.Destroy();
		this.FriendlyNeutralTeam.Destroy();
		this.EnemyTeam.Destroy();
		this.NeutralTeam.Destroy();
		this.HostileTeam.Destroy();
	}

	public override void DoUpdate(float dt) {
		this.FriendlyTeam.Update(dt);
		this.FriendlyNeutralTeam.Update(dt);
		this.EnemyTeam.Update(dt);
		this.NeutralTeam.Update(dt);
		this.HostileTeam.Update(dt);
	}

	public override void DoLateUpdate(float dt) {
		this.FriendlyTeam.LateUpdate(dt);
		this.FriendlyNeutralTeam.LateUpdate(dt);
		this.EnemyTeam.LateUpdate(dt);
		this.NeutralTeam.LateUpdate(dt);
		this.HostileTeam.LateUpdate(dt);
	}
	#endregion
}
