/*
 * Engine is the scene-wide hub, a NetworkBehaviour that holds the player list, active ships,
 * pooling manager and ship component registries, and it spawns enemies on each physics step. Awake
 * sets the static instance, reads engine.cfg, builds the script operator tables and creates any
 * registries the inspector left null. Start then makes sure a player list exists. Save writes a
 * timestamped file under persistentDataPath/Saves/<local player name>/ and keeps its path, and
 * WriteSettings and ReadSettings store and restore that path as a single "LastSavedGame=" line.
 * Each ComponentDictionary pairs keys[i] with values[i] in two parallel lists.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using UnityEngine.Events;
using System.Linq;
using VS.Serialization;
using VS.UI;
using System.IO;
using VS.Universe;
using VS.Factions;
using VS.Ships;
using VS.Scripting;

namespace VS{
	public class Engine : NetworkBehaviour{
		
		/// <summary>
		/// Set in Awake; GetShipID and AddPlayer read this field directly rather than through Inst,
		/// so they need Awake to have run.
		/// </summary>
		public static Engine inst;

		public PoolingManager pooler;
		public FactionList factions;

		public List<Player> players;

		public EnemySpawner spawner;
		/// <summary>
		/// A ship's position in this list is its ID, as GetShipID returns it.
		/// </summary>
		public List<ShipBehaviour> activeShips;

		public bool spawnerEnabled;
		[Range(1, 10)] public float spawnFrequency = 1;
		public Faction enemyFaction;

		public ComponentAssetDictionary componentDictionary;
		public ComponentInstancesDictionary componentInstances;

		[NonSerialized] public string lastSavedGame;

		//UI
		public static Szenario szenario;
		public CanvasGroupFadeout gameBlend;

		#region Accessors

		/// <summary>
		/// Falls back to a scene search when used before Awake and caches what it finds.
		/// </summary>
		public static Engine Inst{
			get{
				if(inst == null){
					inst = FindObjectOfType<Engine>();
				}
				return inst;
			}
		}

		#endregion

		#region Data management

		public void Save(){
			// Needs Player.local to be set; the result looks like
			// <persistentDataPath>/Saves/<name>/<timestamp>.vss.
			var path = Application.persistentDataPath+Path.DirectorySeparatorChar+"Saves"+Path.DirectorySeparatorChar+Player.local.name+Path.DirectorySeparatorChar+string.Format("{0:yyyyy-MM-dd-HH-mm-ss}", DateTime.Now)+".vss";
			SaveGame.WriteToFile(path);
			lastSavedGame = path;
			// Written here too: at quit, Engine.OnDestroy may run before the player's OnDestroy saves.
			WriteSettings();
		}

		public void Load(string path){
			SaveGame load = SaveGame.ReadFromFile(path);
			// A null read is treated as a missing file and is only logged.
			if(load == null)
				Debug.LogError("No save game at " + path);
		}

		//Engine settings; "lastSavedGame=Some Path"
		public void WriteSettings(){

			var path = Application.persistentDataPath + Path.DirectorySeparatorChar + "engine.cfg" ;
			if(!Directory.Exists(Path.GetDirectoryName(path)))
				Directory.CreateDirectory( Path.GetDirectoryName(path) );
			// FileMode.Create truncates any existing file, so engine.cfg always holds exactly one
			// line.
			var fs = File.Open(path, FileMode.Create);
			var sw = new StreamWriter(fs);

			sw.WriteLine("LastSavedGame="+lastSavedGame);

			sw.Close();
			fs.Close();

		}
		/// <summary>
		/// Returns false on first run after writing a fresh file; with lastSavedGame still null
		/// that line reads "LastSavedGame=".
		/// </summary>
		public bool ReadSettings(){

			var path = Application.persistentDataPath + Path.DirectorySeparatorChar + "engine.cfg" ;
			if(!File.Exists(path)){
				WriteSettings();

				return false;
			}

			var fs = File.Open(path, FileMode.Open);
			var sr = new StreamReader(fs);

			//Last saved game
			lastSavedGame = sr.ReadLine();
			// Keeps everything after the first '=': "LastSavedGame=a=b.vss" gives "a=b.vss". A
			// line with no '=' gives IndexOf -1, plus one is 0, so the whole line is kept.
			lastSavedGame = lastSavedGame.Substring( lastSavedGame.IndexOf('=')+1 );

			sr.Close();
			fs.Close();

			return true;
		}

		#endregion

		/// <summary>
		/// Returns -1 for an unregistered ship; IDs shift down when an earlier ship leaves the
		/// list.
		/// </summary>
		public static int GetShipID(ShipBehaviour ship){
			return inst.activeShips.IndexOf(ship);
		}

		//Player registering
		void Start(){
			// A list filled by the inspector is kept; only a null one is replaced.
			if(players == null)
				players = new List<Player>();
		}

		void OnDestroy(){
			WriteSettings();
		}

		public static void AddPlayer(Player player){
			inst.players.Add(player);
		}

		void Awake(){
			inst = this;
			ReadSettings();

			VoidScriptDefinition.Initialize();

			// The PoolingManager constructor also makes itself PoolingManager.inst.
			if(pooler == null)
				pooler = new PoolingManager();

			if(componentDictionary == null)
				componentDictionary = new ComponentAssetDictionary();

			if(componentInstances == null)
				componentInstances = new ComponentInstancesDictionary();
		}

		//Spawner
		void FixedUpdate(){

			// Spawning stops once more than 64 ships are active.
			if(!spawnerEnabled || activeShips.Count > 64)
				return;

			// Threshold is fixedDeltaTime/100 × spawnFrequency: at 0.02 s and frequency 1 that is
			// 0.0002 per step, about 1% per second at 50 steps. Frequency 10 gives about 10% per
			// second. Because one roll serves all players, every local player with a ship gets a
			// spawn in the same step, or none does.
			var chance = UnityEngine.Random.value; //Common for all players
			foreach(var player in players){
				if(player.ship != null && player.isLocalPlayer && chance < (Time.fixedDeltaTime / 100f) * spawnFrequency){

					spawner.SpawnRandomEnemyOnPlayer(player);

				}
			}

		}

		#region Networking

		//Requires setup as NetworkBehaviour

		private void UNetVersion(){}

		/// <summary>
		/// Returning false reports no changed state, so nothing is written or read for this
		/// behaviour.
		/// </summary>
		public override bool OnSerialize(NetworkWriter writer, bool forceAll){

					return false;

		}

		public override void OnDeserialize(NetworkReader reader, bool initialState){



		}

		#endregion



		[Serializable] public class ComponentAssetDictionary : ComponentDictionary<string>{}
		/// <summary>
		/// Its Add(ShipComponent) picks the key itself and writes it into value.id, so the stored
		/// key and the component's id always match.
		/// </summary>
		[Serializable] public class ComponentInstancesDictionary : ComponentDictionary<uint>{

			uint nextId;

			/// <summary>
			/// Ids count up from 0 and are never handed out again, also after a removal.
			/// </summary>
			public void Add(ShipComponent value){

				if(value == null)
					return;

				//Setup id
				value.id = nextId++;
				
				//Add
				keys.Add(value.id);
				values.Add(value);

			}

		}

		/// <summary>
		/// Uses parallel lists rather than a Dictionary so Unity can serialize the data; every
		/// lookup is a linear scan.
		/// </summary>
		[Serializable] public class ComponentDictionary<KeyType>{

			public List<ShipComponent> values;
			public List<KeyType> keys;

			public ComponentDictionary(){
				values = new List<ShipComponent>();
				keys = new List<KeyType>();
			}

			public void Add(KeyType key, ShipComponent value){

				// When KeyType is a value type such as uint, key == null is always false.
				if(key == null || value == null)
					return;

				if(keys.Contains(key))
					throw new Exception("ShipComponent "+value.name+" is already registered as "+GetByValue(value));

				keys.Add(key);
				values.Add(value);
				
			}
			/// <summary>
			/// Returns default(KeyType) when the value is absent: null for string keys, and 0 for
			/// uint keys, which is also the first instance id handed out.
			/// </summary>
			public KeyType GetByValue(ShipComponent value){

				int i = values.IndexOf(value);
				if(i < 0)
					return default(KeyType);

				return keys[i];

			}

			public ShipComponent GetByComponentName(string name){

				return values.Find(component => component.name == name); //Bad performance, avoid using this method

			}

			public ShipComponent Get(KeyType key){
				int i = keys.IndexOf(key);
				if(i < 0)
					return null;

				return values[i];
			}

			public void Remove(KeyType key){
				int i = keys.IndexOf(key);
				if(i < 0)
					return;

				RemoveAt(i);
			}

			public void Remove(ShipComponent value){
				int i = values.IndexOf(value);
				if(i < 0)
					return;

				RemoveAt(i);
			}

			/// <summary>
			/// Removes from both lists at the same index so the pairs stay aligned; an index out of
			/// range throws.
			/// </summary>
			public void RemoveAt(int index){

				//Remove
				values.RemoveAt(index);
				keys.RemoveAt(index);

			}

		}

	}

}
