using System;
using UnityEngine;

namespace TORVATIA.UI
{
    [Serializable]
    class BoolSector
    {
    }
}
