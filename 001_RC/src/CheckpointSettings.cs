/*
 * Serializable bundle of checkpoint data: the gizmo box that CheckPoint draws and places its rover
 * start below. It also holds level parameters and run statistics such as energy limits, mileage,
 * records, progress and status flags.
 */
using System;
using RC.Level;
using UnityEngine;

[Serializable]
public class CheckpointSettings
{
    public LevelParam levelParam = new LevelParam();
    public float gizmoHeight;
    public float gizmoWidth;
    public Transform gizmoCenter;

    public Color gizmoColor;

    public int lastTimePointIndex;
    public float energy;
    public float energyLimit;
    public float energyRealLimit;
    
    public float mileage;

    public float totalDistanceTravelled;

    public float recordMileage;
    public float oldRecordMileage;

    public float progress;
    public bool turboIsActivated;
    public bool anyPartWasBroken;
    public bool alreadyActiveVideo;
    public bool cabinRoofIsAlive;
}
