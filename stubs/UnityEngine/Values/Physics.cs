// Stand-in for the Unity engine (Rigidbody, Collider, SphereCollider, Collision, ContactPoint,
// Physics): no physics world is simulated, so bodies and colliders only keep their values and no
// overlap is ever found.
namespace UnityEngine
{
	public struct ContactPoint
	{
		public Vector3 normal { get; }
	}

	public class Collision
	{
		private ContactPoint[] m_Contacts = new ContactPoint[0];

		public ContactPoint[] contacts { get { return m_Contacts; } }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; }

		/// Forces only act in a simulation step, and none runs here.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier) { }
	}

	public class Collider : Component
	{
		public bool isTrigger { get; set; }
	}

	public class SphereCollider : Collider
	{
		private float m_Radius = 0.5f;

		public float radius { get { return m_Radius; } set { m_Radius = value; } }
	}

	public class Physics
	{
		public static Collider[] OverlapSphere(Vector3 position, float radius) { return new Collider[0]; }
	}
}
