/*
 * Dims the Light on this object linearly from intensity 1 toward 0 over fadeTime seconds, counted
 * from Start.
 */
using UnityEngine;

public class ParticleLightFader : MonoBehaviour
{

  public float fadeTime = 3f;
  private Light light;
  float startTime;

  void Start()
  {
    light = GetComponent<Light>();
    startTime = Time.time;
  }


  void Update()
  {
    light.intensity = 1 - ((Time.time - startTime) / (fadeTime));
  }
}
