/*
 * Runs one-shot delayed callbacks and reuses TimerObject instances through a stack pool.
 * RegisterTimer takes an object from the pool or makes a new one. DoUpdate advances every timer,
 * then fires and recycles the ones that are done. Destroy fires every pending callback at once.
 */
using System.Linq;
using System.Collections.Generic;

public class TimerManager : ManagerBase {
	#region fields
	#endregion
	#region properties
	private Stack<TimerObject> timerObjectPool;

	private List<TimerObject> timerObjects;
	#endregion
	#region methods
	public TimerManager() {
	}

	/// <summary>
	/// Both collections are created here, not in the constructor, so Initialize must run before
	/// RegisterTimer or DoUpdate. The null checks stop a second Initialize from dropping pooled or
	/// pending timers.
	/// </summary>
	public override void Initialize() {
		base.Initialize();
		if (this.timerObjectPool == null) {
			this.timerObjectPool = new Stack<TimerObject>();
		}
		if (this.timerObjects == null) {
			this.timerObjects = new List<TimerObject>();
		}
	}

	public void RegisterTimer(float duration, System.Action<object> callback, object cookie) {
		TimerObject timerObject = GetTimerObject();
		timerObject.Initialize(duration, cookie, callback);
		timerObjects.Add(timerObject);
	}

	private TimerObject GetTimerObject() {
		TimerObject obj = null;
		if (timerObjectPool != null) {
			if (timerObjectPool.Count > 0) {
				obj = timerObjectPool.Pop();
			}
		}

		if (obj == null) {
			obj = new TimerObject();
		}
		return obj;
	}

	// Return to pool
	private void ReturnTimerObject(TimerObject timerObject) {
		// The Contains check keeps a timer from being pushed twice, which would let GetTimerObject
		// hand one object to two callers.
		if (!timerObjectPool.Contains(timerObject)) {
			timerObjectPool.Push(timerObject);
		}
	}

	public override void DoUpdate(float dt) {
		// Update the timers
		for (int i = 0; i < timerObjects.Count; i++) {
			TimerObject timer = timerObjects[i];
			if (timer != null) {
				timer.Update(dt);
			}
		}
		FinishTimersAndReturnToPool(false);
	}

	// "force" equal to true will call the callback even if the timer has not reached the time yet
	private void FinishTimersAndReturnToPool(bool force) {
		// Walks backwards so that RemoveAt doesn't shift entries not yet visited. A timer
		// registered inside a callback is appended past index i and waits for the next pass.
		for (int i = timerObjects.Count - 1; i >= 0; i--) {
			TimerObject timer = timerObjects[i];
			if (timer != null) {
				if (timer.IsTimerDone || force) {
					timer.CallCallback();
					timerObjects.RemoveAt(i);
					ReturnTimerObject(timer);
				}
			}
		}
	}

	public override void Destroy() {
		// Passing true fires every remaining callback, even ones whose time hasn't run out.
		FinishTimersAndReturnToPool(true);
	}

	#region events
	public override void RegisterEvents() {
	}

	public override void OnEvent(EventId eventId, GameEvent args) {
	}
	#endregion
	#endregion
}
