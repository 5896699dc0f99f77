using System.Collections.Generic;
using UnityEngine;

namespace EvmeTo {
	/// <summary>
	/// A bitmap font read from a BMFont text description; a copy made for a GameObject draws text
	/// under it, one child sprite per character.
	/// </summary>
	public class BitmapFontGui {
		class Glyph {
			public int x, y, width, height, xoffset, yoffset, xadvance;
		}

		Texture2D texture;
		Dictionary<int, Glyph> glyphs = new Dictionary<int, Glyph> ();
		int lineHeight;
		GameObject parent;
		List<GameObject> children = new List<GameObject> ();
		string text = string.Empty;
		float kerning, scaleX = 1, scaleY = 1;
		Color color = Color.white;
		TextAlignment alignment;

		/// <summary>
		/// Reads the "common" line (lineHeight) and the "char" lines (id, x, y, width, height,
		/// xoffset, yoffset, xadvance) of the description.
		/// </summary>
		public BitmapFontGui (Texture2D texture, TextAsset description) {
			this.texture = texture;
			foreach (string line in description.text.Split ('\n')) {
				string[] tokens = line.Trim ().Split (new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
				if (tokens.Length == 0 || (tokens[0] != "char" && tokens[0] != "common")) continue;
				Dictionary<string, int> values = new Dictionary<string, int> ();
				for (int i = 1; i < tokens.Length; i++) {
					string[] pair = tokens[i].Split ('=');
					int value;
					if (pair.Length == 2 && int.TryParse (pair[1], out value)) {
						values[pair[0]] = value;
					}
				}
				if (tokens[0] == "common") {
					lineHeight = values["lineHeight"];
					continue;
				}
				Glyph glyph = new Glyph ();
				glyph.x = values["x"];
				glyph.y = values["y"];
				glyph.width = values["width"];
				glyph.height = values["height"];
				glyph.xoffset = values["xoffset"];
				glyph.yoffset = values["yoffset"];
				glyph.xadvance = values["xadvance"];
				glyphs[values["id"]] = glyph;
			}
		}

		/// <summary>
		/// Shares the font's texture and glyphs, drawing under parent.
		/// </summary>
		public BitmapFontGui (BitmapFontGui font, GameObject parent) {
			this.texture = font.texture;
			this.glyphs = font.glyphs;
			this.lineHeight = font.lineHeight;
			this.parent = parent;
		}

		public void setParams (string text, float kerning) {
			this.text = text;
			this.kerning = kerning;
		}

		public void setColor (Color color) {
			this.color = color;
		}

		public void setScale (float x, float y) {
			scaleX = x;
			scaleY = y;
		}

		public void setAlignment (TextAlignment alignment) {
			this.alignment = alignment;
		}

		public void setKerning (float kerning) {
			this.kerning = kerning;
		}

		/// <summary>
		/// Replaces the last glyphs with one child sprite per character, laid left to right by
		/// advance plus kerning, in pixels / 100 times scale, vertically centred on the line.
		/// Characters missing from the font are skipped; empty ones (space) only advance.
		/// </summary>
		public void build () {
			foreach (GameObject child in children) {
				Object.Destroy (child);
			}
			children.Clear ();

			float width = 0;
			foreach (char c in text) {
				Glyph glyph;
				if (glyphs.TryGetValue (c, out glyph)) {
					width += glyph.xadvance + kerning;
				}
			}
			if (width > 0) width -= kerning;
			float x = alignment == TextAlignment.Left ? 0 : alignment == TextAlignment.Center ? -width / 2 : -width;

			foreach (char c in text) {
				Glyph glyph;
				if (!glyphs.TryGetValue (c, out glyph)) continue;
				if (glyph.width > 0 && glyph.height > 0) {
					GameObject child = new GameObject (c.ToString ());
					child.transform.SetParent (parent.transform, false);
					child.transform.localPosition = new Vector3 ((x + glyph.xoffset) * scaleX / 100f, (lineHeight / 2f - glyph.yoffset) * scaleY / 100f, 0);
					child.transform.localScale = new Vector3 (scaleX, scaleY, 1);
					SpriteRenderer renderer = child.AddComponent<SpriteRenderer> ();
					Rect rect = new Rect (glyph.x, texture.height - glyph.y - glyph.height, glyph.width, glyph.height);
					renderer.sprite = Sprite.Create (texture, rect, new Vector2 (0, 1), 100);
					renderer.color = color;
					children.Add (child);
				}
				x += glyph.xadvance + kerning;
			}
		}
	}
}
