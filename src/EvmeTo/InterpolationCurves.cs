using UnityEngine;

namespace EvmeTo {
	/// <summary>
	/// The easing curves that InterpolationProcess.createInterpolation makes; linear (no case) is
	/// the default.
	/// </summary>
	public enum Interpolation {
		linear,
		pow2, pow3, pow4, pow5,
		powIn2, powIn3, powIn4, powIn5,
		powOut2, powOut3, powOut4, powOut5,
		sine, sineIn, sineOut,
		exp10, exp10In, exp10Out,
		exp5, exp5In, exp5Out,
		elastic, elasticIn, elasticOut,
		swing, swingIn, swingOut,
		bounce, bounceIn, bounceOut,
		fade
	}

	/// <summary>
	/// Pow In for the first half, Pow Out for the second: a^power slow at both ends.
	/// </summary>
	public class InterpolationPow : InterpolationProcess {
		protected int power;

		public InterpolationPow (int power) {
			this.power = power;
		}

		public override float apply (float a) {
			if (a <= 0.5f) {
				return Mathf.Pow (a * 2, power) / 2;
			}
			return Mathf.Pow ((a - 1) * 2, power) / (power % 2 == 0 ? -2 : 2) + 1;
		}
	}

	public class InterpolationExpIn : InterpolationExp {
		public InterpolationExpIn (float value, float power) : base (value, power) { }

		public override float apply (float a) {
			// value^(power·(a−1)), shifted by min and stretched by scale to run from 0 to 1.
			return (Mathf.Pow (value, power * (a - 1)) - min) * scale;
		}
	}

	public class InterpolationExpOut : InterpolationExp {
		public InterpolationExpOut (float value, float power) : base (value, power) { }

		public override float apply (float a) {
			// The mirror of ExpIn: fast start, slow end.
			return 1 - (Mathf.Pow (value, -power * a) - min) * scale;
		}
	}

	public class InterpolationElasticOut : InterpolationElastic {
		public InterpolationElasticOut (float value, float power) : base (value, power) { }

		public override float apply (float a) {
			// 1 − ElasticIn(1 − a), as the second half of Elastic.
			a = 1 - a;
			return 1 - Mathf.Pow (value, power * (a - 1)) * Mathf.Sin (a * 20) * 1.0955f;
		}
	}

	/// <summary>
	/// Swing (back easing): overshoots backward at the start and forward at the end, by scale.
	/// </summary>
	public class InterpolationSwing : InterpolationProcess {
		protected float scale;

		public InterpolationSwing (float scale) {
			this.scale = scale;
		}

		public override float apply (float a) {
			if (a <= 0.5f) {
				a *= 2;
				return a * a * ((scale + 1) * a - scale) / 2;
			}
			a = (a - 1) * 2;
			return a * a * ((scale + 1) * a + scale) / 2 + 1;
		}
	}

	/// <summary>
	/// Pulls back below 0 before going to 1.
	/// </summary>
	public class InterpolationSwingIn : InterpolationSwing {
		public InterpolationSwingIn (float scale) : base (scale) { }

		public override float apply (float a) {
			return a * a * ((scale + 1) * a - scale);
		}
	}

	/// <summary>
	/// Overshoots past 1 before settling on 1.
	/// </summary>
	public class InterpolationSwingOut : InterpolationSwing {
		public InterpolationSwingOut (float scale) : base (scale) { }

		public override float apply (float a) {
			a -= 1;
			return a * a * ((scale + 1) * a + scale) + 1;
		}
	}

	/// <summary>
	/// Bounce: a fall to 1 followed by bounces - 1 rebounds, each half as long and a quarter as
	/// high as the one before (4 bounces is the classic curve). BounceIn is its mirror; Bounce
	/// runs BounceIn on the first half and BounceOut on the second.
	/// </summary>
	public class InterpolationBounce : InterpolationProcess {
		protected int bounces;

		public InterpolationBounce (int bounces) {
			this.bounces = bounces;
		}

		protected float bounceOut (float a) {
			// In units of the fall time: fall 1, then rebounds of width 2·(1/2)^k.
			float t = a * (3 - 2 * Mathf.Pow (0.5f, bounces - 1));
			if (t <= 1) {
				return t * t;
			}
			t -= 1;
			for (int k = 1; ; k++) {
				float half = Mathf.Pow (0.5f, k);
				if (t <= 2 * half || k >= bounces - 1) {
					float d = t - half;
					return 1 - (half * half - d * d);
				}
				t -= 2 * half;
			}
		}

		protected float bounceIn (float a) {
			return 1 - bounceOut (1 - a);
		}

		public override float apply (float a) {
			if (a <= 0.5f) {
				return bounceIn (a * 2) / 2;
			}
			return bounceOut (a * 2 - 1) / 2 + 0.5f;
		}
	}

	public class InterpolationBounceIn : InterpolationBounce {
		public InterpolationBounceIn (int bounces) : base (bounces) { }

		public override float apply (float a) {
			return bounceIn (a);
		}
	}

	public class InterpolationBounceOut : InterpolationBounce {
		public InterpolationBounceOut (int bounces) : base (bounces) { }

		public override float apply (float a) {
			return bounceOut (a);
		}
	}

	/// <summary>
	/// Fade (smootherstep): 6a^5 − 15a^4 + 10a^3, flat at both ends.
	/// </summary>
	public class InterpolationFade : InterpolationProcess {
		public InterpolationFade () { }

		public override float apply (float a) {
			return a * a * a * (a * (a * 6 - 15) + 10);
		}
	}
}
