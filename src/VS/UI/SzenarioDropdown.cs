/*
 * Fills the dropdown with the scenario names from TitleScreenMenu in list order, so an option
 * index equals its list index. Picking an option sets Engine.szenario.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

namespace VS.UI
{
	public class SzenarioDropdown : MonoBehaviour
	{
		public Dropdown dropDown;

		void Start()
		{
			List<string> names = new List<string>();
			for (int i=0; i<TitleScreenMenu.inst.szenarios.Count; i++)
			{
				names.Add( TitleScreenMenu.inst.szenarios[i].name );
			}
			dropDown.onValueChanged.AddListener( ChangeSzenario );
			dropDown.AddOptions( names );

			// The first scenario is chosen at start, matching the dropdown's default index 0; an
			// empty list throws here.
			Engine.szenario = TitleScreenMenu.inst.szenarios[0];
		}

		void ChangeSzenario(int index)
		{
			Engine.szenario = TitleScreenMenu.inst.szenarios[index];
		}
	}
}
