using UnityEngine;

namespace EvmeTo {
	/// <summary>
	///  Action quay một đối tượng theo một vị trí cho trước.
	/// </summary>
	public class ActionRotateTo : TemporalAction {
		float startRotation, endRotation;

		public ActionRotateTo (float rotation, float duration) {
			this.endRotation = rotation;
			this.SetDuration (duration);
		}
		public ActionRotateTo (float rotation, float duration, Interpolation interpolation) {
			this.endRotation = rotation;
			this.SetDuration (duration);
			this.SetInterpolation(interpolation);		
		}

		/// <summary>
		/// Lấy góc quay ban đầu của đối tượng.
		/// </summary>
		protected override void begin () {
			// The start angle is read when the action begins, not at construction, so it reflects
			// rotation applied before this action runs.
			startRotation = actor.gameObject.transform.localEulerAngles.z;
		}
		protected override void end () {}

		/// <summary>
		/// Quay một đối tượng theo góc cho trước.
		/// 
		/// </summary>
		/// <param name="percent"> percent trục thời gian đã được interpolated </param>
		protected override void UpdateAction (float percent) {
			// X and Y Euler angles are kept and only Z is interpolated. Angles are not wrapped:
			// 350 to 10 turns back 340 degrees.
			actor.gameObject.transform.localRotation = Quaternion.Euler (actor.gameObject.transform.localEulerAngles.x, actor.gameObject.transform.localEulerAngles.y,
				startRotation + (endRotation - startRotation) * percent);
		}

	}

}
