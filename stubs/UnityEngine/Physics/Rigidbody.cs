// Stand-in for Unity's UnityEngine.Rigidbody: plain state (forces are not integrated); it makes trigger messages flow.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Rigidbody() { PhysicsMessages.Register(this); }

        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        /// <summary>
        /// Moves the transform at once; Unity applies MovePosition during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rotation) => transform.rotation = rotation;
    }
}
