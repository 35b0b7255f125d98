// A plain stand-in for the Unity engine, which can't be had here: only the members that the game
// scripts, the example and the tests call. It has a scene and a frame loop with coroutines; no
// physics movement, no rendering and no real network: one process plays the server, or a client.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	/// <summary>The engine's own part: the scene's objects, the running coroutines and the frame loop.</summary>
	public static class Engine {
		public static readonly List<GameObject>	objects		= new List<GameObject>();
		internal static readonly List<Coroutine>	coroutines	= new List<Coroutine>();
		static int								frame;
		
		public static void NewScene() {
			objects.Clear();
			coroutines.Clear();
			frame = 0;
			Time.time = 0;
		}
		
		/// <summary>
		/// Runs one frame at 60 a second: Start once on each enabled MonoBehaviour before its first
		/// Update, Update on each enabled one, then each coroutine whose wait has run out.
		/// </summary>
		public static void Frame() {
			Time.time = frame++ / 60f;
			List<MonoBehaviour> behaviours = objects.SelectMany(o => o.components).OfType<MonoBehaviour>().Where(b => b.enabled).ToList();
			foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started)) {
				behaviour.started = true;
				behaviour.Call("Start", null);
			}
			foreach (MonoBehaviour behaviour in behaviours.Where(b => b.enabled)) {
				behaviour.Call("Update", null);
			}
			foreach (Coroutine coroutine in coroutines.ToList()) {
				if (Time.time >= coroutine.resumeAt) coroutine.Step();
			}
		}
	}
	
	public static class Time {
		public static float time { get; internal set; }
	}
	
	public class WaitForSeconds {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	
	public class Coroutine {
		readonly IEnumerator	routine;
		internal float			resumeAt;
		
		internal Coroutine(IEnumerator routine) {
			this.routine = routine;
			Engine.coroutines.Add(this);
			Step();
		}
		
		/// <summary>Runs the routine up to its next yield, or drops it when it ends.</summary>
		internal void Step() {
			if (routine.MoveNext()) resumeAt = Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0);
			else Engine.coroutines.Remove(this);
		}
	}
	
	public class GameObject {
		internal readonly List<Component>	components	= new List<Component>();
		public string						name;
		public bool							active		= true;
		public readonly Transform			transform;
		
		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}
		
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		
		public T AddComponent<T>() where T : Component, new() {
			T component = new T { gameObject = this };
			components.Add(component);
			return component;
		}
		
		public T GetComponent<T>() where T : Component {
			return components.OfType<T>().FirstOrDefault();
		}
		
		/// <summary>An active object of that name in the scene, or null.</summary>
		public static GameObject Find(string name) {
			return Engine.objects.FirstOrDefault(o => o.active && o.name == name);
		}
	}
	
	public class Component {
		public GameObject gameObject { get; internal set; }
		public NetworkView networkView { get { return gameObject.GetComponent<NetworkView>(); } }
	}
	
	public class Behaviour : Component {
		public bool enabled = true;
	}
	
	public class MonoBehaviour : Behaviour {
		internal bool started;
		
		/// <summary>Starts the coroutine and runs it at once up to its first yield.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) {
			return new Coroutine(routine);
		}
		
		public static void print(object message) {
			Console.WriteLine(message);
		}
		
		/// <summary>Calls this script's method of that name, private ones too; one that returns an IEnumerator runs as a coroutine.</summary>
		internal void Call(string method, object[] args) {
			MethodInfo found = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (found?.Invoke(this, args) is IEnumerator routine) StartCoroutine(routine);
		}
	}
	
	public class Transform : Component {
		readonly List<Transform>	children	= new List<Transform>();
		Transform					parentTransform;
		public Vector3				position;
		public Quaternion			rotation	= new Quaternion { w = 1 };
		
		public Transform parent {
			get { return parentTransform; }
			set {
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}
		
		public int childCount { get { return children.Count; } }
	}
	
	public class Rigidbody : Component {
		public Vector3 velocity;
		
		/// <summary>VelocityChange, the one mode here, adds the force to the velocity with no regard to mass.</summary>
		public void AddForce(Vector3 force, ForceMode mode) {
			velocity = velocity + force;
		}
	}
	
	public enum ForceMode { VelocityChange }
	
	public struct Vector3 {
		public float x, y, z;
		
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		
		public static Vector3 operator *(Vector3 v, float f) { return new Vector3(v.x * f, v.y * f, v.z * f); }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		
		public override string ToString() { return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z); }
	}
	
	public struct Quaternion {
		public float x, y, z, w;
	}
	
	public static class Random {
		static readonly System.Random random = new System.Random();
		
		/// <summary>min to max-1.</summary>
		public static int Range(int min, int max) {
			return random.Next(min, max);
		}
		
		/// <summary>Any value between a and b, both ends included, whichever of the two is larger.</summary>
		public static float Range(float a, float b) {
			return Math.Min(a, b) + random.Next((1 << 24) + 1) / (float)(1 << 24) * Math.Abs(a - b);
		}
	}
	
	[AttributeUsage(AttributeTargets.Method)]
	public class RPC : Attribute {}
	
	public enum RPCMode { All }
	
	public class NetworkView : Component {
		/// <summary>Calls the [RPC] method of that name on the scripts of this object; no real network, so every peer is this process.</summary>
		public void RPC(string name, RPCMode mode, params object[] args) {
			foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToList()) {
				behaviour.Call(name, args);
			}
		}
	}
	
	public static class Network {
		public static bool isServer;
		
		/// <summary>Puts a copy of the prefab into the scene, at that position and rotation.</summary>
		public static GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation, int group) {
			GameObject copy = new GameObject(prefab.name + "(Clone)");
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			if (prefab.rigidbody != null) copy.AddComponent<Rigidbody>();
			return copy;
		}
	}
}
