/*
 * A MonoBehaviour that holds a list of actions and, once Unity has called Start, steps them every
 * frame with Time.deltaTime. Any action that reports it is finished is removed and detached, and
 * setRunning pauses or resumes the stepping.
 */
using System.Collections.Generic;
using UnityEngine;
namespace EvmeTo {
	/// <summary>
	/// Đối tượng lớp cha dùng để Actor action.
	/// </summary>
	public class Actor : MonoBehaviour {
		private bool isRunning = false;
		List<Action> actions = new List<Action> (0);

		void Start () {
			isRunning = true;
		}

		public void addAction (Action action) {
			action.setActor (this);
			actions.Add (action);
		}
		void Update () {
			if (isRunning) {
				Act (Time.deltaTime);
			}
		}
		public void Act (float delta) {
			for (var i = 0; i < actions.Count; i++) {
				var action = actions[i];
				if (action.Act (delta) && i < actions.Count) {
					actions.RemoveAt (i);
					action.setActor (null);
					// Step back so that the element shifted into this slot is not skipped.
					i--;
				}
			}
		}

		public void ClearActions () {
			if (actions != null) {
				actions.Clear ();
			}
		}
		public int getActionCounter () {
			return actions.Count;
		}
		public void setRunning (bool isRunning) {
			this.isRunning = isRunning;
		}

	}
}
