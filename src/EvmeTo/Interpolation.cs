/*
 * Easing curves that map a time fraction a, normally 0 to 1, to a progress value. Each subclass
 * overrides apply(a), the base class blends a start and an end value with it, and
 * createInterpolation builds the curve that matches an Interpolation value. The two-sided curves
 * split at a 0.5, shaping the first half and mirroring it for the second so that the output runs
 * from 0 to 1.
 */
using UnityEngine;


namespace EvmeTo {
	/// <summary>
	/// Interpolation kiểu Elastic
	/// </summary>
	public class InterpolationElastic : InterpolationProcess {
		/// <summary>
		/// value is the base and power the exponent scale of the decaying term value^(power·(a-1)).
		/// </summary>
		protected float value, power;

		public InterpolationElastic (float value, float power) {
			this.value = value;
			this.power = power;
		}

		public override float apply (float a) {
			// The first half rescales a to 0..1, and the second half uses 1-a and subtracts the
			// result from 1. So a 0 gives 0 and a 1 gives 1, because the sine term is 0 at both
			// ends.
			if (a <= 0.5f) {
				a *= 2;
				return (Mathf.Pow (value, power * (a - 1))) * Mathf.Sin (a * 20) * 1.0955f / 2f;
			}
			a = 1 - a;
			a *= 2;
			return 1 - (Mathf.Pow (value, power * (a - 1))) * Mathf.Sin (a * 20) * 1.0955f / 2;
		}

	}

	/// <summary>
	/// Interpolation kiểu Elastic In
	/// </summary>
	public class InterpolationElasticIn : InterpolationElastic {

		public InterpolationElasticIn (float value, float power) : base (value, power) {
		}
		public override float apply (float a) {
			// A one-sided version of the first half with no rescaling; at a 0 the sine term makes
			// it 0.
			return Mathf.Pow (value, power * (a - 1)) * Mathf.Sin (a * 20) * 1.0955f;
		}
	}

	public class InterpolationExp : InterpolationProcess {
		protected float value, power, min, scale;

		public InterpolationExp (float value, float power) {
			this.value = value;
			this.power = power;
			// min is the curve's raw value at a 0, and scale stretches the range to 0..1. With
			// value 2 and power 10, min is 1/1024, so a 0.5 gives (1 - min)·scale/2 = 0.5 and a 1
			// gives exactly 1.
			min = Mathf.Pow (value, -power);
			scale = 1 / (1 - min);
		}
		public override float apply (float a) {
			if (a <= 0.5f) {
				return ((Mathf.Pow (value, power * (a * 2 - 1)) - min) * scale) / 2;
			}
			return (2 - (Mathf.Pow (value, -power * (a * 2 - 1)) - min) * scale) / 2;
		}
	}

	/// <summary>
	/// Interpolation kiểu Pow In Override <br/>
	/// <code><![CDATA[return Mathf.Pow(a, power);]]></code>
	/// </summary>
	public class InterpolationPowIn : InterpolationPow {

		public InterpolationPowIn (int power) : base (power) { }
		public override float apply (float a) {
			return Mathf.Pow (a, power);
		}
	}

	/// <summary>
	/// Interpolation kiểu Pow Out Override <br/>
	/// <code><![CDATA[Mathf.Pow(a - 1, power) * (power % 2 == 0 ? -1 : 1) + 1;]]></code>
	/// </summary>
	public class InterpolationPowOut : InterpolationPow {

		public InterpolationPowOut (int power) : base (power) {
		}

		/// <summary>
		/// The sign factor flips (a-1)^power for even powers so that every power starts at 0. Power
		/// 2 at a 0 gives -1·1+1 = 0, power 3 gives -1+1 = 0, and a 1 always gives 1.
		/// </summary>
		public override float apply (float a) {
			return (Mathf.Pow (a - 1, power) * (power % 2 == 0 ? -1 : 1) + 1);
		}
	}

	public abstract class InterpolationProcess {
		protected InterpolationProcess () { }

		public abstract float apply (float a);
		/// <summary>
		/// Apply the transition value
		/// </summary>
		/// <param name="start">Then start point</param>
		/// <param name="end">The end point</param>
		/// <param name="a">Value of Time scale</param>
		/// <returns>float value</returns>
		public float apply (float start, float end, float a) {
			// Blends by the curve's progress: start 10, end 20 and a sine curve at a 0.5 give 10 +
			// 10·0.5 = 15.
			return start + (end - start) * this.apply (a);
		}
		/// <summary>
		/// Create an Animation interpolation
		/// </summary>
		/// <param name="interpolation">Apply interpolation</param>
		/// <returns>InterpolationProcess according to interpolation parameter</returns>
		public static InterpolationProcess createInterpolation (Interpolation interpolation) {
			// This stays null for any value without a case, so callers get null rather than a
			// default curve.
			InterpolationProcess inter = null;
			switch (interpolation) {
				case Interpolation.pow2:
					inter = new InterpolationPow (2);
					break;
				case Interpolation.pow3:
					inter = new InterpolationPow (3);
					break;
				case Interpolation.pow4:
					inter = new InterpolationPow (4);
					break;
				case Interpolation.pow5:
					inter = new InterpolationPow (5);
					break;
				case Interpolation.powIn2:
					inter = new InterpolationPowIn (2);
					break;
				case Interpolation.powIn3:
					inter = new InterpolationPowIn (3);
					break;
				case Interpolation.powIn4:
					inter = new InterpolationPowIn (4);
					break;
				case Interpolation.powIn5:
					inter = new InterpolationPowIn (5);
					break;
				case Interpolation.powOut2:
					inter = new InterpolationPowOut (2);
					break;
				case Interpolation.powOut3:
					inter = new InterpolationPowOut (3);
					break;
				case Interpolation.powOut4:
					inter = new InterpolationPowOut (4);
					break;
				case Interpolation.powOut5:
					inter = new InterpolationPowOut (5);
					break;
				case Interpolation.sine:
					inter = new InterpolationSine ();
					break;
				case Interpolation.sineIn:
					inter = new InterpolationSineIn ();
					break;
				case Interpolation.sineOut:
					inter = new InterpolationSineOut ();
					break;
				case Interpolation.exp10:
					inter = new InterpolationExp (2, 10);
					break;
				case Interpolation.exp10In:
					inter = new InterpolationExpIn (2, 10);
					break;
				case Interpolation.exp10Out:
					inter = new InterpolationExpOut (2, 10);
					break;
				case Interpolation.exp5:
					inter = new InterpolationExp (2, 5);
					break;
				case Interpolation.exp5In:
					inter = new InterpolationExpIn (2, 5);
					break;
				case Interpolation.exp5Out:
					inter = new InterpolationExpOut (2, 5);
					break;
				case Interpolation.elastic:
					inter = new InterpolationElastic (2, 10);
					break;
				case Interpolation.elasticIn:
					inter = new InterpolationElasticIn (2, 10);
					break;
				case Interpolation.elasticOut:
					inter = new InterpolationElasticOut (2, 10);
					break;
				case Interpolation.swing:
					inter = new InterpolationSwing (1.5f);
					break;
				case Interpolation.swingIn:
					inter = new InterpolationSwingIn (2);
					break;
				case Interpolation.swingOut:
					inter = new InterpolationSwingOut (2);
					break;
				case Interpolation.bounce:
					inter = new InterpolationBounce (4);
					break;
				case Interpolation.bounceIn:
					inter = new InterpolationBounceIn (4);
					break;
				case Interpolation.bounceOut:
					inter = new InterpolationBounceOut (4);
					break;
				case Interpolation.fade:
					inter = new InterpolationFade ();
					break;

			}
			return inter;
		}
	}

	public class InterpolationSine : InterpolationProcess {
		public InterpolationSine () { }

		public override float apply (float a) {
			// A half cosine: a 0 gives 0, a 0.5 gives 0.5, and a 1 gives (1+1)/2 = 1.
			return (1 - Mathf.Cos (a * Mathf.PI)) / 2;
		}

	}
	public class InterpolationSineIn : InterpolationProcess {
		public InterpolationSineIn () { }

		public override float apply (float a) {
			// A quarter cosine that eases in, starting slowly and reaching 1 at a 1.
			return 1 - Mathf.Cos (a * Mathf.PI / 2);
		}
	}
	public class InterpolationSineOut : InterpolationProcess {
		public InterpolationSineOut () { }

		public override float apply (float a) {
			// A quarter sine that eases out, starting fast and reaching 1 at a 1.
			return Mathf.Sin (a * Mathf.PI / 2);
		}
	}

}
