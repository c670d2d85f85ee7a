/*
 * Kill feed: AddMessage spawns a message under the static instance, sets the victim and killer
 * texts, and destroys the message after 10 seconds.
 */
using UnityEngine;
using VS.Utility;
using UnityEngine.UI;

namespace VS.UI
{
	public class KillUI : MonoBehaviour 
	{
		public static KillUI local;

		public GameObject messagePrefab;

		void Start ()
		{
			local = this;
		}

		public static void AddMessage(string killer, string victim)
		{
			GameObject newMsg = Instantiate(local.messagePrefab);
			RectTransform t = newMsg.transform as RectTransform;
			// The message is offset down by 40 units per existing entry, computed before parenting
			// so it does not count itself; two existing entries put it 80 lower.
			t.anchoredPosition += Vector2.down * 40 * local.transform.childCount;
			t.SetParent(local.transform, false);

			t.GetComponent<Text>().text = victim;
			t.GetChild(0).GetChild(0).GetComponent<Text>().text = killer;
			Destroy(t.gameObject, 10f);
		}
	}
}
