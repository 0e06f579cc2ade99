/*
 * Makes a snow area that slows whatever moves through it. At start, a solid child collider copies
 * the area's outline, shifted by colliderOffset, while the area's own PolygonCollider2D becomes a
 * trigger. Each physics step while the game is not paused, the trigger applies resistance to car
 * parts and their scaled coefficients, to layer 13 rigidbodies, and to layer 9 bodies. For parts
 * it also emits snow particles. Part lookups per collider are cached in a dictionary.
 */
using RC;
using RC.CarElement;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(RageSpline))]
public class Snow : MonoBehaviour
{
    [SerializeField]
    ParticleSystem snowEmit;
    private Transform snowEmitTransformCache;

    [SerializeField]
    private float resistanceMultiplierX = 10f;
    [SerializeField]
    private float resistanceMultiplierY = 15f;
    /// <summary>
    /// The default offset is one unit down, so the solid surface sits below the trigger outline.
    /// </summary>
    [SerializeField]
    private Vector2 colliderOffset = -Vector2.up;

    private Dictionary<Collider2D, Part> cacheParts = new Dictionary<Collider2D, Part>();

    private Transform snowEmitTransform {
        get {
            if (snowEmitTransformCache == null) {
                snowEmitTransformCache = snowEmit.transform;
            }
            return snowEmitTransformCache;
        }
        set { 
            snowEmitTransformCache = value; 
        }
    }

    [Header("FX particles settings")]
    [SerializeField]
    float ParticlesVelocityMultiplier = 1;
    [SerializeField]
    float ParticlesCountMultiplier = 10;

    void Start()
    {
        CreatePhysics(colliderOffset);
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        // A time scale of 0 or less skips all resistance and effects.
        if (CoreDataOptions.GameTimeScale > 0)
        {
            var part = getPart(other);
            if (part)
            {
                // Parts use their own resistance coefficients. The layer 13 branch below uses (1,
                // 1) instead.
                applySnowPhysicsToPart(part.Connector.PartRigidbody, part.Info.MoodResistance);
                snowFX(part);
            }
            else if (other.gameObject.layer == 13)
            {

                applySnowPhysicsToPart(other.GetComponent<Rigidbody2D>(), Vector2.one);
            }
            else if (other.gameObject.layer == 9)
            {
                applySnowPhysicsToBody(other.GetComponent<Rigidbody2D>());
            }
        }
    }

    /// <summary>
    /// Returns false if the object has no PolygonCollider2D. Otherwise it reuses or creates a child
    /// named "Collision" on the same layer, copies the physics material, and copies the outline
    /// into path 0.
    /// </summary>
    public bool CreatePhysics(Vector2 offset)
    {
        var polygonCollider2D = GetComponent<PolygonCollider2D>();
        if (!polygonCollider2D)
        {
            return false;
        }

        polygonCollider2D.isTrigger = true;
        var colliderTransform = transform.Find("Collision");
        if (!colliderTransform)
        {
            colliderTransform = new GameObject("Collision").transform;
            colliderTransform.gameObject.layer = gameObject.layer;
            colliderTransform.SetParent(transform, false);
        }

        var collider = colliderTransform.GetComponent<PolygonCollider2D>();
        if (!collider)
        {
            collider = colliderTransform.gameObject.AddComponent<PolygonCollider2D>();
        }

        collider.sharedMaterial = polygonCollider2D.sharedMaterial;
        collider.SetPath(0, polygonCollider2D.points);
        colliderTransform.localPosition = offset;
        return true;
    }

    private Part getPart(Collider2D partCollider)
    {
        if (!cacheParts.ContainsKey(partCollider))
        {
            var part = partCollider.GetComponent<Part>();
            if (!part)
            {
                part = partCollider.GetComponentInParent<Part>();
            }

            // Null results are cached too, so a collider without a Part is searched only once. It
            // then falls through to the layer checks on later calls.
            cacheParts.Add(partCollider, part);
        }

        return cacheParts[partCollider];
    }

    private void applySnowPhysicsToPart(Rigidbody2D partRigidbody, Vector2 additionalCoeff)
    {
        var v = Vector3.Dot(Vector3.right, partRigidbody.velocity);
        // The horizontal force opposes the direction of motion and grows with the square root of
        // speed. Example: with vx 4, multiplier 10, coefficient 1 and fixedDeltaTime 0.02, this
        // gives 2*100*10*0.02 = 40 to the left.
        partRigidbody.AddForce(Vector3.left * Mathf.Sign(v) * Mathf.Sqrt(Mathf.Abs(v)) * 100 * resistanceMultiplierX * additionalCoeff.x * Time.fixedDeltaTime);
        var v2 = Vector3.Dot(Vector3.up, partRigidbody.velocity);
        // Vertical resistance applies only while falling. v2 is then negative, so Vector3.down
        // times v2 points up. With v2 at -3, multiplier 15 and a step of 0.02, the result is 450
        // upward.
        if (v2 < 0)
        {
            partRigidbody.AddForce(Vector3.down * v2 * 500 * resistanceMultiplierY * additionalCoeff.y * Time.fixedDeltaTime);
        }
    }

    /// <summary>
    /// Same shape as the part version, but with fixed factors of 100 and no inspector multipliers.
    /// </summary>
    private void applySnowPhysicsToBody(Rigidbody2D partRigidbody)
    {
        var v = Vector3.Dot(Vector3.right, partRigidbody.velocity);
        partRigidbody.AddForce(Vector3.left * Mathf.Sign(v) * Mathf.Sqrt(Mathf.Abs(v)) * 100 * Time.fixedDeltaTime);
        var v2 = Vector3.Dot(Vector3.up, partRigidbody.velocity);
        if (v2 < 0)
        {
            partRigidbody.AddForce(Vector3.down * v2 * 100 * Time.fixedDeltaTime);
        }
    }

    private void snowFX(Part part)
    {
        var partRigidbody = part.Connector.PartRigidbody;

        var v = Mathf.Abs(partRigidbody.velocity.magnitude);
        var av = partRigidbody.angularVelocity;
        snowEmitTransform.position = partRigidbody.position;
        // Points the emitter against the direction of motion, then rolls it by three times the
        // angular velocity.
        snowEmitTransform.rotation = Quaternion.LookRotation(-partRigidbody.velocity.normalized) * Quaternion.Euler(0, 0, av * 3);
        snowEmit.startSpeed = v / 15 * Mathf.Abs(av / 3) * ParticlesVelocityMultiplier;
        // Example: a speed of 5 with the count multiplier of 10 emits 5 particles. Below a speed
        // of 1, the default multiplier emits none.
        snowEmit.Emit(Mathf.FloorToInt(v * 0.1f * ParticlesCountMultiplier));
    }
}
