// A plain stand-in for the Unity engine: ray casts against box colliders, rigid bodies, the camera, taps and walking agents.
namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public BoxCollider collider;
    }

    /// <summary>An axis-aligned box of size, centred on its transform.</summary>
    public class BoxCollider : Behaviour
    {
        public Vector3 size = Vector3.one;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) => Raycast(origin, direction, out _, maxDistance);

        /// <summary>Finds the nearest enabled collider of an active object within the distance.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            var d = System.Numerics.Vector3.Normalize(direction);
            float best = maxDistance;
            foreach (var c in Object.FindObjectsOfType<BoxCollider>().Where(c => c.enabled))
            {
                System.Numerics.Vector3 lo = c.transform.position - c.size / 2, hi = c.transform.position + c.size / 2, o = origin;
                float near = 0, far = best;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    if (MathF.Abs(d[i]) < 1e-9f)
                    {
                        if (o[i] < lo[i] || o[i] > hi[i])
                            near = float.MaxValue;
                        continue;
                    }
                    float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                    near = MathF.Max(near, MathF.Min(t1, t2));
                    far = MathF.Min(far, MathF.Max(t1, t2));
                }
                if (near <= far)
                {
                    best = near;
                    hitInfo = new RaycastHit { point = o + d * near, collider = c };
                }
            }
            return hitInfo.collider != null;
        }
    }

    public enum ForceMode { Impulse }

    /// <summary>A body of mass 1 that falls under gravity on each fixed step.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;

        public void AddForce(Vector3 force, ForceMode mode) => velocity += force;

        internal override void Step()
        {
            velocity += Vector3.down * 9.81f * Time.deltaTime;
            transform.position += velocity * Time.deltaTime;
        }
    }

    /// <summary>Looks straight down: screen point (x, y) casts down from world (x, z) offset by the camera's position.</summary>
    public class Camera : Behaviour
    {
        public Ray ScreenPointToRay(Vector3 pos) => new(transform.position + new Vector3(pos.x, 0, pos.y), Vector3.down);
    }

    public static class Input
    {
        /// <summary>The screen point held this frame, set by the host; null when nothing is held.</summary>
        public static Vector3? tap;

        public static Vector3 mousePosition => tap ?? default;
        public static bool GetMouseButton(int button) => button == 0 && tap != null;
    }
}

namespace UnityEngine.AI
{
    /// <summary>While enabled, walks its transform toward the destination at 3.5 units a second.</summary>
    public class NavMeshAgent : Behaviour
    {
        Vector3? destination;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        internal override void Step()
        {
            if (destination is not { } to)
                return;
            var way = to - transform.position;
            float left = Vector3.Distance(to, transform.position), step = 3.5f * Time.deltaTime;
            transform.position = left <= step ? to : transform.position + way * (step / left);
        }
    }
}
