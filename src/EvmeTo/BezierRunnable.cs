/*
 * A curve step that invokes a callback on each bezier call and returns a fixed position, finishing
 * on its first call. The copy constructor takes the callback and the position but starts
 * unfinished.
 */
using UnityEngine;

namespace EvmeTo {
	public class BezierRunnable : BezierAction {
		private bool isFinish;

		public delegate void BezierRunnableDelegate ();
		private BezierRunnableDelegate bezierRunnableDelegate;
		private Vector2 position;
		private Vector2 vector2;

		public BezierRunnable (Vector2 position, BezierRunnableDelegate bezierRunnableDelegate) {
			this.bezierRunnableDelegate = bezierRunnableDelegate;
			this.position = position;
			this.isFinish = false;
		}
		public BezierRunnable (BezierRunnable bezierRunnable) {
			this.bezierRunnableDelegate = bezierRunnable.getRunnableDelegate ();
			this.position = bezierRunnable.getPosition ();
			isFinish = false;
		}
		public Vector2 getPosition () {
			return position;
		}
		public BezierRunnableDelegate getRunnableDelegate () {
			return bezierRunnableDelegate;
		}

		public override Vector2 bezier (float delta) {
			// The flag is set before the callback runs, so the callback already sees this step as
			// finished.
			isFinish = true;
			bezierRunnableDelegate ();
			return position;
		}

		public override bool getFinish () {
			return isFinish;
		}

		public override void reset () {
			isFinish = false;
		}

	}
}
