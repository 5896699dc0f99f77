/*
 * A clickable sprite button. On mouse press it greys the SpriteRenderer and plays a click sound,
 * and on release it restores white and passes its buttonIndex to the single registered listener.
 */
using UnityEngine;

namespace EvmeTo {
	public class PKButton : MonoBehaviour {
		private IPKButtonListener pkButtonListener;


		public int buttonIndex { get; set; }

		public interface IPKButtonListener {
			void PKButton_Clicked (int buttonIndex);
		}

		/// <summary>
		/// Replaces any earlier listener, since only one is kept.
		/// </summary>
		public void addPKButtonListener (IPKButtonListener pkButtonListener) {
			this.pkButtonListener = pkButtonListener;
		}

		void OnMouseDown () {
			if (gameObject.GetComponent<SpriteRenderer> () != null) {
				gameObject.GetComponent<SpriteRenderer> ().color = new Color (0.5f, 0.5f, 0.5f, 1f);
			}
			SoundManager.PlaySound ("click");
		}
		void OnMouseUp () {
			if (gameObject.GetComponent<SpriteRenderer> () != null) {
				gameObject.GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, 1f);
			}
			if (pkButtonListener != null) {
				pkButtonListener.PKButton_Clicked (buttonIndex);
			}
		}
	}

}
