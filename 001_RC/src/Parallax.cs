/*
 * Holds speed and offset settings and a lazily cached reference to this object's own transform.
 * Update has no body, so the component does not move the layer each frame.
 */
using UnityEngine;

public class Parallax : MonoBehaviour
{
    private Transform transformLayer
    {
        get
        {
            if (this.transformLayerCache == null)
            {
                this.transformLayerCache = this.transform;
            }
            return this.transformLayerCache;
        }
        set
        {
            this.transformLayerCache = value;
        }
    }

    private void Update()
    {
    }

    public float speed = 1f;

    public float offsetY = 1f;

    public float offset = 3f;

    private Transform transformLayerCache;
}
