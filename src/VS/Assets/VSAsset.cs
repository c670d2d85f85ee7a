/*
 * Attribute for classes, with an optional message for the editor.
 */
using UnityEngine;
using System;
using VS.Assets;

namespace VS.Assets
{
	[AttributeUsage(AttributeTargets.Class)]
	public class VSAsset : Attribute {
		public string EditorMessage;
	}
}
