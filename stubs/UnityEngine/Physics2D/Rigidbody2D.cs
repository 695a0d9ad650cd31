// Stand-in for Unity's rigidbodies and 2D joints (the engine is not here and there is no solver): they keep their
// values; position and rotation are the transform's, forces change the velocity as one physics step would.
namespace UnityEngine
{
	public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
	public enum ForceMode2D { Force = 0, Impulse = 1 }
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
	[System.Flags] public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }

	public sealed class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
		public float gravityScale { get; set; } = 1f;
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public RigidbodyType2D bodyType { get; set; }
		public bool isKinematic { get { return bodyType == RigidbodyType2D.Kinematic; } set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } }
		public bool simulated { get; set; } = true;
		public RigidbodyConstraints2D constraints { get; set; }

		public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
		public float rotation
		{
			get { return transform.eulerAngles.z; }
			set { Vector3 e = transform.eulerAngles; transform.eulerAngles = new Vector3(e.x, e.y, value); }
		}
		/// <summary>
		/// Immediate here; in Unity the body reaches it during the next physics step.
		/// </summary>
		public void MovePosition(Vector2 position) { this.position = position; }
		public void MoveRotation(float angle) { rotation = angle; }
		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			// Velocity changes at once here; Unity applies the force in the next physics step.
			if (bodyType == RigidbodyType2D.Dynamic && mass > 0f) velocity += force / mass * (mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f);
		}
	}

	public sealed class Rigidbody : Component
	{
		public Vector3 angularVelocity { get; set; }
		public float maxAngularVelocity { get; set; } = 7f;
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			// Force and Impulse ignore the inertia tensor here and all modes act at once; Unity
			// divides by it and applies torque in the next physics step.
			Vector3 w = angularVelocity + transform.rotation * torque * (mode == ForceMode.Force || mode == ForceMode.Acceleration ? Time.fixedDeltaTime : 1f);
			angularVelocity = w.magnitude > maxAngularVelocity ? w.normalized * maxAngularVelocity : w;
		}
	}

	public struct JointMotor2D
	{
		public float motorSpeed { get; set; }
	}

	public struct JointAngleLimits2D
	{
		public float min { get; set; }
		public float max { get; set; }
	}

	public class Joint2D : Behaviour
	{
		public Rigidbody2D connectedBody { get; set; }
	}

	public class AnchoredJoint2D : Joint2D
	{
		public Vector2 connectedAnchor { get; set; }
	}

	public sealed class DistanceJoint2D : AnchoredJoint2D
	{
		public float distance { get; set; } = 1f;
	}

	public sealed class SpringJoint2D : AnchoredJoint2D
	{
		public float distance { get; set; } = 1f;
		public float frequency { get; set; } = 1f;
	}

	public sealed class HingeJoint2D : AnchoredJoint2D
	{
		public bool useMotor { get; set; }
		public JointMotor2D motor { get; set; }
		public JointAngleLimits2D limits { get; set; }
		/// <summary>The body's angle relative to the connected body (or the world), in degrees.</summary>
		public float jointAngle
		{
			get
			{
				Rigidbody2D body = GetComponent<Rigidbody2D>();
				return Mathf.Repeat((body != null ? body.rotation : transform.eulerAngles.z) - (connectedBody != null ? connectedBody.rotation : 0f) + 180f, 360f) - 180f;
			}
		}
	}
}
