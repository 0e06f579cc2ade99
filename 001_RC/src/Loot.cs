/*
 * Concrete loot that adds nothing beyond BaseLoot's own startup.
 */
using UnityEngine;

public class Loot : BaseLoot
{
    protected override void Start()
    {
        base.Start();
    }
}
