/*
 * Converts between the Direction enum, integer codes and 2D vectors for eight-way movement.
 * Integer validity is a fixed inclusive range of 0 to 7. Vector-to-direction conversion goes by
 * the sign of each component, so magnitude is ignored and any non-zero vector maps to one of the
 * eight directions. A zero vector maps to Direction.None, and a direction with no listed case maps
 * back to a zero vector.
 */
namespace GarraVel
{
    using UnityEngine;

    public static class DirectionExtensions
    {
        private const int directionMinInt = 0;
        private const int directionMaxInt = 7;

        /// <summary>
        /// Checks only the underlying integer against the inclusive 0..7 range, not which member it
        /// names.
        /// </summary>
        public static bool IsValid (this Direction value)
        {
            return (int)value >= DirectionExtensions.directionMinInt && (int)value <= DirectionExtensions.directionMaxInt;
        }

        public static bool IsValidDirection (this int value)
        {
            return value >= DirectionExtensions.directionMinInt && value <= DirectionExtensions.directionMaxInt;
        }

        public static Vector2i ToVector2i (this Direction value)
        {
            switch (value)
            {
                case Direction.Down:
                    return Vector2i.down;
                case Direction.DownLeft:
                    return Vector2i.downLeft;
                case Direction.DownRight:
                    return Vector2i.downRight;
                case Direction.Left:
                    return Vector2i.left;
                case Direction.Right:
                    return Vector2i.right;
                case Direction.Up:
                    return Vector2i.up;
                case Direction.UpLeft:
                    return Vector2i.upLeft;
                case Direction.UpRight:
                    return Vector2i.upRight;
                // Any value not listed above, including None, maps to the zero vector.
                default:
                    return Vector2i.zero;
            }
        }

        public static Vector2 ToVector2 (this Direction value)
        {
            switch (value)
            {
                case Direction.Down:
                    return Vector2.down;
                case Direction.DownLeft:
                    // Diagonals are built from unit components, so their length is about 1.414
                    // rather than 1; normalize them when a unit vector is needed.
                    return new Vector2 (-1f, -1f);
                case Direction.DownRight:
                    return new Vector2 (1f, -1f);
                case Direction.Left:
                    return Vector2.left;
                case Direction.Right:
                    return Vector2.right;
                case Direction.Up:
                    return Vector2.up;
                case Direction.UpLeft:
                    return new Vector2 (-1f, 1f);
                case Direction.UpRight:
                    return new Vector2 (1f, 1f);
                default:
                    return Vector2.zero;
            }
        }

        public static Direction ToDirection (this Vector2i value)
        {
            return ToDirection (value.x, value.y);
        }

        public static Direction ToDirection (this Vector2 value)
        {
            return ToDirection (value.x, value.y);
        }

        /// <summary>
        /// Each axis is classified by sign alone: y selects up, down or neither, then x selects
        /// right, left or neither. Example: (3, -7) has y &lt; 0 and x &gt; 0, giving DownRight;
        /// (0, 0) gives None.
        /// </summary>
        public static Direction ToDirection (int x, int y)
        {
            if (y > 0)
            {
                if (x > 0)
                    return Direction.UpRight;
                if (x < 0)
                    return Direction.UpLeft;
                return Direction.Up;
            }
            if (y < 0)
            {
                if (x > 0)
                    return Direction.DownRight;
                if (x < 0)
                    return Direction.DownLeft;
                return Direction.Down;
            }
            if (x > 0)
                return Direction.Right;
            if (x < 0)
                return Direction.Left;
            return Direction.None;
        }

        /// <summary>
        /// Uses the same sign tests as the integer overload with no dead zone, so (0.001, 5)
        /// already gives UpRight. NaN fails both comparisons and so counts as zero.
        /// </summary>
        public static Direction ToDirection (float x, float y)
        {
            if (y > 0f)
            {
                if (x > 0f)
                    return Direction.UpRight;
                if (x < 0f)
                    return Direction.UpLeft;
                return Direction.Up;
            }
            if (y < 0f)
            {
                if (x > 0f)
                    return Direction.DownRight;
                if (x < 0f)
                    return Direction.DownLeft;
                return Direction.Down;
            }
            if (x > 0f)
                return Direction.Right;
            if (x < 0f)
                return Direction.Left;
            return Direction.None;
        }
    }
}
