/*
 * Stores cubic and quadratic Bézier segments as serializable point data and chains them into
 * ordered lists that form splines. Each spline reports the start of its first segment and the end
 * of its last segment. It also reports the first derivative at those two ends, taken through
 * MathUtils.BezierDerivative1 at parameter 0 and 1. An empty list yields Vector3.zero for all
 * four, and nothing in these types fills the length fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GarraVel
{
    [Serializable]
    public class BezierDataCubic
    {
        public Vector3 start;
        public Vector3 controlPoint1;
        public Vector3 controlPoint2;
        public Vector3 end;
        public float length;

        public override string ToString()
        {
            return "{" + this.start + "->" + end + "}, c1=" + this.controlPoint1 + ", c2=" + this.controlPoint2;
        }
    }

    [Serializable]
    public class BezierDataQuadratic
    {
        public Vector3 start;
        public Vector3 controlPoint1;
        public Vector3 end;
        public float length;
    }

    [Serializable]
    public class BezierSplineCubic
    {
        /// <summary>
        /// readonly fixes only the list reference; segments are still added and removed through it,
        /// and their order decides which segment Start and End read.
        /// </summary>
        public readonly List<BezierDataCubic> spline = new List<BezierDataCubic>();
        public float length;

        public Vector3 Start
        {
            get
            {
                return spline.Count > 0 ? spline[0].start : Vector3.zero;
            }
        }

        public Vector3 End
        {
            get
            {
                return spline.Count > 0 ? spline[spline.Count - 1].end : Vector3.zero;
            }
        }

        public Vector3 StartDerivative1
        {
            get
            {
                // Tangent at the very start of the spline, evaluated on the first segment at t =
                // 0; EndDerivative1 uses the last segment at t = 1.
                return spline.Count > 0 ? MathUtils.BezierDerivative1(spline[0], 0) : Vector3.zero;
            }
        }

        public Vector3 EndDerivative1
        {
            get
            {
                return spline.Count > 0 ? MathUtils.BezierDerivative1(spline[spline.Count - 1], 1) : Vector3.zero;
            }
        }
    }

    [Serializable]
    public class BezierSplineQuadratic
    {
        public readonly List<BezierDataQuadratic> spline = new List<BezierDataQuadratic>();
        public float length;

        public Vector3 Start
        {
            get
            {
                return spline.Count > 0 ? spline[0].start : Vector3.zero;
            }
        }

        public Vector3 End
        {
            get
            {
                return spline.Count > 0 ? spline[spline.Count - 1].end : Vector3.zero;
            }
        }

        public Vector3 StartDerivative1
        {
            get
            {
                return spline.Count > 0 ? MathUtils.BezierDerivative1(spline[0], 0) : Vector3.zero;
            }
        }

        public Vector3 EndDerivative1
        {
            get
            {
                return spline.Count > 0 ? MathUtils.BezierDerivative1(spline[spline.Count - 1], 1) : Vector3.zero;
            }
        }
    }
}
