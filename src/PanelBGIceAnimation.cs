/*
 * Fades a RawImage's alpha along a cosine wave between min and min plus a random span. When the
 * alpha reaches its low point, it can move the element to a random spot within its own size and
 * pick a new span, and it can also scale the element with the alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelBGIceAnimation : MonoBehaviour
{
    float startTime;

    RawImage img;

    Color initialColor;

    public float min = 0;
    public float max = 60 / 255f;

    public bool randomPosition = true;

    float randomA;

    public float animTimeScale = 1;

    public bool scaleByAlpha;

    // Use this for initialization
    void Start()
    {
        // Adding up to one second of offset keeps copies started on the same frame out of step.
        startTime = Time.time + Random.value;
        img = GetComponent<RawImage>();

        if (img != null)
            initialColor = img.color;

        randomA = Random.Range(0, max - min);
    }

    // Update is called once per frame
    void Update()
    {
        // The cosine is mapped to 0..1 and then scaled: with randomA 0.1 and min 0, a runs from 0
        // to 0.1.
        float a = ((Mathf.Cos((Time.time - startTime) * animTimeScale) + 1) / 2) * randomA + min;

        //position
        if (a <= min + 0.002f)
        {
            if (randomPosition)
            {
                randomA = Mathf.Lerp(randomA, Random.Range(0, max - min), Time.deltaTime * 20);
                if (img != null)
                    (transform as RectTransform).anchoredPosition = new Vector2(Random.Range(-img.rectTransform.sizeDelta.x * 0.5f, img.rectTransform.sizeDelta.x * 0.5f), Random.Range(-img.rectTransform.sizeDelta.y * 0.5f, img.rectTransform.sizeDelta.y * 0.5f));
            }
        }

        if (img != null)
            img.color = new Color(initialColor.r, initialColor.g, initialColor.b, a);

        //scaling
        if (scaleByAlpha)
        {
            // Scale stays between 0.9 and 1 while a stays within 0..max.
            transform.localScale = Vector3.one * (a / max) * 0.1f + Vector3.one * 0.9f;
        }
    }
}
