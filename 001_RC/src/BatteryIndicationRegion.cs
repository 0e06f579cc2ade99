/*
 * Reports entering and leaving an area as true/false through RegionTriggered, and sizes its box
 * collider from distances scaled by CarBlackBox.METRIC_COEFF. BaseLoot subscribes to it while
 * enabled and sizes it in Start.
 */
using System;
using UnityEngine;

internal class BatteryIndicationRegion : MonoBehaviour
{
    [UnityEngine.SerializeField]
    private BoxCollider2D visibilityCollider;

    public Action<bool> RegionTriggered = delegate (bool isActive) {
    };

    public void CustomTriggerEnter()
    {
        RegionTriggered(obj: true);
    }

    public void CustomTriggerExit()
    {
        RegionTriggered(obj: false);
    }

    public void GenerateVisibilityCollider(float indicationDistanceX, float indicationDistanceMaxY, float indicationDistanceMinY)
    {
        // Without an assigned collider the call does nothing. The offset places the box behind the
        // origin on x, extending MaxY above and MinY below.
        if (visibilityCollider != null)
        {
            visibilityCollider.offset = new Vector2((0f - indicationDistanceX) * CarBlackBox.METRIC_COEFF / 2f, (indicationDistanceMaxY - indicationDistanceMinY) * CarBlackBox.METRIC_COEFF / 2f);
            visibilityCollider.size = new Vector2(indicationDistanceX * CarBlackBox.METRIC_COEFF, (indicationDistanceMaxY + indicationDistanceMinY) * CarBlackBox.METRIC_COEFF);
        }
    }
}
