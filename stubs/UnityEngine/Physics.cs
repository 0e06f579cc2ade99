// Stand-in for the Unity engine's 3D physics types (Rigidbody, colliders, Physics, RaycastHit): plain holders, no simulation; rays are cast against box colliders, written for this project's build.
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
        private float m_Distance;
        private Collider m_Collider;

        public RaycastHit(Collider collider, Vector3 point, float distance)
        {
            m_Collider = collider;
            m_Point = point;
            m_Distance = distance;
        }

        public Collider collider { get { return m_Collider; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
    }

    public static class Physics
    {
        // Casts against the box colliders of the scene's active objects (the shape the UI's cells
        // use); a ray that starts inside a box does not hit it, as in Unity.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float nearest = maxDistance;
            bool found = false;
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!box.enabled || (layerMask & (1 << box.gameObject.layer)) == 0)
                    continue;
                float distance;
                if (HitsBox(box, ray, out distance) && distance <= nearest)
                {
                    nearest = distance;
                    hitInfo = new RaycastHit(box, ray.origin + ray.direction * distance, distance);
                    found = true;
                }
            }
            return found;
        }

        // In the box's local space the ray runs from the origin one world unit per step along its
        // direction, so the step at which it enters the box is the world distance.
        private static bool HitsBox(BoxCollider box, Ray ray, out float distance)
        {
            distance = 0f;
            Transform t = box.transform;
            Vector3 origin = t.InverseTransformPoint(ray.origin);
            Vector3 step = t.InverseTransformPoint(ray.origin + ray.direction) - origin;
            Vector3 min = box.center - box.size * 0.5f;
            Vector3 max = box.center + box.size * 0.5f;
            float enter = float.NegativeInfinity;
            float exit = float.PositiveInfinity;
            for (int axis = 0; axis < 3; ++axis)
            {
                if (step[axis] == 0f)
                {
                    if (origin[axis] < min[axis] || origin[axis] > max[axis])
                        return false;
                    continue;
                }
                float a = (min[axis] - origin[axis]) / step[axis];
                float b = (max[axis] - origin[axis]) / step[axis];
                enter = Math.Max(enter, Math.Min(a, b));
                exit = Math.Min(exit, Math.Max(a, b));
            }
            distance = enter;
            return enter >= 0f && enter <= exit;
        }
    }
}
