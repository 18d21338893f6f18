/*
 * Integer grid vector modelled on Unity's Vector2, with value semantics and component-wise
 * arithmetic; its length and angle helpers compute in float. Floats come back to the grid either
 * by truncation (FromVector2, the implicit Vector3 conversion) or by rounding (FromVector2Rounded,
 * used by Normalize and MoveTowards). Vectors also convert to and from "{x,y}" text, sort row by
 * row through Compare, and trace grid lines with BresenhamLine.
 */
using System;
using UnityEngine;

namespace GarraVel
{
	[System.Serializable]
	public struct Vector2i
    {
		/// <summary>
		/// Declared y before x, but the constructors, indexer and ToString all take x first.
		/// </summary>
		public int y;
		public int x;

        public Vector2i(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Reads the first two elements as x then y; later elements are ignored, and a shorter
        /// array throws IndexOutOfRangeException.
        /// </summary>
        public Vector2i(int[] arr)
        {
            x = arr[0];
            y = arr[1];
        }

        public static readonly Vector2i zero = new Vector2i(0, 0);
        public static readonly Vector2i one = new Vector2i(1, 1);
        public static readonly Vector2i right = new Vector2i(1, 0);
        public static readonly Vector2i left = new Vector2i(-1, 0);
        public static readonly Vector2i up = new Vector2i(0, 1);
        public static readonly Vector2i down = new Vector2i(0, -1);
        public static readonly Vector2i upRight = new Vector2i(1, 1);
        public static readonly Vector2i upLeft = new Vector2i(-1, 1);
        public static readonly Vector2i downRight = new Vector2i(1, -1);
        public static readonly Vector2i downLeft = new Vector2i(-1, -1);
        public static readonly Vector2i minValue = new Vector2i(int.MinValue, int.MinValue);
        public static readonly Vector2i maxValue = new Vector2i(int.MaxValue, int.MaxValue);

        public enum Direction { up, up_right, right, down_right, down, down_left, left, up_left }

        public static Vector2i DirectionToVector(Direction value)
        {
            switch (value)
            {
                case Direction.up:
                    return up;

                case Direction.up_right:
                    return upRight;

                case Direction.right:
                    return right;

                case Direction.down_right:
                    return downRight;

                case Direction.down:
                    return down;

                case Direction.down_left:
                    return downLeft;

                case Direction.left:
                    return left;

                case Direction.up_left:
                    return upLeft;

                // Values outside the enum fall back to down.
                default:
                    return down;
            }
        }

        public static Direction VectorToDirection(Vector2i vectorDirection)
        {
            // Matching on the ToString text means only the eight unit offsets map to a direction;
            // (0,0), (2,0) and any other vector fall back to down.
            switch (vectorDirection.ToString())
            {
                case "{0,-1}":
                    return Direction.down;
                case "{-1,-1}":
                    return Direction.down_left;
                case "{1,-1}":
                    return Direction.down_right;
                case "{-1,0}":
                    return Direction.left;
                case "{1,0}":
                    return Direction.right;
                case "{0,1}":
                    return Direction.up;
                case "{-1,1}":
                    return Direction.up_left;
                case "{1,1}":
                    return Direction.up_right;

                default:
                    return Direction.down;
            }
        }

        /// <summary>
        /// Squares are summed as int before the square root, so components large enough for the sum
        /// to pass int.MaxValue wrap around.
        /// </summary>
        public float magnitude { get { return Mathf.Sqrt((x * x) + (y * y)); } }

        public Vector2 normalized
        {
            get
            {
                Vector2 v = new Vector2(x, y);
                v.Normalize();
                return v;
            }
        }

        public int sqrMagnitude { get { return (x * x) + (y * y); } }

        public int this[int index]
        {
            get
            {
                if (index == 0) return x;
                if (index == 1) return y;

                throw new System.IndexOutOfRangeException("Invalid Vector2Int index!");
            }

            set
            {
                switch (index)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    default: throw new System.IndexOutOfRangeException("Invalid Vector2Int index!");
                }
            }
        }

        public static float Angle(Vector2i from, Vector2i to)
        {
            // Clamping keeps Acos inside its domain despite float rounding. A zero vector
            // normalizes to zero, giving a dot of 0 and an angle of 90 degrees.
            return Mathf.Acos(Mathf.Clamp(Vector2.Dot(from.normalized, to.normalized), -1f, 1f)) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// Returns a float vector: (3,4) with maxLength 2 has 25 &gt; 4 and becomes (0.6,0.8) * 2 =
        /// (1.2,1.6).
        /// </summary>
        public static Vector2 ClampMagnitude(Vector2i vector, int maxLength)
        {
            if (vector.sqrMagnitude > (maxLength * maxLength))
            {
                return vector.normalized * maxLength;
            }

            return new Vector2(vector.x, vector.y);
        }

        public static float Distance(Vector2i a, Vector2i b)
        {
            return ((Vector2i)(a - b)).magnitude;
        }

        public static int Dot(Vector2i lhs, Vector2i rhs)
        {
            return (lhs.x * rhs.x) + (lhs.y * rhs.y);
        }

        public static Vector2i Lerp(Vector2i from, Vector2i to, int t)
        {
            // t is an int, so Clamp01 leaves only 0 or 1: the result is from for t <= 0 and to for
            // t >= 1, never a point in between.
            t = (int)Mathf.Clamp01(t);

            return new Vector2i((from.x + ((to.x - from.x) * t)), from.y + ((to.y - from.y) * t));
        }

        public static Vector2i Max(Vector2i lhs, Vector2i rhs)
        {
            return new Vector2i(Mathf.Max(lhs.x, rhs.x), Mathf.Max(lhs.y, rhs.y));
        }

        public static Vector2i Min(Vector2i lhs, Vector2i rhs)
        {
            return new Vector2i(Mathf.Min(lhs.x, rhs.x), Mathf.Min(lhs.y, rhs.y));
        }

        /// <summary>
        /// The step along the delta is computed in float and rounded to the nearest cell, so it is
        /// not exactly maxDistanceDelta long.
        /// </summary>
        public static Vector2i MoveTowards(Vector2i current, Vector2i target, int maxDistanceDelta)
        {
            Vector2i delta = target - current;
            float magnitude = delta.magnitude;

            // The zero test also returns target when current equals target and maxDistanceDelta is
            // negative.
            if (magnitude <= maxDistanceDelta || magnitude == 0f)
            {
                return target;
            }
            // For example, (0,0) toward (5,5) with step 2: the magnitude is 7.07, the scaled delta
            // (1.41,1.41) rounds to (1,1).
            return current + FromVector2Rounded(delta.ToVector2() / magnitude * maxDistanceDelta);
        }

        public static Vector2i Scale(Vector2i a, Vector2i b)
        {
            return new Vector2i(a.x * b.x, a.y * b.y);
        }

        public static int SqrMagnitude(Vector2i a)
        {
            return (a.x * a.x) + (a.y * a.y);
        }

        public override bool Equals(object other)
        {
            if (!(other is Vector2i))
                return false;

            Vector2i o = (Vector2i)other;
            return x == o.x && y == o.y;
        }

        public override int GetHashCode()
        {
            // Equal vectors give equal hashes, since Equals and == compare both components.
            return x.GetHashCode() ^ MathUtils.ROL(y, 16);
        }

        /// <summary>
        /// Divides by the magnitude and rounds, so (3,4) becomes (1,1), the nearest grid direction.
        /// </summary>
        public void Normalize()
        {
            float d = this.magnitude;
            if (d > 1E-05f)
                this = FromVector2Rounded(ToVector2() / d);
            else this = zero;
        }

        public void Scale(Vector2i scale)
        {
            x *= scale.x;
            y *= scale.y;
        }

        public void Set(int new_x, int new_y)
        {
            x = new_x;
            y = new_y;
        }

        public int SqrMagnitude()
        {
            return (x * x) + (y * y);
        }

        public override string ToString()
        {
            return "{" + x + "," + y + "}";
        }

        public static Vector2i FromString(string str)
        {
            try
            {
                // Accepts the ToString form "{x,y}" as well as bare "x,y". Extra parts are
                // ignored, and any failure, including null or too few numbers, returns zero.
                string[] li = str.Split(new char[] { ',', '{', '}' }, StringSplitOptions.RemoveEmptyEntries);
                Vector2i pos = new Vector2i(Convert.ToInt32(li[0]), Convert.ToInt32(li[1]));
                return pos;
            }
            catch (Exception)
            {
                return zero;
            }
        }

        //static members

        public static Vector2i operator +(Vector2i a, Vector2i b)
        {
            return new Vector2i(a.x + b.x, a.y + b.y);
        }

        public static Vector2i operator /(Vector2i a, int d)
        {
            // Truncates toward zero per component: (-3,5) / 2 is (-1,2); d = 0 throws
            // DivideByZeroException.
            return new Vector2i(a.x / d, a.y / d);
        }

        public static Vector2i operator /(Vector2i a, float d)
        {
            // The divisor is truncated to int first, so / 2.9f divides by 2, and any d strictly
            // between -1 and 1 becomes 0 and throws.
            return new Vector2i(a.x / (int)d, a.y / (int)d);
        }

        public static bool operator ==(Vector2i lhs, Vector2i rhs)
        {
            return lhs.x == rhs.x
                && lhs.y == rhs.y;
        }

        public static implicit operator Vector3(Vector2i v)
        {
            return new Vector3(v.x, v.y, 0);
        }

        public static implicit operator Vector2i(Vector3 v)
        {
            // Implicit and lossy: z is dropped and x, y truncate toward zero, so (1.9,-1.9,5)
            // becomes (1,-1).
            return new Vector2i((int)v.x, (int)v.y);
        }

        public static bool operator !=(Vector2i lhs, Vector2i rhs)
        {
            return lhs.x != rhs.x
                || !(lhs.y == rhs.y);
        }

        public static Vector2i operator *(Vector2i a, int d)
        {
            return new Vector2i(a.x * d, a.y * d);
        }

        public static Vector2i operator *(int d, Vector2i a)
        {
            return new Vector2i(a.x * d, a.y * d);
        }

        public static Vector2i operator -(Vector2i a, Vector2i b)
        {
            return new Vector2i(a.x - b.x, a.y - b.y);
        }

        public static Vector2i operator -(Vector2i a)
        {
            return new Vector2i(-a.x, -a.y);
        }

        public static int Compare(Vector2i a, Vector2i b)
        {
            // Orders by y first, then x, i.e. row by row: (5,1) sorts before (0,2).
            if (a.y < b.y)
                return -1;
            if (a.y > b.y)
                return 1;
            if (a.x < b.x)
                return -1;
            if (a.x > b.x)
                return 1;
            return 0;
        }

        public static void Order(ref Vector2i a, ref Vector2i b)
        {
            // Afterwards a holds the lower of the two in Compare order.
            if (Compare(a, b) > 0)
            {
                Vector2i t = a;
                a = b;
                b = t;
            }
        }

        public static Vector2i FromVector2(Vector2 a)
        {
            // Casting truncates toward zero: (-1.7, 2.7) gives (-1,2).
            return new Vector2i((int)a.x, (int)a.y);
        }

        public static Vector2i FromVector2Rounded(Vector2 a)
        {
            // Mathf.RoundToInt sends halves to the even integer, so 2.5 gives 2 and 3.5 gives 4.
            return new Vector2i(Mathf.RoundToInt(a.x), Mathf.RoundToInt(a.y));
        }

        public Vector2 ToVector2()
        {
            return new Vector2(x, y);
        }

        public void FindExtremes(ref Vector2i min, ref Vector2i max)
        {
            // Widens the min/max box to include this point; seeding min with maxValue and max with
            // minValue lets the first point set both.
            if (x < min.x)
                min.x = x;
            if (x > max.x)
                max.x = x;
            if (y < min.y)
                min.y = y;
            if (y > max.y)
                max.y = y;
        }

        /// <summary>
        /// Implementation of bresenham line algorithms which calls <paramref name="onPoint"/> delegate for each point found on the line between this point and <paramref name="to"/> parameter.
        /// </summary>
        public void BresenhamLine(Vector2i to, Action<Vector2i> onPoint)
        {
            // The start point is not reported. The loop stops on reaching the end coordinate of
            // the major axis, and that final point is reported. Equal points produce no calls.
            int x0 = this.x, y0 = this.y;
            int x1 = to.x, y1 = to.y;
            int dx, dy, xstep, ystep, err, errdx, errdy;
            int x = x0, y = y0;

            if (x0 < x1) { xstep = 1; dx = x1 - x0; }
            else { xstep = -1; dx = x0 - x1; }

            if (y0 < y1) { ystep = 1; dy = y1 - y0; }
            else { ystep = -1; dy = y0 - y1; }

            // Ties (dx == dy) take the y-major branch. The error term works on doubled values to
            // stay in integers, and a non-negative err means a diagonal step. From (0,0) to (4,2):
            // dx 4, dy 2, err starts at 0, and the points are (1,1), (2,1), (3,2), (4,2).
            if (dx > dy)
            {
                errdx = (dy - dx) * 2;
                errdy = dy * 2;
                err = errdy - dx;

                while (x != x1)
                {
                    if (err >= 0)
                    {
                        x += xstep;
                        y += ystep;
                        err += errdx;
                    }
                    else
                    {
                        err += errdy;
                        x += xstep;
                    }

                    onPoint(new Vector2i(x, y));
                }
            }
            else
            {
                errdx = (dx - dy) * 2;
                errdy = dx * 2;
                err = errdy - dy;

                while (y != y1)
                {
                    if (err >= 0)
                    {
                        x += xstep;
                        y += ystep;
                        err += errdx;
                    }
                    else
                    {
                        err += errdy;
                        y += ystep;
                    }

                    onPoint(new Vector2i(x, y));
                }
            }
        }
    }
}
