/*
 * Passes physical collisions on to the linked HardProjectileBehaviour as a detonation, ignoring
 * those during its first 0.08 s of lifeTime.
 */
using UnityEngine;

namespace VS.Weapons
{
  public class HardProjectileCollision : MonoBehaviour
  {
    public HardProjectileBehaviour behaviour;

    private void Start()
    {

    }

    private void Update()
    {

    }

    private void OnCollisionEnter(Collision collision)
    {
      if (behaviour.lifeTime > 0.08f)
        behaviour.Detonate(collision.transform);
    }
  }
}
