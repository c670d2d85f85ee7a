/*
 * Prefills the name field with the operating system user name; Submit starts the game through the
 * title screen menu.
 */
using UnityEngine;
using UnityEngine.UI;


namespace VS.UI
{
	public class NewGameMenu : MonoBehaviour 
	{
		public InputField playerName;

		void Start ()
		{
			playerName.text = System.Environment.UserName;
		}

		public void Submit()
		{
			TitleScreenMenu.inst.StartGame();
		}

		void Update ()
		{
		
		}
	}
}
