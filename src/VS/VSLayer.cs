/*
 * Caches layer indices, looked up by name once in the static constructor, which runs on first
 * access to any VSLayer member.
 */
using UnityEngine;

namespace VS{

	public class VSLayer{

		public static int Default;// - layer 0
		public static int TransparentFX; // - layer 1
		public static int IgnoreRaycast; // - layer 2
		public static int Unhittable; // - layer 3
		public static int Water; // - layer 4
		public static int UI; // - layer 5
		public static int LocalPlayer;
		public static int Ship;
		public static int Shield;
		public static int Clickable;
		public static int ShipInfoUI;

		static VSLayer(){

			Default = LayerMask.NameToLayer("Default");
			TransparentFX = LayerMask.NameToLayer("TransparentFX");
			IgnoreRaycast = LayerMask.NameToLayer("Ignore Raycast");
			Unhittable = LayerMask.NameToLayer("Unhittable");
			Water = LayerMask.NameToLayer("Water");
			UI = LayerMask.NameToLayer("UI");
			// Layers beyond the built-in ones come from project settings; LayerMask.NameToLayer
			// returns -1 for an undefined name, so check for it before building a mask with 1 <<
			// layer.
			LocalPlayer = LayerMask.NameToLayer("LocalPlayer");
			Ship = LayerMask.NameToLayer("Ship");
			Shield = LayerMask.NameToLayer("Shield");
			Clickable = LayerMask.NameToLayer("Clickable");
			ShipInfoUI = LayerMask.NameToLayer("ShipInfoUI");

		}

	}

}
