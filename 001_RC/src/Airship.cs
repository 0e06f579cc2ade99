/*
 * Moves an airship with car telemetry events. Each speed event shifts it further left along x,
 * while each altitude event sets y relative to the starting position and pins z to it.
 */
using UnityEngine;

public class Airship : MonoBehaviour
{
    [SerializeField]
    private Transform airShipTransform;

    [SerializeField]
    private float speedCoeff = 0.1f;
    [SerializeField]
    private float altitudeCoeff = 0.1f;

    private Vector3 startPos;

    private void OnEnable()
    {
        CarBlackBox.exactSpeedWasChanged += moveAirshipX;
        CarBlackBox.altitudeWasChanged += moveAirshipY;
    }

    private void OnDisable()
    {
        CarBlackBox.exactSpeedWasChanged -= moveAirshipX;
        CarBlackBox.altitudeWasChanged -= moveAirshipY;
    }

    void Start()
    {
        startPos = airShipTransform.localPosition;
    }
    
    void Update()
    {
    }

    void moveAirshipX()
    {
        // Each speed event adds a step, e.g. speedCoeff 0.1 and exactSpeed 200 move x by -0.2.
        airShipTransform.localPosition += new Vector3(-speedCoeff * CarBlackBox.exactSpeed / 100, 0, 0);
    }
    void moveAirshipY()
    {
        float altitude = -altitudeCoeff * CarBlackBox.altitude / 100;
        airShipTransform.localPosition = new Vector3(airShipTransform.localPosition.x,
            startPos.y + altitude, 
            startPos.z);
    }
}
