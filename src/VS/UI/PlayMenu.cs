/*
 * Title-screen load menu. At Start it scans the Saves folder under persistentDataPath, treating
 * each subfolder as a package of .vss files, and builds one button per package. Clicking a button
 * selects that package and enables the buttons that need a selection. Continue stores the path of
 * the package's last-sorted save in saveToLoad, then starts the game. While the title screen's
 * load operation exists, Update fades in the shared progress bar and copies the operation's
 * progress into it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using System.IO;
using System.Collections.Generic;
using System;

namespace VS.UI
{
	public class PlayMenu : MonoBehaviour 
	{
		public Transform saveGameListContent;

		[System.NonSerialized][HideInInspector]
		public SaveGamePackage selected;

		[System.NonSerialized][HideInInspector]
		public string selectedSaveFile;

		public GameObject	saveGameListItemPrefab;
		private List<GameObject> saveGameListItems;

		public List<SaveGamePackage> saveFiles;

		public List<Button> buttonsRequiringSelection;

		/// <summary>
		/// Static, so it can be read without a reference to this menu; in this class only
		/// ContinueSelectedPackage sets it.
		/// </summary>
		public static string saveToLoad;

		public RectTransform progressBar;

		/// <summary>
		/// Ends with a separator, so package names and file names can be appended directly.
		/// </summary>
		public static string saveDir;



		void Start () 
		{
			// The engine allows persistentDataPath only once the behaviour runs, not in initializers.
			saveDir = Application.persistentDataPath + Path.DirectorySeparatorChar + "Saves" + Path.DirectorySeparatorChar;
			MakeButtonsInteractable(false);

			saveGameListItems = new List<GameObject>();

			GetAllSaveGames();
			UpdateSaveGameList();
		}

		
		void UpdateSaveGameList()
		{
			// Each child is detached before Destroy, which takes effect only at the end of the
			// frame, so that childCount drops at once. AddSaveGameItem relies on childCount for
			// both position and package index. The cap of 1000 bounds the loop.
			for (int i = 0; saveGameListContent.childCount > 0 && i < 1000; i++)
			{
				Transform child = saveGameListContent.GetChild(0);
				child.SetParent(null);
				Destroy(child.gameObject);
			}

			foreach (SaveGamePackage saveFile in saveFiles)
			{
				AddSaveGameItem(saveFile.playerName);
			}
		}

		public void DeleteSelectedPackage()
		{
			// Deletes the package folder recursively with all its saves, then rescans so the list
			// and the button indices match the disk again.
			Directory.Delete(selected.GetSavePackagePath(), true);

			selected = null;
			selectedSaveFile = null;

			GetAllSaveGames();
			UpdateSaveGameList();

			MakeButtonsInteractable(false);

		}

		public void SelectPackage(int packageID)
		{
			Debug.Log("selected package: " + packageID  + " - " + saveFiles[packageID].playerName);
			selected = saveFiles[packageID];
			MakeButtonsInteractable(true);
		}

		public void SelectSaveFile(string saveFile)
		{
			selectedSaveFile = saveFile;
			MakeButtonsInteractable(true);
		}

		public void MakeButtonsInteractable(bool interactable)
		{
			foreach (Button button in buttonsRequiringSelection)
			{
				button.interactable = interactable;
			}
		}

		public void ContinueSelectedPackage()
		{
			saveToLoad = selected.GetSaveFilePath(selected.GetMostRecentSaveFile());
			TitleScreenMenu.inst.StartGame();
		}

		public void StartNewGame()
		{
			TitleScreenMenu.inst.StartGame();
		}

		void AddSaveGameItem(string text)
		{
			GameObject item = Instantiate(saveGameListItemPrefab);
			item.transform.SetParent(saveGameListContent);
			RectTransform t = (RectTransform)item.transform;
			// Items are stacked by index times item height, so the third item sits at y = 2 ×
			// height.
			t.anchoredPosition = new Vector2(0f, (saveGameListContent.childCount - 1) * t.sizeDelta.y);
			item.GetComponentInChildren<Text>().text = text;
			// Copied into a local so each listener keeps its own index. The index matches
			// saveFiles because the list was emptied first and items are added in saveFiles order.
			int packageID = saveGameListContent.childCount - 1;
			item.GetComponent<Button>().onClick.AddListener(() => { SelectPackage(packageID); });
		}

		void GetAllSaveGames()
		{
			if (saveFiles == null)
			{
				saveFiles = new List<SaveGamePackage>();
			}
			else
			{
				saveFiles.Clear();
			}
			
			

			if (!Directory.Exists(saveDir))
			{
				Directory.CreateDirectory(saveDir);
			}


			// package name is: playerName
			string[] packages = Directory.GetDirectories(saveDir);
			Debug.Log("Found " + packages.Length + " packages");


			foreach (string package in packages)
			{
				// The package name is the folder path with the saveDir prefix removed, e.g.
				// ".../Saves/Player1" gives "Player1".
				SaveGamePackage newPackage = new SaveGamePackage(package.Substring(saveDir.Length));

				string[] files = Directory.GetFiles(package + Path.DirectorySeparatorChar);
				Debug.Log("Found " + files.Length + " files");


				foreach(string fPath in files)
				{

					if (Path.GetExtension(fPath) == ".vss")
					{
						newPackage.saves.Add(Path.GetFileName(fPath));
					}
					else
					{
						Debug.LogWarning("File with stupid extension in save game folder: " + fPath + " (" + Path.GetExtension(fPath) + ")");
					}
				}

				// Sorting puts the greatest name last, and that is the entry GetMostRecentSaveFile
				// returns.
				newPackage.saves.Sort();
				saveFiles.Add(newPackage);
			}

			
		}

		void Update()
		{
			if (TitleScreenMenu.inst.op != null)
			{
				// Alpha rises by 8 per second while below 1; when there is no operation, it falls
				// at the same rate.
				if (TiledProgressBar.inst.cg.alpha < 1f)
				{
					TiledProgressBar.inst.cg.alpha += Time.deltaTime * 8f;
				}
				TiledProgressBar.inst.progress = TitleScreenMenu.inst.op.progress;

			}
			else
			{
				TiledProgressBar.inst.cg.alpha -= Time.deltaTime * 8f;
			}
		}

		[Serializable]
		public class SaveGamePackage
		{
			public string playerName;
			public List<string> saves;

			public SaveGamePackage(string playerName)
			{
				this.playerName = playerName;
				saves = new List<string>();
			}

			public string GetSaveFilePath(string save)
			{
				return GetSavePackagePath() + save;
			}

			public string GetSaveFilePath(int id)
			{
				return GetSavePackagePath() + saves[id];
			}

			public string GetSavePackagePath()
			{
				return saveDir + playerName + Path.DirectorySeparatorChar;
			}

			public string GetMostRecentSaveFile()
			{
				// Expects the package to hold at least one save.
				return saves[saves.Count - 1];
			}
		}
	}
}
