// Stand-in for the Unity engine's built-in components: physics bodies and colliders, lights,
// cameras, materials, line renderers, audio and lens flares. They keep the values set on them; only
// Rigidbody.velocity is simulated (Engine.RunFrame). Wheel contact and collisions come from the host.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RigidbodyConstraints { None = 0 }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public RigidbodyConstraints constraints;
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
	}

	public class BoxCollider : Collider { }

	/// <summary>isGrounded is set by the host.</summary>
	public class WheelCollider : Collider
	{
		public bool isGrounded;
	}

	public class BoxCollider2D : Behaviour { }

	/// <summary>Made by the host to send OnCollisionEnter.</summary>
	public class Collision
	{
		public Collision(Collider collider) { this.collider = collider; }
		public Collider collider { get; }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
	}

	public enum LightShadows { None, Hard }

	public class Light : Behaviour
	{
		public LightShadows shadows;
	}

	public class Camera : Behaviour
	{
		public float farClipPlane = 1000f;
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		public static Shader Find(string shaderName)
		{
			if (!shaders.TryGetValue(shaderName, out Shader s))
				shaders[shaderName] = s = new Shader { name = shaderName };
			return s;
		}
	}

	public class Material : Object
	{
		public Material(Shader shader) { this.shader = shader; }
		public Shader shader;
		public int renderQueue = 2000;
	}

	public class LineRenderer : Component
	{
		public bool enabled = true;
		public float startWidth = 1f, endWidth = 1f;
		Vector3[] positions = new Vector3[0];

		public int numPositions
		{
			get { return positions.Length; }
			set { System.Array.Resize(ref positions, value); }
		}
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public Vector3 GetPosition(int index) { return positions[index]; }
	}

	public class AudioSource : Behaviour
	{
		public bool isPlaying { get; private set; }
		public float delay { get; private set; }
		public void Play() { PlayDelayed(0f); }
		/// <summary>A disabled source does not play, and stops when disabled.</summary>
		public void PlayDelayed(float seconds) { isPlaying = enabled; delay = seconds; }
		public void Stop() { isPlaying = false; }
		void OnDisable() { Stop(); }
	}

	public class LensFlare : Behaviour
	{
		public float brightness = 1f;
	}
}
