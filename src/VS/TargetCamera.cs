/*
 * A camera that stands 2 units in front of a target, on the line toward the player's ship, and
 * faces it. Its render texture is drawn as an 80-pixel square placed from the parent rect.
 */
using UnityEngine;

namespace VS
{
	public class TargetCamera : MonoBehaviour
	{

		public static TargetCamera inst;

		public Material mat;

		Camera cam;
		Rect r;

		void Start()
		{
			inst = this;

			cam = GetComponent<Camera>();
			RectTransform background = transform.parent as RectTransform;
			float size = 80;
			// GUI coordinates run top-down, so the parent's y is flipped with Screen.height, and
			// the square starts at the parent's left edge.
			r = new Rect( background.position.x - background.sizeDelta.x * 0.5f, Screen.height - background.position.y - size, size, size );
		}

		void Update()
		{
			if ( Ships.PlayerShipUI.local.targets.Count > 0 )
			{
				// With several targets each pass overwrites the pose, so the last target in the
				// list is the one shown.
				foreach ( Ships.PlayerShipUI.Target t in Ships.PlayerShipUI.local.targets )
				{
					transform.position = t.t.position - ( t.t.position - Player.local.ship.transform.position ).normalized * 2;
					transform.LookAt( t.t.position );
				}
			}
		}

		void FixedUpdate()
		{
			mat.mainTexture = cam.targetTexture;
		}

		void OnGUI()
		{
			Graphics.DrawTexture( r, cam.targetTexture, mat );
		}
	}
}
