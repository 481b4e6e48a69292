// A stand-in for the Unity engine, not Unity: only the members that the game's scripts, levels and tests call, under Unity's names.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// The engine's part, not Unity's API: levels built in code, the keys held, and the frames.
	public static class Engine
	{
		public static Dictionary<string, Action> Levels = new Dictionary<string, Action>();
		public static HashSet<KeyCode> Held = new HashSet<KeyCode>();
		public static string Level;
		internal static string PendingLevel;
		internal static List<GameObject> Objects = new List<GameObject>();
		static HashSet<(Collider2D, Collider2D)> Touching = new HashSet<(Collider2D, Collider2D)>();

		public static void LoadLevel(string Name)
		{
			Console.WriteLine("Loading " + Name);
			Objects.ForEach(O => Object.Destroy(O));
			Objects.Clear();
			Touching.Clear();
			Time.timeSinceLevelLoad = 0f;
			Level = Name;
			Levels[Name]();
		}

		internal static bool IsLive(GameObject Obj)
		{
			return Obj && Obj.activeSelf;
		}

		static void Send(string Method)
		{
			foreach(GameObject vObj in Objects.ToArray())
			{
				if(IsLive(vObj))
				{
					vObj.SendMessage(Method, null);
				}
			}
		}

		// One frame of 0.02 s.
		public static void Frame()
		{
			foreach(GameObject vObj in Objects.ToArray())
			{
				foreach(Component vC in vObj.Components.ToArray())
				{
					if(vC is MonoBehaviour vB && !vB.bStarted && IsLive(vObj))
					{
						vB.bStarted = true;
						GameObject.Invoke(vB, "Start", null);
					}
				}
			}
			Send("FixedUpdate");
			Collider2D[] vColls = Object.FindObjectsOfType<Collider2D>();
			for(int i = 0; i < vColls.Length; i++)
			{
				for(int j = i + 1; j < vColls.Length; j++)
				{
					Collider2D A = vColls[i], B = vColls[j];
					Vector3 vD = A.transform.position - B.transform.position;
					vD.z = 0f;
					// Every pair of circles is tested by xy distance, unlike Unity, which sends 2D
					// trigger messages only when a trigger collider is involved and at least one
					// side has a Rigidbody2D.
					bool bOverlap = vD.magnitude < A.radius + B.radius;
					if(bOverlap != Touching.Contains((A, B)) && A && B)
					{
						string vMethod = bOverlap ? "OnTriggerEnter2D" : "OnTriggerExit2D";
						if(bOverlap)
						{
							Touching.Add((A, B));
						}
						else
						{
							Touching.Remove((A, B));
						}
						A.gameObject.SendMessage(vMethod, B);
						B.gameObject.SendMessage(vMethod, A);
					}
				}
			}
			Send("Update");
			foreach(Animator vAnim in Object.FindObjectsOfType<Animator>())
			{
				vAnim.Tick();
			}
			Send("LateUpdate");
			Time.timeSinceLevelLoad += Time.deltaTime;
			if(PendingLevel != null)
			{
				string vName = PendingLevel;
				PendingLevel = null;
				LoadLevel(vName);
			}
		}
	}

	public class Object
	{
		public string name;
		internal bool bDestroyed;

		// A GameObject takes its components with it.
		public static void Destroy(Object Obj)
		{
			// The object is marked at once, so it tests false immediately, unlike Unity, which
			// destroys it only after the current Update loop.
			Obj.bDestroyed = true;
			if(Obj is GameObject vObj)
			{
				vObj.Components.ForEach(C => C.bDestroyed = true);
			}
		}

		// Active objects only, as in Unity.
		public static T[] FindObjectsOfType<T>() where T : Component
		{
			List<T> vFound = new List<T>();
			foreach(GameObject vObj in Engine.Objects)
			{
				T vC = vObj.GetComponent<T>();
				if(vC != null && Engine.IsLive(vObj))
				{
					vFound.Add(vC);
				}
			}
			return vFound.ToArray();
		}

		// A destroyed object counts as null.
		public static implicit operator bool(Object Obj)
		{
			return Obj != null && !Obj.bDestroyed;
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public Transform transform;
		public bool activeSelf = true;
		internal List<Component> Components = new List<Component>();

		public GameObject(string Name)
		{
			name = Name;
			transform = AddComponent<Transform>();
			Engine.Objects.Add(this);
		}

		public void SetActive(bool bValue)
		{
			activeSelf = bValue;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)Components.Find(C => C is T);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T vC = new T();
			vC.gameObject = this;
			Components.Add(vC);
			return vC;
		}

		/// <summary>
		/// A missing receiver is skipped silently, unlike Unity, whose default option logs an
		/// error.
		/// </summary>
		public void SendMessage(string Method, object Value)
		{
			foreach(Component vC in Components.ToArray())
			{
				Invoke(vC, Method, Value);
			}
		}

		internal static void Invoke(Component C, string Method, object Value)
		{
			MethodInfo vM = C.GetType().GetMethod(Method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if(C is MonoBehaviour && vM != null && C)
			{
				vM.Invoke(C, BindingFlags.DoNotWrapExceptions, null, vM.GetParameters().Length == 0 ? null : new object[] { Value }, null);
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool bStarted;
	}

	public class Transform : Component
	{
		/// <summary>
		/// Positions are stored per object, so moving a parent does not move its children as it
		/// does in Unity.
		/// </summary>
		public Vector3 position;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);
		public Quaternion localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
		public Transform parent;

		public Transform Find(string Name)
		{
			// Only a direct child's name matches, unlike Unity's Find, which also takes
			// slash-separated paths.
			GameObject vChild = Engine.Objects.Find(O => O.transform.parent == this && O.name == Name);
			return vChild == null ? null : vChild.transform;
		}

		public T GetComponentInParent<T>() where T : Component
		{
			for(Transform vT = this; vT != null; vT = vT.parent)
			{
				T vC = vT.GetComponent<T>();
				if(vC != null)
				{
					return vC;
				}
			}
			return null;
		}

		public void Rotate(float X, float Y, float Z)
		{
			localRotation = localRotation * Quaternion.Euler(new Vector3(X, Y, Z));
		}
	}

	public class Camera : Component
	{
	}

	public class Rigidbody2D : Component
	{
		public void MovePosition(Vector2 Position)
		{
			// The body moves at once, unlike Unity, which applies MovePosition during the next
			// physics step.
			transform.position = new Vector3(Position.x, Position.y, transform.position.z);
		}
	}

	// The stand-in's only shape is a circle.
	public class Collider2D : Component
	{
		public float radius = 0.5f;
	}

	public class Material
	{
		Dictionary<string, float> Floats = new Dictionary<string, float>();

		public void SetFloat(string Name, float Value)
		{
			Floats[Name] = Value;
		}

		public float GetFloat(string Name)
		{
			return Floats.GetValueOrDefault(Name);
		}
	}

	public class Renderer : Component
	{
		public Material material = new Material();
	}

	public class SpriteRenderer : Renderer
	{
		public Color color;
	}

	public struct Color
	{
		public float a;
	}

	// While EventParameter is true, the clip plays and sends EventMessage at its end, each EventInterval seconds.
	public class Animator : Component
	{
		public string EventParameter, EventMessage;
		public float EventInterval;
		float ClipTime;
		Dictionary<string, float> Values = new Dictionary<string, float>();

		public void SetFloat(string Name, float Value)
		{
			Values[Name] = Value;
		}

		public void SetBool(string Name, bool bValue)
		{
			Values[Name] = bValue ? 1f : 0f;
		}

		public bool GetBool(string Name)
		{
			return Values.GetValueOrDefault(Name) != 0f;
		}

		internal void Tick()
		{
			if(EventMessage == null || (ClipTime == 0f && !GetBool(EventParameter)))
			{
				return;
			}
			ClipTime += Time.deltaTime;
			if(ClipTime >= EventInterval - 0.001f)
			{
				ClipTime = 0f;
				gameObject.SendMessage(EventMessage, null);
			}
		}
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Component
	{
		public float volume = 1f;

		// The stand-in's speaker prints the clip's name.
		public static void PlayClipAtPoint(AudioClip Clip, Vector3 Position)
		{
			Console.WriteLine(Clip.name);
		}
	}

	public static class Shader
	{
		static Material Globals = new Material();

		public static void SetGlobalFloat(string Name, float Value)
		{
			Globals.SetFloat(Name, Value);
		}

		public static float GetGlobalFloat(string Name)
		{
			return Globals.GetFloat(Name);
		}
	}

	public static class Application
	{
		public static void LoadLevel(string Name)
		{
			Engine.PendingLevel = Name;
		}
	}

	public enum KeyCode
	{
		LeftArrow, RightArrow, UpArrow, DownArrow, Return
	}

	public static class Input
	{
		public static bool GetKey(KeyCode Key)
		{
			return Engine.Held.Contains(Key);
		}
	}

	public static class Time
	{
		/// <summary>
		/// Fixed at 0.02 s, unlike Unity, whose deltaTime varies from frame to frame.
		/// </summary>
		public const float deltaTime = 0.02f, fixedDeltaTime = 0.02f;
		public static float timeSinceLevelLoad;
	}

	public static class Random
	{
		static System.Random Generator = new System.Random();

		public static float Range(float Min, float Max)
		{
			// Max is never returned, unlike Unity's float Range, which includes it.
			return Min + (float)Generator.NextDouble() * (Max - Min);
		}
	}

	public static class Mathf
	{
		public const float PI = MathF.PI;
		public const float Deg2Rad = MathF.PI / 180f;

		public static float Tan(float F)
		{
			return MathF.Tan(F);
		}

		public static float Sin(float F)
		{
			return MathF.Sin(F);
		}

		public static float Cos(float F)
		{
			return MathF.Cos(F);
		}

		public static float Abs(float F)
		{
			return MathF.Abs(F);
		}

		public static float Clamp01(float F)
		{
			return Math.Clamp(F, 0f, 1f);
		}
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float X, float Y)
		{
			x = X;
			y = Y;
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float X, float Y, float Z)
		{
			x = X;
			y = Y;
			z = Z;
		}

		public float magnitude
		{
			get { return MathF.Sqrt(Dot(this, this)); }
		}

		public void Normalize()
		{
			float vLength = magnitude;
			this = vLength > 1e-5f ? this * (1f / vLength) : new Vector3(0f, 0f, 0f);
		}

		public static float Dot(Vector3 A, Vector3 B)
		{
			return A.x * B.x + A.y * B.y + A.z * B.z;
		}

		public static float Distance(Vector3 A, Vector3 B)
		{
			return (A - B).magnitude;
		}

		public static Vector3 operator +(Vector3 A, Vector3 B)
		{
			return new Vector3(A.x + B.x, A.y + B.y, A.z + B.z);
		}

		public static Vector3 operator -(Vector3 A, Vector3 B)
		{
			return new Vector3(A.x - B.x, A.y - B.y, A.z - B.z);
		}

		public static Vector3 operator -(Vector3 A)
		{
			return new Vector3(-A.x, -A.y, -A.z);
		}

		public static Vector3 operator *(Vector3 A, float F)
		{
			return new Vector3(A.x * F, A.y * F, A.z * F);
		}
	}

	// System.Numerics does the math.
	public struct Quaternion
	{
		public float x, y, z, w;

		Quaternion(System.Numerics.Quaternion Q)
		{
			x = Q.X;
			y = Q.Y;
			z = Q.Z;
			w = Q.W;
		}

		System.Numerics.Quaternion Numerics
		{
			get { return new System.Numerics.Quaternion(x, y, z, w); }
		}

		// Unity turns about z, then x, then y.
		public static Quaternion Euler(Vector3 Angles)
		{
			return new Quaternion(System.Numerics.Quaternion.CreateFromYawPitchRoll(Angles.y * Mathf.Deg2Rad, Angles.x * Mathf.Deg2Rad, Angles.z * Mathf.Deg2Rad));
		}

		public static Quaternion Lerp(Quaternion A, Quaternion B, float T)
		{
			return new Quaternion(System.Numerics.Quaternion.Lerp(A.Numerics, B.Numerics, Mathf.Clamp01(T)));
		}

		public static Quaternion operator *(Quaternion A, Quaternion B)
		{
			return new Quaternion(A.Numerics * B.Numerics);
		}
	}

	public class ExecuteInEditMode : Attribute
	{
	}
}
