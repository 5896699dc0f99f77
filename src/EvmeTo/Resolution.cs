/*
 * Sets the screen to the width and height fields in fullscreen during Awake.
 */
using UnityEngine;

namespace EvmeTo {
	public class Resolution : MonoBehaviour {

		public int width = 800;
		public int height = 480;

		private void Awake () {
			Screen.SetResolution (width, height, true);
		}
	}
}
