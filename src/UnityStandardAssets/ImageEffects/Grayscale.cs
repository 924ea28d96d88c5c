/*
 * Applies a grayscale image effect. Each rendered frame, it pushes the ramp texture, intensity,
 * brightness, contrast and tint into the base class material and blits the source through it.
 * EnableGrayscale and DisableGrayscale toggle the component. The coroutines step intensity in 0.1
 * increments and then restore its starting value.
 */
using System.Collections;
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    [ExecuteInEditMode]
    [AddComponentMenu("Image Effects/Color Adjustments/Grayscale")]
    public class Grayscale : ImageEffectBase
    {
        public Texture textureRamp;

        [Range(0f, 1f)]
        public float intensity;

        [Range(0f, 2f)]
        public float brightness = 1f;

        [Range(0f, 5f)]
        public float contrast = 1f;

        public Color color_value = Color.white;

        // Called by camera to apply image effect
        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            //Apply texture ramp and intensity
            material.SetTexture("_RampTex", textureRamp);
            material.SetFloat("_intensity", intensity);
            material.SetFloat("_brightness", brightness);
            material.SetFloat("_contrast", contrast);
            material.SetColor("_Color", color_value);
            // Renders source into destination using the configured material.
            Graphics.Blit(source, destination, material);
        }

        public void EnableGrayscale()
        {
            // Turning the component back on lets Unity call OnRenderImage again.
            enabled = true;
        }

        public void DisableGrayscale()
        {
            disable();
        }

        IEnumerator increaseIntensity()
        {
            float preViousValue = intensity;
            for (float i = 0; i <= preViousValue; i = i + 0.1f)
            {
                intensity = i;
                yield return new WaitForSeconds(0.1f);
            }
            intensity = preViousValue;
        }

        IEnumerator decreaseIntensity()
        {
            float preViousValue = intensity;
            // The wait shrinks as the start value grows, so each 0.1 step takes 0.1/start seconds
            // and the fade lasts about one second overall.
            float waitTime = 0.1f / preViousValue;
            for (float i = preViousValue; i >= 0; i = i - 0.1f)
            {
                intensity = i;
                yield return new WaitForSeconds(waitTime);
            }
            // Intensity ends back at its starting value rather than at zero.
            intensity = preViousValue;
        }

        void disable()
        {
            enabled = false;
        }
    }
}
