/*
 * On Start, plays the explosion sound and gives each listed piece a random push along its own
 * axes: -1 to 1 sideways and 0.3 to 1 upward, times BoxPartsExplosionForce. It then pushes every
 * rigidbody that has a collider within radius 7 away from the box.
 */
namespace RC.RoverPart
{
    using System.Collections.Generic;
    using UnityEngine;

    public class L1BoxSkulBroken : MonoBehaviour
    {
        [SerializeField]
        private List<Rigidbody2D> parts = new List<Rigidbody2D>();
        [SerializeField]
        private float RoverPartsExplosionForce = 450F;
        [SerializeField]
        private float BoxPartsExplosionForce = 450F;

        private void Start()
        {
            AudioManager.PlayHitFx(AudioManager.ClipNameID.Part_explosion);
            foreach (var item in parts)
            {
                var _vecter = new Vector2(Random.Range(-1f, 1f), Random.Range(0.3f, 1.0f));
                item.AddRelativeForce(_vecter * BoxPartsExplosionForce);
            }

            // A body with several colliders in range is pushed once per collider. Listed pieces
            // can receive both pushes.
            Collider2D[] _coll = Physics2D.OverlapCircleAll(gameObject.transform.position, 7);
            for (int i = 0; i < _coll.Length; i++)
            {
                var _direction = _coll[i].transform.position - gameObject.transform.position;
                _direction.Normalize();
                if (_coll[i].attachedRigidbody != null)
                {
                    // Force is scaled by mass, so light and heavy bodies get the same
                    // acceleration; it is applied in world axes, away from the box.
                    _coll[i].attachedRigidbody.AddForce(_direction * _coll[i].attachedRigidbody.mass * RoverPartsExplosionForce);
                }
            }
        }
    }
}
