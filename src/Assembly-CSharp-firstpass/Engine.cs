/*
 * Unity entry point that caps the frame rate and sets up DOTween and the metadata and iOS
 * managers. It then attaches the game Context and forwards Unity's update and application
 * lifecycle callbacks to it.
 */
using UnityEngine;
using DG.Tweening;

public class Engine : MonoBehaviour {
    private Context context;

    private MetadataManager metadataManager;

    public static Engine Instance { get; private set; }

    public iOSManagers ManageriOS { get; private set; }

    public void Awake() {
        Instance = this;
        Application.targetFrameRate = 30;
    }

    public void Start() {
        DOTween.Init(true);

        metadataManager = new MetadataManager();

        // Created before the Context, so code reached from context.Create can already use
        // Engine.Instance.ManageriOS.
        ManageriOS = new iOSManagers();

        context = gameObject.AddComponent<Context>();
        context.Create(this);

        ManageriOS.LoginToGameCenter();
    }

    public void Update() {
        float dt = Time.deltaTime;
        // Each frame, the regular update runs before the always-on update, and both get the same
        // delta time.
        context.DoUpdate(dt);
        context.DoAlwaysOnUpdate(dt);
    }

    public void LateUpdate() {
        float dt = Time.deltaTime;
        context.DoLateUpdate(dt);
    }

    public void FixedUpdate() {
        float dt = Time.fixedDeltaTime;
        context.DoFixedUpdate(dt);
    }

    public void OnApplicationFocus(bool hasFocus) {
        // These null checks cover lifecycle callbacks that arrive before Start has created the
        // Context.
        if (context != null) {
            context.OnGameFocusChanged(hasFocus);
        }
    }

    public void OnApplicationPause(bool isPaused) {
        if (context != null) {
            context.OnGamePause(isPaused);
        }
    }

    public void OnApplicationQuit() {
        if (context != null) {
            context.OnGameQuit();
        }
    }
}
