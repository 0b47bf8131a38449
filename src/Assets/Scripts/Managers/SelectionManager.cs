/*
 * Tracks the selected character and drives three markers found under the scene's Selectors object:
 * a ring under the selected character, a marker on a selected empty building site, and a brief
 * marker where the ground was tapped. Selection changes arrive as events. SelectEntity and
 * SelectNothing update SelectedEntity and SelectedEntityCamPosGO and broadcast SelectedEntitySet
 * so other systems can follow. DOTween scale animations show and hide the markers, and each change
 * kills the running tweens on that transform first so old and new animations do not overlap.
 * DoLateUpdate keeps the ring on the ground under the selected entity every frame.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;

public class SelectionManager : ManagerBase {
    /// <summary>
    /// Name of the child looked up under each newly selected entity's GameObject and exposed as
    /// SelectedEntityCamPosGO.
    /// </summary>
    private const string CAM_POS_GO = "CamPos";

    public Entity SelectedEntity { get; private set; }
    
    /// <summary>
    /// Kept so a new ground tap can end the previous marker animation before starting its own.
    /// </summary>
    private Sequence selectedGroundPosSequence = null;

    public GameObject SelectedEntityCamPosGO { get; private set; }
    
    private GameObject SelectedSiteGO { get; set; }
    private GameObject SelectedCharacterGO { get; set; }
    private GameObject SelectedGroundPosGO { get; set; }
    public override void Initialize() {
        GameObject selectorsGO = SceneObjectContainer.Instance.Selectors;
        // Activates the container while hiding each marker one by one, so all three start hidden
        // until a selection shows them.
        selectorsGO.SetActive(true);
        SelectedEntity = null;
        SelectedEntityCamPosGO = null;
        SelectedSiteGO = Utils.FindGameObject(selectorsGO, "SelectedSite");
        if (SelectedSiteGO != null) {
            SelectedSiteGO.SetActive(false);
        }
        SelectedCharacterGO = Utils.FindGameObject(selectorsGO, "SelectedCharacter");
        if (SelectedCharacterGO != null) {
            SelectedCharacterGO.SetActive(false);
        }
        SelectedGroundPosGO = Utils.FindGameObject(selectorsGO, "SelectedGroundPos");
        if (SelectedGroundPosGO != null) {
            SelectedGroundPosGO.SetActive(false);
        }
    }
    
    public override void RegisterEvents() {
        Context.Me.EventManager.RegisterObserver(EventId.EntityInitialized, this.OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.EntitySelected, this.OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.BuildingSpawned, this.OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.EntityDied, this.OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.GameViewToggled, this.OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.GroundTapped, this.OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.UIBuildingCreatePopupShown, this.OnEvent);
    }
    
    /// <summary>
    /// Final callback of the ground-tap sequence; it hides the marker once it has shrunk.
    /// </summary>
    private void HideSelectedGroundPosGO() {
        SelectedGroundPosGO.SetActive(false);
    }
    
    public override void OnEvent(EventId eventId, GameEvent args) {
        switch (eventId) {
            case EventId.EntityInitialized: {
                Entity entity = args.Entity;
                // A newly initialized character is selected only when no live entity is selected.
                // The first character spawned becomes the selection, and later spawns do not take
                // it away.
                if (EntityUtils.IsValid(entity) && EntityUtils.IsSelectable(entity)) {
                    if (EntityUtils.IsCharacter(entity)) {
                        //NOTE: don't select other entities when we want to build on an empty site
                        if (!EntityUtils.IsValidAndAlive(SelectedEntity)) {
                            this.SelectEntity(entity);
                        }
                    }
                }
                break;
            }
            case EventId.BuildingSpawned: {
                //NOTE: hide selector when building has spawned
                Entity entity = args.Entity;
                // A position match within 0.001 is how this tells that the new building stands on
                // the site under the marker.
                if (entity != null && Utils.IsEqual(entity.Position, SelectedSiteGO.transform.position, 0.001f)) {
                    ShowSiteSelector(false);
                }
                break;
            }
            case EventId.EntitySelected: {
                Entity entity = args.Entity;
                if (EntityUtils.IsValidAndAlive(entity) && EntityUtils.IsSelectable(entity)) {
                    if (EntityUtils.IsCharacter(entity)) {
                        this.SelectEntity(entity);
                    }
                }
                
                // Selecting an empty site moves the site marker onto it and pops it in with its
                // sound.
                if (args.Entity.Has<BuildingComponent>() &&
                    args.Entity.Get<BuildingComponent>().BuildingType == BuildingType.EmptySite) {
                    Entity buildingEntity = args.Entity;
                    if (buildingEntity != null) {
                        SelectedSiteGO.transform.position = buildingEntity.Position;
                        ShowSiteSelector(true);
                    }
                }
                break;
            }

            case EventId.GameViewToggled: {
                // Switching views stops the selected entity's movement.
                if (EntityUtils.IsValid(SelectedEntity)) {
                    EntityUtils.StopMoving(SelectedEntity);
                }
                if (SelectedCharacterGO != null) {
                    // The ring shows only in the TopDown view and only while something valid is
                    // selected.
                    SelectedCharacterGO.SetActive(args.GameViewType == GameViewType.TopDown && EntityUtils.IsValid(SelectedEntity));
                }
                break;
            }

            case EventId.GroundTapped: {
                //NOTE: copy over selected position prefab and spawn it with animation
                SelectedGroundPosGO.transform.position = args.Vector3Value;
                // The old tweens are killed before SetActive(true) below. Kill(true) completes the
                // old sequence, which runs its hide callback, so doing this afterwards would hide
                // the new marker.
                SelectedGroundPosGO.transform.DOKill();
                if(selectedGroundPosSequence != null) {
                    selectedGroundPosSequence.Kill(true);
                    selectedGroundPosSequence = null;
                }

                SelectedGroundPosGO.SetActive(true);
                // Starts at half size, grows to full over 0.6 s with overshoot, holds 0.1 s,
                // shrinks to 0.01 over 0.4 s and then hides, about 1.1 s in all.
                SelectedGroundPosGO.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

                selectedGroundPosSequence = DOTween.Sequence();
                selectedGroundPosSequence.Append(SelectedGroundPosGO.transform.DOScale(1.0f, 0.6f).SetEase(Ease.OutBack));
                selectedGroundPosSequence.AppendInterval(0.1f);
                selectedGroundPosSequence.Append(SelectedGroundPosGO.transform.DOScale(new Vector3(0.01f, 0.01f, 0.01f), 0.4f).SetEase(Ease.InBack));
                selectedGroundPosSequence.AppendCallback(this.HideSelectedGroundPosGO);
                selectedGroundPosSequence.Play();

                // Tapping the ground also dismisses any shown site marker.
                ShowSiteSelector(false);
                
                break;
            }

            case EventId.EntityDied: {
                //NOTE: deselect entity if it's the one that died right now
                Entity entity = args.Entity;
                // Reference check, so only the death of the selected entity itself clears the
                // selection.
                if (entity != null && entity == this.SelectedEntity) {
                    this.SelectNothing();
                }
                break;
            }
        }
    }

    /// <summary>
    /// Does nothing if the site marker was not found. Showing pops it from 0.8 to full size over 1
    /// s and plays the EmptySite sound through a PlaySFX event. Hiding shrinks it to 0.01 over 0.4
    /// s and then deactivates it.
    /// </summary>
    void ShowSiteSelector(bool show) {
        if(this.SelectedSiteGO == null) {
            return;
        }

        if (show) {
            this.SelectedSiteGO.transform.DOKill();

            this.SelectedSiteGO.SetActive(true);
            this.SelectedSiteGO.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            this.SelectedSiteGO.transform.DOScale(1.0f, 1.0f).SetEase(Ease.OutBack);
            Context.Me.EventManager.SendEvent(EventId.PlaySFX, this.SelectedSiteGO.GetComponent<AudioSource>(), "EmptySite");
        } else {
            // Already hidden markers are left alone, so they are not made to run a shrink
            // animation again.
            if (this.SelectedSiteGO.activeSelf) {
                this.SelectedSiteGO.transform.DOKill();

                this.SelectedSiteGO.transform.localScale = Vector3.one;
                this.SelectedSiteGO.transform.DOScale(new Vector3(0.01f, 0.01f, 0.01f), 0.4f).SetEase(Ease.InBack).OnComplete(() => {
                    this.SelectedSiteGO.SetActive(false);
                });
            }
        }
    }

    private void SelectNothing() {
        // The ring shrinks from full size to 0.01 over 0.4 s and is deactivated when the tween
        // ends.
        this.SelectedCharacterGO.transform.localScale = Vector3.one;
        this.SelectedCharacterGO.transform.DOKill();
        this.SelectedCharacterGO.transform.DOScale(new Vector3(0.01f, 0.01f, 0.01f), 0.4f).SetEase(Ease.InBack).OnComplete(() => {
            this.SelectedCharacterGO.SetActive(false);
        });
        
        this.SelectedEntity = null;
        this.SelectedEntityCamPosGO = null;
        // The cast picks the Entity overload of SendEvent, so listeners get a SelectedEntitySet
        // with a null entity.
        Context.Me.EventManager.SendEvent(EventId.SelectedEntitySet, (Entity)null);
    }

    private void SelectEntity(Entity entity) {
        // EntityAboutToBeDeselected goes out only when a different entity replaces a current one;
        // reselecting the same entity or selecting from nothing sends none.
        if (this.SelectedEntity != null && this.SelectedEntity != entity) {
            Context.Me.EventManager.SendEvent(EventId.EntityAboutToBeDeselected, this.SelectedEntity);
        }

        this.SelectedEntity = entity;
        // Looked up again on each selection, so the value always belongs to the current entity.
        this.SelectedEntityCamPosGO = Utils.FindGameObject(this.SelectedEntity.GO, CAM_POS_GO);

        // The entity is stored even if invalid, but SelectedEntitySet is only broadcast for a
        // valid one.
        if (EntityUtils.IsValid(this.SelectedEntity)) {
            Context.Me.EventManager.SendEvent(EventId.SelectedEntitySet, this.SelectedEntity);
        }

        Vector3 selectedGroundPos = entity.Position;
        // Setting y to 0 puts the ring on the ground rather than at the character's height.
        selectedGroundPos.y = 0;
        this.SelectedCharacterGO.transform.position = selectedGroundPos;
        this.SelectedCharacterGO.transform.DOKill();
        // Outside the top-down view the ring's active state is not changed here, though its scale
        // animation still starts.
        if (Context.Me.GameplayManager.IsTopDownView()) {
            this.SelectedCharacterGO.SetActive(true);
        }
        this.SelectedCharacterGO.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        this.SelectedCharacterGO.transform.DOScale(1.0f, 1.0f).SetEase(Ease.OutBack);
        
        // A newly selected character stops moving.
        EntityUtils.StopMoving(entity);
    }

    public override void DoLateUpdate(float dt) {
        // Also copies the entity's rotation onto the ring. It stops following once the entity is
        // no longer valid and alive.
        if (EntityUtils.IsValidAndAlive(this.SelectedEntity) && this.SelectedCharacterGO != null) {
            Vector3 selectedGroundPos = this.SelectedEntity.Position;
            selectedGroundPos.y = 0;
            this.SelectedCharacterGO.transform.position = selectedGroundPos;
            this.SelectedCharacterGO.transform.rotation = this.SelectedEntity.Rotation;
        }
    }
    public override void Destroy() {
    }
}
