/*
 * Spins this object about its Z axis, easing toward speed while the target button is hovered and
 * interactable, and easing back down otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class RotateZOnHover : MonoBehaviour
{
  public float speed = 1;
  public GameObject target;
  private float currSpeed;
  private Button b;

  private void Start()
  {
    b = target.GetComponent<Button>();
    // Starts at a random angle between 0 and 360 degrees.
    transform.Rotate(Vector3.forward, Random.Range(0f, 360f));
  }

  private void FixedUpdate()
  {
    if (b != null && b.interactable)
    {
      // The Lerp factors 4 and 1 make it spin up four times faster than it winds down.
      if (CustomInputModule.GetPointerEventData(-1).hovered.Contains(target))
        currSpeed = Mathf.Lerp(currSpeed, speed, Time.deltaTime * 4);
      else
        currSpeed = Mathf.Lerp(currSpeed, 0, Time.deltaTime * 1);
      transform.Rotate(Vector3.forward, currSpeed * Time.deltaTime);
    }
  }
}
