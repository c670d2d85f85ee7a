/*
 * Builds a shop list with one button per entry in ships, lets the player select a ship, pay for
 * it, then launch or inspect it, and animates the shown money toward the real balance. Start lays
 * out the options and sets the buttons, and each option's click goes through SelectShip, which
 * refreshes them. Buy takes the money at once but assigns shipData only after
 * WaitForMoneyAnimation sees shownMoney catch up, and Update is what moves it. Update also colours
 * each price by comparing shownMoney with the prices array that AddOptions fills.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using VS.Ships;
using VS.UI;
using VS.UI.Windows;
using UnityEngine.UI;

namespace VS.Ships
{

	public class ShipSelectionDialog : VSWindowTab
	{
		public static ShipSelectionDialog inst;
		public GameObject shipSelectionButtonPrefab;
		public RectTransform content;
		public Ship[] ships;
		public Button buyButton, launchButton, infoButton, myShipButton;
		public Text moneyText;

		private float[] prices;
		private Ship selected;

		public RawImage birthday;
		public Text moneyIngameText;

		void Start()
		{
			Initialize();
			AddOptions();
			UpdateButtonAvailability();
			inst = this;
		}

		void UpdateButtonAvailability()
		{
			// Buy is judged against the real money, not the animated shownMoney, so it enables as
			// soon as a purchase is affordable.
			buyButton.interactable = selected != null ? selected.PriceTotal <= Player.local.money : false;
			infoButton.interactable = selected != null;
			// Launch and my-ship need shipData, which Buy assigns only after the counter has
			// finished.
			launchButton.interactable = Player.local != null ? Player.local.shipData != null : false;
			myShipButton.interactable = Player.local != null ? Player.local.shipData != null : false;
		}

		void AddOptions()
		{
			prices = new float[ships.Length];
			for (int shipIndex=0; shipIndex<ships.Length; shipIndex++)
			{
				GameObject option = Instantiate( shipSelectionButtonPrefab );
				// This name is the key Update looks up each frame, so two ships with the same name
				// resolve to the same button.
				option.name = "option::"+ships[shipIndex].name;
				option.transform.FindChild( "Name" ).GetComponent<Text>().text = ships[shipIndex].name;
				RectTransform t = option.transform as RectTransform;
				t.SetParent( content, false );
				// Each option moves down by its own height times its index, so option 0 stays at
				// the top and, with a height of 40, option 2 sits 80 below it.
				t.Translate( Vector3.down * t.rect.height * shipIndex * 1 );

				int index = shipIndex;
				// index is a per-iteration copy, so each button's listener keeps its own index.
				option.transform.FindChild( "Shekels" ).GetChild( 0 ).GetComponent<Text>().text = string.Format( "{0:0.}", ships[index].PriceTotal );
				prices[index] = ships[index].PriceTotal;
				option.GetComponent<Button>().onClick.AddListener( () =>
				{
					SelectShip( ships[index] );
				} );
			}
		}

		/// <summary>
		/// Polls each frame until shownMoney equals money, which Update reaches exactly because it
		/// clamps to money. Then it waits another half second and one more frame before running the
		/// callback.
		/// </summary>
		IEnumerator WaitForMoneyAnimation( UnityEngine.Events.UnityAction callback )
		{
			while ( Player.local.money != Player.local.shownMoney )
			{
				yield return new WaitForEndOfFrame();
			}
			yield return new WaitForSeconds( 0.5f );
			yield return new WaitForEndOfFrame();

			callback.Invoke();
		}

		public void ToggleShow()
		{
			// The tab counts as hidden when it is transparent or ignores raycasts; otherwise it is
			// minimized.
			if ( cg.alpha == 0 || cg.blocksRaycasts == false )
			{
				Focus();
			}
			else
			{
				Minimize( true );
			}
		}

		void SelectShip(Ship ship)
		{
			selected = ship;
			Debug.Log( "Selected: " + selected.name );
			UpdateButtonAvailability();
		}

		public void Buy()
		{
			// A ship is bought only while none is spawned, as only then is its data assigned.
			if ( selected == null || Player.local.ship != null ) return;
			// The price is truncated when charged, so a total of 1499.6 costs 1499.
			Player.local.money -= (int)selected.PriceTotal;
			UpdateButtonAvailability();
			// The ship paid for, even if another is selected before the counter has finished.
			Ship bought = selected;
			StartCoroutine( WaitForMoneyAnimation( () =>
			{
				// If a ship was spawned during the wait, shipData is left unchanged.
				if ( Player.local.ship == null )
				{
					Player.local.shipData = bought;
					UpdateButtonAvailability();
				}
			} ) );
		}

		public void Launch()
		{
			Player.local.SpawnAs( Player.local.shipData );
			Minimize( true );
		}

		public void Info()
		{
			ShipInfoUI.inst.ShowShip( selected );
			ShipInfoUI.inst.Focus();
		}

		public void MyInfo()
		{
			if ( Player.local.shipBehaviour != null )
			{
				ShipInfoUI.inst.ShowShip( Player.local.shipBehaviour );
			}
			else
			{
				ShipInfoUI.inst.ShowShip( Player.local.shipData.shipPrefab.GetComponent<ShipBehaviour>() );
			}
			ShipInfoUI.inst.Focus();
		}

		void Update()
		{
			ProcessInput();

			if ( Player.local != null )
			{
				if ( Player.local.shownMoney != Player.local.money )
				{
					// Falling money drops at 25000 per second. Rising money climbs at 100000,
					// 10000, 1000 or 100 per second once the gap exceeds 10000, 1000, 100 or less,
					// and the clamp stops at money. A gap of 5000 at 60 fps rises about 167 a
					// frame.
					if ( Player.local.shownMoney > Player.local.money ) Player.local.shownMoney = Mathf.Clamp( Player.local.shownMoney - 25000 * Time.deltaTime, Player.local.money, float.MaxValue );
					else if ( Player.local.money - Player.local.shownMoney > 10000 ) Player.local.shownMoney = Mathf.Clamp( Player.local.shownMoney + 100000 * Time.deltaTime, float.MinValue, Player.local.money );
					else if ( Player.local.money - Player.local.shownMoney > 1000 ) Player.local.shownMoney = Mathf.Clamp( Player.local.shownMoney + 10000 * Time.deltaTime, float.MinValue, Player.local.money );
					else if ( Player.local.money - Player.local.shownMoney > 100 ) Player.local.shownMoney = Mathf.Clamp( Player.local.shownMoney + 1000 * Time.deltaTime, float.MinValue, Player.local.money );
					else Player.local.shownMoney = Mathf.Clamp( Player.local.shownMoney + 100 * Time.deltaTime, float.MinValue, Player.local.money );
				}
				moneyIngameText.text = string.Format( "{0:0.}", Player.local.shownMoney );

				// The list texts and price colours are refreshed only while the tab is fully
				// opaque.
				if ( cg.alpha >= 1 )
				{
					moneyText.text = string.Format( "{0:0.}", Player.local.shownMoney );
					for ( int i = 0; i < ships.Length; i++ )
					{
						Transform t = content.FindChild( "option::" + ships[i].name );
						// Colours follow the animated counter, so a just-bought ship's neighbours
						// turn red gradually.
						if ( Player.local.shownMoney < prices[i] )
						{
							t.FindChild( "Shekels" ).GetComponent<Text>().color = Color.red;
							t.FindChild( "Shekels" ).GetChild( 0 ).GetComponent<Text>().color = Color.red;
						}
						else
						{
							t.FindChild( "Shekels" ).GetComponent<Text>().color = Color.white;
							t.FindChild( "Shekels" ).GetChild( 0 ).GetComponent<Text>().color = Color.white;
						}
					}
				}
			}
		}
	}
}
