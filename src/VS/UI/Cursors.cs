/*
 * Builds three tinted copies of one cursor texture and returns one of them according to how two
 * factions relate.
 */
using UnityEngine;
using System;
using VS.Factions;

namespace VS.UI
{
    [System.Serializable]
    public class Cursors
    {
        public Cursors(Texture2D cursor)
        {
            // Each tint inverts the colour and keeps alpha. Neutral scales all channels by 0.88,
            // enemy keeps only red and friendly keeps only green. A black pixel becomes (0.88,
            // 0.88, 0.88), (0.99, 0, 0) and (0, 0.99, 0); a white pixel becomes black in all
            // three. GetPixels needs the source texture to be readable.
            Color[] pix = cursor.GetPixels();
            // One buffer is reused for all three tints; each texture takes it through SetPixels
            // before the buffer is overwritten.
            Color[] tinted = new Color[pix.Length];
            for(int i = 0; i < pix.Length; i++)
            {
                tinted[i] = new Color((1 - pix[i].r) * 0.88f, (1 - pix[i].g) * 0.88f, (1 - pix[i].b) * 0.88f, pix[i].a);
            }
            neutral = new Texture2D(cursor.width, cursor.height, cursor.format, cursor.mipmapCount > 0);
            neutral.SetPixels(tinted);
            neutral.Apply();
            for (int i = 0; i < pix.Length; i++)
            {
                tinted[i] = new Color((1 - pix[i].r) * 0.99f, (1 - pix[i].g) * 0, (1 - pix[i].b) * 0, pix[i].a);
            }
            enemy = new Texture2D(cursor.width, cursor.height, cursor.format, cursor.mipmapCount > 0);
            enemy.SetPixels(tinted);
            enemy.Apply();
            for (int i = 0; i < pix.Length; i++)
            {
                tinted[i] = new Color((1 - pix[i].r) * 0, (1 - pix[i].g) * 0.99f, (1 - pix[i].b) * 0, pix[i].a);
            }
            friendly = new Texture2D(cursor.width, cursor.height, cursor.format, cursor.mipmapCount > 0);
            friendly.SetPixels(tinted);
            friendly.Apply();
        }

        public Texture2D GetFactioned(Faction faction1, Faction faction2)
        {
            // Friendship is checked first, and a pair matching no relation falls back to neutral.
            if (faction1.isFriendlyTowards(faction2))
                return friendly;
            if (faction1.isNeutralTowards(faction2))
                return neutral;
            if (faction1.isHostileTowards(faction2))
                return enemy;
            return neutral;
        }

        public Texture2D neutral;
        public Texture2D friendly;
        public Texture2D enemy;
        public Texture2D normal;
    }
}
