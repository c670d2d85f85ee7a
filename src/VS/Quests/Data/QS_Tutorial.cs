/*
 * Runs a scripted tutorial as one long chain of dialog pages. After a fixed delay, StartDialog
 * builds every page up front. Each page gets an optional text, an advance condition and, for some
 * pages, a per-page variable array or a callback that changes the game world. Most conditions
 * compare how long the current page has been displayed with a fixed number of seconds. A few pages
 * instead watch the player's ship velocity or controller flags, and use the page variables as
 * latches across repeated evaluations. Callbacks spawn the player ship, equip weapons, fill the
 * inventory and set up a one-on-one enemy encounter.
 */
using UnityEngine;

namespace VS.Quests.Data {
	/// <summary>
	/// Quest script whose whole sequence is driven by Unity's Start message, a coroutine and the
	/// dialog pages built in StartDialog.
	/// </summary>
	public class QS_Tutorial : QuestScript {
		/// <summary>
		/// Turns off the engine's spawner flag before the sequence begins; the only enemy in this
		/// script is spawned explicitly by the last page's callback.
		/// </summary>
		void Start() {
			Engine.inst.spawnerEnabled = false;
			StartCoroutine(
				Run()
			);
		}

		/// <summary>
		/// Waits five seconds of scaled game time before building and showing the dialog, so the
		/// tutorial text appears after a short delay rather than on the first frame.
		/// </summary>
		System.Collections.IEnumerator Run() {
			yield return new WaitForSeconds(5f);
			StartDialog();
			yield return null;
		}

		void Update() {
			
		}

		void StartDialog() {
			// Creates the first two linked pages from two texts and one shared display-time
			// condition; pages[0] becomes the current page and pages[1] is the tail that the
			// following calls extend.
			var pages = UI.Dialog.CreateLinkedPages(
				"Willkommen bei Ihrer ersten Trainingssimulation, Commander.",
				"Ich bin Ihr persönlicher Trainer für dieses Programm.",
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=7f
			);
			// The first page is made current before the dialog is made visible.
			UI.Dialog.inst.SetCurrentPage(pages[0]);
			UI.Dialog.inst.Visible = true;

			// Every later call links a new page after pages[1] of the previous result and
			// reassigns pages, so index 1 always holds the current end of the chain; the order of
			// these calls is the order the player sees.
			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"Die Trainingsinhalte werden alle Basics abdecken, die Sie für die Position eines Piloten benötigen.",
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=4f
			);

			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"Warten Sie bitte einen Moment, während ich die erste Trainingssequenz initialisiere.",
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=6f
			);

			// Pages with null text carry no message and serve as timed pauses or as hosts for
			// callbacks.
			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				null,
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=3f
			);

			// A 0.1 second pause page, which adds only a brief gap before the fade callback on the
			// next page.
			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				null,
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=.1f
			);

			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				null,
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=Engine.inst.gameBlend.fadeoutTime+.2f,
				null,
				()=>{
					Engine.inst.gameBlend.FadeIn();
				}
			);

			// This condition allows fadeoutTime plus 1.5 seconds, a longer margin than the page
			// before, around a callback that spawns the ship and starts the opposite blend.
			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				null,
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=Engine.inst.gameBlend.fadeoutTime+1.5f,
				null,
				()=>{
					// The ship data is assigned before SpawnAs. The camera target is read from
					// Player.local.ship only after the spawn call, so these lines must keep this
					// order.
					Player.local.shipData=Engine.szenario.playerShip;
					Player.local.SpawnAs(Engine.szenario.playerShip);
					SmoothFollow.inst=Camera.main.GetComponent<SmoothFollow>();
					SmoothFollow.inst.target=Player.local.ship.transform;
					Engine.inst.gameBlend.FadeOut();
				}
			);

			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"In dieser Sequenz fliegen Sie eine Chimera.",
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=3f
			);

			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"Die Chimera ist ein Hybrid Interceptor und wird von vielen Piloten als der derzeit tatenkräftigste Mehrzweckjäger des Konzils deklariert.",
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=4f
			);

			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"Ich habe die Chassis nur mit den wichtigsten Komponenten ausgerüstet. Im Laufe dieses Programms werden Sie die einzelnen Komponenten und ihre Funktion genauer kennenlernen.",
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=8f
			);

			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"Okay, fangen wir an...",
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=11f
			);

			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"Um den Schub zu aktivieren drücken Sie auf die Tasten [W, A, S, D, Y, X] für die entsprechende Richtung.",
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=3.2f
			);

			// The six-entry object array holds this page's variables: one latch per local movement
			// direction, all starting false.
			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"Ihr Schiff bremst automatisch auf relativ 0, wenn Sie keinen Schub geben wenn Ihr Inertia Compensator aktiviert ist. Den Inertia Compensator können Sie mit [C] umkehren.",
				obj=>{
					// Velocity is converted into the ship's local frame, so each axis means a
					// ship-relative direction whatever way the ship faces.
					var motor=Player.local.shipBehaviour.GetComponent<VS.Ships.ShipMotor>();
					var localVelocity=motor.transform.InverseTransformDirection(motor.rb.velocity);
					// Each latch is set once speed along that axis passes 1 in that direction and
					// is never cleared here. For example, a local z of 3 sets index 4, and a later
					// z of 0 leaves it set. The page completes only after all six directions have
					// been seen.
					if(localVelocity.x>1f) UI.Dialog.SetCurrentPageVariable(0,0,true);
					if(localVelocity.x<-1f) UI.Dialog.SetCurrentPageVariable(0,1,true);
					if(localVelocity.y>1f) UI.Dialog.SetCurrentPageVariable(0,2,true);
					if(localVelocity.y<-1f) UI.Dialog.SetCurrentPageVariable(0,3,true);
					if(localVelocity.z>1f) UI.Dialog.SetCurrentPageVariable(0,4,true);
					if(localVelocity.z<-1f) UI.Dialog.SetCurrentPageVariable(0,5,true);
					return
					(bool)UI.Dialog.GetCurrentPageVariable(0,0)
					&& (bool)UI.Dialog.GetCurrentPageVariable(0,1)
					&& (bool)UI.Dialog.GetCurrentPageVariable(0,2)
					&& (bool)UI.Dialog.GetCurrentPageVariable(0,3)
					&& (bool)UI.Dialog.GetCurrentPageVariable(0,4)
					&& (bool)UI.Dialog.GetCurrentPageVariable(0,5)
					;
				},
				new object[]{false,false,false,false,false,false}
			);

			// Four latches: index 1 marks that one evaluation has already run, index 2 that the
			// compensator was seen on, and index 3 that it was seen off after that.
			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"Im Moment befindet sich ihr Schiff im Turmmodus, der für Jäger eher wenig Nutzen findet. In diesem Modus lenkt ihr Visier ihr Schiff nicht und hält es je nach Umgebung auf einem konstanten Richtungsvektor.",
				obj=>{
					// Nothing is recorded on the first evaluation, because index 1 is still false.
					// Example: the compensator is on at the start; the second evaluation sets
					// index 2; the player presses C, and the next evaluation sets index 3, so the
					// condition returns true.
					if((bool)UI.Dialog.GetCurrentPageVariable(0,1)){
						if(Controllers.PlayerShipController.local.inertiaCompensatorEnabled){
							UI.Dialog.SetCurrentPageVariable(0,2,true);
						}else{
							if((bool)UI.Dialog.GetCurrentPageVariable(0,2)){
								UI.Dialog.SetCurrentPageVariable(0,3,true);
							}
						}
					}
					// Index 0 is overwritten with the current compensator state on every
					// evaluation; index 1 becomes true from the first evaluation on.
					UI.Dialog.SetCurrentPageVariable(0,0,Controllers.PlayerShipController.local.inertiaCompensatorEnabled);
					UI.Dialog.SetCurrentPageVariable(0,1,true);
					return
					(bool)UI.Dialog.GetCurrentPageVariable(0,2)
					&& (bool)UI.Dialog.GetCurrentPageVariable(0,3)
					;
				},
				new object[]{false,false,false,false}
			);

			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"Um von den Turmmodus in den Freimodus zu wechseln drücken Sie [Leertaste]. In diesem Modus steuert die Position Ihres Visiers die Angulare Geschwindigkeit des Schiffs.",
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=14f
			);

			// Same latch layout as the compensator page, but it tracks free mode and adds an
			// angular speed test.
			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"Wie Sie bereits gemerkt haben sollten, befindet sich am unteren Bildschirmrand eine Geschwindkeitsanzeige. Diese können sie mit [Shift+V] auf andere Einheiten umschalten.",
				obj=>{
					// Index 3 is set only when free mode is off, index 2 is already set and
					// angular speed is above 1. So the player must have had free mode on, then be
					// turning while it is off.
					if((bool)UI.Dialog.GetCurrentPageVariable(0,1)){
						if(Controllers.PlayerShipController.local.freeModeEnabled){
							UI.Dialog.SetCurrentPageVariable(0,2,true);
						}else{
							if((bool)UI.Dialog.GetCurrentPageVariable(0,2)){
								if(Player.local.shipBehaviour.GetComponent<VS.Ships.ShipMotor>().rb.angularVelocity.magnitude>1f){
									UI.Dialog.SetCurrentPageVariable(0,3,true);
								}
							}
						}
					}
					UI.Dialog.SetCurrentPageVariable(0,0,Controllers.PlayerShipController.local.freeModeEnabled);
					UI.Dialog.SetCurrentPageVariable(0,1,true);
					return
					(bool)UI.Dialog.GetCurrentPageVariable(0,2)
					&& (bool)UI.Dialog.GetCurrentPageVariable(0,3)
					;
				},
				new object[]{false,false,false,false}
			);

			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"Jedes Schiff hat ein fest konfiguriertes Geschwindigkeitslimit. Dieses Limit wird für den Nahkampf verwendet um möglichst scharfe Ausweichmanöver ausführen zu können. Sie überschreiben dieses Limit, indem Sie zusätzlich zum Schub die [Shift]-Taste halten.",
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=18f
			);

			// Advances only once the ship's speed is above 20, with no time limit, so the player
			// must actually fly fast to continue.
			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"Behalten Sie aber stets die Bremsstrecke im Hinterkopf um peinlichen Situationen aus dem Weg zu gehen.",
				p=>Player.local.shipBehaviour.GetComponent<VS.Ships.ShipMotor>().rb.velocity.magnitude>20f
			);

			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"Ich werde Ihr Schiff jetzt mit 2 Chainguns ausrüsten.",
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=7f
			);
			
			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				null,
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=1f
			);

			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				null,
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=1f,
				null,
				()=>{
					// One component definition is looked up, and two separate instances are
					// created from it, one for each AutoEquipItem call.
					var chaingun=Engine.inst.componentDictionary.GetByComponentName("Chaingun");
					Player.local.shipBehaviour.AutoEquipItem(ShipComponent.CreateInstanceFrom(chaingun));
					Player.local.shipBehaviour.AutoEquipItem(ShipComponent.CreateInstanceFrom(chaingun));
				}
			);

			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"Am unteren linken Bildschirmrand befindet sich ihre Systemanzeige. Hier werden alle Systeme gelistet, die Ihren Input benötigen.\nIm Falle von Waffensystemen werden zusätzlich Munition rechts und die Hitze der Komponente angezeigt.",
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=1f
			);

			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"Jede Projektilwaffe benötigt Munition um abgefeuert zu werden. Energiewaffen hingegen nutzen die Energie die Ihr Schiffsenergiekern generiert. Energiewaffen sind aus diesem Grund oft günstiger für längere Gefechte und verringern Ihren Schub nicht durch das unnötige zusätzliche Gewicht von Munition.",
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=12f
			);

			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"::installiere Munition::",
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=16f
			);

			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"::installiere Munition::",
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=1f,
				null,
				()=>{
					// The magazine definition itself is added with a count of 800, while the
					// cooler below is added as a fresh instance with a count of 1.
					var magazine=Engine.inst.componentDictionary.GetByComponentName("Chaingun 120mm NATO");
					Player.local.shipBehaviour.inventory.AddItem(magazine,800);
				}
			);

			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"Mit [Rechte Maus]-Taste feuern Sie einen Alphaschlag. In einem Alphaschlag werden alle vollautomatischen Waffen abgefeuert. Einzelne Waffensysteme können Sie mit den [1, 2, 3, 4, 5, 6, 7, 8, 9, 0] Tasten aktivieren.",
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=1f
			);

			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"Sie sollten vor jedem Gefecht stets planen, welche Waffensysteme sie für welche Rolle von Schiff sie einsetzen wollen.",
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=15f
			);

			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"Wenn Sie Ihre Waffen abfeuern sollten Sie die Hitzeanzeige ihrer Systemanzeige bemerkt haben. Projektilwaffen erzeugen wenig Hitze. Energiewaffen andererseits müssen meist durch externe Systeme zusätzlich gekühlt werden.",
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=10f
			);

			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"Ich transferiere einen Kühler in Ihren Frachtraum...",
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=15f
			);

			// The same text is repeated on a second page so the message stays on screen while this
			// page's callback adds the cooler after 3 seconds.
			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"Ich transferiere einen Kühler in Ihren Frachtraum...",
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=3f,
				null,
				()=>{
					var cooler=Engine.inst.componentDictionary.GetByComponentName("FREEZER!");
					Player.local.shipBehaviour.inventory.AddItem(ShipComponent.CreateInstanceFrom(cooler),1);
				}
			);

			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"Kühler installiert.",
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=2f
			);

			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"Der Kühler muss jetzt noch auf die richtige Waffe installiert werden. Öffnen sie Ihr Schiffsinventar, indem Sie die [F2]-Taste drücken.",
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=2f
			);

			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"Im Moment müssen wir hier noch einen Umweg gehen, da mein Programmierer zu faul war das Schiffsinventar einzubauen. Derzeit befinden wir uns im Ship Shop. Hier können neue Chassis gekauft werden.",
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=8f
			);

			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"Klicken sie auf den Menütab \"Equipment\". Hier können Sie Ihr Inventar ähnlich wie im Schiffsinventar selber verwalten.",
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=15f
			);

			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"Der Kühler befindet sich in ihrem Frachtraum. Um den Frachtraum anzuzeigen, drücken sie mit [doppel Linke Maus]-Taste in der linken Liste auf die \"Cargo Container\" Komponente Ihres Schiffs.",
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=12f
			);

			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"Zurück in die vorherige Komponentenebene gelangen Sie über die [Mittlere Maus]-Taste.",
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=17f
			);

			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"Um den Kühler auf eine Waffe zu montieren, müssen Sie den Kühler per Drag and Drop auf die Waffenkomponente ziehen. Alternativ können Sie die Komponente auch über das jeweilige Kontextmenü automatisch montieren. Das Kontextmenü einer Komponente öffnen Sie mit [Rechte Maus]-Taste. Im Kontextmenü wählen Sie dann die Option \"Equip\".",
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=7f
			);

			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				"Gut. Ich initialisiere die nächste Testsequenz.",
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=24f
			);

			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				null,
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=4f
			);

			// This callback starts the blend again, and the next page waits fadeoutTime plus 0.2
			// seconds before it resets the scene.
			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				null,
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=2f,
				null,
				()=>{
					Engine.inst.gameBlend.FadeIn();
				}
			);

			pages = UI.Dialog.AddLinkedPage(
				pages[1],
				null,
				p=>UI.Dialog.inst.CurrentPage.GetTimeDisplayedFor()>=Engine.inst.gameBlend.fadeoutTime+.2f,
				null,
				()=>{
					// Resets the ship to its local origin and zero rotation and clears both linear
					// and angular velocity, so the encounter starts from rest. It then sets all
					// four controller flags to a known state.
					Player.local.ship.transform.localPosition=Vector3.zero;
					Player.local.ship.transform.localEulerAngles=Vector3.zero;
					var motor=Player.local.ship.GetComponent<VS.Ships.ShipMotor>();
					motor.rb.velocity=Vector3.zero;
					motor.rb.angularVelocity=Vector3.zero;
					Controllers.PlayerShipController.local.angularCompensatorEnabled=true;
					Controllers.PlayerShipController.local.inertiaCompensatorEnabled=true;
					Controllers.PlayerShipController.local.battleModeEnabled=true;
					Controllers.PlayerShipController.local.freeModeEnabled=false;
					// The enemy is placed 3 units ahead along the ship's forward axis. The look
					// rotation points from the spawn point back toward the player's ship, so the
					// enemy faces the player.
					var spawnPos=motor.transform.position+motor.transform.forward*3;
					var enemy=Engine.inst.spawner.SpawnEnemyEntryAtPosition(
						Assets.DictionarizedScriptableObject.GetByFullName("Ship:Chimera") as VS.Ships.Ship,
						spawnPos,
						Quaternion.LookRotation(motor.transform.position-spawnPos),
						false
					);
					var shield=Engine.inst.componentDictionary.GetByComponentName("Shield 1");
					Engine.inst.gameBlend.FadeOut();
				}
			);
		}
	}
}
