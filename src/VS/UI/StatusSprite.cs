/*
 * Builds a normal sprite from one texture, plus tinted copies for health, shields and friendly.
 * Each copy inverts the colour channels, keeps alpha, and scales the kept channels by 0.99 while
 * zeroing the rest: red for health, green and blue for shields, green for friendly. heat and
 * energy are not set here. GetPixels needs the texture to be readable.
 */
using UnityEngine;

namespace VS.UI
{
	[System.Serializable]
	public class StatusSprite
	{
		public Sprite normal;
		public Sprite health;
		public Sprite friendly;

		public Texture2D healthTex;
		public Sprite shields;
		public Sprite heat;
		public Sprite energy;

		public StatusSprite ( Texture2D tex )
		{
			Color[] pix = tex.GetPixels();
			Color[] dest = new Color[pix.Length];

			// The pivot is the bottom-left corner, at 100 pixels per unit.
			Sprite spr = Sprite.Create( tex, new Rect( 0, 0, tex.width, tex.height ), Vector2.zero, 100 );
			normal = spr;
			for ( int i = 0; i < pix.Length; i++ )
			{
				// A pixel (0.2, 0.5, 0.8, 1) becomes (0.792, 0, 0, 1).
				dest[i] = new Color( ( 1 - pix[i].r ) * 0.99f, ( 1 - pix[i].g ) * 0, ( 1 - pix[i].b ) * 0, pix[i].a );
			}
			Texture2D cpy = Object.Instantiate( tex );
			cpy.SetPixels( dest );
			cpy.Apply();
			healthTex = cpy;
			health = Sprite.Create( cpy, new Rect( 0, 0, tex.width, tex.height ), Vector2.zero, 100 );
			// dest is reused for each tint; every entry is overwritten before SetPixels.
			for ( int i = 0; i < pix.Length; i++ )
			{
				dest[i] = new Color( ( 1 - pix[i].r ) * 0, ( 1 - pix[i].g ) * 0.99f, ( 1 - pix[i].b ) * 0.99f, pix[i].a );
			}
			cpy = Object.Instantiate( tex );
			cpy.SetPixels( dest );
			cpy.Apply();
			shields = Sprite.Create( cpy, new Rect( 0, 0, spr.texture.width, spr.texture.height ), Vector2.zero, 100 );
			for ( int i = 0; i < pix.Length; i++ )
			{
				dest[i] = new Color( ( 1 - pix[i].r ) * 0, ( 1 - pix[i].g ) * 0.99f, ( 1 - pix[i].b ) * 0, pix[i].a );
			}
			cpy = Object.Instantiate( tex );
			cpy.SetPixels( dest );
			cpy.Apply();
			friendly = Sprite.Create( cpy, new Rect( 0, 0, spr.texture.width, spr.texture.height ), Vector2.zero, 100 );
		}
	}
}
