/*
 * Moves a point along a Bezier curve with any number of control points over a set duration,
 * counting repeats as it goes. Each bezier call advances the time and returns the point for
 * time/duration, and reset rewinds to the repeat count saved at construction.
 */
using UnityEngine;

namespace EvmeTo {
	public class Bezier : BezierAction {
		public Vector2[] vects { get; set; }
		public float duration { get; set; }
		public int looping { get; set; }
		public bool limit { get; set; }

		private Vector2 position;

		private int length;
		private float time;
		private bool isFinish;
		private int loop;

		public Bezier (float duration, int looping, bool limit, params Vector2[] vects) {
			this.vects = vects;
			position = vects[0];
			length = vects.Length - 1;
			this.duration = duration;
			this.looping = looping;
			loop = looping;
			isFinish = false;
			time = 0;
			this.limit = limit;
			// A negative repeat count means endless looping, and that case is always handled by
			// the unlimited branch.
			if (looping <= -1) {
				this.limit = false;
			}
		}

		public Bezier (Bezier b) {
			this.vects = b.vects;
			position = b.vects[0];
			length = b.vects.Length - 1;
			duration = b.duration;
			looping = b.looping;
			loop = looping;
			isFinish = false;
			time = 0;
			limit = b.limit;
			if (b.looping <= -1) {
				limit = false;
			}
		}

		public override Vector2 bezier (float delta) {
			if (!isFinish) {
				time += delta;
				position = update (time / duration);
			}

			if (!limit) {
				if (time >= duration) {
					//Looping < 0 là looping Vô Hạn
					if (looping <= -1) {
						time = 0;
						position = vects[0];
					} else {
						// Each pass lowers the count by one, so looping 0 plays once and looping 1
						// plays twice before finishing on the last control point.
						looping = looping - 1;
						if (looping < 0) {
							isFinish = true;
							return vects[vects.Length - 1];
						}
						time = 0;
						position = vects[0];
					}

				}
			} else {
				if (time >= duration) {
					looping--;
					if (looping >= 0) {
						time = 0;
						position = vects[0];
					} else {
						isFinish = true;
						position = vects[vects.Length - 1];
					}
				}
			}
			return position;
		}

		/// <summary>
		/// Gives the angle in degrees moved into the range 0 to 360, so (0,-1) gives -90, which
		/// becomes 270.
		/// </summary>
		private float angleDegOfVector (Vector3 vect) {
			var deg = Mathf.Atan2 (vect.y, vect.x) * Mathf.Rad2Deg;
			if (deg < 0) {
				deg = deg + 360;
			}
			return deg;
		}

		public override bool getFinish () {
			return isFinish;
		}

		public override void reset () {
			isFinish = false;
			time = 0;
			position = vects[0];
			looping = loop;
		}

		/// <summary>
		/// Sums the Bernstein terms C(n,i)(1-t)^(n-i)t^i times point i, where n is one less than
		/// the point count. With two points this is (1-t)P0 + tP1, so t 0.5 gives their midpoint.
		/// </summary>
		private Vector2 update (float t) {
			float x = 0f, y = 0f;
			for (int i = 0; i <= length; i++) {
				Vector2 vect = vects[i];
				x += tohop (i, length) * Mathf.Pow (1 - t, length - i) * Mathf.Pow (t, i) * vect.x;
				y += tohop (i, length) * Mathf.Pow (1 - t, length - i) * Mathf.Pow (t, i) * vect.y;
			}
			return new Vector2 (x, y);
		}

		private int giaithua (int n) {
			int giaithua = 1;
			for (int i = 0; i < n; i++) {
				giaithua *= (n - i);
			}
			return giaithua;
		}
		private int tohop (int k, int n) {
			return giaithua (n) / (giaithua (k) * giaithua (n - k));
		}
	}

}
