/*
 * Init sets up a spawned trail: it stores the direction and speed, sets a two-second lifetime and
 * adds a TrailRenderer built from the given properties. Update moves the object along the
 * direction each frame. Hit replaces the deadline with the time to reach the hit point, and when
 * the deadline passes the object is snapped to that point and then destroyed.
 */
using UnityEngine;

namespace Our
{
    // A bullet trail: flies from where it was spawned along its direction and is destroyed where it hits, or after a while.
    public class TrailEffect : MonoBehaviour
    {
        private const float MaxLifeTime = 2.0f;

        private Vector3 _Direction;
        private float _Speed;
        private float _DestroyTime;
        private bool _HasHit;
        private Vector3 _HitPoint;

        public void Init(EffectsManager.TrailEffectProperties properties, Vector3 direction)
        {
            _Direction = direction;
            _Speed = properties._Speed;
            _DestroyTime = Time.time + MaxLifeTime;

            TrailRenderer trail = gameObject.AddComponent<TrailRenderer>();
            trail.sharedMaterial = properties._Material;
            trail.startWidth = properties._StartWidth;
            trail.endWidth = properties._EndWidth;
            // Makes the visible trail as long as the set length: length 10 at speed 50 gives 0.2
            // seconds of trail. A speed of zero yields 0 instead of dividing by zero.
            trail.time = properties._Speed > 0f ? properties._Length / properties._Speed : 0f;
        }

        public void Hit(RaycastHit hit, float timeToHit)
        {
            _HasHit = true;
            _HitPoint = hit.point;
            _DestroyTime = Time.time + timeToHit;
        }

        private void Update()
        {
            transform.position += _Direction * _Speed * Time.deltaTime;
            if (Time.time >= _DestroyTime)
            {
                if (_HasHit)
                {
                    transform.position = _HitPoint;
                }
                Destroy(gameObject);
            }
        }
    }
}
