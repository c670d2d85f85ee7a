/*
 * A progress bar that persists across scene loads and also runs in edit mode. The percentage text
 * eases toward progress, while the bar width and tiling follow progress at once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VS.UI
{
	[ExecuteInEditMode]
	public class TiledProgressBar : MonoBehaviour
	{
		public RawImage targetImage;
		public RawImage parentImage;
		public static TiledProgressBar inst;
		public float segments;
		public float progress;
		public float visibleProgress;
		public CanvasGroup cg;
		public Text text;

		void Start()
		{
			inst = this;
			DontDestroyOnLoad( gameObject );
		}

		void Update()
		{
			// The text closes the gap at deltaTime times 3 per frame, so it lags behind the bar.
			visibleProgress = Mathf.Lerp( visibleProgress, progress, Time.deltaTime * 3);
			text.text = string.Format( "{0:0.}%", visibleProgress * 100 );
			// The UV width grows with progress, so the tile texture repeats in proportion. With 20
			// segments and progress 0.5, 10 tiles fill the half-width bar.
			targetImage.uvRect = new Rect( targetImage.uvRect.x, targetImage.uvRect.y, progress * segments, targetImage.uvRect.height );
			targetImage.rectTransform.anchorMax = new Vector2( progress, 1 );
		}
	}
}
