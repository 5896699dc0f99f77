/*
 * Groups child actions on one actor: ActionParallel steps every child each frame and finishes once
 * all of them are done, while ActionSequence steps only the child at its index. Both bind children
 * to the actor through setActor and addAction, and restart clears progress so the group can run
 * again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EvmeTo {
	/// <summary>
	/// <para>Run một hoặc nhiều action cùng lúc </para>
	/// </summary>
	public class ActionParallel : Action {
		private bool complete;
		protected List<Action> myActions = new List<Action>(0);

		public ActionParallel () {

		}
		public ActionParallel (params Action[] actions) {
			for (var a = 0; a < actions.Length; a++) {
				myActions.Add (actions[a]);
			}
		}

		public override bool Act (float delta) {
			if (complete) return true;
			// Assume the group is done, then clear the flag if any child is still running; once
			// the flag is true, later calls return true without stepping children until restart.
			complete = true;
			for (int a = 0, b = myActions.Count; a < b && actor != null; a++) {
				if (!myActions[a].Act (delta)) {
					complete = false;
				}
				// If the actor was detached while a child was stepping, the group counts as
				// finished.
				if (actor == null) {
					return true;
				}
			}
			return complete;
		}
		public void addAction (Action action) {
			myActions.Add (action);
			if (actor != null) {
				action.setActor (actor);
			}

		}
		public override void setActor (Actor actor) {
			for (int i = 0, n = myActions.Count; i < n; i++) {
				myActions[i].setActor (actor);
			}
			base.setActor (actor);
		}

		public override void restart () {
			complete = false;
			for (int i = 0, n = myActions.Count; i < n; i++) {
				myActions[i].restart ();
			}
		}
	}

	/// <summary>
	/// Run một hoặc nhiều action theo cách nối dài nhau. Nghĩa là actionA chạy song actionB mới chạy.
	/// </summary>
	public class ActionSequence : ActionParallel {
		int index = 0;

		public ActionSequence ():base () {}
		public ActionSequence (params Action[] actions) : base (actions) { }

		public void AddActions (params Action[] actions) {
			for (var a = 0; a < actions.Length; a++) {
				addAction (actions[a]);
			}
		}

		public override bool Act (float delta) {
			if (index >= myActions.Count) return true;
			if (myActions[index].Act (delta)) {
				if (actor == null) return true;
				// The index advances only after the current child finishes, so the next child
				// first steps on the following frame.
				index++;
				if (index >= myActions.Count) return true;
			}
			return false;
		}

		public override void restart () {
			base.restart ();
			index = 0;
		}
	}

}
