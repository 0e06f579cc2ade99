/*
 * Drives a suspended wheel through a WheelJoint2D motor, reports wheel power through the static
 * WheelPowerActive callback and keeps attached transforms following the wheel. The
 * SpecialForwardAction and SpecialBackAction overrides each spend fuel, publish a power figure and
 * start a coroutine. That coroutine engages the motor with a new target speed for a single physics
 * step. FixedUpdate refreshes the suspension every step. When neither direction is active, it also
 * publishes zero power and switches the motor off.
 */
namespace RC.CarElement
{
    using UnityEngine;


    public class PartSPhBigfootWheel : PartSpecialPhysics
    {

        #region FIELD

        /// <summary>
        /// Subscribers receive the wheel's cached instance ID and a power value. The empty default
        /// lambda lets the callback be invoked without a null check.
        /// </summary>
        public static System.Action<int, float> WheelPowerActive = (int instanceID, float power) => { };
        const int ACCELERATION_COEFF = 1000;
        const float POWER_COEFF = 0.01f;

        [SerializeField]
        private PartSPrWheel partSPrWheel;

        [SerializeField]
        private Transform
                wheelBgTransform,
                wheelTransform;

        [SerializeField]
        private WheelJoint2D wheelSpring;

        [SerializeField]
        private float CurrentWheelPower;

        public BigfootFrontwheelData bigfootFrontwheelData;

        public BigfootBackwheelData bigfootBackwheelData;


        Rigidbody2D CachedRigidbody2D;
        /// <summary>
        /// -1 means the ID has not been fetched yet; the instanceID property fills it on first use.
        /// </summary>
        int instanceIDCache = -1;

        float MAX_SPRING = 4.5f;

        #endregion

        
        //+++++++++++++++++++++++++++++++++++ PROPERTIES ++++++++++++++++++++++++++++++++++++++++

        #region  PROPERTIES
        private int instanceID
        {
            get
            {
                if (instanceIDCache == -1)
                {
                    instanceIDCache = gameObject.GetInstanceID();
                }
                return instanceIDCache;
            }
        }

        #endregion

        protected override void Awake()
        {
            base.Awake();

            CachedRigidbody2D = partSPrWheel.WheelTransform.GetComponent<Rigidbody2D>();

            if (bigfootFrontwheelData.bigfootWheelAttachTranform != null)
            {
                // The attach point's offset from the wheel is stored once, so Update can keep it
                // at the same relative position as the wheel moves. Only translation is kept, not
                // rotation.
                bigfootFrontwheelData.bigfootWheelAttachTranformDeltaPos = bigfootFrontwheelData.bigfootWheelAttachTranform.position - partSPrWheel.WheelTransform.position;
            }
        }

	    protected override void Update()
        {
            base.Update();
            if (bigfootFrontwheelData.bigfootWheelAttachTranform != null)
            {
                bigfootFrontwheelData.bigfootWheelAttachTranform.position = partSPrWheel.WheelTransform.position + bigfootFrontwheelData.bigfootWheelAttachTranformDeltaPos;
            }
        }

        protected override void LateUpdate()
        {
            if (partSPrWheel.AnchorWheelTransform != null)
            {
                // The anchor copies the wheel's x and y but keeps its own z. Its rotation is reset
                // each frame so it does not spin with the wheel.
                Vector3 AnchorWheelTransformPosition = new Vector3(partSPrWheel.WheelTransform.position.x, partSPrWheel.WheelTransform.position.y, partSPrWheel.AnchorWheelTransform.position.z);
                partSPrWheel.AnchorWheelTransform.position = AnchorWheelTransformPosition;
                partSPrWheel.AnchorWheelTransform.rotation = Quaternion.Euler(0, 0, 0);
            }
            if (partSPrWheel.EngineTransform != null)
            {
                // The engine follows the background transform's rotation, and its position gets a
                // random x jitter between -0.1 and SpendFuelTime each frame.
                Vector3 EngineTransformPosition = new Vector3(partSPrWheel.BgTransform.position.x + Random.Range(-0.1f, SpendFuelTime), partSPrWheel.BgTransform.position.y, partSPrWheel.EngineTransform.position.z);
                partSPrWheel.EngineTransform.rotation = partSPrWheel.BgTransform.rotation;
                partSPrWheel.EngineTransform.position = EngineTransformPosition;
            }
        }
        
        protected override void FixedUpdate()
        {
            base.FixedUpdate();
            // FixedUpdate для обсчета развесовки машинки
            springProgressiveCharactersCalculating();

            if (!ActiveForward && !ActiveBack)
            {
                WheelPowerActive(instanceID, 0);
                if (wheelSpring != null)
                {
                    CurrentWheelPower = wheelSpring.jointSpeed;
                    wheelSpring.useMotor = false;
                }
            }
        }
        


        protected override void SpecialForwardAction()
        {
           // A MaxRPM of almost zero disables the wheel: no coroutine starts, no fuel is spent and
           // no power is published.
           if (Mathf.Abs(partSPrWheel.Properties.MaxRPM) < 0.01f)
                return;

            float consumption = partSPrWheel.Properties.Consumption;
            StartCoroutine(IEForwardAction());
            SpendFuel(consumption);

            CurrentWheelPower = Mathf.Abs(wheelSpring.jointSpeed);
            float CarSpeedCoeff = Mathf.Abs(CarBlackBox.exactSpeed);
            // Power grows with fuel consumption, car speed and joint speed. For example,
            // consumption 0.2, speed 10 and joint speed 300 give 0.2 * 10 * 300 * 0.01 = 6.
            float CarPower = consumption * CarSpeedCoeff * CurrentWheelPower * POWER_COEFF;
            WheelPowerActive(instanceID, CarPower);
        }

        System.Collections.IEnumerator IEForwardAction()
        {
            float angularVelocity = CachedRigidbody2D.angularVelocity;
            JointMotor2D motor = wheelSpring.motor;
            // Forward means negative angular velocity here. The motor engages only while
            // angularVelocity is above -MaxRPM, and its target is pushed further negative. With
            // -200, Acceleration 0.5 and a 0.02 s step, the target is -200 - 0.5 * 1000 * 0.02 =
            // -210.
            if (angularVelocity > -partSPrWheel.Properties.MaxRPM)
            {
                // Увеличение угловой скорости
                wheelSpring.useMotor = true;
                float speedZ = angularVelocity - partSPrWheel.Properties.Acceleration * ACCELERATION_COEFF * Time.deltaTime;
                motor.maxMotorTorque = partSPrWheel.Properties.MaxTorque;
                motor.motorSpeed = speedZ;
                // JointMotor2D is a struct, so the edited copy must be assigned back to the joint
                // to take effect.
                wheelSpring.motor = motor;
            }
            // The motor stays engaged for one physics step only, so the action has to keep firing
            // for the wheel to keep accelerating.
            yield return new WaitForFixedUpdate();
            wheelSpring.useMotor = false;
        }

        protected override void SpecialBackAction()
        {
            if (Mathf.Abs(partSPrWheel.Properties.MaxRPM) < 0.01f)
                return;

            float consumption = partSPrWheel.Properties.Consumption;
            StartCoroutine(IEBackwardAction());
            SpendFuel(consumption);

            CurrentWheelPower = Mathf.Abs(wheelSpring.jointSpeed);
            float CarSpeedCoeff = Mathf.Abs(CarBlackBox.exactSpeed);
            float CarPower = consumption * CarSpeedCoeff * CurrentWheelPower * POWER_COEFF;
            WheelPowerActive(instanceID, CarPower);
        }

        System.Collections.IEnumerator IEBackwardAction()
        {
            float angularVelocity = CachedRigidbody2D.angularVelocity;
            JointMotor2D motor = wheelSpring.motor;
            // This mirrors the forward coroutine: it engages only while angular velocity is below
            // MaxRPM and raises the target by Acceleration * 1000 * deltaTime.
            if (angularVelocity < partSPrWheel.Properties.MaxRPM)
            {
                // Увеличение угловой скорости
                wheelSpring.useMotor = true;
                float speedZ = angularVelocity + partSPrWheel.Properties.Acceleration * ACCELERATION_COEFF * Time.deltaTime;
                motor.maxMotorTorque = partSPrWheel.Properties.MaxTorque;
                motor.motorSpeed = speedZ;
                wheelSpring.motor = motor;
            }
            yield return new WaitForFixedUpdate();
            wheelSpring.useMotor = false;
        }

        private void springProgressiveCharactersCalculating() // FixedUpdate() для обсчета развесовки машинки
        {
            MAX_SPRING = partSPrWheel.SuspensionProperties.MAX_SPRING;

            if (wheelTransform == null || wheelSpring == null || wheelBgTransform == null)
                return;

            JointSuspension2D suspension = wheelSpring.suspension;
            float frequency = MAX_SPRING;
            float ratio = 1;
            
            // A frequency near zero is not written, which leaves the joint's existing frequency in
            // place. Damping is fixed at 1 and the suspension angle at 90 degrees.
            if ( Mathf.Abs(frequency) > 0.01f )
                suspension.frequency = frequency;
            suspension.dampingRatio = ratio < 0 ? 0 : ratio;
            suspension.angle = 90;

            wheelSpring.suspension = suspension;
        }

        [System.Serializable]
        public class BigfootFrontwheelData
        {
            public Transform bigfootWheelAttachTranform;

            [HideInInspector]
            public Vector3 bigfootWheelAttachTranformDeltaPos;
        }

        [System.Serializable]
        public class BigfootBackwheelData
        {
        }
    }
}
