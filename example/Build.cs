// Plain helpers for the scene and asset wiring that Unity's scene and asset files would hold.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Build
    {
        // A scene object, optionally under a parent, with the given components added in order.
        public static GameObject Obj(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (var t in components) go.AddComponent(t);
            return go;
        }

        // A prefab: kept out of the scene and copied by Instantiate. Components added to it get no Awake.
        public static GameObject Prefab(string name, params Type[] components)
        {
            var go = GameObject.Asset(name);
            foreach (var t in components) go.AddComponent(t);
            return go;
        }

        // A UI object (RectTransform) under parent.
        public static GameObject UI(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (var t in components) go.AddComponent(t);
            return go;
        }

        public static Text Text(string name, Transform parent, string text)
        {
            var t = UI(name, parent).AddComponent<Text>();
            t.text = text;
            return t;
        }

        public static Image Image(string name, Transform parent)
        {
            return UI(name, parent).AddComponent<Image>();
        }

        // A button with a child "Text" label, as Unity's default button.
        public static Button Button(string name, Transform parent, string label, UnityEngine.Events.UnityAction onClick = null)
        {
            var go = UI(name, parent, typeof(Image));
            var b = go.AddComponent<Button>();
            Text("Text", go.transform, label);
            if (onClick != null) b.onClick.AddListener(onClick);
            return b;
        }

        // A blank texture: missing art is a blank placeholder.
        public static Texture2D Texture(int size = 8)
        {
            var t = new Texture2D(size, size, TextureFormat.RGBA32, false);
            var px = new Color[size * size];
            for (int i = 0; i < px.Length; i++) px[i] = Color.white;
            t.SetPixels(px);
            t.Apply();
            return t;
        }

        public static Sprite Sprite(int size = 8)
        {
            return UnityEngine.Sprite.Create(Texture(size), new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f), 100f);
        }

        // A blank sound: missing sound is a blank placeholder.
        public static AudioClip Clip(string name, float seconds = 10f)
        {
            return AudioClip.Create(name, (int)(44100 * seconds), 2, 44100, false);
        }
    }
}
