/*
 * Attaches a Player to a GameObject through a component, so code holding only the object can find
 * its player. GetFor returns null when the object has no such component.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace VS
{
	public class PlayerReference : MonoBehaviour
	{
		public Player player;

		public static PlayerReference AddTo(GameObject target, Player player)
		{ 
			PlayerReference playerReference = target.AddComponent<PlayerReference>();
			playerReference.player = player;

			return playerReference;
		}
		
		public static Player GetFor(GameObject target)
		{ 
			PlayerReference playerReference = target.GetComponent<PlayerReference>();

			if (playerReference == null)
			{
				return null;
			}

			return playerReference.player;
		}
	}
}
