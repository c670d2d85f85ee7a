/*
 * Holds window cursors whose textures get colour-tinted copies at runtime, and sets the system
 * cursor from either the plain texture or one of those copies.
 */
using UnityEngine;
using System;

namespace VS.UI.Windows {
    [Serializable]
    public class VSWindowCursors {

        [Serializable]
        public struct CursorData {
            public Texture2D texture;
            /// <summary>
            /// Unity doesn't serialize this private field, so it stays empty until CreateColors
            /// runs.
            /// </summary>
            Texture2D[] processed;
            public Color[] colors;
            public Vector2 hotspot;

            /// <summary>
            /// Creates one tinted copy of the texture per entry in colors by multiplying each
            /// pixel, alpha included. The source texture must be readable.
            /// </summary>
            public void CreateColors() {
                // CursorData is a struct, so this must be called on the stored field itself; a
                // call on a copy fills only that copy.
                processed = new Texture2D[colors.Length];
                for(int i = 0; i < processed.Length; i++) 
                {
                    Color[] originalPixels = texture.GetPixels();
                    Color[] newPixels = new Color[originalPixels.Length];
                    for(int j = 0; j < originalPixels.Length; j++) {
                        // Tinting is component-wise: a colour of (1, 0, 0, 1) keeps only the red
                        // channel at full alpha.
                        newPixels[j] = originalPixels[j] * colors[i];
                    }
                    processed[i] = new Texture2D(texture.width, texture.height, texture.format, texture.mipmapCount > 0);
                    processed[i].SetPixels(newPixels);
                    processed[i].Apply();
                }
            }

            public Texture2D GetProcessed(int colorID) {
                return processed[colorID];
            }
        }

        public CursorData _default;

        public void ApplyCursor(CursorData cursor, int colorID = -1) {
            // colorID -1 uses the untinted texture; any other value indexes the tinted copies that
            // CreateColors must have made.
            if(colorID == -1) {
                Cursor.SetCursor(cursor.texture, cursor.hotspot, CursorMode.Auto);
            } else {
                Cursor.SetCursor(cursor.GetProcessed(colorID), cursor.hotspot, CursorMode.Auto);
            }
        }
    }
}
