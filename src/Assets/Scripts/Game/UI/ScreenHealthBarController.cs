/*
 * Draws floating health bars over characters and buildings, and keeps the resource HUD text in
 * step with game events. ScreenHealthBarController handles entity initialization by taking a bar
 * from a pool, or instantiating the Healthbar prefab when the pool is empty, and adds it to a list
 * that DoUpdate walks every frame. When an entity dies, its wrapper goes back to the pool. Each
 * update, UpdateHealthBar sets the fill, shows the bar for a few seconds after a change, hides it
 * for invisible entities and moves it to the entity's screen position. ScreenResourceHUDController
 * writes resource amounts into named text boxes and plays a notification when a resource is short.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScreenHealthBarController : ScreenControllerBase {
    /// <summary>
    /// Pairs a tracked entity with its bar object and display state. Instances are reused through
    /// the pool, so Reset clears the entity and display fields but keeps HealthBarGO and
    /// HealthBarImage for the next entity.
    /// </summary>
    private class EntityHealthbarWrapper {
        public Entity Entity { get; set; }
        public float CurHealth { get; set; }
        public GameObject HealthBarGO { get; set; }

        public Image HealthBarImage { get; set; }
        /// <summary>
        /// Seconds left before the bar hides again. It is set to 5 when a change is shown and
        /// counted down by dt in UpdateHealthBar.
        /// </summary>
        public float HealthBarModifiedTimer { get; set; }
        /// <summary>
        /// Health fraction recorded when the bar was last switched on. Starting at 1.0 means a
        /// full-health entity never counts as changed.
        /// </summary>
        public float LastShownHealthPct { get; set; }

        public void Reset() {
            if (HealthBarGO != null) {
                HealthBarGO.SetActive(false);
            }

            Entity = null;
            CurHealth = 0;
            HealthBarModifiedTimer = 0f;
            LastShownHealthPct = 1.0f;
        }
    }

    /// <summary>
    /// Bars currently bound to live entities; DoUpdate walks this list every frame.
    /// </summary>
    List<EntityHealthbarWrapper> healthBarList;

    /// <summary>
    /// Inactive wrappers that still hold their GameObjects, so new entities reuse them instead of
    /// instantiating the prefab.
    /// </summary>
    Stack<EntityHealthbarWrapper> healthbarPool;

    public override void Initialize() {
        healthBarList = new List<EntityHealthbarWrapper>();
        healthbarPool = new Stack<EntityHealthbarWrapper>();

        Show(true);
    }

    public override void RegisterEvents() {
        ObserveEvent(EventId.EntityInitialized);
        ObserveEvent(EventId.EntityDied);
    }

    public override void DoUpdate(float dt) {

        for (int i = 0; i < healthBarList.Count; i++) {
            EntityHealthbarWrapper hbw = healthBarList[i];
            UpdateHealthBar(hbw, dt);
        }
    }

    public override void Destroy() {
        // Reset deactivates each bar and drops its entity before its GameObject is destroyed.
        for (int i = 0; i < healthBarList.Count; i++) {
            EntityHealthbarWrapper hbw = healthBarList[i];
            hbw.Reset();
            Object.Destroy(hbw.HealthBarGO);
        }

        healthBarList.Clear();
        healthbarPool.Clear();

        base.Destroy();
    }

    public override void OnEvent(EventId eventId, GameEvent args) {
        GameObject go = null;

        Entity entity = args.Entity;

        EntityHealthbarWrapper hbw = null;

        // Only characters and buildings get health bars; both event types are ignored for any
        // other entity.
        if (!entity.Has<CharacterComponent>() && !entity.Has<BuildingComponent>()) {
            return;
        }

        switch (eventId) {
            case EventId.EntityInitialized:
            {
                GameObject hbPrefab = Context.Me.AssetManager.GetPrefab(Constants.RESOURCES_UI, "Healthbar");

                // With an empty pool a fresh bar is built and the Image on its Bar child is cached
                // for fill updates. Otherwise a pooled wrapper is reactivated and keeps the Image
                // it already cached.
                if (healthbarPool.Count == 0) {
                    go = Object.Instantiate(hbPrefab);
                    GameObject bar = Utils.FindGameObject(go, "Bar");

                    Image barImage = bar.GetComponent<Image>();

                    hbw = new EntityHealthbarWrapper();
                    hbw.HealthBarGO = go;
                    hbw.HealthBarImage = barImage;
                }
                else {
                    hbw = healthbarPool.Pop();
                    go = hbw.HealthBarGO;
                    hbw.HealthBarGO.SetActive(true);
                }

                hbw.Entity = entity;
                hbw.LastShownHealthPct = 1f;

                // Passing false for worldPositionStays keeps the prefab's local layout values
                // under the screen root.
                go.transform.SetParent(ScreenGO.transform, false);

                // A zero dt places and fills the bar immediately without advancing its hide timer.
                UpdateHealthBar(hbw, 0.0f);

                healthBarList.Add(hbw);
                break;
            }
            case EventId.EntityDied:
            {
                int index = -1;
                // Linear search by entity. On a match, hbw still points at the found wrapper
                // because the loop breaks. The index check below stops a miss from pooling the
                // last wrapper examined.
                for (int i = 0; i < healthBarList.Count; i++) {
                    hbw = healthBarList[i];
                    if (hbw.Entity == entity) {
                        index = i;
                        break;
                    }
                }

                if (index != -1) {
                    healthbarPool.Push(hbw);
                    healthBarList.RemoveAt(index);

                    // Reset hides the pooled bar and unbinds the entity, ready for the next
                    // EntityInitialized.
                    hbw.Reset();
                }
                break;
            }
        }
    }

    void UpdateHealthBar(EntityHealthbarWrapper wrapper, float dt) {
        Entity entity = wrapper.Entity;

        GameObject go = wrapper.HealthBarGO;

        float healthPct = wrapper.CurHealth;

        // Fill and visibility are recomputed only when the cached value differs from the
        // component's CurHealth by more than 0.001.
        if (!Utils.IsEqual(healthPct, entity.Get<HealthComponent>().CurHealth, 0.001f)) {
            healthPct = entity.Get<HealthComponent>().CurHealth;

            // Example: 30 of 100 health gives 0.3, which becomes the Image fill amount.
            float cacheHealthPct = healthPct / entity.Get<HealthComponent>().MaxHealth;

            wrapper.HealthBarImage.fillAmount = cacheHealthPct;

            // A bar counts as changed only below 99% and when the fraction has moved from the last
            // shown one. For 0.3 against a last shown 1.0 this is true, so a hidden bar is shown
            // for 5 seconds.
            bool healthModified = cacheHealthPct < 0.99f && !Utils.IsEqual(cacheHealthPct, wrapper.LastShownHealthPct, 0.001f);

            //Turn on health bar timer when changed if not at 100%
            if (healthModified && !wrapper.HealthBarGO.activeSelf) {
                wrapper.HealthBarGO.SetActive(true);
                wrapper.LastShownHealthPct = cacheHealthPct;

                wrapper.HealthBarModifiedTimer = 5.0f;
            }
            else if (!healthModified && wrapper.HealthBarGO.activeSelf && wrapper.HealthBarModifiedTimer <= 0.0f) {
                wrapper.HealthBarGO.SetActive(false);
            }
        }

        // Counts down the show window and hides the bar when it reaches zero. With the timer at 5
        // and dt 0.5, the bar hides on the tenth update.
        if (wrapper.HealthBarModifiedTimer > 0.0f) {
            wrapper.HealthBarModifiedTimer -= dt;

            if (wrapper.HealthBarModifiedTimer <= 0.0f) {
                wrapper.HealthBarGO.SetActive(false);
            }
        }

        // An entity that is not visible never shows a bar, even inside the show window.
        if (!EntityUtils.IsEntityVisible(entity) && wrapper.HealthBarGO.activeSelf) {
            wrapper.HealthBarGO.SetActive(false);
        }

        GameObject goWorld = entity.GO;

        // Position is refreshed on every update, including while the bar is hidden.
        Utils.SetScreenPosFromWorldPos(go, ScreenRootGO, goWorld.transform.position);
    }
}

/// <summary>
/// Observes resource changes and shortfalls. The three amount boxes are registered under the
/// screen, and NotificationText under ScreenParentGO.
/// </summary>
public class ScreenResourceHUDController : ScreenControllerBase {
    public override void Initialize() {
        RegisterTextBox("GoldValue");
        RegisterTextBox("FoodValue");
        RegisterTextBox("WoodValue");

        RegisterTextBox("NotificationText", ScreenParentGO);

        Show(true);
    }

    public override void RegisterEvents() {
        ObserveEvent(EventId.ResourceAmountChanged);
        ObserveEvent(EventId.NeedMoreResources);
    }

    public override void OnEvent(EventId eventid, GameEvent args) {
        switch (eventid) {
            case EventId.ResourceAmountChanged: {
                string textBoxname = GetResourceTextbox(args.ResourceType);

                // The amount is written as a plain integer.
                textBoxDictionary[textBoxname].text = string.Format("{0}", args.IntValue);
                break;
            }

            case EventId.NeedMoreResources: {
                int amount = args.IntValue;
                // Example: an amount of 50 and Wood gives "Need 50 Wood!".
                ShowNotificationText(string.Format("Need {0} {1}!", amount, args.ResourceType));
                break;
            }
        }
    }

    private string GetResourceTextbox(ResourceType resourceType) {
        string textBox = string.Empty;

        // Stone amounts are shown in the GoldValue box.
        switch (resourceType) {
            case ResourceType.Stone: textBox = "GoldValue"; break;
            case ResourceType.Food: textBox = "FoodValue"; break;
            case ResourceType.Wood: textBox = "WoodValue"; break;
        }

        return textBox;
    }

    private void ShowNotificationText(string text) {
        Text notificationText = SetText("NotificationText", text);

        // SetText returns the Text it changed, and the TriggerAction animation trigger is fired on
        // it to play the notification.
        TriggerAnimation("TriggerAction", notificationText);
    }
}
