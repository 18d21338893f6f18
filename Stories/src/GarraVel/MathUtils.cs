using UnityEngine;
using System;
using System.Collections.Generic;

namespace GarraVel
{
    public static class MathUtils
    {
        public const float Epsilon = 1.435e-42F;
        public const float NegativeEpsilon = -Epsilon;

        public const float Sqrt2 = 1.4142135f;

        #region Min, max

        /// \cond HIDDEN
        public static float Min(params float[] input)
        {
            if (input.Length > 0)
            {
                float num = input[0];
                for (int index = 1, length = input.Length; index < length; ++index)
                {
                    float num2 = input[index];
                    if (num2 < num)
                        num = num2;
                }

                return num;
            }

            // An empty input gives NaN.
            return float.NaN;
        }

        public static float Max(params float[] input)
        {
            if (input.Length > 0)
            {
                float num = input[0];
                for (int index = 1, length = input.Length; index < length; ++index)
                {
                    float num2 = input[index];
                    if (num2 > num)
                        num = num2;
                }

                return num;
            }

            return float.NaN;
        }

        public static int Min(params int[] input)
        {
            if (input.Length > 0)
            {
                int num = input[0];
                for (int index = 1, length = input.Length; index < length; ++index)
                {
                    int num2 = input[index];
                    if (num2 < num)
                        num = num2;
                }

                return num;
            }

            // An empty input gives 0. This cannot be told apart from a true minimum of 0.
            return 0;
        }

        public static int Max(params int[] input)
        {
            if (input.Length > 0)
            {
                int num = input[0];
                for (int index = 1, length = input.Length; index < length; ++index)
                {
                    int num2 = input[index];
                    if (num2 > num)
                        num = num2;
                }

                return num;
            }

            // An empty input gives 0. This cannot be told apart from a true maximum of 0.
            return 0;
        }

        /// \endcond

        #endregion

        #region Math additions

        /// <summary>
        /// Calculate cubic root from number
        /// </summary>
        /// <param name="a">Base</param>
        /// <returns>Cubic root from a</returns>
        /// <remarks>This function result quite inaccurate, use it for prototyping only.</remarks>
        public static float Sqrt3(float a)
        {
            // Mathf.Pow returns NaN for a negative base with a fractional exponent. The root of
            // the magnitude is therefore taken and its sign restored. Example: -8 gives -2.
            if (a < 0.0f) return -Mathf.Pow(-a, 1 / 3.0f);
            return Mathf.Pow(a, 1 / 3.0f);
        }

        public static float RoundTo(float a, float b)
        {
            // A step no larger than Epsilon in size yields 0 instead of dividing by it.
            if (Mathf.Abs(b) > Epsilon)
            {
                return Mathf.Round(a / b) * b;
            }

            return 0.0F;
        }

        #endregion

        #region Abs

        /// <summary>
        /// Get vector with absolute axis values
        /// </summary>
        public static Vector3 Abs(this Vector3 a)
        {
            return new Vector3(Mathf.Abs(a.x), Mathf.Abs(a.y), Mathf.Abs(a.z));
        }

        #endregion

        #region RoundTo

        /// <summary>
        /// Round to multiple of b
        /// </summary>
        public static Vector3 RoundTo(this Vector3 a, float b)
        {
            // The step is inverted once and the result multiplied, with no zero check. A zero b
            // makes this division produce infinity.
            float result = 1 / b;
            return new Vector3(Mathf.Round(a.x * result) * b,
                Mathf.Round(a.y * result) * b,
                Mathf.Round(a.z * result) * b);
        }

        public static Vector3 RoundTo(this Vector3 a, Vector3 b)
        {
            // An axis whose step is no larger than Epsilon becomes 0.
            Vector3 newVector = new Vector3
            {
                x = (Mathf.Abs(b.x) > Epsilon) ? Mathf.Round(a.x / b.x) * b.x : 0.0F,
                y = (Mathf.Abs(b.y) > Epsilon) ? Mathf.Round(a.y / b.y) * b.y : 0.0F,
                z = (Mathf.Abs(b.z) > Epsilon) ? Mathf.Round(a.z / b.z) * b.z : 0.0F
            };

            return newVector;
        }

        public static Vector3 Round(this Vector3 a)
        {
            return new Vector3(Mathf.Round(a.x), Mathf.Round(a.y), Mathf.Round(a.z));
        }

        public static Vector3 Ceil(this Vector3 a)
        {
            return new Vector3(Mathf.Ceil(a.x), Mathf.Ceil(a.y), Mathf.Ceil(a.z));
        }

        public static Vector3 Floor(this Vector3 a)
        {
            return new Vector3(Mathf.Floor(a.x), Mathf.Floor(a.y), Mathf.Floor(a.z));
        }

        #endregion

        #region Min, Max

        /// <summary>
        /// Get min in vector
        /// </summary>
        public static Vector3 Min(params Vector3[] points)
        {
            // There is no empty check. An empty array throws, unlike the float overloads, which
            // return NaN.
            Vector3 max = points[0];
            for (int i = 1, count = points.Length; i < count; i++)
            {
                Vector3 point = points[i];
                if (max.x > point.x) max.x = point.x;
                if (max.y > point.y) max.y = point.y;
                if (max.z > point.z) max.z = point.z;
            }

            return max;
        }

        /// <summary>
        /// Get max in vector
        /// </summary>
        public static Vector3 Max(params Vector3[] points)
        {
            // Each axis is compared on its own, so the result can mix components from different
            // points.
            Vector3 max = points[0];
            for (int i = 1, count = points.Length; i < count; i++)
            {
                Vector3 point = points[i];
                if (max.x < point.x) max.x = point.x;
                if (max.y < point.y) max.y = point.y;
                if (max.z < point.z) max.z = point.z;
            }

            return max;
        }

        // faster then separate Min, Max functions
        /// <summary>
        /// Get min and max in vector
        /// </summary>
        public static void MinMax(out Vector3 min, out Vector3 max, params Vector3[] points)
        {
            // Both outputs start from the first point. From then on min never exceeds max on any
            // axis, so a value below min cannot also be above max, and the else-if skips the
            // second test. An empty array throws at points[0].
            min = max = points[0];
            for (int i = 1, count = points.Length; i < count; i++)
            {
                Vector3 point = points[i];
                if (min.x > point.x) min.x = point.x;
                else if (max.x < point.x) max.x = point.x;

                if (min.y > point.y) min.y = point.y;
                else if (max.y < point.y) max.y = point.y;

                if (min.z > point.z) min.z = point.z;
                else if (max.z < point.z) max.z = point.z;
            }
        }

        #endregion

        #region Abs Vector2

        /// <summary>
        /// Get vector with absolute axis values
        /// </summary>
        public static Vector2 Abs(this Vector2 a)
        {
            return new Vector2(Mathf.Abs(a.x), Mathf.Abs(a.y));
        }

        #endregion

        #region Round2

        /// <summary>
        /// Round to multiple of b
        /// </summary>
        public static Vector2 RoundTo(this Vector2 a, float b)
        {
           if(Mathf.Abs(b) > Epsilon)
           {
                // Here a zero step returns Vector2.zero instead of dividing by it.
                float inverseB = 1 / b;
                return new Vector2(Mathf.Round(a.x * inverseB) * b,
                    Mathf.Round(a.y * inverseB) * b);
           }

            return Vector2.zero;
        }

        /// <summary>
        /// Round to multiple of b
        /// </summary>
        public static Vector2 RoundTo(this Vector2 a, Vector2 b)
        {
            Vector2 newVector = new Vector2
            {
                x = (Mathf.Abs(b.x) > Epsilon) ? Mathf.Round(a.x / b.x) * b.x : 0.0F,
                y = (Mathf.Abs(b.y) > Epsilon) ? Mathf.Round(a.y / b.y) * b.y : 0.0F
            };
            return newVector;
        }

        /// <summary>
        /// Round to nearest integer number
        /// </summary>
        public static Vector2 Round(this Vector2 a)
        {
            return new Vector2(Mathf.Round(a.x), Mathf.Round(a.y));
        }

        /// <summary>
        /// Round to next largest integer number
        /// </summary>
        public static Vector2 Ceil(this Vector2 a)
        {
            return new Vector2(Mathf.Ceil(a.x), Mathf.Ceil(a.y));
        }

        /// <summary>
        /// Round to next smallest integer number
        /// </summary>
        public static Vector2 Floor(this Vector2 a)
        {
            return new Vector2(Mathf.Floor(a.x), Mathf.Floor(a.y));
        }

        #endregion

        #region GetAngles

        /// <summary>
        /// Get the angle (-180-180) described by the vector.
        /// </summary>
        public static float GetAngle(this Vector2 a)
        {
            return Mathf.Atan2(a.y, a.x) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// Get the angle (-180-180) described by the vector.
        /// </summary>
        public static float GetAngleFromRight(this Vector2 a)
        {
            return a.GetAngle();
        }

        /// <summary>
        /// Get the angle (0-360) described by the vector.
        /// </summary>
        public static float GetAngleFromLeft(this Vector2 a)
        {
            // Adding 180 moves the range from -180..180 to 0..360.
            return a.GetAngle() + 180;
        }

        /// <summary>
        /// Get the angle (-270-90) described by the vector.
        /// </summary>
        public static float GetAngleFromUp(this Vector2 a)
        {
            // The result lies in -270..90.
            return a.GetAngle() - 90;
        }

        /// <summary>
        /// Get the angle (-90-270) described by the vector.
        /// </summary>
        public static float GetAngleFromBottom(this Vector2 a)
        {
            return a.GetAngle() + 90;
        }

        #endregion

        #region Min, Max

        /// <summary>
        /// Get min in vector
        /// </summary>
        public static Vector2 Min(params Vector2[] points)
        {
            // There is no empty check. An empty array throws, unlike the float overloads, which
            // return NaN.
            Vector2 max = points[0];
            for (int i = 1, count = points.Length; i < count; i++)
            {
                Vector2 point = points[i];
                if (max.x > point.x) max.x = point.x;
                if (max.y > point.y) max.y = point.y;
            }

            return max;
        }

        /// <summary>
        /// Get max in vector
        /// </summary>
        public static Vector2 Max(params Vector2[] points)
        {
            // Each axis is compared on its own, so the result can mix components from different
            // points.
            Vector2 max = points[0];
            for (int i = 1, count = points.Length; i < count; i++)
            {
                Vector2 point = points[i];
                if (max.x < point.x) max.x = point.x;
                if (max.y < point.y) max.y = point.y;
            }

            return max;
        }

        // faster then separate Min, Max functions
        /// <summary>
        /// Get min and max in vector
        /// </summary>
        public static void MinMax(out Vector2 min, out Vector2 max, params Vector2[] points)
        {
            // Both outputs start from the first point. From then on min never exceeds max on any
            // axis, so a value below min cannot also be above max, and the else-if skips the
            // second test. An empty array throws at points[0].
            min = max = points[0];
            for (int i = 1, count = points.Length; i < count; i++)
            {
                Vector2 point = points[i];
                if (min.x > point.x) min.x = point.x;
                else if (max.x < point.x) max.x = point.x;

                if (min.y > point.y) min.y = point.y;
                else if (max.y < point.y) max.y = point.y;
            }
        }

        #endregion

        #region Divide

        /// <summary>
        /// Divide Vector2 by Vector2
        /// </summary>
        public static Vector2 Divide(this Vector2 a, Vector2 b)
        {
            // An axis whose divisor is no larger than Epsilon in size becomes 0 instead of
            // infinity or NaN.
            Vector2 newVector = new Vector2
            {
                x = (Mathf.Abs(b.x) > Epsilon) ? a.x / b.x : 0.0F,
                y = (Mathf.Abs(b.y) > Epsilon) ? a.y / b.y : 0.0F
            };
            return newVector;
        }

        /// <summary>
        /// Divide Vector3 by Vector3
        /// </summary>
        public static Vector3 Divide(this Vector3 a, Vector3 b)
        {
            Vector3 newVector = new Vector3
            {
                x = (Mathf.Abs(b.x) > Epsilon) ? a.x / b.x : 0.0F,
                y = (Mathf.Abs(b.y) > Epsilon) ? a.y / b.y : 0.0F,
                z = (Mathf.Abs(b.z) > Epsilon) ? a.z / b.z : 0.0F
            };
            return newVector;
        }

        /// <summary>
        /// Divide Vector4 by Vector4
        /// </summary>
        public static Vector4 Divide(this Vector4 a, Vector4 b)
        {
            Vector4 newVector = new Vector4
            {
                x = (Mathf.Abs(b.x) > Epsilon) ? a.x / b.x : 0.0F,
                y = (Mathf.Abs(b.y) > Epsilon) ? a.y / b.y : 0.0F,
                z = (Mathf.Abs(b.z) > Epsilon) ? a.z / b.z : 0.0F,
                w = (Mathf.Abs(b.w) > Epsilon) ? a.w / b.w : 0.0F
            };
            return newVector;
        }

        #endregion

        #region Normalized

        /// <summary>
        /// normalize function tuned to provide a right value when the vector is much smaller than usually
        /// </summary>
        public static Vector2 AccurateNormalized(this Vector2 a)
        {
            float vectorLength = a.magnitude;
            // magnitude is never negative, so the second test cannot match. Lengths up to Epsilon
            // return the zero vector.
            if (vectorLength > Epsilon || vectorLength < NegativeEpsilon)
            {
                return new Vector2(a.x / vectorLength, a.y / vectorLength);
            }

            return Vector2.zero;
        }

        /// <summary>
        /// normalize function tuned to provide a right value when the vector is much smaller than usually
        /// </summary>
        public static Vector3 AccurateNormalized(this Vector3 a)
        {
            float vectorLength = a.magnitude;
            if (vectorLength > Epsilon || vectorLength < NegativeEpsilon)
            {
                return new Vector3(a.x / vectorLength, a.y / vectorLength, a.z / vectorLength);
            }

            return Vector3.zero;
        }

        /// <summary>
        /// normalize function tuned to provide a right value when the vector is much smaller than usually
        /// </summary>
        public static Vector4 AccurateNormalized(this Vector4 a)
        {
            float vectorLength = a.magnitude;
            if (vectorLength > Epsilon || vectorLength < NegativeEpsilon)
            {
                return new Vector4(a.x / vectorLength, a.y / vectorLength, a.z / vectorLength, a.w / vectorLength);
            }

            return Vector4.zero;
        }

        #endregion

        #region Swap, Order, Clamp

        /// <summary>
        /// Swap two variables
        /// </summary>
        public static void Swap<T>(ref T a, ref T b)
        {
            T temp = a;
            a = b;
            b = temp;
        }

        /// <summary>
        /// Clamp integer value with optimization avoiding method calls
        /// </summary>
        public static int Clamp(int input, int min, int max)
        {
            // min is tested first, so if min is greater than max every input below min returns
            // min.
            if (input < min) return min;
            if (input > max) return max;
            return input;
        }

        /// <summary>
        /// Clamp float value with optimization avoiding method calls
        /// </summary>
        public static float Clamp(float input, float min, float max)
        {
            if (input < min) return min;
            if (input > max) return max;
            return input;
        }

        /// <summary>
        /// Vector2 clamp
        /// </summary>
        public static Vector2 Clamp(Vector2 input, Vector2 min, Vector2 max)
        {
            return new Vector2(Clamp(input.x, min.x, max.x), Clamp(input.y, min.y, max.y));
        }

        /// <summary>
        /// Vector3 clamp
        /// </summary>
        public static Vector3 Clamp(Vector3 input, Vector3 min, Vector3 max)
        {
            return new Vector3(Clamp(input.x, min.x, max.x), Clamp(input.y, min.y, max.y), Clamp(input.z, min.z, max.z));
        }

        /// <summary>
        /// Can be used to order min and max values
        /// </summary>
        public static void Order<T>(ref T a, ref T b)
        {
            var comparer = Comparer<T>.Default;
            // Comparer<T>.Default is used, so T must be comparable. Afterwards a is never greater
            // than b.
            if (comparer.Compare(a, b) > 0)
            {
                Swap(ref a, ref b);
            }
        }

        #endregion

        #region Random extension

        /// <summary>
        /// Return random Vector2 with normalized value
        /// </summary>
        public static Vector2 RandomNormal2()
        {
            // A uniform angle gives a uniformly spread unit direction.
            float angle = UnityEngine.Random.Range(-Mathf.PI, Mathf.PI);
            return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
        }

        /// <summary>  
        /// Return random Vector2 using Quaternion rotation.
        /// </summary>
        public static Vector2 RandomNormal3()
        {
            return ((Vector2)(UnityEngine.Random.rotation * Vector3.one)).normalized;
        }

        #endregion

        #region Scale

        /// <summary>
        /// Scale a Vector2 to fit inside a given container Vector2
        /// </summary>
        public static Vector2 ScaleToFit(Vector2 source, Vector2 target)
        {
            //prevent divide by zeros
            if (source.x <= Epsilon && source.x >= NegativeEpsilon) return source;
            // A zero axis on the source would make the ratios below divide by zero, so the source
            // is returned as is.
            if (source.y <= Epsilon && source.y >= NegativeEpsilon) return source;

            // First the source is scaled to match the target width while keeping its aspect ratio.
            // If the height then overflows, it is scaled down to the target height.
            if (source.x != target.x)
            {
                float widthAmount = target.x / source.x;
                source.x = target.x;
                source.y *= widthAmount;
            }

            if (source.y > target.y)
            {
                float heightAmount = target.y / source.y;
                source.x *= heightAmount;
                source.y = target.y;
            }

            return source;
        }

        /// <summary>
        /// Scale a Vector2 to fill a given container Vector2
        /// </summary>
        public static Vector2 ScaleToFill(Vector2 source, Vector2 target)
        {
            //prevent divide by zeros

            if (source.x <= Epsilon && source.x >= NegativeEpsilon) return source;
            // A zero axis on the source would make the ratios below divide by zero, so the source
            // is returned as is.
            if (source.y <= Epsilon && source.y >= NegativeEpsilon) return source;

            if (source.x != target.x)
            {
                float widthAmount = target.x / source.x;
                source.x = target.x;
                source.y *= widthAmount;
            }

            // After matching the width, a height still short of the target is scaled up. Both axes
            // then reach at least the target.
            if (source.y < target.y)
            {
                float heightAmount = target.y / source.y;
                source.x *= heightAmount;
                source.y = target.y;
            }

            return source;
        }

        #endregion
        #region GetPowerOfTwo

        /// <summary>
        ///     Get power of two value which is largest or equal to input.
        /// </summary>
        /// <remarks>
        ///     This function is useful mostly for texture dimensions, and is highly optimized.
        /// </remarks>
        /// <param name="input">Input</param>
        /// <param name="closest">Return closest power of two value instead largest or equal</param>
        /// <returns>
        ///     Largest number N, which match condition: N = 2 ^ K and N >= input,
        ///     if closest = false, otherwise return closest value to input.
        /// </returns>
        public static int GetPowerOfTwo(int input, bool closest = false)
        {
            int lowBaund = 1;
            int highBaund = 1;

            // The loop doubles from 1, so any input of 1 or below returns 1. Example: for input 11
            // it stops with lowBaund 8 and highBaund 16.
            while (highBaund < input)
            {
                lowBaund = highBaund;
                highBaund *= 2;
            }

            if (closest)
            {
                //So for example, we have input 11 and pow is 16
                int difference1 = Math.Abs(lowBaund - input);
                int difference2 = Math.Abs(highBaund - input);
                //difference1 = Abs(8 - 11) = 3, difference2 = Abs(16 - 11) = 5
                //difference1 < difference2 ? 8 : 16
                if (difference1 < difference2)
                    return lowBaund;
            }

            return highBaund;
        }
        #endregion

        #region DivideInt

        /// <summary>
        /// Divide integers with ceiling, quivalent to Mathf.Ceil((float)(a / b));
        /// </summary>
        public static int DivideCeil(int a, int b)
        {
            int remainder;
            // Math.DivRem truncates toward zero, and the remainder takes the sign of a. Example: 7
            // and 2 give 3 with remainder 1, and the result is stepped to 4.
            int result = Math.DivRem(a, b, out remainder);
            if (remainder != 0)
            {
                if ((remainder > 0) == (b > 0)) result++;
            }

            return result;
        }

        /// <summary>
        /// Divide integers with floor, we provide this function to equalize function name in the style of DivideCeil and DivideFloor
        /// </summary>
        public static int DivideFloor(int a, int b)
        {
            // C# integer division truncates toward zero, so this matches floor only when a and b
            // have the same sign. A zero b throws DivideByZeroException.
            return a / b;
        }

        #endregion

        #region FairCompare

        /// <summary>
        ///     Compare floats with much lesser chance that result will be incorrectly
        /// </summary>
        public static int FairCompare(float a, float b)
        {
            return FairCompare(a, b, Epsilon);
        }

        /// <summary>
        ///     Compare floats with much lesser chance that result will be incorrectly
        /// </summary>
        public static int FairCompare(float a, float b, float epsilon)
        {
            // The check runs only in the editor. In builds a negative epsilon is not rejected.
            FairCompareDebug(epsilon);

            float difference = a - b;

            // The difference must go beyond epsilon to count as unequal. Differences within
            // epsilon compare as 0.
            if (difference < -epsilon) return -1;
            if (difference > epsilon) return 1;
            return 0;
        }

        //This code removed from compiled code while it isn't unity editor.
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        private static void FairCompareDebug(float epsilon)
        {
            if (epsilon < 0)
                throw new ArgumentOutOfRangeException("epsilon", "value can't be negative");
        }

        public static bool FairEqual(float a, float b)
        {
            return FairCompare(a, b, Epsilon) == 0;
        }

        public static bool FairEqual(float a, float b, float epsilon)
        {
            return FairCompare(a, b, epsilon) == 0;
        }

        //quality approximation of mathematic equals - can be used in cases where big precission not required

        /// <summary>
        /// Returns true if value in range (-Epsilon, Epsilon)
        /// </summary>
        public static bool IsZeroOrEpsilon(this float value)
        {
            return value <= float.Epsilon && value >= -1e-45f;
        }


        #endregion
        #region AccurateAvarge

        /// <summary>
        ///     Get accurate avarge for all elements in collection
        /// </summary>
        public static double AccurateAvarge(double[] samples)
        {
            // An empty array gives end = -1, so the inner call reads samples[0] and throws.
            return AccurateAvarge(samples, 0, samples.Length - 1);
        }

        /// <summary>
        ///     Get accurate avarge for part of collection, indices included in calculating
        /// </summary>
        public static double AccurateAvarge(double[] samples, int begin, int end)
        {
            // end and begin are both inclusive, so length is one less than the element count. At
            // zero only a single element remains, and it is returned as is.
            int length = end - begin; //calculating number of elements between indices
            if (length > 0)
            {
                // The range is split in halves, and each half average is weighted by its element
                // count. Example: over 3 elements with begin 0 and end 2, middle is 1. The left
                // average covers 2 elements and the right covers 1, and the sum is divided by
                // length + 1 = 3.
                int middle = begin + length / 2; //finding middle index
                int leftCount = middle - begin + 1;
                int rightCount = end - middle;
                return (AccurateAvarge(samples, begin, middle) * leftCount + AccurateAvarge(samples, middle + 1, end) * rightCount) / (length + 1);
            }

            return samples[begin];
        }

        #endregion
        #region Bezier functions
        
        #region basic curves - linear, quadratic, cubic
        
        /// <summary>
        ///     Get linear by two points
        /// </summary>
        /// <returns>linear(a, b, 0) = a, linear(a, b, 1) = b</returns>
        public static Vector3 InterpolateWithClamp(Vector3 a, Vector3 b, float t)
        {
            // t is clamped, so values outside [0, 1] return a or b.
            t = Mathf.Clamp01(t);
            float rt = 1 - t;
            return a * rt + b * t;
        }

        /// <summary>
        ///     Get linear by two points
        /// </summary>
        /// <returns>linear(a, b, 0) = a, linear(a, b, 1) = b</returns>
        /// <remarks>
        ///     Input parameter t should be in range [0,1] otherwise this function will work incorrectly.
        ///     This is done by reason to improve performance.
        /// </remarks>
        public static Vector3 Interpolate(Vector3 a, Vector3 b, float t)
        {
            float rt = 1 - t;
            return a * rt + b * t;
        }

        /// <summary>
        ///     Interpolates Euler angles per component along the shorter arc, so 350 to 10 degrees
        ///     turns through 20 degrees, not 340.
        /// </summary>
        public static Vector3 InterpolateAngles(Vector3 a, Vector3 b, float t)
        {
            Vector3 shortB = new Vector3(a.x + Mathf.DeltaAngle(a.x, b.x),
                                         a.y + Mathf.DeltaAngle(a.y, b.y),
                                         a.z + Mathf.DeltaAngle(a.z, b.z));
            return Interpolate(a, shortB, t);
        }

        /// <summary>
        ///     Get quadratic bezier point by three points
        /// </summary>
        /// <returns>Bezier(a, con1, b, 0) = a, Bezier(a, con1, b, 1) = b</returns>
        public static Vector3 BezierQuadraticWithClamp(Vector3 a, Vector3 c1, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return BezierQuadratic(a, c1, b, t);
        }

        /// <summary>
        ///     Get quadratic bezier point by three points
        /// </summary>
        /// <returns>Bezier(a, con1, b, 0) = a, Bezier(a, con1, b, 1) = b</returns>
        /// <remarks>
        ///     Input parameter t should be in range [0,1] otherwise this function will work incorrectly.
        ///     This is done by reason to improve performance.
        /// </remarks>
        public static Vector3 BezierQuadratic(Vector3 a, Vector3 c1, Vector3 b, float t)
        {
            float rt = 1 - t;
            return rt * rt * a + 2 * rt * t * c1 + t * t * b;
        }

        /// <summary>
        ///     Get cubic bezier curve by four points
        /// </summary>
        /// <returns>Bezier(a, con1, con2, b, 0) = a, Bezier(a, con1, con2, b, 1) = b</returns>
        public static Vector3 BezierCubicWithClamp(Vector3 a, Vector3 c1, Vector3 c2, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return BezierCubic(a, c1, c2, b, t);
        }

        /// <summary>
        ///     Get cubic bezier curve by four points
        /// </summary>
        /// <returns>Bezier(a, con1, con2, b, 0) = a, Bezier(a, con1, con2, b, 1) = b</returns>
        /// <remarks>
        ///     Input parameter t should be in range [0,1] otherwise this function will work incorrectly.
        ///     This is done by reason to improve performance.
        /// </remarks>
        public static Vector3 BezierCubic(Vector3 a, Vector3 c1, Vector3 c2, Vector3 b, float t)
        {
            float rt = 1 - t;
            float rtSquare = rt * rt;
            float tSquare = t * t;
            return rt * rtSquare * a + 3 * rtSquare * t * c1 + 3 * rt * tSquare * c2 + t * tSquare * b;
        }

        /// <summary>
        ///     Get first derivative from bezier curve for given values.
        /// </summary>
        /// <remarks>
        ///     Input parameter t should be in range [0,1] otherwise this function will work incorrectly.
        ///     This is done by reason to improve performance.
        /// </remarks>
        public static Vector3 BezierQuadraticDerivative1WithClamp(Vector3 a, Vector3 c1, Vector3 b, float t)
        {
            return BezierQuadraticDerivative1(a, c1, b, Mathf.Clamp01(t));
        }

        /// <summary>
        ///     Get first derivative from bezier curve for given values.
        /// </summary>
        /// <remarks>
        ///     Input parameter t should be in range [0,1] otherwise this function will work incorrectly.
        ///     This is done by reason to improve performance.
        /// </remarks>
        public static Vector3 BezierQuadraticDerivative1(Vector3 a, Vector3 c1, Vector3 b, float t)
        {
            float rt = 1 - t;
            return (c1 - a) * 2.0f * rt + (b - c1) * 2.0f * t;
        }

        /// <summary>
        ///     Get first derivative from bezier curve for given values.
        /// </summary>
        /// <remarks>
        ///     Input parameter t should be in range [0,1] otherwise this function will work incorrectly.
        ///     This is done by reason to improve performance.
        /// </remarks>
        public static Vector3 BezierCubicDerivative1WithClamp(Vector3 a, Vector3 c1, Vector3 c2, Vector3 b, float t)
        {
            return BezierCubicDerivative1(a, c1, c2, b, Mathf.Clamp01(t));
        }

        /// <summary>
        ///     Get first derivative from bezier curve for given values.
        /// </summary>
        /// <remarks>
        ///     Input parameter t should be in range [0,1] otherwise this function will work incorrectly.
        ///     This is done by reason to improve performance.
        /// </remarks>
        public static Vector3 BezierCubicDerivative1(Vector3 a, Vector3 c1, Vector3 c2, Vector3 b, float t)
        {
            float tSquare = t * t;
            float rt = 1 - t;
            float rtSquare = rt * rt;
            return (c1 - a) * 3 * rtSquare + (c2 - c1) * 6 * rt * t + (b - c2) * 3 * tSquare;
        }

        #endregion
        #region function for approximations of Bezier lengths
        
        //WARNING functions presented bellow designed for calculation purposes, you must cache results of these functions and
        //avoid to call them per-frame or it could dramatically decrease the performance of your application.

        /// <summary>
        ///     Subdivide bezier curve on given segments and return length of polyline
        /// </summary>
        public static float FastBezierQuadraticLength(Vector3 a, Vector3 c1, Vector3 b, float segments = 10f)
        {
            float segmentSize = 1f / segments;
            Vector3 previousPoint = a;
            float value = 0;
            float difference = 0;
            // The do-while takes at least one sample. Sampling goes on at steps of 1/segments
            // until value reaches 1, so 10 segments give about 10 chords from a. Because of float
            // rounding in the running sum, the last step can land slightly past 1.
            do
            {
                value += segmentSize;
                Vector3 tempValue = BezierQuadratic(a, c1, b, value);
                difference += (tempValue - previousPoint).magnitude;
                previousPoint = tempValue;
            } while (value < 1);

            return difference;
        }

        /// <summary>
        ///     Subdivide bezier curve on given segments and return length of polyline
        /// </summary>
        public static float FastBezierCubicLength(Vector3 a, Vector3 c1, Vector3 c2, Vector3 b, float segments = 10f)
        {
            float segmentSize = 1f / segments;
            Vector3 previousPoint = a;
            float value = 0;
            float difference = 0;
            // The do-while takes at least one sample. Sampling goes on at steps of 1/segments
            // until value reaches 1, so 10 segments give about 10 chords from a.
            do
            {
                value += segmentSize;
                Vector3 tempValue = BezierCubic(a, c1, c2, b, value);
                difference += (tempValue - previousPoint).magnitude;
                previousPoint = tempValue;
            } while (value < 1);

            return difference;
        }

        /// <summary>
        ///     Subdivide bezier curve on given segments and return length of polyline, clamp original bezier in given range [tBegin, tEnd]
        /// </summary>
        public static float FastBezierQuadraticRangeLength(Vector3 a, Vector3 c1, Vector3 c2, Vector3 b, float tBegin, float tEnd, float segments = 10f)
        {
            // Both ends are clamped and then ordered, so a reversed range measures the same span.
            tBegin = Mathf.Clamp01(tBegin);
            tEnd = Mathf.Clamp01(tEnd);
            Order(ref tBegin, ref tEnd);

            float tnorm = tEnd - tBegin;
            float segmentSize = tnorm / segments;

            // An empty range, or one too small to step through, returns 0 here. Without this, a
            // zero step would keep the loop below from ever reaching tEnd.
            if (segmentSize <= float.Epsilon)
                return 0;

            Vector3 previousPoint = BezierQuadratic(a, c1, b, tBegin);
            float value = tBegin;
            float difference = 0;
            do
            {
                value += segmentSize;
                Vector3 tempValue = BezierQuadratic(a, c1, b, value);
                difference += (tempValue - previousPoint).magnitude;
                previousPoint = tempValue;
            } while (value < tEnd);

            return difference;
        }

        /// <summary>
        ///     Subdivide bezier curve on given segments and return length of polyline, clamp original bezier in given range [tBegin, tEnd]
        /// </summary>
        public static float FastBezierCubicRangeLength(Vector3 a, Vector3 c1, Vector3 c2, Vector3 b, float tBegin, float tEnd, float segments = 10f)
        {
            // Both ends are clamped and then ordered, so a reversed range measures the same span.
            tBegin = Mathf.Clamp01(tBegin);
            tEnd = Mathf.Clamp01(tEnd);
            Order(ref tBegin, ref tEnd);

            float tnorm = tEnd - tBegin;
            float segmentSize = tnorm / segments;

            // An empty range, or one too small to step through, returns 0 here. Without this, a
            // zero step would keep the loop below from ever reaching tEnd.
            if (segmentSize <= float.Epsilon)
                return 0;

            Vector3 previousPoint = BezierCubic(a, c1, c2, b, tBegin);
            float value = tBegin;
            float difference = 0;
            do
            {
                value += segmentSize;
                Vector3 tempValue = BezierCubic(a, c1, c2, b, value);
                difference += (tempValue - previousPoint).magnitude;
                previousPoint = tempValue;
            } while (value < tEnd);

            return difference;
        }
        #endregion

        #region utils for BezierData* & BezierSpline* in general

        //FastUpdatei* functions - update length field of the data structures, raw data inside not calculated
        //BezierValue - get point from bezier curve, or bezier spline
        //BezierDerivative1 - get first derivative from bezier curve, or bezier spline

        /// <summary>
        ///     Update bezier data length
        /// </summary>
        public static void FastUpdateBezierLength(BezierDataQuadratic bezier, float segments = 10f)
        {
            bezier.length = FastBezierQuadraticLength(bezier.start, bezier.controlPoint1, bezier.end, segments);
        }

        /// <summary>
        ///     Update bezier data length
        /// </summary>
        public static void FastUpdateBezierLength(BezierDataCubic bezier, float segments = 10f)
        {
            bezier.length = FastBezierCubicLength(bezier.start, bezier.controlPoint1, bezier.controlPoint2, bezier.end, segments);
        }

        /// <summary>
        ///     Update bezier spline data length
        /// </summary>
        public static void FastUpdateBezierSplineLength(BezierSplineQuadratic spline, float segments = 10f)
        {
            var rawSpline = spline.spline;
            float length = 0;

            // Each segment length is recomputed before it is summed, so spline.length always
            // equals the sum written in this call.
            for (int i = 0, l = rawSpline.Count; i < l; ++i)
            {
                BezierDataQuadratic data = rawSpline[i];
                FastUpdateBezierLength(data, segments);
                length += data.length;
            }

            spline.length = length;
        }

        /// <summary>
        ///     Update bezier spline data length
        /// </summary>
        public static void FastUpdateBezierSplineLength(BezierSplineCubic spline, float segments = 10f)
        {
            var rawSpline = spline.spline;
            float length = 0;

            // Each segment length is recomputed before it is summed, so spline.length always
            // equals the sum written in this call.
            for (int i = 0, l = rawSpline.Count; i < l; ++i)
            {
                BezierDataCubic data = rawSpline[i];
                FastUpdateBezierLength(data, segments);
                length += data.length;
            }

            spline.length = length;
        }

        #region BezierData specific functions

        //Depends on BezierData* structure, pass to 'a' value 'bezier.start', to 'b' value 'bezier.end', and so on
        //If you call this functions for any case, it should not premodified in any way, see FastUpdateBezier functions
        //This function provides raw spline functionality, for BezierSpline** see func's below

        /// <summary>
        ///     Get point from bezier data
        /// </summary>
        public static Vector3 BezierValue(BezierDataQuadratic bezier, float t)
        {
            return BezierQuadratic(bezier.start, bezier.controlPoint1, bezier.end, t);
        }

        /// <summary>
        ///     Get derivative from first bezier data
        /// </summary>
        public static Vector3 BezierDerivative1(BezierDataQuadratic bezier, float t)
        {
            return BezierQuadraticDerivative1(bezier.start, bezier.controlPoint1, bezier.end, t);
        }

        /// <summary>
        ///     Get point from bezier data
        /// </summary>
        public static Vector3 BezierValue(BezierDataCubic bezier, float t)
        {
            return BezierCubic(bezier.start, bezier.controlPoint1, bezier.controlPoint2, bezier.end, t);
        }

        /// <summary>
        ///     Get derivative from first bezier data
        /// </summary>
        public static Vector3 BezierDerivative1(BezierDataCubic bezier, float t)
        {
            return BezierCubicDerivative1(bezier.start, bezier.controlPoint1, bezier.controlPoint2, bezier.end, t);
        }

        #endregion
                
        #region BezierSpline specific functions

        //Depends on BezierData* structure

        /// <summary>
        ///     Get point from spline
        /// </summary>
        public static Vector3 BezierSplineValue(BezierSplineQuadratic spline, float t)
        {
            // The segment length fields and spline.length must be filled beforehand, for example
            // by FastUpdateBezierSplineLength. Otherwise the distance search below works on stale
            // numbers.
            var rawSpline = spline.spline;
            var internalCount = rawSpline.Count;

            if (internalCount > 0)
            {
                t = Mathf.Clamp01(t);
                float dt = 0f;
                // t is turned into an arc distance along the whole spline. Example: with t 0.5 and
                // a total length of 20, the point is searched at distance 10.
                float distance = t * spline.length;
                float previousLength = 0f;

                for (int i = 0; i < internalCount; ++i)
                {
                    BezierDataQuadratic data = rawSpline[i];

                    // Segments of zero length are skipped, so the division into dt below never
                    // divides by zero. Such segments also add nothing to previousLength.
                    if (data.length <= float.Epsilon)
                        continue;

                    float newLength = previousLength + data.length;
                    if (distance >= previousLength && distance <= newLength)
                    {
                        // dt is the fraction of this segment's stored length. It is passed to the
                        // curve as its parameter, so the spacing inside the segment follows the
                        // curve parameter rather than true arc length.
                        dt = (distance - previousLength) / data.length;
                        return BezierValue(data, dt);
                    }

                    previousLength = newLength;
                }

                // This point is reached only when no segment contained the distance, either
                // because every length is zero or because spline.length exceeds the sum of the
                // segments. The result then snaps to whichever end of the spline t is nearer.
                return t < 0.5f ? rawSpline[0].start : rawSpline[internalCount - 1].end;
            }
            return Vector3.zero;
        }

        /// <summary>
        ///     Get derivative from first bezier spline
        /// </summary>
        public static Vector3 BezierSplineDerivative1(BezierSplineQuadratic spline, float t)
        {
            // This follows the same distance search as BezierSplineValue, so it depends on the
            // same up-to-date length fields.
            var rawSpline = spline.spline;
            var internalCount = rawSpline.Count;

            if (internalCount > 0)
            {
                t = Mathf.Clamp01(t);
                float dt = 0f;
                float distance = t * spline.length;
                float previousLength = 0f;

                for (int i = 0; i < internalCount; ++i)
                {
                    BezierDataQuadratic data = rawSpline[i];

                    if (data.length <= float.Epsilon)
                        continue;

                    float newLength = previousLength + data.length;
                    if (distance >= previousLength && distance <= newLength)
                    {
                        dt = (distance - previousLength) / data.length;
                        return BezierDerivative1(data, dt);
                    }

                    previousLength = newLength;
                }

                // In the fallback the tangent is the direction from the start to the first control
                // point, or from the last control point to the end. This matches the curve
                // derivative at the ends up to its constant factor.
                if (t < 0.5f)
                {
                    BezierDataQuadratic data = rawSpline[0];
                    return data.controlPoint1 - data.start;
                }

                BezierDataQuadratic dataEnd = rawSpline[internalCount - 1];
                return dataEnd.end - dataEnd.controlPoint1;
            }
            return Vector3.zero;
        }

        /// <summary>
        ///     Get point and derivative from spline
        /// </summary>
        public static void GetBezierSplineValueAndDerivative(BezierSplineQuadratic spline, float t, out Vector3 value, out Vector3 derivative1)
        {
            var rawSpline = spline.spline;
            var internalCount = rawSpline.Count;

            if (internalCount > 0)
            {

                t = Mathf.Clamp01(t);
                float dt = 0f;
                float distance = t * spline.length;
                float previousLength = 0f;

                for (int i = 0; i < internalCount; ++i)
                {
                    BezierDataQuadratic data = rawSpline[i];

                    if (data.length <= float.Epsilon)
                        continue;

                    float newLength = previousLength + data.length;
                    if (distance >= previousLength && distance <= newLength)
                    {
                        dt = (distance - previousLength) / data.length;
                        value = BezierValue(data, dt);
                        derivative1 = BezierDerivative1(data, dt);
                        return;
                    }

                    previousLength = newLength;
                }

                // The fallback evaluates the first segment at 0 or the last segment at 1, so value
                // and derivative still come from the same curve.
                if (t < 0.5f)
                {
                    BezierDataQuadratic data = rawSpline[0];
                    value = BezierValue(data, 0);
                    derivative1 = BezierDerivative1(data, 0);
                }
                else
                {
                    BezierDataQuadratic data = rawSpline[internalCount - 1];
                    value = BezierValue(data, 1f);
                    derivative1 = BezierDerivative1(data, 1f);
                }
            }
            else
            {
                // With no segments both outputs are zero, which satisfies the out assignment rule.
                value = Vector3.zero;
                derivative1 = Vector3.zero;
            }
        }

        /// <summary>
        ///     Get point from spline
        /// </summary>
        public static Vector3 BezierSplineValue(BezierSplineCubic spline, float t)
        {
            // The cubic version uses the same lookup as the quadratic one. The stored lengths must
            // be current.
            var rawSpline = spline.spline;
            var internalCount = rawSpline.Count;

            if (internalCount > 0)
            {
                t = Mathf.Clamp01(t);
                float dt = 0f;
                float distance = t * spline.length;
                float previousLength = 0f;

                for (int i = 0; i < internalCount; ++i)
                {
                    BezierDataCubic data = rawSpline[i];

                    if (data.length <= float.Epsilon)
                        continue;

                    float newLength = previousLength + data.length;
                    if (distance >= previousLength && distance <= newLength)
                    {
                        dt = (distance - previousLength) / data.length;
                        return BezierValue(data, dt);
                    }

                    previousLength = newLength;
                }

                return t < 0.5f ? rawSpline[0].start : rawSpline[internalCount - 1].end;
            }
            return Vector3.zero;
        }

        /// <summary>
        ///     Get derivative from first bezier spline
        /// </summary>
        public static Vector3 BezierSplineDerivative1(BezierSplineCubic spline, float t)
        {
            // This follows the same distance search as BezierSplineValue, so it depends on the
            // same up-to-date length fields.
            var rawSpline = spline.spline;
            var internalCount = rawSpline.Count;

            if (internalCount > 0)
            {
                t = Mathf.Clamp01(t);
                float dt = 0f;
                float distance = t * spline.length;
                float previousLength = 0f;

                for (int i = 0; i < internalCount; ++i)
                {
                    BezierDataCubic data = rawSpline[i];

                    if (data.length <= float.Epsilon)
                        continue;

                    float newLength = previousLength + data.length;
                    if (distance >= previousLength && distance <= newLength)
                    {
                        dt = (distance - previousLength) / data.length;
                        return BezierDerivative1(data, dt);
                    }

                    previousLength = newLength;
                }

                // In the fallback the tangent uses the first control point at the start and
                // controlPoint2 at the end. This matches the cubic derivative at the ends up to
                // the factor 3.
                if (t < 0.5f)
                {
                    BezierDataCubic data = rawSpline[0];
                    return data.controlPoint1 - data.start;
                }

                BezierDataCubic dataEnd = rawSpline[internalCount - 1];
                return dataEnd.end - dataEnd.controlPoint2;
            }
            return Vector3.zero;
        }

        /// <summary>
        ///     Get point and derivative from spline
        /// </summary>
        public static void GetBezierSplineValueAndDerivative(BezierSplineCubic spline, float t, out Vector3 value, out Vector3 derivative1)
        {
            var rawSpline = spline.spline;
            var internalCount = rawSpline.Count;

            if (internalCount > 0)
            {

                t = Mathf.Clamp01(t);
                float dt = 0f;
                float distance = t * spline.length;
                float previousLength = 0f;

                for (int i = 0; i < internalCount; ++i)
                {
                    BezierDataCubic data = rawSpline[i];

                    if (data.length <= float.Epsilon)
                        continue;

                    float newLength = previousLength + data.length;
                    if (distance >= previousLength && distance <= newLength)
                    {
                        dt = (distance - previousLength) / data.length;
                        value = BezierValue(data, dt);
                        derivative1 = BezierDerivative1(data, dt);
                        return;
                    }

                    previousLength = newLength;
                }

                // The fallback evaluates the first segment at 0 or the last segment at 1, so value
                // and derivative still come from the same curve.
                if (t < 0.5f)
                {
                    BezierDataCubic data = rawSpline[0];
                    value = BezierValue(data, 0);
                    derivative1 = BezierDerivative1(data, 0);
                }
                else
                {
                    BezierDataCubic data = rawSpline[internalCount - 1];
                    value = BezierValue(data, 1f);
                    derivative1 = BezierDerivative1(data, 1f);
                }
            }
            else
            {
                // With no segments both outputs are zero, which satisfies the out assignment rule.
                value = Vector3.zero;
                derivative1 = Vector3.zero;
            }
        }

        #endregion
        #endregion
        #endregion

        #region Cyclic Shifts ROR(rotate right) / ROL(rotate left)

        /// <summary>
        ///     Rotate right bits
        /// </summary>
        public static byte ROR(byte value, int bits)
        {
            // C# % keeps the sign of the left operand, so negative counts are moved into 0..7.
            // Example: -1 becomes 7, and rotating right by 7 equals rotating left by 1.
            bits %= 8;
            if (bits < 0) bits += 8;
            // The byte is promoted to int. Bits shifted above the low 8 are dropped by the cast,
            // so with bits 0 both halves equal value.
            return (byte) ((value >> bits) | (value << (8 - bits)));
        }

        /// <summary>
        ///     Rotate left bits
        /// </summary>
        public static byte ROL(byte value, int bits)
        {
            bits %= 8;
            if (bits < 0) bits += 8;
            // The byte is promoted to int. Bits shifted above the low 8 are dropped by the cast,
            // so with bits 0 both halves equal value.
            return (byte) ((value << bits) | (value >> (8 - bits)));
        }

        /// <summary>
        ///     Rotate right bits
        /// </summary>
        public static char ROR(char value, int bits)
        {
            bits %= 16;
            if (bits < 0) bits += 16;
            // The char is promoted to int. The cast keeps only the low 16 bits.
            return (char) ((value >> bits) | (value << (16 - bits)));
        }

        /// <summary>
        ///     Rotate left bits
        /// </summary>
        public static char ROL(char value, int bits)
        {
            bits %= 16;
            if (bits < 0) bits += 16;
            return (char) ((value << bits) | (value >> (16 - bits)));
        }

        /// <summary>
        ///     Rotate right bits
        /// </summary>
        public static int ROR(int value, int bits)
        {
            // The value goes through uint so that >> is a logical shift, with no sign bits copied
            // in from the left.
            return (int) ROR((uint) value, bits);
        }

        /// <summary>
        ///     Rotate left bits
        /// </summary>
        public static int ROL(int value, int bits)
        {
            return (int) ROL((uint) value, bits);
        }

        /// <summary>
        ///     Rotate right bits
        /// </summary>
        public static uint ROR(uint value, int bits)
        {
            bits %= 32;
            if (bits < 0) bits += 32;
            // C# masks uint shift counts to 5 bits, so with bits 0 the shift by 32 acts as a shift
            // by 0 and the value comes back unchanged.
            return (value >> bits) | (value << (32 - bits));
        }

        /// <summary>
        ///     Rotate left bits
        /// </summary>
        public static uint ROL(uint value, int bits)
        {
            bits %= 32;
            if (bits < 0) bits += 32;
            return (value << bits) | (value >> (32 - bits));
        }

        /// <summary>
        ///     Rotate right bits
        /// </summary>
        public static long ROR(long value, int bits)
        {
            // The value goes through ulong so that >> is a logical shift, with no sign bits copied
            // in from the left.
            return (long) ROR((ulong) value, bits);
        }

        /// <summary>
        ///     Rotate left bits
        /// </summary>
        public static long ROL(long value, int bits)
        {
            return (long) ROL((ulong) value, bits);
        }

        /// <summary>
        ///     Rotate right bits
        /// </summary>
        public static ulong ROR(ulong value, int bits)
        {
            bits %= 64;
            if (bits < 0) bits += 64;
            // C# masks ulong shift counts to 6 bits, so with bits 0 the shift by 64 acts as a
            // shift by 0.
            return (value >> bits) | (value << (64 - bits));
        }

        /// <summary>
        ///     Rotate left bits
        /// </summary>
        public static ulong ROL(ulong value, int bits)
        {
            bits %= 64;
            if (bits < 0) bits += 64;
            return (value << bits) | (value >> (64 - bits));
        }

        #endregion

        #region Ease functions - map from ease types to value [0,1]

        /// <summary>
        /// Ease in quadratic, you can change this to any other thats gives an y value from the x [0,1]
        /// </summary>
        public static float EaseIn(float t)
        {
            return t * t;
        }

        public static float EaseOut(float t)
        {
            // The input is shifted so that 1 maps to 0. This gives EaseOut(0) = 0 and EaseOut(1) =
            // 1.
            t--;
            return 1f - t * t;
        }

        public static float EaseInOut(float t)
        {
            // Each half is squeezed into [0, 0.5] and [0.5, 1], so both meet at 0.5 when t = 0.5.
            if (t < 0.5f)
                return EaseIn(t * 2f) * 0.5f;
            else
                return EaseOut(t * 2f - 1) * 0.5f + 0.5f;
        }

        public static float EaseBackIn(float t)
        {
            // The in-curve is the out-curve mirrored through the point (0.5, 0.5).
            return 1.0f - EaseBackOut(1.0f - t);
        }

        public static float EaseBackOut(float t)
        {
            t--;
            // At t = 1 this gives 1, and at t = 0 it gives (-1)(-1)(-2.70158 + 1.70158) + 1 = 0.
            return t * t * (2.70158f * t + 1.70158f) + 1;
        }

        public static float EaseBackInOut(float t)
        {
            if (t < 0.5f)
                return EaseBackIn(t * 2f) * 0.5f;
            else
                return EaseBackOut(t * 2f - 1) * 0.5f + 0.5f;
        }

        public static float EaseElasticIn(float t)
        {
            return 1f - EaseElasticOut(1f - t);
        }

        public static float EaseElasticOut(float t)
        {
            float value;

            if (t < 0.5f)
            {
                // Below 0.5 the expression runs from -1 at t 0 down to a minimum at t 0.25 and
                // back to 0 at t 0.5. Above 0.5 it mirrors that.
                float theta2 = t * 4f - 1.0f;
                value = theta2 * theta2 - 1;
            }
            else
            {
                float theta = (t - 0.5f) * 4f - 1.0f;
                value = 1.0f - theta * theta;
            }

            float theta3 = 1.0f - t;
            float theta4 = theta3 * theta3;
            // The factor (1 - t) squared fades the wobble, so the result is 1 at t = 1.
            return 1.0f - value * theta4 - theta4 * theta3;
        }

        public static float EaseElasticInOut(float t)
        {
            if (t < 0.5f)
                return EaseElasticIn(t * 2f) * 0.5f;
            else
                return EaseElasticOut(t * 2f - 1) * 0.5f + 0.5f;
        }

        public static float EaseExponentialIn(float t, float magnitude = 100f)
        {
            // The curve is normalised so that t 0 gives 0 and t 1 gives 1. A magnitude of 1 makes
            // the divisor zero.
            return (Mathf.Pow(magnitude, t) - 1.0f) / (magnitude - 1.0f);
        }

        public static float EaseExponentialOut(float t, float magnitude = 100.0f)
        {
            return 1.0f - EaseExponentialIn(1.0f - t, magnitude);
        }

        public static float EaseExponentialInOut(float t, float magnitude = 100.0f)
        {
            if (t < 0.5f)
                return EaseExponentialIn(t * 2.0f, magnitude) * 0.5f;
            else
                return EaseExponentialOut(t * 2.0f - 1, magnitude) * 0.5f + 0.5f;
        }
        #region easeCombined with select easeFunctions

        /// <summary>
        /// Each delegate receives t mapped into [0, 1] for its half. Its result is scaled into the
        /// lower or upper half of the output.
        /// </summary>
        public static float EaseCombined(Func<float, float> easeIn, Func<float, float> easeOut, float t )
        {
            if (t < 0.5f)
                return easeIn(t * 2f) * 0.5f;
            else
                return easeOut(t * 2f - 1) * 0.5f + 0.5f;
        }

        #endregion

        #region GetPointOnLine

                /// <summary>
        ///     Shorthand for scalar projection on vector (without common normalization), result might be clamped
        /// </summary>
        /// <param name="a">Some point on line</param>
        /// <param name="b">Some another point on line</param>
        /// <param name="pointToCast">Point which will be scalarProjected to a - b vector</param>
        /// <returns>
        ///     Vector which difference between pointToCast and a lie on a - b vector,
        ///     and clamped on a or b.
        /// </returns>
        public static Vector4 CastOnSegment(Vector3 a, Vector3 b, Vector3 pointToCast)
        {
            Vector3 nonClampedProjection = CastOnLine(a, b, pointToCast);
            Vector3 min, max;
            // The projection is clamped per axis to the box spanned by a and b. The result never
            // leaves that box.
            MinMax(out min, out max, a, b);
            return Clamp(nonClampedProjection, min, max);
        }

        /// <summary>
        ///     Shorthand for scalar projection on vector (without common normalization), result isn't clamped
        /// </summary>
        /// <param name="linePointA">Some point on line</param>
        /// <param name="linePointB">Some another point on line</param>
        /// <param name="pointToCast">Point which will be scalarProjected to linePointA - linePointB vector</param>
        /// <returns>Vector which difference between pointToCast and linePointA lie on linePointA - linePointB vector</returns>
        public static Vector3 CastOnLine(Vector3 linePointA, Vector3 linePointB, Vector3 pointToCast)
        {
            // When both points coincide the direction normalises to zero, and the result is
            // linePointA.
            return CastOnRay(linePointA, (linePointB - linePointA).AccurateNormalized(), pointToCast);
        }

        /// <summary>
        ///     Shorthand for scalar projection on vector (without common normalization), result isn't clamped
        /// </summary>
        public static Vector3 CastOnRay(Vector3 origin, Vector3 normal, Vector3 pointToCast)
        {
            // A zero or near-zero direction has nothing to project onto, so the origin is
            // returned.
            if (normal.sqrMagnitude > Epsilon)
            {
                // normal must have unit length for the dot product to be a distance along it.
                // CastOnLine supplies that through AccurateNormalized.
                return origin + normal * Vector3.Dot(normal, pointToCast - origin);
            }

            return origin;
        }

        /// <summary>
        /// Transforms a bounding box by a given transformation matrix.
        /// </summary>
        public static Bounds TransformBounds(Matrix4x4 matrix, Bounds bounds)
        {
            Vector3 ext = bounds.extents;
            // The centre is mapped as a point, so it picks up the matrix translation. The extent
            // axes below are mapped with MultiplyVector, so they ignore translation.
            Vector3 nc = matrix.MultiplyPoint(bounds.center);
            // Each local half-axis is mapped through the matrix and made positive. This means a
            // rotation or a negative scale cannot flip the sign of an extent.
            Vector3 ex = Abs(matrix.MultiplyVector(new Vector3(ext.x, 0, 0)));
            Vector3 ey = Abs(matrix.MultiplyVector(new Vector3(0, ext.y, 0)));
            Vector3 ez = Abs(matrix.MultiplyVector(new Vector3(0, 0, ext.z)));
            // Bounds takes a full size rather than extents, so each half-width is doubled.
            // Example: a summed projected half-width of 1.5 on x gives a size of 3 on x.
            Vector3 nextent = new Vector3(2f * (ex.x + ey.x + ez.x),
                                          2f * (ex.y + ey.y + ez.y),
                                          2f * (ex.z + ey.z + ez.z));
            return new Bounds(nc, nextent);
        }

        #endregion
        #endregion
    }
}
