/*
 * Chooses and plays background music from how close enemies are to the player's ship and how fast
 * it moves. The Updater coroutine runs once a second: CalcDanger scores nearby enemies,
 * ChangeStyle records the chosen style, and a change fades the current clip out over three seconds
 * before PlayCurrentStyle plays a random clip from the matching TrackList. Without a change, a
 * finished clip is followed by another of the same style. The canSwitch flag, shared by
 * PlayChangedStyle and FadeOut, keeps to one fade at a time. An AudioSource must sit on the same
 * GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VS.Ships;
using VS.Sensor;
using UnityEngine.Events;

namespace VS.Music {

    /// <summary>
    /// Serializable so each clip list can be filled in the Unity inspector.
    /// </summary>
    [System.Serializable]
    public class TrackList {
        public List<AudioClip> data;

        /// <summary>
        /// The integer Random.Range excludes its upper bound, so the index runs from 0 to Count-1;
        /// an empty list yields null.
        /// </summary>
        public AudioClip GetRandomClip() {
            if (data.Count == 0) return null;
            return data[Random.Range(0, data.Count)];
        }
    }

    public class MusicEngine : MonoBehaviour {
        AudioSource src;

        public TrackList normal;
        public TrackList danger;
        public TrackList travel;
        public TrackList anticipation;

        public MusicStyle currentStyle;
        bool canSwitch = true;

        float lastDanger = 0;

        void Start() {
            src = GetComponent<AudioSource>();
            // Looping stays off so isPlaying turns false at a clip's end and
            // KeepPlayingCurrentStyle starts another clip of the same style.
            src.loop = false;
            StartCoroutine(Updater());
        }

        void Update() {

        }

        /// <summary>
        /// Returns true only when the style differs, and only that starts a fade.
        /// </summary>
        bool ChangeStyle(MusicStyle style) {
            if (style != currentStyle) {
                currentStyle = style;
                return true;
            }
            return false;
        }

        IEnumerator Updater() {
            while (true) {
                yield return new WaitForSeconds(1);
                float danger = CalcDanger();
                bool styleChanged = false;
                // Thresholds are tested from highest down, and speed only matters below 0.5
                // danger; more than 100 units per second counts as travel.
                if (danger >= 1f) {
                    styleChanged = ChangeStyle(MusicStyle.DANGER);
                } else if (danger >= 0.5f) {
                    styleChanged = ChangeStyle(MusicStyle.ANTICIPATION);
                } else if (PlayerShipUI.local != null && PlayerShipUI.local.motor != null) {
                    if (PlayerShipUI.local.motor.rb.velocity.magnitude > 100) {
                        styleChanged = ChangeStyle(MusicStyle.TRAVEL);
                    } else {
                        styleChanged = ChangeStyle(MusicStyle.NORMAL);
                    }
                } else {
                    styleChanged = ChangeStyle(MusicStyle.NORMAL);
                }

                if (styleChanged) {
                    Debug.Log("PLAY MUSAC!");
                    PlayChangedStyle();
                } else {
                    KeepPlayingCurrentStyle();
                }

                lastDanger = danger;
            }
        }

        void KeepPlayingCurrentStyle() {
            if (!src.isPlaying) {
                PlayCurrentStyle();
            }
        }

        void PlayChangedStyle() {
            // A change during a running fade waits for it: that fade ends in the newest style.
            if (canSwitch) StartCoroutine(FadeOut(3, PlayCurrentStyle));
        }


        IEnumerator FadeOut(float fadeTime, UnityAction callback, object[] args = null) {
            float initialVolume = src.volume;
            canSwitch = false;
            while (src.volume > 0) {
                // Each frame removes the same share of the starting volume, so it reaches zero
                // after about fadeTime seconds: at volume 0.8, fadeTime 3 and 0.02 s frames, each
                // step removes about 0.0053, taking about 150 frames.
                src.volume -= initialVolume * Time.deltaTime / fadeTime;
                yield return new WaitForEndOfFrame();
            }

            src.Stop();
            // Restored after Stop so the next clip starts at the volume the fade began from.
            src.volume = initialVolume;
            canSwitch = true;
            callback.DynamicInvoke(args);
        }

        
        void PlayCurrentStyle() {
            switch (currentStyle) {
                case MusicStyle.ANTICIPATION:
                    src.clip = anticipation.GetRandomClip();
                    break;
                case MusicStyle.DANGER:
                    src.clip = danger.GetRandomClip();
                    break;
                case MusicStyle.NORMAL:
                    src.clip = normal.GetRandomClip();
                    break;
                case MusicStyle.TRAVEL:
                    src.clip = travel.GetRandomClip();
                    break;
            }
            src.Play();
        }

        float CalcDanger() {
            // While the player's ship is destroyed its motor is gone too.
            if (PlayerShipUI.local == null || PlayerShipUI.local.motor == null) { return 0f; }
            List<SensorBehaviour.Target> dangers = PlayerShipUI.local.sensor.targets.FindAll(a => a.enemy);
            float danger = 0f;
            for (int i = 0; i < dangers.Count; i++) {
                if (dangers[i].transform == null) { continue; }
                // Each enemy adds 12.5 divided by the square root of its distance: one enemy at
                // 156.25 units gives 12.5/12.5 = 1 (DANGER), one at 625 gives 0.5 (ANTICIPATION),
                // and two at 625 add up to 1. The sum is then clamped to 0..1.
                danger += 12.5f / Mathf.Sqrt(Vector3.Distance(PlayerShipUI.local.motor.transform.position, dangers[i].transform.position));
            }
            danger = Mathf.Clamp01(danger);
            return danger;
        }

    }

}
