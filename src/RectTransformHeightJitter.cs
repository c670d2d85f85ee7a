using UnityEngine;

/// <summary>
/// Randomises the height each frame within maxJitterDelta of the height it had at Start.
/// </summary>
public class RectTransformHeightJitter : MonoBehaviour {
    float startHeight;
    public float maxJitterDelta;
    RectTransform rt;
    // Use this for initialization
    void Start() {
        rt = transform as RectTransform;
        startHeight = rt.sizeDelta.y;
    }

    // Update is called once per frame
    void Update() {
        // Each offset is drawn from the start height, so the drift never accumulates.
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, startHeight + Random.Range(-maxJitterDelta, maxJitterDelta));
    }
}
