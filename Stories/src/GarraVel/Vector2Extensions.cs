/*
 * Rotates 2D vectors counter-clockwise by degrees or radians, and measures a vector's angle
 * clockwise from +Y, in radians within [0, 2π).
 */
using System;
using UnityEngine;

namespace GarraVel
{
    public static class Vector2Extensions
    {
        private const float DegToRad = 0.017453292f;
        
        public static Vector2 Rotate(this Vector2 v, float degrees) {
            return v.RotateRadians(degrees * DegToRad);
        }
        
        public static Vector2 RotateRadians(this Vector2 v, float radians) {
            var cos = Mathf.Cos(radians);
            var sin = Mathf.Sin(radians);
 
            return new Vector2(cos * v.x - sin * v.y, sin * v.x + cos * v.y);
        }

        public static float FullAngleFromYAxis(this Vector2 vec)
        {
            vec.Normalize();

            // Axes at or below this threshold count as zero. x signs are ±1 and y signs are ±3, so
            // each sum names one axis or quadrant. A zero vector sums to 0 and returns 0.
            int xSign = Math.Abs(vec.x) <= 1.435e-42f ? 0 : (vec.x > 0f ? 1 : -1);
            int ySign = Math.Abs(vec.y) <= 1.435e-42f ? 0 : (vec.y > 0f ? 3 : -3);
            
            switch (xSign + ySign)
            {
                case  -1: return 270f * Mathf.Deg2Rad;
                case  -2: return 180f * Mathf.Deg2Rad - 2f * Mathf.Asin(Vector2.Distance(new Vector2(0,-1), vec) * 0.5f);
                case  -3: return 180f * Mathf.Deg2Rad;
                case  -4: return 180f * Mathf.Deg2Rad + 2f * Mathf.Asin(Vector2.Distance(new Vector2(0,-1), vec) * 0.5f);
                
                case  1: return 90f * Mathf.Deg2Rad;
                case  2: return 360f * Mathf.Deg2Rad - 2f * Mathf.Asin(Vector2.Distance(new Vector2(0,1), vec) * 0.5f);
                case  3: return 0f * Mathf.Deg2Rad;
                // 2·asin(d/2) is the angle between unit vectors a chord d apart. Example: (1,1)
                // gives d≈0.765 and 2·asin(0.383)≈π/4.
                case  4: return 2f * Mathf.Asin(Vector2.Distance(new Vector2(0,1), vec) * 0.5f);
            }

            return 0f; 
        }
    }
}
