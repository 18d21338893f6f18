/*
 * Angle2 takes the unsigned angle from up, uses 360 minus it when x is negative, then negates it:
 * (1,0,0) gives -90 and (-1,0,0) gives -270.
 */
using UnityEngine;

namespace GarraVel
{
    public static class Vector3Extensions
    {
        public static float Angle2(this Vector3 vec)
        {
            float angle = Vector3.Angle(Vector3.up, vec);
            
            if(vec.x < 0)
            {
                angle = 360 - angle;
            }

            return -angle;
        }

        public static Vector3 Translate(this Vector3 vec1, Vector3 vec2) {
            return vec1 + vec2;
        }
    }
}
