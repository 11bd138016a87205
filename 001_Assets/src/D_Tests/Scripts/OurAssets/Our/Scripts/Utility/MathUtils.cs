/*
 * Float, integer, angle and interpolation helpers in one static class. The angle helpers get
 * signed angles by checking a cross product against an up axis. FixAngleDeg maps angles into [0,
 * 360), and MinMaxAngleDeg builds on it to clamp an angle into a range that may wrap past 0. The
 * interpolation helpers cover unclamped linear blends, a frame-rate dependent spring made of
 * repeated Mathf.Lerp steps, and fixed-step movement. Several older wrappers are marked Obsolete
 * and point to Mathf equivalents.
 */
using System;
using UnityEngine;

namespace Our
{
    public static class MathUtils
    {
        /// <summary>
        /// SpringLerp runs this many steps per second of delta time.
        /// </summary>
        private const float _SpringLerpResolution = 1000f;
        /// <summary>
        /// Fraction of the remaining gap closed per spring step, before it is multiplied by
        /// strength.
        /// </summary>
        private const float _SpringLerpBaseIterationDeltaTime = 0.001f;

        /// <summary>
        /// Multiplier from metres per second to kilometres per hour: 1 m/s is 3.6 km/h.
        /// </summary>
        public static float MPerSec2KmPerH = 3.6f;

        //--------------------------------------------------
        // Math operations
        //--------------------------------------------------

        public static float Sqr(float a)
        {
            return a * a;
        }

        /// <summary>
        /// Vector3.Angle gives an unsigned 0-180°, and the sign comes from whether Cross(from, to)
        /// points along upVector. For example, from (1,0) to (0,1) with up (0,0,1) gives a cross of
        /// (0,0,1) and +90°. Mathf.Sign returns 1 for 0, so parallel vectors keep a positive sign.
        /// A zero toVector returns 0.
        /// </summary>
        public static float FindAngleDeg(Vector3 fromVector, Vector3 toVector, Vector3 upVector)
        {
            if(toVector == Vector3.zero)
            {
                return 0f;
            }

            var angle = Vector3.Angle(fromVector, toVector);
            var cross = Vector3.Cross(fromVector, toVector);
            angle *= Mathf.Sign(Vector3.Dot(cross, upVector));

            return angle;
        }

        public static float FindAngleRad(Vector3 fromVector, Vector3 toVector, Vector3 upVector)
        {
            return FindAngleDeg(fromVector, toVector, upVector) * Mathf.Deg2Rad;
        }

        public static float FindAngleDeg(Vector2 fromVector, Vector2 toVector)
        {
            return FindAngleDeg(fromVector, toVector, new Vector3(0f, 0f, 1f));
        }

        /// <summary>
        /// Measures from the +X axis; counter-clockwise angles are positive.
        /// </summary>
        public static float FindAngleDeg(Vector2 toVector)
        {
            return FindAngleDeg(new Vector2(1f, 0f), toVector);
        }

        public static float FindAngleRad(Vector2 fromVector, Vector2 toVector)
        {
            return FindAngleRad(fromVector, toVector, new Vector3(0f, 0f, 1f));
        }

        public static float FindAngleRad(Vector2 toVector)
        {
            return FindAngleRad(new Vector2(1f, 0f), toVector);
        }

        /// <summary>
        /// Argument order is min, max, then the value.
        /// </summary>
        [Obsolete("Use Mathf.Clamp() or Mathf.Clamp01() instead!")]
        public static float MinMax(float min, float max, float val)
        {
            if(val < min)
            {
                return min;
            }
            if(val > max)
            {
                return max;
            }

            return val;
        }

        [Obsolete("Use Mathf.Clamp() instead!")]
        public static int MinMax(int min, int max, int val)
        {
            if(val < min)
            {
                return min;
            }
            if(val > max)
            {
                return max;
            }

            return val;
        }

        [Obsolete("Use Mathf.Max() instead!")]
        public static int Max(int a, int b)
        {
            return (a > b) ? a : b;
        }

        [Obsolete("Use Mathf.Min() instead!")]
        public static int Min(int a, int b)
        {
            return (a < b) ? a : b;
        }

        /// <summary>
        /// Unlike Mathf.Sign, returns 0 for zero.
        /// </summary>
        public static int Sign(int value)
        {
            if(value < 0)
            {
                return -1;
            }
            if(value > 0)
            {
                return 1;
            }
            return 0;
        }

        public static int Compare(long a, long b)
        {
            if(a == b)
            {
                return 0;
            }
            if(a < b)
            {
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// If either value is NaN, both tests fail and the result is 1.
        /// </summary>
        public static int Compare(float a, float b)
        {
            if(a == b)
            {
                return 0;
            }
            if(a < b)
            {
                return -1;
            }

            return 1;
        }

        public static int Compare(double a, double b)
        {
            if(a == b)
            {
                return 0;
            }
            if(a < b)
            {
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Adds one when there is a positive remainder: 7 and 2 give 3 remainder 1, so 4, while 8
        /// and 2 give 4. C# remainders take the dividend's sign, so -7 and 2 give -3. An rhs of 0
        /// throws DivideByZeroException.
        /// </summary>
        public static int DivRoundUp(int lhs, int rhs)
        {
            return (lhs / rhs) + ((lhs % rhs) > 0 ? 1 : 0);
        }

        public static Rect Lerp(Rect a, Rect b, float progress)
        {
            return new Rect(Mathf.Lerp(a.x, b.x, progress),
                            Mathf.Lerp(a.y, b.y, progress),
                            Mathf.Lerp(a.width, b.width, progress),
                            Mathf.Lerp(a.height, b.height, progress));
        }

        /// <summary>
        /// Not clamped: a value of 15 in the range 0-10 gives 1.5, and 5 gives 0.5.
        /// </summary>
        public static float CalcProgress(float value, float min, float max)
        {
            // Prevent NaN
            if(Mathf.Abs(max - min) < 0.00001f)
            {
                return 1f;
            }

            return (value - min) / (max - min);
        }

        /// <summary>
        /// Negative factors shrink and positive factors grow: -2 gives 0.5, 2 gives 3, and 0 gives
        /// 1.
        /// </summary>
        public static float CalcZoom(int ZoomFac)
        {
            // http://devforums.unity3d.com/threads/optimum-zoom-setup-like-agar-io.397114/#post-3281138
            if(ZoomFac < 0)
            {
                return 1f / (-ZoomFac);
            }
            if(ZoomFac > 0)
            {
                return ZoomFac + 1;
            }

            return 1f;
        }

        [Obsolete("Use extension method IsParallel() instead!")]
        public static bool IsVector3Parallel(Vector3 lhs, Vector3 rhs, float tolerance)
        {
            return lhs.IsParallel(rhs, tolerance);
        }

        /// <summary>
        /// Applies one turn of correction only, so only inputs in [-360, 720) land in [0, 360). For
        /// example, -30 becomes 330 and 725 becomes 365.
        /// </summary>
        public static float FixAngleDeg(float angle)
        {
            if(angle < 0f)
            {
                angle += 360f;
            }

            if(angle >= 360f)
            {
                angle -= 360f;
            }

            return angle;
        }

        /// <summary>
        /// All three angles are normalized first. When min &gt; max, the range wraps through 0. For
        /// example, min 350, max 10 and angle 20 is outside; it is 30° from 350 and 10° from 10, so
        /// it snaps to 10. Ties snap to max.
        /// </summary>
        public static float MinMaxAngleDeg(float min, float max, float angle)
        {
            angle = FixAngleDeg(angle);
            min = FixAngleDeg(min);
            max = FixAngleDeg(max);

            var outsideRange = false;
            if(min < max)
            {
                if(angle < min || angle > max)
                {
                    outsideRange = true;
                }
            }
            else if(angle > max && angle < min)
            {
                outsideRange = true;
            }

            if(outsideRange)
            {
                var absDeltaMin = Mathf.Abs(Mathf.DeltaAngle(angle, min));
                var absDeltaMax = Mathf.Abs(Mathf.DeltaAngle(angle, max));

                if(absDeltaMin < absDeltaMax)
                {
                    angle = min;
                }
                else
                {
                    angle = max;
                }
            }

            return angle;
        }

        /// <summary>
        /// This is simple version without epsilon. The difference between a and b should be equal or less than allowedDelta for it to considered approximate.
        /// </summary>
        public static bool ApproximatelyDelta(float a, float b, float allowedDelta)
        {
            var diff = a - b;
            return (diff >= -allowedDelta && diff <= allowedDelta);
        }

        /// <summary>
        /// Not clamped: t outside [0, 1] extrapolates.
        /// </summary>
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a + ((b - a) * t);
        }

        /// <summary>
        /// Performs a time-dependent spring interpolation between two values.
        /// The slower the frame rate the less smooth will be this spring function.
        /// </summary>
        /// <param name="strength"> The larger this value the snappier the interpolation will be.
        /// A value of 1 is relatively smooth, and smaller values will appear bouncy. A value of 20
        /// will be locked in within 0.05 seconds of BaseFrameRate.</param>
        public static float SpringLerp(float from, float to, float strength, float deltaTime)
        {
            // Delta time is capped at one second, so there are at most 1000 steps, and zero delta
            // time leaves from unchanged. For example, dt 0.016 gives 16 steps; with strength 10
            // each step closes 1% of the gap, so 0 to 1 reaches about 0.149. Mathf.Lerp clamps its
            // fraction, so strength 1000 or more lands on the target in the first step.
            var resolution = Mathf.Min(1f, deltaTime) * _SpringLerpResolution;
            var iterations = Mathf.RoundToInt(resolution);
            var baseIterationDeltaTime = _SpringLerpBaseIterationDeltaTime * strength;

            var result = from;
            for(var i = 0; i < iterations; i++)
            {
                result = Mathf.Lerp(result, to, baseIterationDeltaTime);
            }

            return result;
        }

        /// <summary>
        /// Spring progress from 0 toward 1.
        /// </summary>
        public static float SpringLerp(float strength, float deltaTime)
        {
            return SpringLerp(0f, 1f, strength, deltaTime);
        }

        /// <summary>
        /// Similarly to Mathf.Lerp interpolates between values, but with fixed delta.
        /// NOTE: from might be greated than to
        /// </summary>
        public static float DeltaInterpolation(float from, float to, float delta)
        {
            // Moves by delta toward to without passing it. For example, from 5 to 3 with delta 1
            // gives 4, and with delta 5 gives 3. A negative delta is clamped to from.
            float result;
            if(to >= from)
            {
                result = Mathf.Clamp(from + delta, from, to);
            }
            else
            {
                result = Mathf.Clamp(from - delta, to, from);
            }

            return result;
        }

        //--------------------------------------------------
        // Specific methods
        //--------------------------------------------------

        /// <summary>
        /// Calculates speedy stretching delta for rubber band effect.
        /// </summary>
        /// <param name="overStretching"> Offset from scrollable area edge.</param>
        /// <param name="viewSize"> Size of scrolling view.</param>
        public static float StretchingRubberDelta(float overStretching, float viewSize)
        {
            return StretchingRubberDelta(overStretching, viewSize, 0.55f);
        }

        /// <summary>
        /// The offset grows with the overstretch but approaches viewSize and never reaches it. For
        /// example, overStretching 100, viewSize 200 and factor 0.55 give 1 - 1/1.275 ≈ 0.216,
        /// times 200 ≈ 43. The sign of overStretching keeps the direction.
        /// </summary>
        public static float StretchingRubberDelta(float overStretching, float viewSize, float factor)
        {
            return (1f - (1f / ((Mathf.Abs(overStretching) * factor / viewSize) + 1f))) * viewSize * Mathf.Sign(overStretching);
        }
    }
}
