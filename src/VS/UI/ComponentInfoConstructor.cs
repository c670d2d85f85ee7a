/*
 * Builds text blocks under a target RectTransform. Text is a coroutine that adds an element below
 * the existing children and types its content one character per step, showing a trailing "|"
 * cursor and an optional sound. PositionElement stacks each new element under the lowest child
 * found by GetMaxChildY. This class is not a MonoBehaviour, so the caller must run Text through
 * StartCoroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace VS.UI
{
    public class ComponentInfoConstructor
    {
        public RectTransform target;
        public GUISkin skin;

        public AudioClip audioOnWrite;

        public ComponentInfoConstructor(RectTransform target, GUISkin skin)
        {
            this.target = target;
            this.skin = skin;
        }

        public IEnumerator Text(string content, string objectName = "Text", TextAnchor align = TextAnchor.UpperLeft, float readSpeed = 1)
        {
            GameObject go = new GameObject(objectName);
            Text text = go.AddComponent<Text>();

            text.font = skin.textArea.font;
            text.fontSize = skin.textArea.fontSize;
            // Starting with only the cursor makes the first index content[0], from length 1 minus
            // 1.
            text.text = "|";
            text.alignment = align;

            // Sized for the one-character cursor, so one line's height is reserved regardless of
            // the content's length.
            PositionElement(text.rectTransform, new Vector2(text.preferredWidth, text.preferredHeight));

            while (true)
            {
                // Stops if the element was destroyed during typing.
                if (text == null)
                {
                    break;
                }

                // Drops the cursor and appends the next character; after n characters the text
                // plus cursor has length n+1, so the index lands on content[n].
                text.text = text.text.Replace("|", string.Empty) + content[text.text.Length - 1];

                if (audioOnWrite != null)
                {
                    Player.local.audioSource2D.pitch = Random.Range(0, 10) * 0.01f + 0.95f;
                    Player.local.audioSource2D.PlayOneShot(audioOnWrite, Random.Range(0.3f, 0.34f));
                }

                if (text.text.Length != content.Length)
                {
                    text.text += "|";
                }
                else
                {
                    break;
                }

                // readSpeed scales the delay: 1 gives 5 ms per character, and larger values type
                // slower.
                yield return new WaitForSeconds(0.005f * readSpeed);
            }

            if (audioOnWrite != null)
            {
                Player.local.audioSource2D.pitch = 1;
            }

            yield return null;
        }

        public void PositionElement(RectTransform t, Vector2 preferredSize)
        {
            t.anchorMin = Vector2.up;
            t.anchorMax = Vector2.one;
            t.pivot = new Vector2(.5f, 1);

            // Stretched across the target's width and placed 24 right and 4 below the lowest
            // child; the sizeDelta x of 0 keeps the width equal to the target's.
            t.anchoredPosition = (Vector2.right + Vector2.down) * 4 + Vector2.right * 20 + Vector2.down * GetMaxChildY(target);
            t.sizeDelta = Vector2.up * preferredSize.y;

            t.SetParent(target, false);
        }

        /// <summary>
        /// Depth of the lowest child measured down from the top: a child at y -30 with height 20
        /// reaches 50. With no children it returns 0.
        /// </summary>
        public float GetMaxChildY(RectTransform t)
        {
            float maxY = 0;
            for (int i = 0; i < t.childCount; i++)
            {
                var child = t.GetChild(i) as RectTransform;

                var maxChildY = -child.anchoredPosition.y + child.sizeDelta.y;

                if (maxY < maxChildY)
                {
                    maxY = maxChildY;
                }
            }
            return maxY;
        }
    }
}
