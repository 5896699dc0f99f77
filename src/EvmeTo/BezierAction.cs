/*
 * The contract for curve steps: a position for each delta, a finish flag, and a rewind.
 */
using UnityEngine;

namespace EvmeTo {
	public abstract class BezierAction {
		public abstract Vector2 bezier (float delta);

		public abstract bool getFinish ();

		public abstract void reset ();
	}

}
