// The main scene's windows, as Unity's scene holds them: ShipSelectionDialog, ShipInfoUI and ComponentShopUI (VSWindowTabs
// with a shared tab bar, hidden until focused), their equipment lists, and the prefabs they instantiate.
using UnityEngine;
using UnityEngine.UI;
using VS.Ships;
using VS.UI;
using VS.UI.Windows;

namespace Example
{
    public static class Windows
    {
        public static void Build(Transform canvas)
        {
            var tab = Prefab("WindowTab", 80, 20, typeof(Text), typeof(Button)); // VSWindowTab reads Text and Button on the tab
            var skin = ScriptableObject.CreateInstance<GUISkin>();
            skin.textArea.font = new Font("Arial");
            skin.textArea.fontSize = 12;

            var ships = Window<ShipSelectionDialog>("ShipSelectionDialog", canvas, "Ships", tab);
            var info = Window<ShipInfoUI>("ShipInfoUI", canvas, "Ship info", tab);
            var shop = Window<ComponentShopUI>("ComponentShopUI", canvas, "Shop", tab);
            ships.tabs = info.tabs = shop.tabs = new VSWindowTab[] { ships, shop };

            // Ship selection: one option per ship (Name, Shekels/price), Buy, Launch, Info, MyShip, money.
            var option = Prefab("ShipOption", 300, 30, typeof(Image), typeof(Button));
            Text("Name", option.transform, "");
            Text("Value", Text("Shekels", option.transform, "Shekels").transform, "");
            ships.shipSelectionButtonPrefab = option;
            ships.ships = Assets.ships.ToArray();
            ships.content = (RectTransform)Example.Build.UI("Content", ships.transform).transform;
            ships.buyButton = Example.Build.Button("Buy", ships.transform, "Buy", ships.Buy);
            ships.launchButton = Example.Build.Button("Launch", ships.transform, "Launch", ships.Launch);
            ships.infoButton = Example.Build.Button("Info", ships.transform, "Info", ships.Info);
            ships.myShipButton = Example.Build.Button("MyShip", ships.transform, "My ship", ships.MyInfo);
            ships.moneyText = Text("Money", ships.transform, "");
            ships.birthday = Example.Build.UI("Birthday", ships.transform).AddComponent<RawImage>();
            ships.birthday.gameObject.SetActive(false);
            ships.moneyIngameText = Text("MoneyIngame", canvas, "");

            // Ship info: equipment list, typed info, preview image (rotate/zoom) holding the preview buttons, preview camera.
            info.equipmentList = List("EquipmentList", info, Slot<ItemSlotUI>("ItemSlot"), skin);
            info.infoContentContainer = (RectTransform)Example.Build.UI("InfoContent", info.transform).transform;
            info.infoGUISkin = skin;
            info.audioOnWrite = Example.Build.Clip("Write", 0.05f);
            var preview = Example.Build.UI("ShipPreviewWindow", info.transform, typeof(RawImage)).AddComponent<ShipPreviewWindow>();
            preview.infoUI = info;
            info.previewTransform = (RectTransform)preview.transform;
            info.previewTransform.sizeDelta = new Vector2(400, 300);
            info.previewButtonPrefab = Button<PreviewEquipmentButton>(Prefab("PreviewEquipmentButton", 16, 16)).gameObject;
            // The preview camera renders into the preview image, so a slot's button sits at its pixel in that image.
            info.shipViewRenderTextureCamera = Example.Build.Obj("ShipInfoCamera", null, typeof(Camera)).GetComponent<Camera>();
            info.shipViewRenderTextureCamera.targetTexture = new RenderTexture(400, 300, 16);
            preview.GetComponent<RawImage>().texture = info.shipViewRenderTextureCamera.targetTexture;

            // Component shop: the ship's equipment, the shop's entries, total price, Trade and Trade & equip.
            shop.equipmentList = List("EquipmentList", shop, Slot<ItemSlotUI>("ItemSlot"), skin);
            var shopSlot = Slot<ItemShopSlotUI>("ItemShopSlot");
            var shopSlotUI = shopSlot.GetComponent<ItemShopSlotUI>();
            shopSlotUI.priceText = Text("Price", shopSlot.transform, "");
            shopSlotUI.contextMenu = Assets.shopMenu;
            shop.shopEquipment = List("ShopList", shop, shopSlot, skin);
            shop.shopData = Assets.shop;
            shop.priceTotal = Text("PriceTotal", shop.transform, "0");
            shop.tradeButton = Example.Build.Button("Trade", shop.transform, "Trade", shop.Trade);
            Example.Build.Button("TradeAndEquip", shop.transform, "Trade & equip", shop.TradeAndAutoEquip);
        }

        // A hidden window (CanvasGroup at alpha 0) with its title and tab bar.
        static T Window<T>(string name, Transform canvas, string title, GameObject tab) where T : VSWindowTab
        {
            var go = Example.Build.UI(name, canvas, typeof(Image));
            var cg = go.AddComponent<CanvasGroup>();
            cg.alpha = 0;
            cg.interactable = cg.blocksRaycasts = false;
            var w = go.AddComponent<T>();
            w.displayName = title;
            w.displayNameText = Text("Title", go.transform, "");
            w.windowTabPrefab = tab;
            w.windowTabsParent = (RectTransform)Example.Build.UI("Tabs", go.transform).transform;
            return w;
        }

        // A scroll view as Unity makes it: List/Viewport/Content, so a slot's fourth parent is the window.
        static VSEquipmentList List(string name, ShipEquipmentUI window, GameObject slotPrefab, GUISkin skin)
        {
            var list = Example.Build.UI(name, window.transform, typeof(Image)).AddComponent<VSEquipmentList>();
            var viewport = Example.Build.UI("Viewport", list.transform);
            list.equipmentContentContainer = (RectTransform)Example.Build.UI("Content", viewport.transform).transform;
            list.itemSlotPrefab = slotPrefab;
            list.infoGUISkin = skin;
            list.equipmentUI = window;
            return list;
        }

        static GameObject Slot<T>(string name) where T : ItemSlotUI
        {
            var slot = Button<T>(Prefab(name, 300, 24));
            slot.icon = Example.Build.Image("Icon", slot.transform);
            slot.nameText = Text("Name", slot.transform, "");
            slot.weightText = Text("Weight", slot.transform, "");
            slot.quantityText = Text("Quantity", slot.transform, "");
            slot.parentNameText = Text("Parent", slot.transform, "");
            slot.borderBG = Example.Build.UI("Border", slot.transform).AddComponent<RawImage>();
            return slot.gameObject;
        }

        // A VSWindowButton tinting the image on its object: one colour state per target image.
        static T Button<T>(GameObject go) where T : VSWindowButton
        {
            var b = go.AddComponent<T>();
            b.targetImages = new[] { go.AddComponent<Image>() };
            b.colorState = new[] { new VSWindowButton.ColorState {
                up = Color.gray, highlighted = Color.white, pressed = new Color(0.3f, 0.3f, 0.3f), disabled = Color.clear } };
            return b;
        }

        static GameObject Prefab(string name, float width, float height, params System.Type[] components)
        {
            var go = Example.Build.Prefab(name, typeof(RectTransform));
            ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
            foreach (var t in components) go.AddComponent(t);
            return go;
        }

        static Text Text(string name, Transform parent, string text) { return Example.Build.Text(name, parent, text); }
    }
}
