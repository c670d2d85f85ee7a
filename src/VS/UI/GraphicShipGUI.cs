/*
 * Drives a ship status panel. Each frame it fades its CanvasGroup toward visible while a ship is
 * assigned and toward hidden while none is, fills the hull, shield and power images from
 * current-to-maximum ratios, and writes rounded values into the texts. SetShip stores the ship and
 * puts its icon on the hull images. The shield reference is assigned separately and may stay null.
 * OnTakeDamage enlarges a text's scale, and Update then eases it back, so each hit shows as a
 * short pulse.
 */
using UnityEngine;
using VS.Shields;
using UnityEngine.UI;
using VS.Ships;

namespace VS.UI
{
	public class GraphicShipGUI : MonoBehaviour 
	{
		public ShipBehaviour ship;

		public Image fullHPImage;
		public Image emptyHPImage;

		public Image maskImage;

		public Image shieldImage;
		public Image maskedShieldImage;
		public Image powerImage;

		public Text hpText;
		public Text shieldText;
		public Text powerText;

		CanvasGroup cg;

		public ShieldBehaviour shield;

		/// <summary>
		/// Set in Start, so it refers to whichever instance started last.
		/// </summary>
		public static GraphicShipGUI local;

		void Start()
		{
			// Adding a CanvasGroup when none exists keeps cg non-null for the fades in Update.
			cg = GetComponent<CanvasGroup>();
			if (cg == null)
			{
				cg = gameObject.AddComponent<CanvasGroup>();
			}
			local = this;
		}

		public void SetShip(ShipBehaviour ship)
		{
			this.ship = ship;
			// The same sprite goes on all three hull layers, so the filled image lines up exactly
			// with the empty one beneath it.
			Sprite spr = ship.ship.icon;
			maskImage.sprite = spr;
			emptyHPImage.sprite = spr;
			fullHPImage.sprite = spr;

		}

		public void OnTakeDamage(bool shieldDamage, float amount)
		{
			if (shieldDamage)
			{
				// Growth is the hit relative to the current shield, times 6. For example, 10
				// damage against 50 shield adds 1.2 on each axis, and Update then lerps the scale
				// back toward 0.8 or 1.
				shieldText.transform.localScale += Vector3.one * amount / shield.currAmount * 6f;
			}
			else
			{
				// Hull hits are measured against maximum hull, times 3. For example, 20 damage on
				// a 200 maximum adds 0.3.
				hpText.transform.localScale  += Vector3.one * amount / ship.GetMaxHull() * 3f;
			}
		}

		void Update()
		{
			if (ship == null)
			{
				// A lerp factor of deltaTime*4 gives an exponential fade: at 60 fps each frame
				// removes about 6.7% of the remaining alpha.
				cg.alpha = Mathf.Lerp(cg.alpha, 0f, Time.deltaTime * 4f);
				// Once the panel is nearly invisible, the sprites are cleared. The null checks
				// skip images that are unassigned or destroyed.
				if (cg.alpha < 0.01f)
				{
					if (fullHPImage != null)
						fullHPImage.sprite = null;
					if (emptyHPImage != null)
						emptyHPImage.sprite = null;
					if (maskImage != null)
						maskImage.sprite = null;
				}
				return;
			}
			else
			{
				cg.alpha = Mathf.Lerp(cg.alpha, 1f, Time.deltaTime * 4f);
			}

			// Hull fraction, e.g. 150 of 200 gives a fill of 0.75.
			fullHPImage.fillAmount = ship.GetHull() / ship.GetMaxHull();

			// Stays 0 without a shield, so the emphasis below treats a missing shield like an
			// empty one.
			float sAmount = 0f;

			if (shield != null)
			{
				sAmount = shield.currAmount / shield.shield.amount;
				// Opacity runs from 0.25 for an empty shield to 0.75 for a full one.
				shieldImage.color = new Color(shieldImage.color.r, shieldImage.color.g, shieldImage.color.b, 0.25f + sAmount * 0.5f);
				// While the shield is down, the fill shows repair progress as 1 minus remaining
				// timeout over full timeout, e.g. 3 of 5 s left gives 0.4. While the shield is up,
				// the fill keeps easing until it reaches 1, then stops changing.
				if (sAmount <= 0f)
				{
					shieldImage.fillAmount = Mathf.Lerp(shieldImage.fillAmount, 1f - shield.repairTimeout / shield.shield.repairTimeout, Time.deltaTime * 4f);
				}
				else if (shieldImage.fillAmount < 1f)
				{
					shieldImage.fillAmount = Mathf.Lerp(shieldImage.fillAmount, 1f - shield.repairTimeout / shield.shield.repairTimeout, Time.deltaTime * 4f);
				}


			}
			else
			{
				shieldImage.color = new Color(shieldImage.color.r, shieldImage.color.g, shieldImage.color.b, 0f);
			}

			powerImage.fillAmount = ship.currPower / ship.powerCore.amount;

			// Whichever pool is currently absorbing damage gets full size and full opacity; the
			// other gets 0.8 scale and half alpha.
			shieldText.transform.localScale = Vector3.Lerp(shieldText.transform.localScale, Vector3.one * (sAmount <= 0f ? 0.8f : 1f), Time.deltaTime * 8f);
			hpText.transform.localScale = Vector3.Lerp(hpText.transform.localScale, Vector3.one * (sAmount <= 0f ? 1f : 0.8f), Time.deltaTime * 8f);

			shieldText.color = new Color(shieldText.color.r, shieldText.color.g, shieldText.color.b, sAmount <= 0 ? 0.5f : 1f);
			hpText.color = new Color(hpText.color.r, hpText.color.g, hpText.color.b, sAmount <= 0 ? 1f : 0.5f);

			// The "0." format rounds to a whole number with no decimals.
			shieldText.text = string.Format("{0:0.}", shield != null ? shield.currAmount : 0f);
			hpText.text = string.Format("{0:0.}", ship.GetHull());

			powerText.text = string.Format("{0:0.}", ship.currPower);

		}
	}
}
