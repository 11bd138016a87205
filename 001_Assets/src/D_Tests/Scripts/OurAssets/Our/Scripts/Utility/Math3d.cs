/*
 * Static geometry and ballistics helpers for Unity: line-plane intersection in several argument
 * forms, a screen-to-plane pick that maps a screen position onto a plane given in a Transform's
 * local space, flat-ground projectile solutions and a field-of-view conversion. The intersection
 * overloads funnel into two cores, the dot-product form and Plane.Raycast, and
 * FindPointOnPlaneUnderMouse builds on the dot-product form. The trajectory methods rest on the
 * range equation R = v²·sin(2α)/g. The angle solver feeds the vector builder, and overloads
 * without a gravity argument use the magnitude of Physics.gravity. The throw methods expect source
 * and target at equal height; when they are not, they log an error and still compute.
 */
using System;
using UnityEngine;

namespace Our
{
    public class Math3d
    {
        /// <summary>
        /// Prefix for this class's error logs. It is concatenated directly before the message text.
        /// </summary>
        private const string TAG = "Math3d";

        /// <summary>
        /// Kept for older callers and forwards to the SetVectorLength extension on Vector3.
        /// </summary>
        [Obsolete("Use extension method SetVectorLength() instead!")]
        public static Vector3 SetVectorLength(Vector3 vector, float size)
        {
            return vector.SetVectorLength(size);
        }

        /// <summary>
        /// Solves the dot-product form. The quotient t = dot(planePoint - linePoint, n) /
        /// dot(lineVec, n) is the signed parameter at which linePoint + t·lineVec lies on the
        /// plane, and the point is built from the vector SetVectorLength returns for lineVec and t.
        /// The line counts in both directions, so a plane behind linePoint still returns true with
        /// a negative t.
        /// </summary>
        public static bool LinePlaneIntersection(out Vector3 intersection, Vector3 linePoint, Vector3 lineVec, Vector3 planeNormal, Vector3 planePoint)
        {
            // Assigned first so the out parameter holds zero whenever false is returned.
            intersection = Vector3.zero;

            var length = Vector3.Dot(planePoint - linePoint, planeNormal);
            var dotNumerator = Vector3.Dot(lineVec, planeNormal);

            // A zero denominator means lineVec is perpendicular to the normal: the line is
            // parallel to the plane or lies in it, so there is no single crossing. The comparison
            // is exact, so nearly parallel lines still divide and can give very distant points.
            if(dotNumerator != 0.0f)
            {
                length /= dotNumerator;

                var vector = lineVec.SetVectorLength(length);
                intersection = linePoint + vector;
                return true;
            }

            return false;
        }

        public static bool LinePlaneIntersection(out Vector3 intersection, Ray line, Vector3 planeNormal, Vector3 planePoint)
        {
            return LinePlaneIntersection(out intersection, line.origin, line.direction, planeNormal, planePoint);
        }

        /// <summary>
        /// Plane.Raycast returns false with a negative distance when the plane is behind the ray
        /// origin, and false with zero when the ray is parallel to the plane.
        /// </summary>
        public static bool LinePlaneIntersection(out Vector3 intersection, Ray line, Plane plane)
        {
            float dist;
            var success = plane.Raycast(line, out dist);

            // Accepting negative distances makes this a full-line test like the dot-product form:
            // a plane behind the origin yields a point behind it, while the parallel case
            // (distance 0) stays false.
            if(dist < 0)
            {
                success = true;
            }

            if(success)
            {
                intersection = line.GetPoint(dist);
            }
            else
            {
                intersection = Vector3.zero;
            }

            return success;
        }

        /// <summary>
        /// Builds a Ray, which normalizes lineVec, so the result does not depend on lineVec's
        /// length.
        /// </summary>
        public static bool LinePlaneIntersection(out Vector3 intersection, Vector3 linePoint, Vector3 lineVec, Plane plane)
        {
            return LinePlaneIntersection(out intersection, new Ray(linePoint, lineVec), plane);
        }

        /// <summary>
        /// Returns the hit in planeTransform's local space. planeOrigin and planeNormal are local
        /// to planeTransform: they are taken to world space, the camera ray is intersected there,
        /// and the hit is brought back with InverseTransformPoint. Returns false with point zero
        /// when camera is null or the ray is parallel to the plane.
        /// </summary>
        public static bool FindPointOnPlaneUnderMouse(out Vector3 point, Camera camera, Vector2 mousePosition, bool useMousePosCorrection, Transform planeTransform, Vector3 planeOrigin, Vector3 planeNormal)
        {
            var intersectionFound = false;
            point = Vector3.zero;

            if(camera != null)
            {
                var planeOriginWorld = planeTransform.TransformPoint(planeOrigin);
                var planeNormalWorld = planeTransform.TransformDirection(planeNormal);

                // Inverting mouse Y-position and assuming that mouse cursor is INSIDE game window
                if(useMousePosCorrection){
                    // For positions measured from the top edge. With pixelHeight 1080, y 100
                    // becomes 980.
                    mousePosition.y = camera.pixelHeight - mousePosition.y;
                }

                // Finding intersection with plane
                var success = LinePlaneIntersection(out point, camera.ScreenPointToRay(mousePosition), planeNormalWorld, planeOriginWorld);

                if(success)
                {
                    // Finding point in local space
                    point = planeTransform.InverseTransformPoint(point);
                    intersectionFound = true;
                }
            }

            return intersectionFound;
        }

        [Obsolete("Use extension method IsParallel() instead!")]
        public static bool IsVector3Parallel(Vector3 lhs, Vector3 rhs, float tolerance)
        {
            return lhs.IsParallel(rhs, tolerance);
        }

        //--------------------------------------------------
        // Trajectory
        //--------------------------------------------------

        public static float CalcMinThrowVelocity(float distance, float gravity)
        {
            // The range v²·sin(2α)/g peaks at α = 45°, where it is v²/g, so the least launch speed
            // for distance d is √(g·d). For example, d = 10 and g = 9.81 give about 9.90.
            return Mathf.Sqrt(gravity * distance);
        }

        public static float CalcMinThrowVelocity(float distance)
        {
            return CalcMinThrowVelocity(distance, Physics.gravity.magnitude);
        }

        /// <summary>
        /// Inverts the range equation for the lower launch angle: sin(2α) = d·g/v² and α =
        /// ½·asin(...). For example, v = 10, d = 5 and g = 10 give sin(2α) = 0.5, so 2α = 30° and α
        /// = 15° ≈ 0.262 rad.
        /// </summary>
        public static bool CalculateThrowAngleRad(out float throwAngleRad, float velocity, float distance, float gravity)
        {
            var sin2Alpha = distance * gravity / (velocity * velocity);
            // Above 1, the target is out of reach at this speed.
            var valid = sin2Alpha <= 1f;

            // A value a hair above 1 from float rounding counts as the 45° maximum-range case
            // instead of failing, and it keeps Asin from returning NaN.
            if(!valid && Mathf.Approximately(sin2Alpha, 1f))
            {
                sin2Alpha = 1f;
                valid = true;
            }

            if(valid)
            {
                throwAngleRad = 0.5f * Mathf.Asin(sin2Alpha);
            }
            else
            {
                throwAngleRad = float.NaN;
            }

            return valid;
        }

        public static bool CalculateThrowAngleRad(out float throwAngleRad, float velocity, float distance)
        {
            return CalculateThrowAngleRad(out throwAngleRad, velocity, distance, Physics.gravity.magnitude);
        }

        /// <summary>
        /// Rotates horizontalDirection upward by angleRad about the horizontal axis
        /// Cross(direction, up), then scales the result to velocity. Its length does not matter
        /// because the rotated vector is normalized.
        /// </summary>
        public static Vector3 CalculateThrowVector(Vector3 horizontalDirection, float angleRad, float velocity)
        {
            if(!Mathf.Approximately(horizontalDirection.y, 0f))
            {
                // Logged only; the vector is still computed.
                Debug.LogError(TAG + "Horizontal direction ({0}) doesn't lie on horizontal plane!".Format_(horizontalDirection));
            }

            var axis = Vector3.Cross(horizontalDirection, Vector3.up);
            var rotation = Quaternion.AngleAxis(Mathf.Rad2Deg * angleRad, axis);

            return (rotation * horizontalDirection).normalized * velocity;
        }

        /// <summary>
        /// Of the two angles that reach the same distance, α and 90° - α, preferLowerAngle picks α
        /// and otherwise the steeper one is used. Returns false with a zero vector when the target
        /// is out of reach.
        /// </summary>
        public static bool CalculateThrowVelocity(out Vector3 velocityVector, out float throwAngleRad, float velocity, Vector3 sourcePosition, Vector3 targetPosition, bool preferLowerAngle, float gravity)
        {
            if(!Mathf.Approximately(sourcePosition.y, targetPosition.y))
            {
                Debug.LogError(TAG + "Source ({0}) and target ({1}) positions are on different heights!".Format_(sourcePosition, targetPosition));
            }

            // direction is not flattened here, so this path relies on the equal-height
            // precondition checked above.
            var direction = targetPosition - sourcePosition;
            var distance = direction.magnitude;
            var valid = CalculateThrowAngleRad(out throwAngleRad, velocity, distance, gravity);

            if(valid)
            {
                if(!preferLowerAngle)
                {
                    var quarterPi = 0.25f * Mathf.PI;
                    // Mirrors the angle about 45°: π/4 + (π/4 - α) = π/2 - α, so 15° becomes 75°.
                    throwAngleRad = quarterPi + (quarterPi - throwAngleRad);
                }

                velocityVector = CalculateThrowVector(direction, throwAngleRad, velocity);
            }
            else
            {
                velocityVector = Vector3.zero;
            }

            return valid;
        }

        public static bool CalculateThrowVelocity(out Vector3 velocityVector, out float throwAngle, float velocity, Vector3 sourcePosition, Vector3 targetPosition, bool preferLowerAngle)
        {
            return CalculateThrowVelocity(out velocityVector, out throwAngle, velocity, sourcePosition, targetPosition, preferLowerAngle, Physics.gravity.magnitude);
        }

        /// <summary>
        /// Fixed-angle variant. It finds the speed that covers the horizontal distance at
        /// verticalAngle, v = √|d·g / sin(2θ)|, and directionalVelocity receives the horizontal
        /// part v·cos θ. For example, d = 10, g = 10 and θ = 45° give v = 10 and a horizontal part
        /// of about 7.07.
        /// </summary>
        public static Vector3 CalculateThrowVelocity(out float directionalVelocity, Vector3 sourcePosition, Vector3 targetPosition, float verticalAngle, float gravity)
        {
            if(!Mathf.Approximately(sourcePosition.y, targetPosition.y))
            {
                Debug.LogError(TAG + "Source ({0}) and target ({1}) positions are on different heights!".Format_(sourcePosition, targetPosition));
            }

            var direction = targetPosition - sourcePosition;
            // Flattens first so only the horizontal distance enters the range equation.
            direction.y = 0f;

            var distance = direction.magnitude;
            // Sets the rise so the vector points up at verticalAngle, because y / distance = tan
            // θ.
            direction.y = distance * Mathf.Tan(verticalAngle);

            var velocity = Mathf.Sqrt(Mathf.Abs(distance * gravity / Mathf.Sin(2f * verticalAngle)));
            directionalVelocity = velocity * Mathf.Cos(verticalAngle);

            return velocity * direction.normalized;
        }

        public static Vector3 CalculateThrowVelocity(out float directionalVelocity, Vector3 sourcePosition, Vector3 targetPosition, float verticalAngle)
        {
            return CalculateThrowVelocity(out directionalVelocity, sourcePosition, targetPosition, verticalAngle, Physics.gravity.magnitude);
        }

        //--------------------------------------------------
        // Camera view
        //--------------------------------------------------

        /// <summary>
        /// Calculates horizontal field of view angle.
        /// </summary>
        /// <param name="verticalFovRad"> Vertical field of view angle in radians.</param>
        /// <param name="screenAspectRatio"> <see cref="Camera.aspect"/></param>
        public static float CalcHorizontalFieldOfView(float verticalFovRad, float screenAspectRatio)
        {
            // Widens the half-angle tangent by the aspect ratio. A vertical 60° at 16:9 gives
            // 2·atan(tan 30° · 1.778) ≈ 91.5°.
            return 2f * Mathf.Atan(Mathf.Tan(verticalFovRad * 0.5f) * screenAspectRatio);
        }
    }
}
