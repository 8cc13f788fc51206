/*
 * Defines two tool modes, above water and below water; belowWater implicitly takes the value 1.
 */
using UnityEngine;

namespace Suimono.Core
{
    public enum suiCausToolType
    {
        aboveWater = 0,
        belowWater
    }
}
