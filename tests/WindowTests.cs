using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VS;
using VS.Factions;
using VS.Scripting;
using VS.Sensor;
using VS.Ships;
using VS.UI;
using VS.UI.Windows;
using Xunit;

public class WindowTests
{
    const string Slot = "EquipmentList/Viewport/Content/ItemSlot(Clone)";

    // Free Flight (100000) in host mode, as the title's New Game loads it; with a ship, the Chimera bought (20000) and
    // launched. The info writer's static starts over with the game.
    static ShipBehaviour Start(bool launch = true)
    {
        Game.Start();
        typeof(ComponentInfoExtension).GetField("writing", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, false);
        Engine.szenario = Assets.szenarios[1];
        SceneManager.LoadScene("main");
        Host.Frames(60);
        Engine.inst.spawnerEnabled = false;
        return launch ? Launch() : null;
    }

    static ShipBehaviour Launch()
    {
        Game.Run("key F2", "press option::Chimera", "press Buy", "frames 300", "press Launch", "frames 5");
        return Player.local.shipBehaviour;
    }

    static ShipComponent New(string name) { return ShipComponent.CreateInstanceFrom(Assets.Component(name)); }

    static ItemSlotUI[] Slots(VSEquipmentList list)
    {
        var c = list.equipmentContentContainer;
        return Enumerable.Range(0, c.childCount).Select(i => c.GetChild(i).GetComponent<ItemSlotUI>()).ToArray();
    }

    static string[] Names(VSEquipmentList list) { return Slots(list).Select(s => s.nameText.text).ToArray(); }

    static string Info() { return string.Join("\n", ShipInfoUI.inst.infoContentContainer.GetComponentsInChildren<Text>().Select(t => t.text)); }

    // J14: My ship lists the inventory and the mounts (a filled one as its component); a click selects and writes the
    // info, Ctrl adds; a double click opens the cargo (its item's info is still written), Backspace and the middle
    // button go up; dragging the gun onto the free mount moves it there (ReparentMessage) and the list is rebuilt,
    // the dragged icon having followed the pointer; the HUD's one weapon row is the new mount's.
    [Fact]
    public void EquipmentListSelectsOpensGoesUpAndMovesByDrag()
    {
        var ship = Start();
        var gun = New("Chaingun");
        ship.AutoEquipItem(gun);
        ship.inventory.AddItem(New("FREEZER!"), 1);
        Game.Run("key F2", "press MyShip", "frames 400");
        var list = ShipInfoUI.inst.equipmentList;
        Assert.Equal(new[] { "Cargo Container", "Chaingun", "Right Gun Mount", "Shield Mount", "Utility Mount" }, Names(list));

        Game.Run("press " + Slot + "#2");
        Input.PressKey(KeyCode.LeftControl);
        Game.Run("press " + Slot + "#3");
        Input.ReleaseKey(KeyCode.LeftControl);
        Game.Run("frames 600");
        Assert.Equal(new[] { gun, ship.ship.weaponMounts[1] }, list.selectedEquipmentSlots.Select(s => s.Component));
        Assert.Contains("DPS: 160", Info());
        Assert.Contains("Right Gun Mount", Info());

        Game.Run("press " + Slot, "press " + Slot);
        Assert.Same(ship.inventory, ShipInfoUI.inst.CurrentParentComponent);
        Assert.Equal(new[] { "FREEZER!" }, Names(list));
        Game.Run("press " + Slot, "frames 400");
        Assert.Contains("FREEZER!", Info());
        Game.Run("point EquipmentList", "key Backspace");
        Assert.Equal(5, Slots(list).Length);
        Game.Run("press " + Slot, "press " + Slot, "point " + Slot, "click 2");
        Assert.Null(ShipInfoUI.inst.CurrentParentComponent);

        var dragged = Slots(list)[1];
        Game.Run("drag " + Slot + "#2 " + Slot + "#3");
        Assert.Same(ship.ship.weaponMounts[1], gun.Parent);
        Assert.Same(gun, ship.ship.weaponMounts[1].MountedWeapon);
        Assert.Null(ship.ship.weaponMounts[0].MountedWeapon);
        Assert.Same(ship.mounts[1], PlayerShipUI.local.weaponTrackers.Single().weaponInst);
        Assert.Equal(new[] { "Cargo Container", "Left Gun Mount", "Chaingun", "Shield Mount", "Utility Mount" }, Names(list));
        Assert.Equal(Input.mousePosition, dragged.icon.rectTransform.anchoredPosition3D);
    }

    // J14 rules: a loadout puts the weapons on the weapon mounts, the shield on the shield mount (its parent) and the
    // cooler on the armed mount with the fewest coolers; a mount refuses what its whitelist lacks and shares its heat
    // with what it takes. Stacks hold at most maxStackSize (1000 rounds): a stack is topped up only if the amount fits,
    // more is split; removing drains stacks in order; the amount counts every stack.
    [Fact]
    public void MountsTakeWhatTheirWhitelistAllowsAndStacksKeepTheirSize()
    {
        var ship = Start();
        ship.ApplyLoadout(Assets.loadouts[1]);
        var s = ship.ship;
        Assert.Equal("Chaingun(Clone)", s.weaponMounts[0].MountedWeapon.name);
        Assert.Equal("Rocket Pod(Clone)", s.weaponMounts[1].MountedWeapon.name);
        Assert.Equal("Shield 1(Clone)", s.mounts[0].MountedComponent.name);
        Assert.Same(s.mounts[0], s.mounts[0].MountedComponent.Parent);
        Assert.Contains(s.weaponMounts[1].children, c => c.name == "FREEZER!(Clone)");
        Assert.False(s.mounts[1].AddChild(New("Shield 1")));
        var cooler = (ShipHeatedComponent)New("Cooler Mk1");
        Assert.True(s.mounts[1].AddChild(cooler));
        Assert.Same(s.mounts[1].heat, cooler.heat);

        var ammo = Assets.Component("Chaingun 120mm NATO");
        ship.inventory.AddItem(ammo, 2500);
        Assert.Equal(new uint[] { 800, 1000, 1000, 500 }, ship.inventory.items.Select(i => i.amount));
        Assert.True(ship.inventory.RemoveItem(ammo, 1200));
        Assert.Equal(new uint[] { 600, 1000, 500 }, ship.inventory.items.Select(i => i.amount));
        Assert.Equal(2100u, ship.inventory.GetAmount(ammo));
        // Shots (RemoveAny) empty a stack, then go on to the next.
        Assert.True(ship.inventory.RemoveAny(new System.Collections.Generic.List<ShipComponent> { ammo }, 600));
        Assert.True(ship.inventory.RemoveAny(new System.Collections.Generic.List<ShipComponent> { ammo }, 1));
        Assert.Equal(new uint[] { 999, 500 }, ship.inventory.items.Select(i => i.amount));
    }

    // J15: the shop tab lists the entries with price and stock (an entry left at the default stock shows as
    // unlimited); Trade & equip mounts the gun; Ctrl adds the cooler to the selection, the prices summed, and Trade
    // puts both in the cargo; each trade takes its price. A shop row's right-click menu is the shop's own: Info only.
    [Fact]
    public void ShopTradesForMoneyAndEquipsOnRequest()
    {
        var ship = Start();
        Assets.shop.entries[0] = new VS.Economy.Shops.ShopData.Entry { component = Assets.Component("Chaingun"), cost = 2000 };
        Game.Run("key F2", "press ShipSelectionDialog/Tabs/WindowTab(Clone)#2");
        var shop = ComponentShopUI.inst;
        var slots = Slots(shop.shopEquipment).Cast<ItemShopSlotUI>().ToArray();
        Assert.Equal(new[] { "2000", "500", "5000", "4000", "1500" }, slots.Select(x => x.priceText.text));
        Assert.Equal(new[] { "", "50x", "3x", "5x", "10x" }, slots.Select(x => x.quantityText.text));

        Game.Run("press ShopList/Viewport/Content/ItemShopSlot(Clone)", "frames 2");
        Assert.Equal("2000", shop.priceTotal.text);
        Game.Run("press TradeAndEquip");
        Assert.Equal(78000, Player.local.money);
        Assert.Equal("Chaingun", ship.ship.weaponMounts[0].MountedWeapon.name.Replace("(Clone)", ""));
        Assert.Equal("Chaingun", Names(shop.equipmentList)[1]);

        Input.PressKey(KeyCode.LeftControl);
        Game.Run("press ShopList/Viewport/Content/ItemShopSlot(Clone)#5", "frames 2");
        Input.ReleaseKey(KeyCode.LeftControl);
        Assert.Equal("3500", shop.priceTotal.text);
        Game.Run("press Trade");
        Assert.Equal(74500, Player.local.money);
        Assert.Equal(new[] { "Chaingun", "FREEZER!" }, ship.inventory.items.Select(i => i.type.name.Replace("(Clone)", "")));

        Game.Run("frames 20", "point ShopList/Viewport/Content/ItemShopSlot(Clone)", "click 1");
        Assert.Equal(new[] { "Info" }, VS.UI.ContextMenu.current.GetComponentsInChildren<VS.UI.ContextMenuItem>().Select(i => i.Text.text));
    }

    // J15 check: with too little money the Trade button is off, and a purchase sent anyway buys nothing.
    [Fact]
    public void ShopRefusesATradeBeyondTheMoney()
    {
        var ship = Start();
        Player.local.money = 1000;
        Game.Run("key F2", "press ShipSelectionDialog/Tabs/WindowTab(Clone)#2", "press ShopList/Viewport/Content/ItemShopSlot(Clone)#3", "frames 2");
        Assert.False(ComponentShopUI.inst.tradeButton.interactable);
        ComponentShopUI.inst.Trade();
        Assert.Equal(1000, Player.local.money);
        Assert.Empty(ship.inventory.items);
    }

    // J16: Info on a ship not bought shows a preview copy (on the preview layer), its equipment, a button over each
    // weapon mount and the typed info, without setting up the prefab; dragging on the preview turns it, the wheel zooms.
    [Fact]
    public void InfoShowsAPreviewThatTurnsAndZooms()
    {
        Start(false);
        Game.Run("key F2", "press option::Chimera", "press Info", "frames 450");
        var info = ShipInfoUI.inst;
        var preview = info.PreviewShip;
        Assert.True(info.Focused());
        Assert.Equal(VSLayer.ShipInfoUI, preview.gameObject.layer);
        Assert.Equal(5, Slots(info.equipmentList).Length);
        Assert.Equal(2, info.previewTransform.childCount);
        Assert.Contains("Hull: 1000 / 1000", Info());
        Assert.Contains("Forward thrust: 4000(37.0)", Info());
        Assert.Same(Assets.ships[0], Assets.ships[0].shipPrefab.GetComponent<ShipBehaviour>().ship);
        Assert.False(Game.Logged("Coroutine couldn't be started"));

        var rotation = preview.transform.rotation;
        var window = EventSystem.FindByName("ShipPreviewWindow");
        EventSystem.Press(window, 0);
        Input.SetMousePosition(new Vector2(Input.mousePosition.x + 50, Input.mousePosition.y));
        Host.Frames(1);
        EventSystem.Release(window, 0);
        Assert.NotEqual(rotation, preview.transform.rotation);
        var z = info.shipViewRenderTextureCamera.transform.position.z;
        Game.Run("point ShipPreviewWindow", "scroll 1", "scroll 1", "frames 30");
        Assert.True(info.shipViewRenderTextureCamera.transform.position.z > z + 0.5f);

        info.ShowShip(Assets.ships[0]);
        Host.Frames(1);
        Assert.True(preview == null && info.PreviewShip != null);
    }

    // J16 rules: the own ship's preview is no live ship (no sensor contact) and, a gun mounted, leaves the live mounts'
    // children and the HUD's one weapon row alone; component mounts, here more than weapon mounts, are pinned to their
    // own spots (none); a rebuilt list keeps one preview button per weapon mount.
    [Fact]
    public void OwnShipPreviewIsNoContactAndKeepsOneButtonPerSpot()
    {
        Start(false);
        Assets.ships[0].mounts.Add(Assets.Component("Utility Mount") as ComponentMount);
        var ship = Launch();
        ship.AutoEquipItem(New("Chaingun"));
        var children = ship.ship.weaponMounts.Select(m => m.children.ToArray()).ToArray();
        Game.Run("key F2", "press MyShip", "frames 30");
        var info = ShipInfoUI.inst;
        Assert.DoesNotContain(info.PreviewShip, Engine.inst.activeShips);
        Assert.DoesNotContain(ship.GetComponent<SensorBehaviour>().targets, t => t.ship == info.PreviewShip);
        Assert.Equal(children, ship.ship.weaponMounts.Select(m => m.children.ToArray()));
        Assert.Single(PlayerShipUI.local.weaponTrackers);
        Assert.False(Game.Logged(" has no "));
        Assert.Equal(6, Slots(info.equipmentList).Length);
        Game.Run("press " + Slot, "press " + Slot, "point EquipmentList", "key Backspace");
        Assert.Equal(2, info.previewTransform.childCount);
    }

    // J17: F2 focuses the ship dialog, the Shop tab switches to the shop; a slot turns to its hover colour with the
    // button cursor tint, to its pressed colour when pressed; over the window the cursor takes the window tint;
    // Escape closes the shop.
    [Fact]
    public void WindowsSwitchByTabTintOnHoverAndCloseWithEscape()
    {
        Start();
        Game.Run("key F2");
        Assert.Same(ShipSelectionDialog.inst, VSWindow.current);
        Game.Run("press ShipSelectionDialog/Tabs/WindowTab(Clone)#2");
        var shop = ComponentShopUI.inst;
        Assert.False(ShipSelectionDialog.inst.Focused());
        Assert.True(shop.Focused());
        Assert.Same(shop, VSWindow.current);

        var cursors = Player.local.wndCursors._default;
        var image = Slots(shop.shopEquipment)[0].targetImages[0];
        Game.Run("point ComponentShopUI", "point ShopList/Viewport/Content/ItemShopSlot(Clone)", "frames 60");
        Assert.True(image.color.r > 0.99f);
        Assert.Same(cursors.GetProcessed(0), Cursor.current);
        Assert.False(Cursor.current.dirty);
        EventSystem.Press(image.gameObject, 0);
        Host.Frames(60);
        EventSystem.Release(image.gameObject, 0);
        Assert.True(image.color.r < 0.31f);
        Game.Run("point ComponentShopUI");
        Assert.Equal(new Color(0, 1, 1), Cursor.current.GetPixels()[0]);

        Game.Run("key Escape");
        Assert.False(shop.Focused());
        Assert.Null(VSWindow.current);
    }

    // J17: with two windows shown from the start (the dialog on top), F2 hides the dialog: it leaves the stack and
    // the shop below it is current again.
    [Fact]
    public void HidingTheTopWindowMakesTheOneBelowCurrent()
    {
        Start();
        foreach (VSWindow w in new VSWindow[] { ComponentShopUI.inst, ShipSelectionDialog.inst })
        {
            var cg = w.GetComponent<CanvasGroup>();
            cg.alpha = 1;
            cg.blocksRaycasts = true;
            VSWindow.StackPush(w);
        }
        Game.Run("key F2");
        Assert.False(ShipSelectionDialog.inst.Focused());
        Assert.Same(ComponentShopUI.inst, VSWindow.current);
        Assert.Equal(new VSWindow[] { ComponentShopUI.inst }, VSWindow.stack);
    }

    // J17 rules: cursor and sprite textures are recoloured from the inverted texture: neutral grey, enemy red,
    // friendly green, shields cyan.
    [Fact]
    public void CursorsAndSpritesRecolourTheInvertedTexture()
    {
        Game.Start();
        var tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
        tex.SetPixels(Enumerable.Repeat(Color.black, 4).ToArray());
        tex.Apply();
        Color grey = new Color(0.88f, 0.88f, 0.88f), red = new Color(0.99f, 0, 0), green = new Color(0, 0.99f, 0);
        Faction us = Assets.playerFaction, them = Assets.enemyFaction;

        var cursors = new Cursors(tex);
        Assert.DoesNotContain(new[] { cursors.neutral, cursors.enemy, cursors.friendly }, t => t.dirty);
        Assert.Equal(new[] { grey, red, green }, new[] { cursors.neutral, cursors.GetFactioned(us, them), cursors.GetFactioned(us, us) }.Select(t => t.GetPixels()[0]));
        var status = new StatusSprite(tex);
        Assert.Equal(new[] { red, new Color(0, 0.99f, 0.99f), green }, new[] { status.health, status.shields, status.friendly }.Select(s => s.texture.GetPixels()[0]));
        var sprites = new FactionedSprite(tex);
        Assert.Equal(new[] { grey, red, green }, new[] { sprites.GetFactioned(null, us), sprites.GetFactioned(us, them), sprites.GetFactioned(us, us) }.Select(s => s.texture.GetPixels()[0]));
    }

    // J18: right-clicking a cargo item opens the Component Menu for it; each item runs its compiled code on release
    // and closes the menu: Broken (its compile error reported at load) does nothing, Info logs, Equip mounts the cooler.
    // (Two right-clicks on a slot within 0.33 s are a double click, so the menu is reopened a little later.)
    [Fact]
    public void RightClickMenuRunsTheItemsScripts()
    {
        var ship = Start();
        Assert.True(Game.Logged("Unexpected symbol"));
        ship.AutoEquipItem(New("Chaingun"));
        var freezer = New("FREEZER!");
        ship.inventory.AddItem(freezer, 1);
        Game.Run("key F2", "press MyShip", "press " + Slot, "press " + Slot, "point " + Slot, "click 1");
        var menu = VS.UI.ContextMenu.current;
        Assert.Same(freezer, menu.component);
        Assert.Equal(new[] { "Info", "Equip", "Broken" }, menu.GetComponentsInChildren<VS.UI.ContextMenuItem>().Select(i => i.Text.text));

        Debug.history.Clear();
        Game.Run("press Component Menu/ContextMenuItem(Clone)#3");
        Assert.False(menu.GetComponent<CanvasGroup>().blocksRaycasts);
        Game.Run("frames 20", "point " + Slot, "click 1", "press Component Menu/ContextMenuItem(Clone)");
        Assert.True(Game.Logged("Component: FREEZER!(Clone)"));
        Game.Run("frames 20", "point " + Slot, "click 1", "press Component Menu/ContextMenuItem(Clone)#2");
        Assert.Same(ship.ship.weaponMounts[0], freezer.Parent);
        Assert.Empty(ship.inventory.items);
        Assert.DoesNotContain(Debug.history, l => l.StartsWith("[Error]"));
    }

    // J18 rule: a script that ends in its own return compiles (the appended return only warns) and runs; so does one
    // ending in a line comment, with a dynamic assembly loaded.
    [Fact]
    public void ScriptEndingInItsOwnReturnCompiles()
    {
        var script = VoidScript.Compile("return 6 * 7;", null);
        Assert.Equal(42, script.runMethod.Invoke(script.instance, null));
        System.AppDomain.CurrentDomain.DefineDynamicAssembly(new System.Reflection.AssemblyName("Dynamic"), System.Reflection.Emit.AssemblyBuilderAccess.Run);
        script = VoidScript.Compile("return 6 * 7; // the answer", null);
        Assert.Equal(42, script.runMethod.Invoke(script.instance, null));
    }
}
