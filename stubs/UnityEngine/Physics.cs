// Stand-in for the Unity engine's 3D physics types (Rigidbody, colliders, Physics, RaycastHit): plain holders, no simulation, written for this project's build.
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    // No physics step runs here. A force changes the velocity at once by what one fixed step of it
    // would give; nothing else moves the body.
    public class Rigidbody : Component
    {
        [SerializeField]
        private float m_Mass = 1f;
        public Vector3 velocity;

        protected Rigidbody()
        {
        }

        public float mass
        {
            get { return m_Mass; }
            set { m_Mass = Math.Max(value, 1E-07f); }
        }

        public void AddForce(Vector3 force)
        {
            AddForce(force, ForceMode.Force);
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force:
                    velocity += force / m_Mass * Time.fixedDeltaTime;
                    break;
                case ForceMode.Acceleration:
                    velocity += force * Time.fixedDeltaTime;
                    break;
                case ForceMode.Impulse:
                    velocity += force / m_Mass;
                    break;
                case ForceMode.VelocityChange:
                    velocity += force;
                    break;
            }
        }
    }

    public class Collider : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        protected Collider()
        {
        }

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        protected BoxCollider()
        {
        }
    }

    public class MeshCollider : Collider
    {
        public bool convex;

        protected MeshCollider()
        {
        }
    }

    public struct RaycastHit
    {
        private Vector3 m_Point;
        private Vector3 m_Normal;
        private float m_Distance;
        private Collider m_Collider;

        public RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            m_Collider = collider;
            m_Point = point;
            m_Normal = normal;
            m_Distance = distance;
        }

        public Collider collider { get { return m_Collider; } }
    }

    public static class Physics
    {
        // No shapes are tracked here, so a ray hits nothing.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }
}
