// Stand-in for the Unity engine, which can't be had here: the members the game's scripts call, and Engine, the frame loop a host program drives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class GameObject {
		public string name;
		public Transform transform;
		internal List<Component> components = new List<Component>();

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public T AddComponent<T>() where T : Component, new() {
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() {
			return components.OfType<T>().FirstOrDefault();
		}
	}

	public class Component {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;
	}

	public class Transform : Component {
		public Transform parent;
		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

		public Vector3 position {
			// Adds only the parent's position. Unity also applies the parent's rotation and scale,
			// so a scaled parent gives different results there.
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) {
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b) {
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color Lerp(Color a, Color b, float t) {
			t = Math.Clamp(t, 0f, 1f);
			return new Color(a.r * (1 - t) + b.r * t, a.g * (1 - t) + b.g * t, a.b * (1 - t) + b.b * t, a.a * (1 - t) + b.a * t);
		}
	}

	public static class Mathf {
		public static float MoveTowards(float current, float target, float maxDelta) {
			if(Math.Abs(target - current) <= maxDelta) {
				return target;
			}
			return current + Math.Sign(target - current) * maxDelta;
		}
	}

	public class Material {
		public Color color = new Color(1, 1, 1, 1);
	}

	public class Renderer : Component {
		public Material material = new Material();
	}

	public class TextMesh : Component {
		public string text;
	}

	public class AudioClip {
		public string name;
		public float length;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		private float time;
		public bool isPlaying { get; private set; }

		public void Play() {
			isPlaying = true;
			time = 0;
		}

		public void Stop() {
			isPlaying = false;
		}

		internal void step() {
			if(isPlaying == true) {
				time += Time.deltaTime;
				isPlaying = time < clip.length;
			}
		}
	}

	public struct AnimatorStateInfo {
		public int nameHash;
	}

	public class Animator : Behaviour {
		// The controller asset: the host sets the state and the transitions; a null parameter moves on after one frame.
		public string state;
		public List<(string from, string to, string parameter, bool value)> transitions = new List<(string, string, string, bool)>();
		private Dictionary<string, bool> bools = new Dictionary<string, bool>();

		public void SetBool(string name, bool value) {
			bools[name] = value;
		}

		public bool GetBool(string name) {
			return bools.GetValueOrDefault(name);
		}

		public static int StringToHash(string name) {
			// string.GetHashCode can differ between runs of .NET, unlike Unity's fixed hash, so
			// these values only agree within one process.
			return name.GetHashCode();
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
			return new AnimatorStateInfo { nameHash = StringToHash("Base Layer." + state) };
		}

		internal void step() {
			foreach(var transition in transitions) {
				if(transition.from == state && (transition.parameter == null || GetBool(transition.parameter) == transition.value)) {
					state = transition.to;
					return;
				}
			}
		}
	}

	public static class Resources {
		private static Dictionary<string, object> loaded = new Dictionary<string, object>();

		public static object Load(string path, Type systemTypeInstance) {
			if(loaded.ContainsKey(path) == false) {
				// Any path yields a new default instance, cached per path. Unity returns null when
				// no asset exists there.
				loaded[path] = Activator.CreateInstance(systemTypeInstance);
			}
			return loaded[path];
		}
	}

	public static class Random {
		private static System.Random random = new System.Random();

		public static int Range(int min, int max) {
			return random.Next(min, max);
		}
	}

	public static class Time {
		public static float deltaTime { get; internal set; }
	}

	public static class Input {
		internal static bool mouseDown;

		public static bool GetMouseButtonDown(int button) {
			// Only the left button is ever reported; in Unity, buttons 1 and 2 report too.
			return button == 0 && mouseDown;
		}
	}

	public static class Application {
		public static void LoadLevel(string name) {
			Engine.levelToLoad = name;
		}
	}

	public static class Engine {
		public static List<GameObject> objects = new List<GameObject>();
		public static Dictionary<string, Action> levels = new Dictionary<string, Action>();
		internal static string levelToLoad;
		private static GameObject mouseOver;

		public static void Step(float deltaTime, GameObject underMouse = null, bool click = false) {
			Time.deltaTime = deltaTime;
			Input.mouseDown = click;

			foreach(MonoBehaviour behaviour in all<MonoBehaviour>()) {
				if(behaviour.enabled == true && behaviour.started == false) {
					behaviour.started = true;
					send(behaviour, "Start");
				}
			}

			if(mouseOver != null && mouseOver != underMouse) {
				mouseOver.components.OfType<MonoBehaviour>().ToList().ForEach(behaviour => send(behaviour, "OnMouseExit"));
			}
			mouseOver = underMouse;
			if(underMouse != null) {
				// OnMouseEnter is never sent, unlike Unity, which sends it when the mouse first
				// comes over an object.
				underMouse.components.OfType<MonoBehaviour>().ToList().ForEach(behaviour => send(behaviour, "OnMouseOver"));
			}

			foreach(MonoBehaviour behaviour in all<MonoBehaviour>()) {
				if(behaviour.enabled == true && behaviour.started == true) {
					send(behaviour, "Update");
				}
			}

			all<Animator>().ForEach(animator => animator.step());
			all<AudioSource>().ForEach(source => source.step());

			if(levelToLoad != null) {
				objects.Clear();
				mouseOver = null;
				string level = levelToLoad;
				levelToLoad = null;
				levels[level]();
			}
		}

		private static List<T> all<T>() {
			return objects.ToList().SelectMany(o => o.components.ToList()).OfType<T>().ToList();
		}

		private static void send(MonoBehaviour behaviour, string message) {
			MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if(method != null) {
				method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
			}
		}
	}
}
