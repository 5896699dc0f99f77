namespace EvmeTo {
	/// <summary>
	/// An action run by an Actor, frame by frame.
	/// </summary>
	public abstract class Action {
		public Actor actor;

		/// <summary>
		/// Advances the action by delta seconds; true once it is done.
		/// </summary>
		public abstract bool Act (float delta);

		public virtual void setActor (Actor actor) {
			this.actor = actor;
		}

		public virtual void restart () { }
	}

	/// <summary>
	/// An action that runs over a duration: percent = time / duration, exactly 1 on the last step,
	/// passed through the interpolation (none means linear).
	/// </summary>
	public abstract class TemporalAction : Action {
		float duration, time;
		InterpolationProcess interpolation;
		bool began, complete;

		public void SetDuration (float duration) {
			this.duration = duration;
		}

		public void SetInterpolation (Interpolation interpolation) {
			this.interpolation = InterpolationProcess.createInterpolation (interpolation);
		}

		public override bool Act (float delta) {
			if (complete) return true;
			if (!began) {
				begin ();
				began = true;
			}
			time += delta;
			complete = time >= duration;
			float percent = complete ? 1 : time / duration;
			if (interpolation != null) {
				percent = interpolation.apply (percent);
			}
			UpdateAction (percent);
			if (complete) {
				end ();
			}
			return complete;
		}

		public override void restart () {
			time = 0;
			began = false;
			complete = false;
		}

		protected virtual void begin () { }
		protected abstract void UpdateAction (float percent);
		protected virtual void end () { }
	}

	/// <summary>
	/// A temporal action that is told how much the percent moved since the last step.
	/// </summary>
	public abstract class RelativeTemporalAction : TemporalAction {
		float lastPercent;

		protected override void begin () {
			lastPercent = 0;
		}

		public override void restart () {
			base.restart ();
			lastPercent = 0;
		}

		protected override void UpdateAction (float percent) {
			updateRelative (percent - lastPercent);
			lastPercent = percent;
		}

		protected abstract void updateRelative (float percentDelta);
	}
}
