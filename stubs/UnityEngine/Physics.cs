// Stand-in for Unity's physics, which cannot run here: a Rigidbody moves by its velocity and the
// forces added to it (no gravity, no bouncing, mass 1); colliders are boxes around their object,
// swept along their body's last move; wheel colliders keep what they are told.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Acceleration }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        internal Vector3 force, lastMove;

        public Vector3 position { get => transform.position; set => transform.position = value; }

        public void AddForce(Vector3 force, ForceMode mode) => this.force += force;
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public Vector3 size = Vector3.one;
    }

    public class Collision
    {
        public GameObject gameObject { get; }
        public Collision(GameObject other) => gameObject = other;
    }

    public class WheelCollider : Component
    {
        public float steerAngle, motorTorque;

        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.position;
            quat = Quaternion.Euler(transform.eulerAngles + new Vector3(0, steerAngle, 0));
        }
    }

    static class Physics
    {
        internal static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        class Box
        {
            public Collider collider;
            public Rigidbody body;
            public Vector3 min, max;
        }

        // when two boxes start or stop touching and one has a body, both objects' scripts hear it
        internal static void Step(float dt)
        {
            foreach (Rigidbody body in Engine.Live<Rigidbody>())
            {
                body.velocity += body.force * dt;
                body.force = Vector3.zero;
                body.lastMove = body.velocity * dt;
                body.position += body.lastMove;
            }
            List<Box> boxes = Engine.Live<Collider>().Select(MakeBox).ToList();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    Box a = boxes[i], b = boxes[j];
                    if (a.body == b.body || !a.collider.gameObject.activeInHierarchy || !b.collider.gameObject.activeInHierarchy)
                    {
                        continue;
                    }
                    bool touching = a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y && a.min.z < b.max.z && b.min.z < a.max.z;
                    if (touching ? !contacts.Add((a.collider, b.collider)) : !contacts.Remove((a.collider, b.collider)))
                    {
                        continue;
                    }
                    if (a.collider.isTrigger || b.collider.isTrigger)
                    {
                        string message = touching ? "OnTriggerEnter" : "OnTriggerExit";
                        Tell(a.collider, message, b.collider);
                        Tell(b.collider, message, a.collider);
                    }
                    else if (touching)
                    {
                        // Only Enter is sent for solid contacts here. Unity also sends
                        // OnCollisionStay and OnCollisionExit, and neither kind of Stay message is
                        // sent here.
                        Tell(a.collider, "OnCollisionEnter", new Collision(b.collider.gameObject));
                        Tell(b.collider, "OnCollisionEnter", new Collision(a.collider.gameObject));
                    }
                }
            }
            contacts.RemoveWhere(c => !c.Item1.gameObject.activeInHierarchy || !c.Item2.gameObject.activeInHierarchy);
        }

        static Box MakeBox(Collider collider)
        {
            Rigidbody body = collider.GetComponentInParent<Rigidbody>();
            Vector3 now = collider.transform.position, before = body == null ? now : now - body.lastMove, half = collider.size * 0.5f;
            return new Box
            {
                collider = collider,
                body = body,
                min = new Vector3(Mathf.Min(now.x, before.x), Mathf.Min(now.y, before.y), Mathf.Min(now.z, before.z)) - half,
                max = new Vector3(Mathf.Max(now.x, before.x), Mathf.Max(now.y, before.y), Mathf.Max(now.z, before.z)) + half,
            };
        }

        static void Tell(Collider collider, string message, object other)
        {
            foreach (MonoBehaviour b in collider.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                if (b.enabledByEngine)
                {
                    Engine.Send(b, message, other);
                }
            }
        }
    }
}
