/*
 * Holds a fixed position while a timer counts down by each delta, finishing once the timer reaches
 * zero; a 1 second delay fed 0.5 deltas finishes on the second call.
 */
using UnityEngine;

namespace EvmeTo {
	public class BezierDelay : BezierAction {
		private float time, m_time;
		private Vector2 position;
		private bool isFinish;

		public BezierDelay (Vector2 position, float time) {
			this.position = position;
			this.time = time;
			m_time = time;
		}

		public override Vector2 bezier (float delta) {
			time -= delta;
			if (time <= 0) {
				isFinish = true;
			}
			return position;
		}

		public override bool getFinish () {
			return isFinish;
		}

		public override void reset () {
			time = m_time;
			isFinish = false;
		}

	}

}
