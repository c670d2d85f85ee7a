/*
 * Makes three tinted sprites from one texture and returns one of them according to how two
 * factions relate. Each tint is written into its own copy of the texture, so the source pixels
 * stay unchanged.
 */
using UnityEngine;
using System;
using VS.Factions;

namespace VS.UI
{
    [System.Serializable]
    public class FactionedSprite
    {
        public FactionedSprite(Texture2D tex)
        {
            tex.mipMapBias = 100;
            tex.Apply();
            // s is used only to read the source pixels; every sprite uses a bottom-left pivot and
            // 100 pixels per unit.
            Sprite s = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero, 100);
            Color[] pix = s.texture.GetPixels();
            Color[] tinted = new Color[pix.Length];
            for (int i = 0; i < pix.Length; i++)
            {
                // Inverts each colour and keeps alpha: grey at 0.88 here, then red only for enemy
                // and green only for friendly.
                tinted[i] = new Color((1 - pix[i].r) * 0.88f, (1 - pix[i].g) * 0.88f, (1 - pix[i].b) * 0.88f, pix[i].a);
            }
            // Each tint goes into a fresh copy of the source.
            Texture2D t = Texture2D.Instantiate<Texture2D>(tex);
            t.SetPixels(tinted);
            t.Apply();
            neutral = Sprite.Create(t, new Rect(0, 0, s.texture.width, s.texture.height), Vector2.zero, 100);
            for (int i = 0; i < pix.Length; i++)
            {
                tinted[i] = new Color((1 - pix[i].r) * 0.99f, (1 - pix[i].g) * 0, (1 - pix[i].b) * 0, pix[i].a);
            }
            t = Texture2D.Instantiate<Texture2D>(tex);
            t.SetPixels(tinted);
            t.Apply();
            enemy = Sprite.Create(t, new Rect(0, 0, s.texture.width, s.texture.height), Vector2.zero, 100);
            for (int i = 0; i < pix.Length; i++)
            {
                tinted[i] = new Color((1 - pix[i].r) * 0, (1 - pix[i].g) * 0.99f, (1 - pix[i].b) * 0, pix[i].a);
            }
            t = Texture2D.Instantiate<Texture2D>(tex);
            t.SetPixels(tinted);
            t.Apply();
            friendly = Sprite.Create(t, new Rect(0, 0, s.texture.width, s.texture.height), Vector2.zero, 100);
        }

        public Sprite GetFactioned(Faction faction1, Faction faction2)
        {
            // A missing faction gives the neutral sprite; otherwise friendship is checked first,
            // and a pair matching no relation also falls back to neutral.
            if (faction1 == null || faction2 == null)
                return neutral;

            if (faction1.isFriendlyTowards(faction2))
                return friendly;
            if (faction1.isNeutralTowards(faction2))
                return neutral;
            if (faction1.isHostileTowards(faction2))
                return enemy;
            return neutral;
        }

        public Sprite neutral;
        public Sprite friendly;
        public Sprite enemy;
        public Sprite normal;
    }
}
