/*
 * Dynamo wheel that fills its own tank while spun fast enough, hands the full tank to the level's
 * energy, then drains back to zero before charging again. FixedUpdate picks the phase from
 * isRecharge. Charging adds an amount that rises with spin speed. Discharging first counts down
 * the blink steps and then empties the tank. Both use a shared timer, so the tank changes at most
 * once per RechargeFuelTime. The Tank setter switches phases, Update shows the level on the
 * indicator transforms, and friction torque and a progressive suspension are applied every physics
 * step.
 */
namespace RC.CarElement
{
    using UnityEngine;
    using System;

    public class PartSPhGenerator : PartSpecialPhysics
    {
        #region FIELD
        [SerializeField]
        private PartSPrGenerator partSProperties;

        [SerializeField]
        private Transform dynamoBgTransform;

        [SerializeField]
        private Transform dynamoTransform;

        [SerializeField]
        private WheelJoint2D dynamoSpring;

        [SerializeField]
        private Transform[] levelsOfRechargeTransform;

        [SerializeField]
        private float LAMBDA = 1.5f;

        [SerializeField]
        private float MIN_ANGULAR_VELOCITY = 5f;

        [SerializeField]
        private float ANGULAR_FRICTION_COEFFICIENT = 0.05f;

        protected const float RechargeFuelTime = 0.1f;
        protected float RechargeFuelTimer;
        protected int blink;
        protected float tankCashe;
        protected bool isRecharge = true;

        private Rigidbody2D thisRigidbody;

        float MAX_SPRING = 4.5f,
              MAX_DAMPER = 1f,

              TOP_WHEEL_POSITION = 0.5f,             //множитель положения колеса при котором достигается ремакс спрингов; высший множитель
              BOTTOM_WHEEL_POSITION = -0.3f,          //множитель положения колеса при котором достигается ремакс спрингов; низший множитель
              FREE_WHEEL_ZONE_TOP = 0.1f,            //множитель зоны свободного вращения колеса в верхней полосе хода
              FREE_WHEEL_ZONE_BOTTOM = -0.1f;                        //множитель зоны свободного вращения колеса в нижней полосе хода
        #endregion

        protected float Tank
        {
            get 
            {
                return tankCashe; 
            }
            set
            {
                tankCashe = value;
                // Reaching capacity clamps the tank, credits the full capacity to
                // CurrentLevel.energy, starts four blink steps and switches to draining. Reaching
                // zero switches back to charging.
                if(tankCashe >= partSProperties.Properties.Capacity)
                {
                    tankCashe = partSProperties.Properties.Capacity;
                    CoreData.CurrentLevel.energy += tankCashe;
                    blink = 4;
                    isRecharge = false;
                }
                else if(tankCashe <= 0)
                {
                    tankCashe = 0;
                    isRecharge = true;
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();
            thisRigidbody = partSProperties.WheelTransform.GetComponent<Rigidbody2D>();
        }

        protected override void Update()
        {
            base.Update();

            var lastElement = levelsOfRechargeTransform.Length - 1;
            if (isRecharge)
            {
                // While charging, the count is scaled to Length - 1 and lit from index 0 upward.
                // With five indicators and the tank at 99%, (int)(4 * 0.99) = 3 lights indices 0
                // to 2.
                var enablePartsCount = (int)((levelsOfRechargeTransform.Length - 1) * Tank / partSProperties.Properties.Capacity);

                for (int i = 0; i < enablePartsCount; i++)
                {
                    levelsOfRechargeTransform[i].gameObject.SetActive(true);
                }
                for (int i = enablePartsCount; i <= lastElement; i++)
                {
                    levelsOfRechargeTransform[i].gameObject.SetActive(false);
                }
            }
            else if(blink >= 0)
            {
                // During blinking, every indicator except the last stays on. The last follows
                // blink's parity, so it is on at 4, 2 and 0.
                levelsOfRechargeTransform[lastElement].gameObject.SetActive(blink % 2 == 0);
                for (int i = 0; i < lastElement; i++)
                {
                    levelsOfRechargeTransform[i].gameObject.SetActive(true);
                }
            }
            else
            {
                // While draining, the count uses the full Length and lights from the last index
                // downward. With five indicators at half tank, (int)(5 * 0.5) = 2 lights indices 4
                // and 3.
                var enablePartsCount = (int)(levelsOfRechargeTransform.Length * Tank / partSProperties.Properties.Capacity);

                for (int i = lastElement; i >= lastElement - enablePartsCount + 1; i--)
                {
                    levelsOfRechargeTransform[i].gameObject.SetActive(true);
                }
                for (int i = lastElement - enablePartsCount; i >= 0; i--)
                {
                    levelsOfRechargeTransform[i].gameObject.SetActive(false);
                }
            }
        }

        protected override void LateUpdate()
        {
            if (partSProperties.AnchorWheelTransform != null)
            {
                var AnchorWheelTransformPosition = new Vector3(partSProperties.WheelTransform.position.x, partSProperties.WheelTransform.position.y, partSProperties.AnchorWheelTransform.position.z);
                partSProperties.AnchorWheelTransform.position = AnchorWheelTransformPosition;
                partSProperties.AnchorWheelTransform.rotation = Quaternion.Euler(0, 0, 0);
            }
            if (partSProperties.EngineTransform != null)
            {
                // This uses the same follow logic as the wheel parts, with a symmetric x jitter of
                // plus or minus 0.1.
                var EngineTransformPosition = new Vector3(partSProperties.BgTransform.position.x + UnityEngine.Random.Range(-0.1f, 0.1f), partSProperties.BgTransform.position.y, partSProperties.EngineTransform.position.z);
                partSProperties.EngineTransform.rotation = partSProperties.BgTransform.rotation;
                partSProperties.EngineTransform.position = EngineTransformPosition;
            }
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();
            // FixedUpdate для обсчета развесовки машинки
            springProgressiveCharactersCalculating();

            var angularVelocity = thisRigidbody.angularVelocity;
            var absAngularVelocity = Math.Abs(angularVelocity);

            if(!isRecharge)
            {
                // Draining takes ten times Reconsumption per timer tick, whatever the spin.
                Discharge(partSProperties.Properties.Reconsumption * 10);
            }
            else if (absAngularVelocity > MIN_ANGULAR_VELOCITY)
            {
                // The charge factor is 1 - e^(-LAMBDA * |ω|). With LAMBDA 1.5 and |ω| = 5.1 it is
                // already about 0.9995, so above MIN_ANGULAR_VELOCITY charging runs at almost the
                // full Reconsumption.
                var exponentialLambda = 1f - (float)Math.Exp(-LAMBDA * absAngularVelocity);
                if (exponentialLambda < 0)
                {
                    exponentialLambda = 0;
                }
                RechargeFuel(partSProperties.Properties.Reconsumption * exponentialLambda);
                // Above the threshold, friction is a constant torque of 0.05 * 5 = 0.25 opposing
                // the spin. Below it, friction is proportional, such as -0.05 * 4 = -0.2 at ω = 4.
                // The two forms meet at ω = 5.
                thisRigidbody.AddTorque(-ANGULAR_FRICTION_COEFFICIENT * MIN_ANGULAR_VELOCITY * Math.Sign(angularVelocity));
            }
            else
            {
                thisRigidbody.AddTorque(-ANGULAR_FRICTION_COEFFICIENT * angularVelocity);
            }
        }

        private void springProgressiveCharactersCalculating() // FixedUpdate() для обсчета развесовки машинки
        {
            // The suspension tuning is reloaded from the properties every step, before the null
            // check.
            MAX_SPRING = partSProperties.SuspensionProperties.MAX_SPRING;
            MAX_DAMPER = partSProperties.SuspensionProperties.MAX_DAMPER;
            FREE_WHEEL_ZONE_TOP = partSProperties.SuspensionProperties.FREE_WHEEL_ZONE_TOP;
            FREE_WHEEL_ZONE_BOTTOM = partSProperties.SuspensionProperties.FREE_WHEEL_ZONE_BOTTOM;
            TOP_WHEEL_POSITION = partSProperties.SuspensionProperties.TOP_WHEEL_POSITION;
            BOTTOM_WHEEL_POSITION = partSProperties.SuspensionProperties.BOTTOM_WHEEL_POSITION;


            if (dynamoTransform == null || dynamoSpring == null || dynamoBgTransform == null)
                return;

            JointSuspension2D suspension = dynamoSpring.suspension;
            float distLocalBgxTR = 0,
                     distLocalBgX = dynamoTransform.localPosition.y - dynamoBgTransform.localPosition.y;

            // Inside the free zone the factor stays 0. Outside it, InverseLerp maps the travel to
            // 0..1. With the defaults, 0.3 gives InverseLerp(0.1, 0.5, 0.3) = 0.5, so the
            // frequency is 0.5 * 4.5 = 2.25. Likewise, -0.2 gives InverseLerp(-0.1, -0.3, -0.2) =
            // 0.5.
            if (distLocalBgX > FREE_WHEEL_ZONE_TOP)
                distLocalBgxTR = Mathf.InverseLerp(FREE_WHEEL_ZONE_TOP, TOP_WHEEL_POSITION, distLocalBgX);
            else if (distLocalBgX < FREE_WHEEL_ZONE_BOTTOM)
                distLocalBgxTR = Mathf.InverseLerp(FREE_WHEEL_ZONE_BOTTOM, BOTTOM_WHEEL_POSITION, distLocalBgX);

            float frequency = distLocalBgxTR * MAX_SPRING,
                     ratio = MAX_DAMPER;


            // A zero factor leaves the joint's previous frequency in place instead of writing 0.
            if (frequency != 0) suspension.frequency = frequency;
            suspension.dampingRatio = ratio < 0 ? 0 : ratio;
            suspension.angle = 90;

            dynamoSpring.suspension = suspension;
        }

        protected virtual void RechargeFuel(float reconsumption = 0)
        {
            // The timer is shared with Discharge and only grows on calls that apply no change, so
            // the tank moves in steps. When called from FixedUpdate, Time.deltaTime is the fixed
            // step.
            if (RechargeFuelTimer >= RechargeFuelTime)
            {
                Tank += reconsumption;

                RechargeFuelTimer = 0;
            }
            else
            {
                RechargeFuelTimer += Time.deltaTime;
            }
        }
        protected virtual void Discharge(float consumption = 0)
        {
            if (RechargeFuelTimer >= RechargeFuelTime)
            {
                // Starting from blink 4, five timer ticks count down to -1 before any energy is
                // drained.
                if (blink < 0)
                {
                    Tank -= consumption;
                }
                else
                {
                    blink--;
                }

                RechargeFuelTimer = 0;
            }
            else
            {
                RechargeFuelTimer += Time.deltaTime;
            }
        }
    }
}
