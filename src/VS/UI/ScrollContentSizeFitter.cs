/*
 * Each frame sets this rect's height to the lowest child bottom, taken as minus the anchored y
 * plus the child height, so scroll content grows to fit. A child at y -120 with height 40 gives
 * 160, and with no children the height becomes 0.
 */
using UnityEngine;

namespace VS.UI
{
	public class ScrollContentSizeFitter : MonoBehaviour
	{
		RectTransform t;

		void Start()
		{
			t = transform as RectTransform;
		}

		void Update()
		{
			float limit = 0;
			for (int i=0; i < t.childCount; i++)
			{
				RectTransform child = t.GetChild(i) as RectTransform;
				float bottom = -child.anchoredPosition.y+child.sizeDelta.y;
				if (limit < bottom) limit = bottom;
			}
			t.sizeDelta = new Vector2(t.sizeDelta.x, limit);
		}
	}
}
