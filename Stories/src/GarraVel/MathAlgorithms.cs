/*
 * Grid and geometry helpers: a walk over grid cells in square rings outward from a centre, with a
 * callback that can stop it, and the distance from a point to a line segment.
 */
using UnityEngine;

namespace GarraVel
{
    public static class MathAlgorithms
    {
        public delegate void Action2D(int x, int y, ref bool stop);

        public static void Maze(int centerX, int centerY, Action2D action)
        {
            Maze(centerX, centerY, 0, int.MaxValue, action);
        }

        public static void Maze(int centerX, int centerY, int minRadius, int maxRadius, Action2D action)
        {
            // An inverted range returns before any clamping; negative radii are then clamped to 0.
            if (minRadius > maxRadius) return;
            if (minRadius < 0) minRadius = 0;
            if (maxRadius < 0) maxRadius = 0;

            bool end = false;
            int x, y;
            int radius = minRadius;

            // Radius 0 is the centre cell alone. Each later radius walks the border of a
            // (2r+1)-wide square from its (-r, -r) corner, until stop is set or maxRadius is
            // passed.
            if (minRadius == 0)
            {
				action(centerX, centerY, ref end);
                radius++;
            }

			while (!end && radius<=maxRadius)
            {
                y = -radius;
                x = -radius;

                for (; !end && x <= radius; x++) action(centerX + x, centerY + y, ref end);
                for (x = radius; !end && y <= radius; y++) action(centerX + x, centerY + y, ref end);
                for (y = radius; !end && x >= -radius; x--) action(centerX + x, centerY + y, ref end);
                for (x = -radius; !end && y >= -radius; y--) action(centerX + x, centerY + y, ref end);
				radius++;
			}
        }

        public static float SegmentDistance(Vector3 a, Vector3 b, Vector3 p)
        {
            float l2 = (b - a).sqrMagnitude;

            if (l2 == 0.0f)
                return (p - a).magnitude;

            // t places the projection of p on the line, with 0 at a and 1 at b. For a (0,0,0), b
            // (2,0,0) and p (3,1,0), t is 6/4 = 1.5, so the distance to b, about 1.41, is
            // returned.
            float t = Vector3.Dot(p - a, b - a) / l2;
            if (t < 0)
                return (p - a).magnitude;

            if (t > 1)
                return (p - b).magnitude;

            Vector3 projection = a + t * (b - a);
            return (p - projection).magnitude;
        }
    }
}
