/*
 * Fades a CanvasGroup to transparent after initialDelay, starting on Start; FadeIn runs the same
 * ramp upward. Each call starts a new coroutine without stopping earlier ones, so fades running
 * together all change alpha each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VS.UI
{
    [RequireComponent(typeof(CanvasGroup))]
    public class CanvasGroupFadeout : MonoBehaviour
    {
        CanvasGroup cg;
        
        public float initialDelay;
        public float fadeoutTime;

        void Start()
        {
            cg = GetComponent<CanvasGroup>();
            FadeOut();
        }

        IEnumerator FadeOutCoroutine()
        {
            yield return new WaitForSeconds(initialDelay);

            while (cg.alpha > 0)
            {
                // With fadeoutTime 2, alpha drops by half per second, so 1 to 0 takes 2 s; the
                // last step can leave it slightly below 0.
                cg.alpha -= Time.deltaTime / fadeoutTime;
                yield return new WaitForEndOfFrame();
            }
        }

        IEnumerator FadeInCoroutine()
        {
            yield return new WaitForSeconds(initialDelay);

            while (cg.alpha < 1)
            {
                cg.alpha += Time.deltaTime / fadeoutTime;
                yield return new WaitForEndOfFrame();
            }
        }

        public void FadeOut()
        {
            StartCoroutine(FadeOutCoroutine());
        }

        public void FadeIn()
        {
            StartCoroutine(FadeInCoroutine());
        }
    }
}
