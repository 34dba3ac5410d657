// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform, Camera, Collider, Renderer. Only what the game's
// scripts, the scene and the start program call; the frame loop is in Engine.cs.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object {
		string sName = string.Empty;
		internal bool bDestroyed;

		public string name {
			get { Component c = this as Component; return (object)c != null ? c.gameObject.name : sName; }
			set { Component c = this as Component; if ((object)c != null) c.gameObject.name = value; else sName = value; }
		}

		// A destroyed object equals null and is false, as in the engine.
		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.bDestroyed; }
		public static bool operator ==(Object a, Object b) {
			bool bA = a, bB = b;
			return (!bA || !bB) ? bA == bB : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static T Instantiate<T>(T original) where T : Object {
			return (T)Engine.clone(original, false, Vector3.zero, Quaternion.identity);
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			return (T)Engine.clone(original, true, position, rotation);
		}
		public static void Destroy(Object obj) { Engine.destroy(obj); }

		public static T FindObjectOfType<T>() where T : Object {
			List<T> aFound = FindObjectsOfType<T>();
			return aFound.Count > 0 ? aFound[0] : null;
		}
		// Only components of active objects in the scene; prefabs are never found.
		public static List<T> FindObjectsOfType<T>() where T : Object {
			List<T> aFound = new List<T>();
			foreach (GameObject go in Engine.sceneObjects()) {
				foreach (Component c in go.aComponents) {
					if (c is T t) aFound.Add(t);
				}
			}
			return aFound;
		}
	}

	public class GameObject : Object {
		internal List<Component> aComponents = new List<Component>();
		internal bool bActive = true;
		internal bool bAsset;
		public string tag = "Untagged";
		public Transform transform;

		public GameObject(string _sName, params System.Type[] aTypes) {
			name = _sName;
			AddComponent(typeof(Transform));
			foreach (System.Type t in aTypes) AddComponent(t);
			Engine.aObjects.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return bActive; } }
		public bool activeInHierarchy {
			get { return bActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		// Switching an object off hides its children too (activeInHierarchy).
		public void SetActive(bool _bActive) { bActive = _bActive; }

		public Component AddComponent(System.Type type) {
			if (transform != null && type == transform.GetType()) return transform;
			Component c = (Component)System.Activator.CreateInstance(type);
			c.go = this;
			if (c is Transform t) {
				// A RectTransform takes the place of the plain Transform.
				if (transform != null) aComponents.Remove(transform);
				transform = t;
			}
			aComponents.Add(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public T GetComponent<T>() where T : class {
			foreach (Component c in aComponents) {
				if (c is T t && !c.bDestroyed) return t;
			}
			return null;
		}
		public T[] GetComponents<T>() where T : class {
			return aComponents.FindAll(c => c is T && !c.bDestroyed).ConvertAll(c => c as T).ToArray();
		}
		// Searches this object and its active children.
		public T GetComponentInChildren<T>() where T : class {
			T t = GetComponent<T>();
			if (t != null) return t;
			foreach (Transform child in transform.aChildren) {
				if (!child.gameObject.bActive) continue;
				t = child.gameObject.GetComponentInChildren<T>();
				if (t != null) return t;
			}
			return null;
		}
	}

	public class Component : Object {
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public T GetComponent<T>() where T : class { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : class { return go.GetComponentInChildren<T>(); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool bStarted;
		// Calls the named method after fTime seconds, then every fRepeatRate seconds, in engine time.
		public void InvokeRepeating(string sMethod, float fTime, float fRepeatRate) {
			Engine.invokeRepeating(this, sMethod, fTime, fRepeatRate);
		}
	}

	public class Transform : Component {
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		Transform tParent;
		internal List<Transform> aChildren = new List<Transform>();

		// Setting the parent keeps the world position and rotation.
		public Transform parent {
			get { return tParent; }
			set {
				Vector3 v3Pos = position;
				Quaternion qRot = rotation;
				setParent(value);
				position = v3Pos;
				rotation = qRot;
			}
		}
		internal void setParent(Transform _tParent) {
			if (tParent != null) tParent.aChildren.Remove(this);
			tParent = _tParent;
			if (tParent != null) tParent.aChildren.Add(this);
		}

		public Vector3 position {
			get { return tParent == null ? localPosition : tParent.TransformPoint(localPosition); }
			set { localPosition = tParent == null ? value : tParent.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return tParent == null ? localRotation : tParent.rotation * localRotation; }
			set { localRotation = tParent == null ? value : Quaternion.Inverse(tParent.rotation) * value; }
		}
		public Vector3 lossyScale {
			get { return tParent == null ? localScale : Vector3.Scale(tParent.lossyScale, localScale); }
		}
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public int childCount { get { return aChildren.Count; } }
		public Transform GetChild(int i) { return aChildren[i]; }

		public Vector3 TransformPoint(Vector3 v3) { return rotation * Vector3.Scale(lossyScale, v3) + position; }
		public Vector3 InverseTransformPoint(Vector3 v3) {
			Vector3 s = lossyScale;
			return Vector3.Scale(Quaternion.Inverse(rotation) * (v3 - position), new Vector3(1 / s.x, 1 / s.y, 1 / s.z));
		}
		public void Rotate(float _x, float _y, float _z) { localRotation = localRotation * Quaternion.Euler(_x, _y, _z); }
		public void LookAt(Transform target) { rotation = Quaternion.LookRotation(target.position - position); }
	}

	public class RectTransform : Transform { }

	public class Camera : Behaviour {
		public static Camera current;
		public float fieldOfView = 60;
		public int pixelWidth { get { return 1280; } }
		public int pixelHeight { get { return 720; } }
		public static void SetupCurrent(Camera cam) { current = cam; }
		// A ray from the camera through the screen point, within the field of view.
		public Ray ScreenPointToRay(Vector3 v3Screen) {
			float fTan = (float)System.Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			Vector3 v3Dir = new Vector3((v3Screen.x / pixelWidth * 2 - 1) * fTan * pixelWidth / pixelHeight,
				(v3Screen.y / pixelHeight * 2 - 1) * fTan, 1);
			return new Ray(transform.position, transform.rotation * v3Dir);
		}
	}

	// A box in the object's local space, so it scales and turns with the object.
	public class Collider : Component {
		public bool isTrigger;
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public struct Material {
		public Color color;
	}

	public class Renderer : Component {
		public Material material = new Material { color = Color.white };
	}
}
