namespace EvmeTo {
	/// <summary>
	/// Chuyển một đổi tượng đến một vị sổ mới qua đường thẳng.
	/// </summary>
	public class ActionMoveBy : RelativeTemporalAction {
		float x, y;
		// Hàm chỉ gọi khi khởi tạo action
		public ActionMoveBy (float x, float y, float duration) {
			this.SetMoveBy (x, y);
			this.SetDuration (duration);
		}
		public ActionMoveBy (float x, float y, float duration, Interpolation interpolation) {
			this.SetMoveBy (x, y);
			this.SetDuration (duration);
			this.SetInterpolation (interpolation);
		}

		public void SetMoveBy (float x, float y) {
			this.x = x;
			this.y = y;
		}

		/// <summary>
		/// Adds the offset scaled by percentDelta to the current position instead of setting it, so
		/// moves stacked on one object add up; percentDelta 0.25 adds x/4, y/4.
		/// </summary>
		protected override void updateRelative (float percentDelta) {
			actor.gameObject.transform.localPosition += new UnityEngine.Vector3 (x, y, 0) * percentDelta;
		}

	}
}
