/*
 * Keeps a snow particle system above the camera and scales its emission with rover speed. On
 * enable it subscribes to camera-position and speed events and sets the emission rate's maximum to
 * minEmissionRate. Each speed change maps the absolute rover speed linearly onto the emission
 * rate. Each camera move places the emitter at the camera's x and half a view height above the
 * camera's y.
 */
using System;
using UnityEngine;

namespace RC.ActionObjects
{
    public class Snowfall : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem snowfallSystem;

        [Header("Snowfall settings")]
        [Tooltip("Min emission rate.")]
        [Range(10, 100)]
        [SerializeField]
        private float minEmissionRate;

        [Tooltip("Min emission rate.")]
        [Range(10, 100)]
        [SerializeField]
        private float maxEmissionRate;

        private const float maxSpeed = 120;

        // Caches
        private Transform snowfallTrCache;

        private Transform snowfallTr
        {
            get
            {
                if (snowfallTrCache == null)
                {
                    snowfallTrCache = gameObject.transform;
                }

                return snowfallTrCache;
            }

            set
            {
                snowfallTrCache = value;
            }
        }

        private void OnEnable()
        {
            GlobalCam.ChangeCameraPostion += cameraPositionWasChanged;
            CarBlackBox.speedWasChanged += roverSpeedWasChanged;

            configurateParticleSystem();
        }

        private void OnDisable()
        {
            GlobalCam.ChangeCameraPostion -= cameraPositionWasChanged;
            CarBlackBox.speedWasChanged -= roverSpeedWasChanged;
        }

        private void configurateParticleSystem()
        {
            // The MinMaxCurve is a value copy, so the modified rate has to be assigned back to the
            // emission module to take effect.
            ParticleSystem.EmissionModule emission = snowfallSystem.emission;

            ParticleSystem.MinMaxCurve limitRate = emission.rate;
            limitRate.constantMax = minEmissionRate;

            emission.rate = limitRate;
        }

        private void roverSpeedWasChanged()
        {
            float currentSpeed = Math.Abs(CarBlackBox.exactSpeed);
            // The slope is (max − min) / 120 per unit of speed. For example, min 20 and max 80
            // give 0.5, so speed 60 yields a rate of 50. The result is not clamped, so speed 150
            // yields 95, which exceeds maxEmissionRate.
            float newEmissionRate = Math.Abs((maxEmissionRate - minEmissionRate) / maxSpeed) * (float)Math.Round(currentSpeed, 2) + minEmissionRate;

            ParticleSystem.EmissionModule emission = snowfallSystem.emission;

            ParticleSystem.MinMaxCurve limitRate = emission.rate;
            limitRate.constantMax = newEmissionRate;

            emission.rate = limitRate;
        }

        private void cameraPositionWasChanged(Vector2 position)
        {
            // Half the view height in world units: zoom 1, 1080 px and 100 pixels per meter give
            // 5.4. The emitter sits that far above the camera at z = −10.
            float height = CameraConfig.CameraZoomFactor * CameraConfig.ScreenHeight / CameraConfig.PixelsPerMeter / 2;
            snowfallTr.position = new Vector3(position.x, position.y + height, -10);
        }
    }
}
