/*
 * An empty serializable class, BoolSector, with no fields or methods.
 */
using System;
using UnityEngine;

namespace RC.UI
{
    [Serializable]
    class BoolSector
    {
    }
}
