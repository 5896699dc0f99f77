using UnityEngine;

namespace EvmeTo {
	/// <summary>
	/// Moves the object's local x, y from where it was at begin to (x, y); z is kept.
	/// </summary>
	public class ActionMoveTo : TemporalAction {
		float startX, startY, endX, endY;

		public ActionMoveTo (float x, float y, float duration) {
			this.endX = x;
			this.endY = y;
			this.SetDuration (duration);
		}
		public ActionMoveTo (float x, float y, float duration, Interpolation interpolation) : this (x, y, duration) {
			this.SetInterpolation (interpolation);
		}

		protected override void begin () {
			startX = actor.gameObject.transform.localPosition.x;
			startY = actor.gameObject.transform.localPosition.y;
		}

		protected override void UpdateAction (float percent) {
			Transform transform = actor.gameObject.transform;
			transform.localPosition = new Vector3 (startX + (endX - startX) * percent, startY + (endY - startY) * percent, transform.localPosition.z);
		}
	}

	/// <summary>
	/// Scales the object's local x, y from the scale at begin to (x, y); z is kept.
	/// </summary>
	public class ActionScaleTo : TemporalAction {
		float startX, startY, endX, endY;

		public ActionScaleTo (float x, float y, float duration) {
			this.endX = x;
			this.endY = y;
			this.SetDuration (duration);
		}
		public ActionScaleTo (float x, float y, float duration, Interpolation interpolation) : this (x, y, duration) {
			this.SetInterpolation (interpolation);
		}

		protected override void begin () {
			startX = actor.gameObject.transform.localScale.x;
			startY = actor.gameObject.transform.localScale.y;
		}

		protected override void UpdateAction (float percent) {
			Transform transform = actor.gameObject.transform;
			transform.localScale = new Vector3 (startX + (endX - startX) * percent, startY + (endY - startY) * percent, transform.localScale.z);
		}
	}

	/// <summary>
	/// Runs the action count times, restarting it in between; count -1 repeats forever.
	/// </summary>
	public class ActionRepeat : Action {
		int count, executed;
		Action action;

		public ActionRepeat (int count, Action action) {
			this.count = count;
			this.action = action;
		}

		public override bool Act (float delta) {
			if (count != -1 && executed >= count) return true;
			if (action.Act (delta)) {
				executed++;
				if (count != -1 && executed >= count) return true;
				action.restart ();
			}
			return false;
		}

		public override void setActor (Actor actor) {
			action.setActor (actor);
			base.setActor (actor);
		}

		public override void restart () {
			executed = 0;
			action.restart ();
		}
	}

	/// <summary>
	/// Calls the delegate once and is done.
	/// </summary>
	public class ActionRunnable : Action {
		public delegate void RunnableDelegate ();
		RunnableDelegate runnable;
		bool ran;

		public ActionRunnable (RunnableDelegate runnable) {
			this.runnable = runnable;
		}

		public override bool Act (float delta) {
			if (!ran) {
				ran = true;
				runnable ();
			}
			return true;
		}

		public override void restart () {
			ran = false;
		}
	}
}
