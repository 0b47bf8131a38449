/*
 * Keeps a 7x7 grid of building cells centred on the town center, and shows placeholder site
 * entities on empty cells that touch a living building. Game events create or remove buildings.
 * After each change, RefreshSites recomputes which cells are available and then spawns or
 * deactivates placeholders to match. Save writes every living building with its health and worker
 * position, and Load reads them back in the same order. Initialize must fill the grid before any
 * event, because most lookups index it directly.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Assets.Game.Scripts.Helpers;

public class BuildingManager : ManagerBase, ISaveable {

    #region constants

    /// <summary>
    /// Rows and columns run from -3 to 3 inclusive, which gives 49 cells, with (0,0) in the centre.
    /// </summary>
    private const int GRID_SIZE = 3;
    /// <summary>
    /// A cell is 5 units from its neighbour, and every non-zero row or column is pushed a further 1
    /// unit away from the centre.
    /// </summary>
    private const float OFFSET_ROW = 5.0f;
    private const float OFFSET_COL = 5.0f;
    private const float OFFSET_ROW_GLOBAL = 1.0f;
    private const float OFFSET_COL_GLOBAL = 1.0f;

    private const int EXCLUDE_ROW = 1;
    private const int EXCLUDE_COL = 1;

    #endregion

    #region inner classes

    /// <summary>
    /// Holds one grid cell: the living building, if any, and the placeholder site entity shown
    /// while the cell is open for building.
    /// </summary>
    private class BuildingInfo {
        public BuildingInfo() {
        }

        public Entity Entity {
            get;
            set;
        }

        public Entity SiteEntity {
            get;
            set;
        }

        /// <summary>
        /// This is set only through MakeSiteAvailable, or cleared by CreateBuilding.
        /// </summary>
        public bool IsSiteAvailable {
            get;
            private set;
        }

        public int Row {
            get;
            set;
        }

        public int Col {
            get;
            set;
        }

        /// <summary>
        /// Example: Row 2 gives x = 10 + 1 = 11, Row -1 gives -5 - 1 = -6, and Row 0 gives 0.
        /// Column works the same way on z.
        /// </summary>
        public Vector3 GetPosition() {
            float x = Row * OFFSET_ROW;
            float z = Col * OFFSET_COL;
            float preX = Row != 0 ? Mathf.Sign(Row) * OFFSET_ROW_GLOBAL : 0.0f;
            float preZ = Col != 0 ? Mathf.Sign(Col) * OFFSET_COL_GLOBAL : 0.0f;
            return new Vector3(x + preX, 0.0f, z + preZ);
        }

        /// <summary>
        /// The site is marked unavailable before EnsureSiteIsValid runs, so this cell's placeholder
        /// is deactivated. The refresh callback then opens the new building's empty neighbours.
        /// </summary>
        public Entity CreateBuilding(string uid, Action refreshSites) {
            Entity = Context.Me.SpawnManager.SpawnBuilding(uid, GetPosition(), 0.0f, false);
            Entity.Get<BuildingComponent>().SetGridPosition(Row, Col);
            IsSiteAvailable = false;
            EnsureSiteIsValid();
            refreshSites();
            Context.Me.EventManager.SendEvent(EventId.BuildingCreated, Entity);
            return Entity;
        }

        /// <summary>
        /// True only for a cell with no living building, a placeholder present, and availability
        /// set.
        /// </summary>
        public bool IsEmptySiteAndVisible() {
            return !EntityUtils.IsValidAndAlive(Entity) && SiteEntity != null && IsSiteAvailable;
        }

        /// <summary>
        /// A cell that already holds a living building is never made available, whatever is passed.
        /// </summary>
        public void MakeSiteAvailable(bool visible) {
            if (visible && !EntityUtils.IsValidAndAlive(Entity)) {
                IsSiteAvailable = visible;
            } else {
                IsSiteAvailable = false;
            }
        }

        /// <summary>
        /// Reads the flag from the shared BuildingManager rather than this instance, so hiding
        /// sites there removes every placeholder on the next check.
        /// </summary>
        public void EnsureSiteIsValid() {
            if (!IsSiteAvailable || !Context.Me.BuildingManager.ShowBuildingSites) {
                if (SiteEntity != null) {
                    SiteEntity.Deactivate();
                    SiteEntity = null;
                }
            }
        }
    }

    #endregion

    #region variables

    /// <summary>
    /// Keyed by (row, col), and filled once by Initialize with all 49 cells.
    /// </summary>
    private Dictionary<Pair<int, int>, BuildingInfo> grid;
    private bool[,] visibleSites;

    /// <summary>
    /// dx and dy together form the four orthogonal offsets: up, right, down and left.
    /// </summary>
    private int[] dx = new int[] { -1, 0, 1, 0 };
    private int[] dy = new int[] { 0, 1, 0, -1 };

    #endregion

    #region properties

    public bool ShowBuildingSites {
        get;
        set;
    }

    #endregion

    #region constructors

    public BuildingManager() {
    }

    #endregion

    #region methods

    /// <summary>
    /// Every cell starts empty and unavailable, so no placeholder exists until the first refresh.
    /// </summary>
    public override void Initialize() {
        ShowBuildingSites = true;
        grid = new Dictionary<Pair<int, int>, BuildingInfo>();
        for (var i = -GRID_SIZE; i <= GRID_SIZE; i++) {
            for (var j = -GRID_SIZE; j <= GRID_SIZE; j++) {
                var buildingInfo = new BuildingInfo();
                buildingInfo.Row = i;
                buildingInfo.Col = j;
                buildingInfo.Entity = null;
                buildingInfo.SiteEntity = null;
                buildingInfo.MakeSiteAvailable(false);
                grid.Add(new Pair<int, int>(i, j), buildingInfo);
            }
        }
    }

    /// <summary>
    /// Sites are forced visible and refreshed first, so a placeholder exists to be selected.
    /// </summary>
    public void SelectRandomVisibleEmptySite() {
        ShowBuildingSites = true;
        RefreshSites();
        Entity entity = null;
        if (TryGetRandomEmptySiteEntity(out entity)) {
            Context.Me.EventManager.SendEvent(EventId.EntitySelected, entity);
        }
    }

    /// <summary>
    /// Despite the name, this picks the visible empty site nearest the world origin. Ties keep the
    /// first cell in scan order, which is rows then columns, ascending.
    /// </summary>
    public bool TryGetRandomEmptySiteEntity(out Entity entity) {
        var success = false;
        entity = null;

        // Get the closet empty site to town center.
        BuildingInfo buildingInfo = null;
        var closestSite = float.MaxValue;
        for (var i = -GRID_SIZE; i <= GRID_SIZE; i++) {
            for (var j = -GRID_SIZE; j <= GRID_SIZE; j++) {
                var key = new Pair<int, int>(i, j);
                var curBuildingInfo = grid[key];
                if (curBuildingInfo.IsEmptySiteAndVisible()) {
                    // Example: cell (0,1) sits at (0,0,6) with distance 6, while (1,1) sits at
                    // (6,0,6) with distance about 8.49.
                    var distance = curBuildingInfo.GetPosition().magnitude;
                    if (distance < closestSite) {
                        closestSite = distance;
                        buildingInfo = curBuildingInfo;
                    }
                }
            }
        }

        if (buildingInfo != null) {
            entity = buildingInfo.SiteEntity;
            success = true;
        }
        return success;
    }

    #endregion

    #region ManagerBase implementation

    public override void RegisterEvents() {
        base.RegisterEvents();
        Context.Me.EventManager.RegisterObserver(EventId.GameStarted, OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.UIBuildingCreateButtonClicked, OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.EntityDied, OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.GroundTapped, OnEvent);
    }

    public override void OnEvent(EventId eventId, GameEvent args) {

        switch (eventId) {
            case EventId.GameStarted:
                OnGameStarted(args.BoolValue);
                break;
            case EventId.UIBuildingCreateButtonClicked:
                OnBuildingCreateButtonClicked(args);
                break;
            case EventId.EntityDied:
                OnBuildingDestroyed(args);
                break;
            case EventId.GroundTapped:
                HideBuildingSites();
                break;
        }
    }

    /// <summary>
    /// Refreshes only on a real change from shown to hidden, so repeated ground taps cost nothing.
    /// </summary>
    private void HideBuildingSites() {
        if (ShowBuildingSites) {
            ShowBuildingSites = false;
            RefreshSites();
        }
    }

    /// <summary>
    /// args.Entity is the selected site, and args.StringValue is the building type id used for both
    /// the cost lookup and the spawn.
    /// </summary>
    private void OnBuildingCreateButtonClicked(GameEvent args) {
        var selectedEntity = args.Entity;
        if (selectedEntity == null) {
            return;
        }

        // Sites are hidden before the affordability check, so they disappear even when the player
        // cannot pay.
        HideBuildingSites();
        var vo = BaseVO.GetVO<EntityVO>(args.StringValue);
        if (!Context.Me.ResourceManager.IsCostAffordable(vo.CostId)) {
            return;
        }

        Entity buildingEntity = null;
        var buildingComponent = selectedEntity.Get<BuildingComponent>();
        // The cost is consumed only after a building entity was actually created at the site's
        // stored row and column.
        if (TryCreateBuildingHelper(args.StringValue, buildingComponent.Row, buildingComponent.Col, out buildingEntity)) {
            if (buildingEntity != null) {
                Context.Me.ResourceManager.TryConsumingCost(vo.CostId, buildingEntity);
            }
        }
    }

    /// <summary>
    /// Returns false and logs an error when the row and column fall outside the grid; otherwise it
    /// always creates a building there.
    /// </summary>
    private bool TryCreateBuildingHelper(string buildingType, int row, int col, out Entity buildingEntity) {
        var success = false;
        buildingEntity = null;
        var key = new Pair<int, int>(row, col);
        if (grid.ContainsKey(key)) {
            var buildingInfo = grid[key];
            buildingEntity = buildingInfo.CreateBuilding(buildingType, RefreshSites);
            success = true;
        } else {
            Debug.LogErrorFormat("Building site not found at {0}:{1}", row, col);
        }
        return success;
    }

    private void OnBuildingDestroyed(GameEvent args) {
        var entity = args.Entity;
        var buildingComponent = entity.Get<BuildingComponent>();
        // Ignores deaths of non-buildings, of placeholder sites and of enemy buildings, so only
        // the player's own buildings free their cell.
        if (buildingComponent == null || buildingComponent.BuildingType == BuildingType.EmptySite || entity.TeamId == TeamID.Enemy) {
            return;
        }

        var key = new Pair<int, int>(buildingComponent.Row, buildingComponent.Col);


        if (grid.ContainsKey(key)) {
            var buildingInfo = grid[key];
            buildingInfo.Entity = null;
        } else {
            Debug.LogErrorFormat("Building site not found at {0}:{1}", buildingComponent.Row, buildingComponent.Col);
        }
        // Refreshing turns the freed cell and its neighbours back into sites wherever they still
        // touch a living building.
        RefreshSites();
    }

    /// <summary>
    /// The town center at (0,0) is always created. The archer tower at (0,-1) is created only for a
    /// new game, because a saved game restores its other buildings through Load.
    /// </summary>
    private void OnGameStarted(bool isSavedGame) {

        var key = new Pair<int, int>(0, 0);
        var buildingInfo = grid[key];
        buildingInfo.CreateBuilding("bldTownCenter", RefreshSites);

        if (!isSavedGame) {
            key = new Pair<int, int>(0, -1);
            buildingInfo = grid[key];
            buildingInfo.CreateBuilding("bldArcherTower", RefreshSites);
        }
    }

    /// <summary>
    /// Availability must be settled before placeholders are spawned or removed, so the two passes
    /// run in this order.
    /// </summary>
    private void RefreshSites() {
        MakeAdjacentSitesVisible();
        CreateSitesAndEnsureValid();
    }

    /// <summary>
    /// The first pass clears availability on every empty cell, so a cell whose neighbours have all
    /// died stops being a site.
    /// </summary>
    private void MakeAdjacentSitesVisible() {
        // Hide all sites with no living building.
        foreach (KeyValuePair<Pair<int, int>, BuildingInfo> kvp in grid) {
            var buildingInfo = kvp.Value;
            if (!EntityUtils.IsValidAndAlive(buildingInfo.Entity)) {
                buildingInfo.MakeSiteAvailable(false);
            }
        }

        // Make empty sites next to living buildings available.
        for (var i = -GRID_SIZE; i <= GRID_SIZE; i++) {
            for (var j = -GRID_SIZE; j <= GRID_SIZE; j++) {
                var key = new Pair<int, int>(i, j);
                var buildingInfo = grid[key];
                if (!EntityUtils.IsValidAndAlive(buildingInfo.Entity)) {
                    continue;
                }

                // Neighbours outside the 7x7 grid fail ContainsKey and are skipped. With only the
                // town center alive, the four cells around (0,0) become available.
                for (var k = 0; k <= 3; k++) {

                    var adjKey = new Pair<int, int>(i + dx[k], j + dy[k]);
                    if (grid.ContainsKey(adjKey)) {
                        var adjBuildingInfo = grid[adjKey];
                        if (!EntityUtils.IsValidAndAlive(adjBuildingInfo.Entity)) {
                            adjBuildingInfo.MakeSiteAvailable(true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A placeholder is spawned for each available cell that lacks a living one, and
    /// EnsureSiteIsValid then removes it again when the cell is unavailable or sites are hidden.
    /// </summary>
    private void CreateSitesAndEnsureValid() {
        foreach (KeyValuePair<Pair<int, int>, BuildingInfo> kvp in grid) {
            var buildingInfo = kvp.Value;
            if (buildingInfo.IsSiteAvailable && !EntityUtils.IsValidAndAlive(buildingInfo.SiteEntity)) {
                var siteEntity = Context.Me.SpawnManager.SpawnBuilding("bldBuildingSite", buildingInfo.GetPosition(), 0.0f, true);
                siteEntity.Get<BuildingComponent>().SetGridPosition(buildingInfo.Row, buildingInfo.Col);
                buildingInfo.SiteEntity = siteEntity;
            }
            buildingInfo.EnsureSiteIsValid();
        }
    }

    /// <summary>
    /// After Destroy the grid is empty, so Initialize must run again before any event handler
    /// indexes it.
    /// </summary>
    public override void Destroy() {
        grid.Clear();
    }

    #endregion

    #region ISaveable implementation

    /// <summary>
    /// Reads the fields in exactly the order Save writes them, so the two methods must change
    /// together.
    /// </summary>
    public void Load(ES2Reader reader) {
        var buildingCount = reader.Read<int>();
        Debug.LogFormat("Read building count: {0}", buildingCount);
        for (var i = 0; i < buildingCount; i++) {
            var row = reader.Read<int>();
            var col = reader.Read<int>();
            var buildingType = reader.Read<string>();
            var curHealth = reader.Read<float>();

            Entity buildingEntity = null;

            // First see if the entity already exists, town centers will already exist.
            var isTownCenter = row == 0 && col == 0;
            if (isTownCenter) {
                var key = new Pair<int, int>(row, col);
                if (grid.ContainsKey(key)) {
                    var buildingInfo = grid[key];
                    if (EntityUtils.IsValidAndAlive(buildingInfo.Entity)) {
                        buildingEntity = buildingInfo.Entity;
                    }
                }
            }

            if (isTownCenter || TryCreateBuildingHelper(buildingType, row, col, out buildingEntity)) {
                if (buildingEntity != null) {
                    buildingEntity.Get<HealthComponent>().SetCurHealth(curHealth);
                }

                // On this branch the resource flags are read even when buildingEntity is null, so
                // the reads for the next building stay in order.
                var buildingHasResourceComponent = reader.Read<bool>();
                if (buildingHasResourceComponent) {
                    var buildingHasWorker = reader.Read<bool>();
                    if (buildingHasWorker) {
                        var workerLocation = reader.Read<Vector3>();

                        // HasWorker is checked right after the event, so the saved position is
                        // applied only if a handler has assigned the worker by then.
                        Context.Me.EventManager.SendEvent(EventId.SaveGameLoadWorkerNeeded, buildingEntity);
                        // load the worker's position.
                        var buildingResourceComponent = buildingEntity.Get<BuildingResourceComponent>();
                        if (buildingResourceComponent.HasWorker()) {
                            buildingResourceComponent.Worker.GO.transform.position = workerLocation;
                        } else {
                            Debug.LogErrorFormat("BuildingManager->Load: Failed to load worker.");
                        }
                    }
                }
            } else {
                Debug.LogErrorFormat("BuildingManager->Load: Couldn't load building ({0}) at row: {1}, col: {2}", buildingType, row, col);
            }
        }
    }

    /// <summary>
    /// Writes a count, then for each living building: row, col, type id, current health, a resource
    /// flag, and, when that flag is true, a worker flag followed by the worker position if there is
    /// one.
    /// </summary>
    public void Save(ES2Writer writer) {
        // The first pass only counts living buildings, because Load needs the total before it
        // reads any entries.
        var buildingCount = 0;
        foreach (KeyValuePair<Pair<int, int>, BuildingInfo> kvp in grid) {
            var buildingInfo = kvp.Value;
            if (EntityUtils.IsValidAndAlive(buildingInfo.Entity)) {
                buildingCount++;
            }
        }
        writer.Write(buildingCount);
        Debug.LogFormat("Write building count: {0}", buildingCount);
        foreach (KeyValuePair<Pair<int, int>, BuildingInfo> kvp in grid) {
            var buildingInfo = kvp.Value;
            if (!EntityUtils.IsValidAndAlive(buildingInfo.Entity)) {
                continue;
            }
            var entity = buildingInfo.Entity;
            writer.Write(buildingInfo.Row);
            writer.Write(buildingInfo.Col);
            writer.Write(entity.TypeId);
            writer.Write(entity.Get<HealthComponent>().CurHealth);
            var hasResourceComponent = entity.Has<BuildingResourceComponent>();
            writer.Write(hasResourceComponent);
            if (hasResourceComponent) {
                var buildingResourceComponent = entity.Get<BuildingResourceComponent>();
                var hasWorker = buildingResourceComponent.HasWorker();
                writer.Write(hasWorker);
                if (hasWorker) {
                    writer.Write(buildingResourceComponent.Worker.Position);
                }
            }
        }
    }
    #endregion
}
