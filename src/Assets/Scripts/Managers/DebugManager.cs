/*
 * Listens for two debug UI clicks; on the follow-player click, it toggles DebugEngine's top-down
 * follow flag.
 */
using UnityEngine;

public class DebugManager : ManagerBase {

  public override void RegisterEvents() {
    Context.Me.EventManager.RegisterObserver(EventId.UIDebugFollowPlayerClicked, OnEvent);
    Context.Me.EventManager.RegisterObserver(EventId.UIDebugAutoSpawnMinionsClicked, OnEvent);
  }

  public override void OnEvent(EventId eventid, GameEvent args) {
    switch (eventid) {
      case EventId.UIDebugFollowPlayerClicked: {
          DebugEngine.Instance.followPlayerTopDownView = !DebugEngine.Instance.followPlayerTopDownView;
          break;
        }
      default: {
          break;
        }
    }
  }
}
