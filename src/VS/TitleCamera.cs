/*
 * Animates the title-screen camera: its field of view pulses with the current music sample and it
 * tilts slightly toward the mouse. FadeOutMusic sets a flag, and Update then lowers the volume
 * each frame.
 */
using UnityEngine;

namespace VS
{
    public class TitleCamera : MonoBehaviour
    {
        Vector3 startAngles;
        UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration vca;
        AudioSource src;
        float[] audiodata;
        AudioClip lastclip;
        Camera cam;

        bool fadeoutmusic;
        public static TitleCamera inst;

        void Start()
        {
            startAngles = transform.eulerAngles;
            vca = GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>();
            src = GetComponent<AudioSource>();
            cam = GetComponent<Camera>();

            inst = this;
        }

        public void FadeOutMusic()
        {
            fadeoutmusic = true;
        }

        void Update()
        {
            if (fadeoutmusic)
            {
                // Lowers volume by 0.25 per second, so full volume fades out in four seconds.
                src.volume -= Time.deltaTime / 4f;
            }

            if (src.clip != null)
            {
                if (lastclip != src.clip)
                {
                    lastclip = src.clip;
                    // Samples are read once per new clip; channels are interleaved, so the current
                    // frame starts at timeSamples * channels.
                    audiodata = new float[src.clip.samples * src.clip.channels];
                    src.clip.GetData(audiodata, 0);
                }

                // Amplitude clamped to 0.1..1, times 5, squared and added to 60 gives a field of
                // view target from 60.25 to 85.
                cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, 60f + Mathf.Pow(Mathf.Clamp(Mathf.Abs(audiodata[src.timeSamples * src.clip.channels]), 0.1f, 1f) * 5f, 2f), Time.deltaTime * 4f);
            }

            // The mouse offset from screen centre is scaled to -1..1 on each axis, then to up to 4
            // degrees of pitch and yaw around the start angles.
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(startAngles + new Vector3((Input.mousePosition.y - Screen.height / 2f) / (Screen.height / 2f), -(Input.mousePosition.x - Screen.width / 2f) / (Screen.width / 2f), 0f) * 4f), Time.deltaTime * 4f);
        }
    }
}
