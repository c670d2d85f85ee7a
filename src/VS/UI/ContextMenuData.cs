/*
 * Asset that describes a context menu: the item prefab and, for each item, its text and one script
 * per pointer event. On enable every script is compiled into an instance and a method to invoke.
 * Run does nothing for an event whose code is empty, since that event's method stays null.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using VS.Assets;
using VS.Scripting;

namespace VS.UI {
	[@VSAsset]
	public class ContextMenuData : ScriptableObject
	{
		public List<ContextMenuItem> items;
		public GameObject itemPrefab;

		void OnEnable()
		{
			Compile();
		}

		void Compile()
		{
			foreach (ContextMenuItem item in items)
			{
				item.Compile();
			}
		}

		[System.Serializable]
		public class ContextMenuItem
		{
			public string displayText;
			public VoidScriptRuntimeExecutable OnEnter;
			public VoidScriptRuntimeExecutable OnExit;
			public VoidScriptRuntimeExecutable OnDown;
			public VoidScriptRuntimeExecutable OnUp;
			public VoidScriptRuntimeExecutable OnDragStart;
			public VoidScriptRuntimeExecutable OnDrag;
			public VoidScriptRuntimeExecutable OnDragEnd;

			public void Compile()
			{
				OnEnter.Compile();
				OnExit.Compile();
				OnDown.Compile();
				OnUp.Compile();
				OnDragStart.Compile();
				OnDrag.Compile();
				OnDragEnd.Compile();
			}

			[System.Serializable]
			public class VoidScriptRuntimeExecutable
			{
				public string code;
				public bool closesWhenClicked;

				/// <summary>
				/// Filled by Compile at runtime and not saved with the asset.
				/// </summary>
				[System.NonSerialized]
				public object o;
				[System.NonSerialized]
				public MethodInfo run;

				public void Compile()
				{
					if (!string.IsNullOrEmpty(code))
					{
						var sc = VoidScript.Compile(code, null);
						o = sc.instance;
						run = sc.runMethod;
					}
				}

				public void Run()
				{
					if (run != null)
						run.Invoke(o, null);
				}
			}
		}
	}
}
