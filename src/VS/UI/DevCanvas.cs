/*
 * Shows a smoothed frame rate: each frame moves the shown value part of the way toward
 * 1/deltaTime, about 0.067 of the gap at 60 fps.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VS.UI
{
    public class DevCanvas : MonoBehaviour
    {
        float fps;
        float lastfps;
        public Text fpsText;

        void Start()
        {

        }

        void Update()
        {
            fps = Mathf.Lerp(fps, 1.0f / Time.deltaTime, Time.deltaTime * 4);
            fpsText.text = string.Format("{0:0.} fps", fps);
        }
    }
}
