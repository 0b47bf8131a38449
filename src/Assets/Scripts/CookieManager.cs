/// <summary>
/// Holds one shared instance of each of four event argument objects, all created in the
/// constructor. Three can only be set internally, while ResourceEvent can be replaced by any
/// caller.
/// </summary>
public class CookieManager : ManagerBase {
	public CookieManager() {
        AnimationVFXReceivedEvent = new AnimationVFXReceivedEvent();
        DamageReceivedEvent = new DamageReceivedEvent();
        TargetSetEvent = new TargetSetEvent();
        ResourceEvent = new ResourceEvent();
    }

    public AnimationVFXReceivedEvent AnimationVFXReceivedEvent {
        get; private set;
    }

    public DamageReceivedEvent DamageReceivedEvent {
        get; private set;
    }

    public TargetSetEvent TargetSetEvent {
        get; private set;
    }

    public ResourceEvent ResourceEvent {
        get; set;
    }
}
