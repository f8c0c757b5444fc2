// Stand-in for the Unity engine, not Unity's code: no physics engine, only falling bodies and
// level floors.
namespace UnityEngine
{
    /// <summary>
    /// The only mode the scripts use: the force is added to the velocity as it is.
    /// </summary>
    public enum ForceMode
    {
        VelocityChange,
    }

    /// <summary>
    /// A level plane at its transform's height.
    /// </summary>
    public class Collider : Component
    {
    }

    public class Rigidbody : Component
    {
        public Vector3 linearVelocity { get; set; }

        public void AddForce(Vector3 force, ForceMode mode) => linearVelocity += force;

        /// <summary>
        /// Falls by gravity, moves by the velocity and stops on a plane that it comes down onto.
        /// </summary>
        internal void Step(float deltaTime)
        {
            var velocity = linearVelocity + Physics.gravity * deltaTime;
            var position = transform.position + velocity * deltaTime;
            foreach (var floor in Engine.Components<Collider>())
            {
                float height = floor.transform.position.y;
                if (transform.position.y >= height && position.y < height)
                {
                    position.y = height;
                    velocity.y = 0f;
                }
            }
            transform.position = position;
            linearVelocity = velocity;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity => new(0f, -9.81f, 0f);

        /// <summary>
        /// Whether the ray meets a plane on one of the mask's layers within maxDistance.
        /// </summary>
        public static bool Raycast(Ray ray, float maxDistance, int layerMask)
        {
            foreach (var floor in Engine.Components<Collider>())
            {
                if ((layerMask & (1 << floor.gameObject.layer)) == 0 || ray.direction.y == 0f) continue;
                float distance = (floor.transform.position.y - ray.origin.y) / ray.direction.y;
                if (distance >= 0f && distance <= maxDistance) return true;
            }
            return false;
        }
    }
}
