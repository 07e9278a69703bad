/*
 * Static table of four JianPiaoKou pass times, falling from 3 to 1.5.
 */
using UnityEngine;

namespace IXRALIX
{
    public static class CommonConstHandle
    {
        public static float[] JianPiaoKouPassTimeArray = { 3, 2.5f, 2.0f, 1.5f };

    }

}
