// Stand-in for the Unity engine's 2D physics types (bodies, colliders, joints, contacts, Physics2D): plain holders of their values, no simulation, written for this project's build.
using System;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public class PhysicsMaterial2D : Object
    {
        public PhysicsMaterial2D()
        {
        }
    }

    // No physics step runs here. A force changes the velocity at once by what one fixed step of it
    // would give (an impulse by its whole amount); nothing else moves the body.
    public sealed class Rigidbody2D : Component
    {
        [SerializeField]
        private float m_Mass = 1f;
        /// <summary>
        /// Inertia stays 1 and nothing can set it, so a torque of 1 in Force mode with
        /// fixedDeltaTime 0.02 adds 1 / 1 × 0.02 × 57.3 ≈ 1.15 degrees per second whatever the
        /// body's shape; Unity works inertia out from the body's mass and its colliders.
        /// </summary>
        [SerializeField]
        private float m_Inertia = 1f;
        [SerializeField]
        private Vector2 m_Velocity;
        [SerializeField]
        private float m_AngularVelocity;
        [SerializeField]
        private Vector2 m_CenterOfMass;

        private Rigidbody2D()
        {
        }

        public float mass
        {
            get { return m_Mass; }
            set { m_Mass = Math.Max(value, 0.0001f); }
        }

        public Vector2 velocity
        {
            get { return m_Velocity; }
            set
            {
                m_Velocity = value;
            }
        }

        // Degrees per second.
        public float angularVelocity
        {
            get { return m_AngularVelocity; }
            set
            {
                m_AngularVelocity = value;
            }
        }

        // Local to the body.
        public Vector2 centerOfMass
        {
            get { return m_CenterOfMass; }
            set { m_CenterOfMass = value; }
        }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        // Degrees around z.
        public float rotation
        {
            // Read back through the transform's Euler angles, so the value comes wrapped into 0 to
            // 360 (setting -90 reads 270, setting 450 reads 90); Unity's body rotation keeps the
            // angle as it was set.
            get { return transform.rotation.eulerAngles.z; }
            set { transform.rotation = Quaternion.Euler(0f, 0f, value); }
        }

        /// <summary>
        /// Moves the object at once; Unity applies MovePosition during the next physics update.
        /// </summary>
        public void MovePosition(Vector2 position)
        {
            this.position = position;
        }

        public void AddForce(Vector2 force)
        {
            AddForce(force, ForceMode2D.Force);
        }

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            velocity = m_Velocity + force / m_Mass * StepOf(mode);
        }

        public void AddRelativeForce(Vector2 relativeForce)
        {
            AddRelativeForce(relativeForce, ForceMode2D.Force);
        }

        public void AddRelativeForce(Vector2 relativeForce, ForceMode2D mode)
        {
            AddForce(transform.rotation * (Vector3)relativeForce, mode);
        }

        public void AddTorque(float torque)
        {
            AddTorque(torque, ForceMode2D.Force);
        }

        public void AddTorque(float torque, ForceMode2D mode)
        {
            angularVelocity = m_AngularVelocity + torque / m_Inertia * StepOf(mode) * Mathf.Rad2Deg;
        }

        private static float StepOf(ForceMode2D mode)
        {
            return mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public PhysicsMaterial2D sharedMaterial;
        public Vector2 offset;

        protected Collider2D()
        {
        }

        // The body on this object or the nearest parent, as in Unity.
        public Rigidbody2D attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody2D>(); }
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        private BoxCollider2D()
        {
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        private CircleCollider2D()
        {
        }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        [SerializeField]
        private Vector2[][] m_Paths = { new Vector2[0] };

        private PolygonCollider2D()
        {
        }

        public int pathCount
        {
            get { return m_Paths.Length; }
            set
            {
                Vector2[][] paths = new Vector2[Math.Max(0, value)][];
                for (int i = 0; i < paths.Length; i++)
                    paths[i] = i < m_Paths.Length ? m_Paths[i] : new Vector2[0];
                m_Paths = paths;
            }
        }

        // The first path.
        public Vector2[] points
        {
            get { return m_Paths.Length > 0 ? (Vector2[])m_Paths[0].Clone() : new Vector2[0]; }
            set
            {
                if (m_Paths.Length == 0)
                    pathCount = 1;
                m_Paths[0] = value != null ? (Vector2[])value.Clone() : new Vector2[0];
            }
        }

        public void SetPath(int index, Vector2[] points)
        {
            if (index >= m_Paths.Length)
                pathCount = index + 1;
            m_Paths[index] = points != null ? (Vector2[])points.Clone() : new Vector2[0];
        }
    }

    [Serializable]
    public struct JointMotor2D
    {
        public float motorSpeed { get; set; }
        public float maxMotorTorque { get; set; }
    }

    [Serializable]
    public struct JointSuspension2D
    {
        public float dampingRatio { get; set; }
        public float frequency { get; set; }
        public float angle { get; set; }
    }

    [Serializable]
    public struct JointAngleLimits2D
    {
        public float min { get; set; }
        public float max { get; set; }
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        public float breakForce = float.PositiveInfinity;

        protected Joint2D()
        {
        }

        public Rigidbody2D attachedRigidbody
        {
            get { return GetComponent<Rigidbody2D>(); }
        }
    }

    public class AnchoredJoint2D : Joint2D
    {
        public bool autoConfigureConnectedAnchor = true;

        protected AnchoredJoint2D()
        {
        }
    }

    public sealed class HingeJoint2D : AnchoredJoint2D
    {
        public JointAngleLimits2D limits;

        private HingeJoint2D()
        {
        }
    }

    public sealed class WheelJoint2D : AnchoredJoint2D
    {
        public bool useMotor;
        public JointMotor2D motor;
        public JointSuspension2D suspension = new JointSuspension2D { dampingRatio = 0.7f, frequency = 2f, angle = 90f };

        private WheelJoint2D()
        {
        }

        // Degrees per second of the connected body (the wheel) against this one.
        public float jointSpeed
        {
            get
            {
                Rigidbody2D body = attachedRigidbody;
                float a = body != null ? body.angularVelocity : 0f;
                float b = connectedBody != null ? connectedBody.angularVelocity : 0f;
                return b - a;
            }
        }
    }

    public sealed class FixedJoint2D : AnchoredJoint2D
    {
        public float dampingRatio;
        public float frequency;

        private FixedJoint2D()
        {
        }
    }

    // Filled in by whatever reports a contact (a test or a host); nothing here detects contacts.
    public struct ContactPoint2D
    {
        private Vector2 m_Point;
        private Vector2 m_Normal;
        private Collider2D m_Collider;
        private Collider2D m_OtherCollider;

        public ContactPoint2D(Vector2 point, Vector2 normal, Collider2D collider, Collider2D otherCollider)
        {
            m_Point = point;
            m_Normal = normal;
            m_Collider = collider;
            m_OtherCollider = otherCollider;
        }

        public Vector2 point { get { return m_Point; } }
        public Vector2 normal { get { return m_Normal; } }
        // The incoming collider.
        public Collider2D collider { get { return m_Collider; } }
        // The collider of the object that receives the message.
        public Collider2D otherCollider { get { return m_OtherCollider; } }
    }

    // As Unity hands it to OnCollision*2D: collider is the incoming one, otherCollider the receiver's.
    public class Collision2D
    {
        /// <summary>
        /// The receiver's collider is kept but has no property, and neither has the incoming
        /// collider; Unity's Collision2D exposes both as collider and otherCollider.
        /// </summary>
        private Collider2D m_Collider;
        private Collider2D m_OtherCollider;
        private Vector2 m_RelativeVelocity;
        private ContactPoint2D[] m_Contacts;

        public Collision2D(Collider2D collider, Collider2D otherCollider, Vector2 relativeVelocity, params ContactPoint2D[] contacts)
        {
            m_Collider = collider;
            m_OtherCollider = otherCollider;
            m_RelativeVelocity = relativeVelocity;
            m_Contacts = contacts ?? new ContactPoint2D[0];
        }

        public GameObject gameObject { get { return m_Collider != null ? m_Collider.gameObject : null; } }
        public Vector2 relativeVelocity { get { return m_RelativeVelocity; } }
        public ContactPoint2D[] contacts { get { return m_Contacts; } }
    }

    public static class Physics2D
    {
        private static readonly Vector2 DefaultGravity = new Vector2(0f, -9.81f);

        public static Vector2 gravity = DefaultGravity;

        // No shapes are tracked here, so no query finds anything.
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            return new Collider2D[0];
        }
    }
}
