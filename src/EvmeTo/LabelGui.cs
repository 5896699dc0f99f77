/*
 * Unity component that keeps label settings in fields and renders them through a BitmapFontGui on
 * Build; the setters only store values, so changes show up only after the next Build call.
 */
using UnityEngine;
namespace EvmeTo
{
	public class LabelGui : MonoBehaviour
	{
		public string text = string.Empty;
		private int layer = -1;
		public Color color = new Color (1, 1, 1, 1);
		public Vector2 scale = new Vector2(1,1);
		private BitmapFontGui bitmapFont;
		public Texture2D textureFont;
		public TextAsset textAsset;
		public float kerning;
		public TextAlignment alignment;

		public string SortingLayer { get; set;}
		public int OrderInLayer { get; set;}

		void build ()
		{
			bitmapFont.setParams (text, kerning);
			bitmapFont.setColor (color);
			bitmapFont.setScale (scale.x, scale.y);
			bitmapFont.setAlignment (alignment);
			bitmapFont.setKerning (kerning);
			bitmapFont.build ();
		}

		/// <summary>
		/// The first call builds a font from textureFont and textAsset and binds a second instance
		/// to this GameObject; later calls reuse it and just reapply the settings.
		/// </summary>
		public void Build ()
		{
			if (bitmapFont != null) {
				build ();
				return;
			}
			BitmapFontGui bitmap = new BitmapFontGui (textureFont, textAsset);
			bitmapFont = new BitmapFontGui (bitmap, gameObject);
			build ();
		}

		public void setText (string text)
		{
			this.text = text;
		}

		public void setLayer (int layer)
		{
			this.layer = layer;
		}

		public void setScale (float scaleX, float scaleY)
		{
			scale = new Vector2 (scaleX, scaleY);
		}

		public void setColor (Color color)
		{
			this.color = color;
		}
		
		public void setAlignment (TextAlignment alignment)
		{
			this.alignment = alignment;
		}

	}
}
