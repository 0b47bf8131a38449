/*
 * Plays a timed effect. Setup builds the effect view from its data row and sets its lifetime, and
 * DoUpdate deactivates the entity once that lifetime has passed.
 */
using UnityEngine;

public class VFXComponent : EntityComponentBase
{
    private float durationTimer = 0.0f;

    public float LifeDuration { get; set; }
    public GameObject ViewGO { get; private set; }

    public override void Initialize()
    {
        durationTimer = 0.0f;
    }

    public override void DoUpdate(float dt)
    {
        if(!this.Entity.IsActive)
            return;

        durationTimer += dt;
        if (durationTimer > LifeDuration)
        {
            durationTimer = 0.0f;
            this.Entity.Deactivate();
        }
    }

    public void Setup(string uid)
    {
        var vo = VfxVO.GetVO<VfxVO>(uid);
        // An existing view is reused when Setup runs again; only its lifetime and placement are
        // refreshed.
        if (ViewGO == null)
        {
            GameObject prefabGO = Context.Me.AssetManager.GetPrefab(Constants.RESOURCES_VFX, vo.Prefab);
            ViewGO = GameObject.Instantiate(prefabGO);
            ViewGO.name = vo.Id;
        }

        LifeDuration = vo.Duration;

        ViewGO.transform.parent = this.Entity.GO.transform;
        ViewGO.transform.localPosition = Vector3.zero;
        ViewGO.transform.localRotation = Quaternion.identity;
    }
}
