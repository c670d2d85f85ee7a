/*
 * Drives a nebula's particle layers and the global fog from the main camera's distance, in edit
 * mode as well as in play. OnEnable finds or creates the Inner, Outer and InnerParented children
 * and the outer ParticleSystem, and Start hides the inner layers. Each Update compares the outer
 * emitter's shape radius with the camera distance. Outside that radius the inner layers stop
 * emitting and fog is off. Inside it, the inner layers turn on, with the camera-following one
 * reparented to the camera, a GlobalFog is found or added on the camera, and fog density rises
 * while the outer alpha falls with depth.
 */
using UnityEngine;
using VS;
using VS.Ships;

namespace VS.Universe.Nebula
{
    [ExecuteInEditMode]
    public class NebulaBehaviour : MonoBehaviour
    {
        public ParticleSystem outerTotal;

        public UnityStandardAssets.ImageEffects.GlobalFog fog;
        public Shader fogShader;

        public GameObject inner;
        public GameObject outer;

        public GameObject innerParentToCamera;

        GradientAlphaKey outerAlphaKey;
        GradientColorKey[] colorKeys;
        GradientAlphaKey[] alphaKeys;

        ParticleSystem.MinMaxGradient mmGrad;

        public float density = 1f;
        public float farMaxDensity = 1f;

        void ConfigDefaultParticleSystem(ParticleSystem p)
        {
        }

        /// <summary>
        /// Returns the direct child with this name, creating an empty one under this transform when
        /// it is absent, so repeated enables reuse the same children.
        /// </summary>
        GameObject FindOrCreateChild(string name)
        {
            GameObject child = null;
            Transform childT;
            if (child == null)
            {
                childT = transform.FindChild(name);
                if (childT == null)
                {
                    child = new GameObject(name);
                    child.transform.SetParent(transform);
                }
                else
                {
                    child = childT.gameObject;
                }
            }
            return child;
        }

        private void OnEnable() {
            inner = FindOrCreateChild("Inner");
            outer = FindOrCreateChild("Outer");
            innerParentToCamera = FindOrCreateChild("InnerParented");
            
            if (outerTotal == null)
            {
                outerTotal = outer.GetComponent<ParticleSystem>();
                if (outerTotal == null)
                {
                    outerTotal = outer.AddComponent<ParticleSystem>();
                }
            }
        }

        // Use this for initialization
        void Start()
        {
            // Start runs after OnEnable, so the children exist here; the inner layers start hidden
            // and the outer particles at full-lifetime alpha.
            inner.SetActive(false);
            innerParentToCamera.SetActive(false);

            SetOuterAlpha(1f);
        }
        
        /// <summary>
        /// Replaces the outer colour-over-lifetime with white whose alpha falls from 1 at birth to
        /// 0 at the lifetime fraction given by alpha. A smaller value therefore fades particles
        /// sooner. Assigning through the module struct applies to the system, because Unity's
        /// particle modules are views onto it.
        /// </summary>
        public void SetOuterAlpha(float alpha)
        {
            var colorModule = outerTotal.colorOverLifetime;
            Gradient g;

            g = new Gradient();
            colorKeys = new GradientColorKey[1];
            alphaKeys = new GradientAlphaKey[2];
            colorKeys[0] = new GradientColorKey(Color.white, 0f);
            alphaKeys[0] = new GradientAlphaKey(1f, 0f);
            alphaKeys[1] = new GradientAlphaKey(0f, alpha);
            outerAlphaKey = alphaKeys[1];
            g.SetKeys(colorKeys, alphaKeys);
            mmGrad = new ParticleSystem.MinMaxGradient(g);
            colorModule.color = mmGrad;
        }

        void ParentInner()
        {
            if (Camera.main != null && innerParentToCamera.transform.parent != Camera.main.transform)
            {
                innerParentToCamera.transform.SetParent(Camera.main.transform, false);
                innerParentToCamera.transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// Recursively switches emission for every ParticleSystem in the subtree. Turning it on
        /// activates each object and starts systems that weren't emitting, pre-filling half of
        /// maxParticles when playOnAwake is set. Turning it off stops emitting systems but leaves
        /// the objects active.
        /// </summary>
        void EnableAllParticleSystemEmissionDownwards(Transform parent, bool enabled)
        {
            if (enabled)
            {
                parent.gameObject.SetActive(true);
            }
            ParticleSystem[] systems = parent.GetComponents<ParticleSystem>();

            foreach (ParticleSystem system in systems)
            {
                if (system.enableEmission != enabled && enabled)
                {
                    if (system.playOnAwake)
                    {
                        system.Emit(system.maxParticles / 2);
                    }
                    system.Play();
                }

                if (!enabled && system.enableEmission)
                {
                    system.Stop();
                }

                system.enableEmission = enabled;
            }

            for (var i = 0; i < parent.childCount; i++)
            {
                EnableAllParticleSystemEmissionDownwards(parent.GetChild(i), enabled);
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (Camera.main != null)
            {
                float radiusRatio;


                // A ratio above 1 means the camera is nearer to the centre than the outer radius.
                radiusRatio = outerTotal.shape.radius / Vector3.Distance(Camera.main.transform.position, transform.position);



                if (Mathf.Abs(radiusRatio) < 1)
                {
                    EnableAllParticleSystemEmissionDownwards(inner.transform, false);
                    EnableAllParticleSystemEmissionDownwards(innerParentToCamera.transform, false);

                    radiusRatio = 0;
                    RenderSettings.fog = false;
                    // A destroyed component compares equal to null afterwards, so re-entering the
                    // nebula finds or adds a fresh GlobalFog.
                    if (fog != null) Destroy(fog);
                }
                else
                {
                    
                    // The inner layers switch on only a margin deeper than the fog. With radius
                    // 1000 the ratio must exceed 1.05, a distance below about 952; between that
                    // and 1000 they keep their last state.
                    if (Mathf.Abs(radiusRatio) > 1+50/(outerTotal.shape.radius))
                    {
                        ParentInner();
                        EnableAllParticleSystemEmissionDownwards(inner.transform, true);
                        EnableAllParticleSystemEmissionDownwards(innerParentToCamera.transform, true);
                    }
                    

                    if (fog == null)
                    {
                        fog = Camera.main.GetComponent<UnityStandardAssets.ImageEffects.GlobalFog>();
                        if (fog == null)
                        {
                            fog = Camera.main.gameObject.AddComponent<UnityStandardAssets.ImageEffects.GlobalFog>();
                            fog.fogShader = fogShader;
                            fog.excludeFarPixels = false;
                            fog.heightFog = false;
                            // The fog colour is taken from the outer particles' start colour only
                            // when the component is first added.
                            RenderSettings.fogColor = outerTotal.startColor;
                        }
                        
                    }
                    RenderSettings.fog = true;
                    // Fog grows with depth: radius 1000 at distance 500 gives ratio 2, so √(1 ×
                    // 0.08) ≈ 0.283 and an outer alpha of 1 − 0.311 ≈ 0.689. The factor reaches 1
                    // once the ratio passes 13.5, a distance of about 74.
                    float fogFac = Mathf.Clamp01(Mathf.Sqrt((Mathf.Abs(radiusRatio) - 1) * (outerTotal.shape.radius * 0.00008f)));
                    SetOuterAlpha(Mathf.Clamp(1f - fogFac * 1.1f, 0.01f, 1f));
                    fog.d = fogFac * farMaxDensity - 0.001f;
                    RenderSettings.fogDensity = fogFac * density * 0.001f;
                }
            }
        }
    }
}
