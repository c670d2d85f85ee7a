/*
 * Empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;
using UnityEngine.Networking;
using VS.Ships;

namespace VS.Controllers
{
    public class ShipController : MonoBehaviour
    {
    }
}
