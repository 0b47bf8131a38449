using UnityEngine;
using System;

namespace ParadoxNotion.Services
{

	///Handles all MonoBehaviour and related work, for advanced optionally controlled update etc.
	public class MonoManagerCustom : ManagerBase
	{

		///The update modes of the mono manager
		public enum UpdateMode
		{
			///Auto update
			Auto,
            ///Manually call the DoUpdate(float dt) method
            Manual
		}

		///Triggers on MonoBehaviour Update
		public event Action onUpdate;
		///Triggers on MonoBehaviour OnGUI
		public event Action onGUI;
		///Triggers on MonoBehaviour LateUpdate
		public event Action onLateUpdate;
		///Triggers on MonoBehaviour FixedUpdate
		public event Action onFixedUpdate;
		///Triggers on MonoBehaviour OnApplicationQuit
		public event Action onApplicationQuit;
		///Trigger on MonoBehaviour OnApplicationPause
		public event Action<bool> onApplicationPause;

		static bool isQuiting = false;
		static MonoManagerCustom _current;

		/// <summary>
		/// Falls back to the context's manager only while not quitting. After OnGameQuit an unset
		/// instance stays null.
		/// </summary>
		public static MonoManagerCustom current
		{
			get
			{
				if (_current == null && !isQuiting)
				{
					_current = Context.Me.NodeCanvasManager;
				}
				return _current;
			}
		}

		//use this since quit request may happen without editor because of console popup in iOS etc.
		public void OnGameQuit()
		{
			// Set before raising the event, so handlers reading current do not fetch the manager
			// again.
			isQuiting = true;
			if (onApplicationQuit != null)
			{
				onApplicationQuit();
			}
		}

		public void OnGamePause(bool isPause)
		{
			if (onApplicationPause != null)
			{
				onApplicationPause(isPause);
			}
		}

		///Gets or sets the update mode
		public static UpdateMode updateMode
		{
			// The mode is stored as the component's enabled flag, where enabled means Auto. Both
			// accessors go through current.
			get { return current.enabled ? UpdateMode.Auto : UpdateMode.Manual; }
			set { current.enabled = value == UpdateMode.Auto; }
		}

		/// <summary>
		/// Awake takes over the static slot and replaces any instance fetched earlier.
		/// </summary>
		void Awake()
		{
			_current = this;
		}

		///<summary>DO NOT USE. The extenal update of the manager</summary>
		public override void DoUpdate(float dt)
		{
			// The dt value is not passed to subscribers.
			if (onUpdate != null)
			{
				onUpdate();
			}
		}

		///<summary>DO NOT USE. The extenal late update of the manager</summary>
		public override void DoLateUpdate(float dt)
		{
			if (onLateUpdate != null)
			{
				onLateUpdate();
			}
		}

		///<summary>DO NOT USE. The external fixed update of the manager</summary>
		public override void DoFixedUpdate(float dt)
		{
			if (onFixedUpdate != null)
			{
				onFixedUpdate();
			}
		}

		/// <summary>
		/// Raised by Unity's own OnGUI message, not through the ManagerBase update calls.
		/// </summary>
		public void OnGUI()
		{
			if (onGUI != null)
			{
				onGUI();
			}
		}
	}
}
