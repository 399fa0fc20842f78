// Stand-in for the Unity engine: GameObject, a named holder of components. Written from the calls in src/.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	public sealed class GameObject : Object
	{
		internal List<Component> m_Components = new List<Component>();

		Transform m_Transform;

		bool m_ActiveSelf = true;

		int m_Layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			Scene.Register(this);
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public int layer
		{
			get { return m_Layer; }
			// Any int is stored here; Unity reports an error for a layer outside 0 to 31.
			set { m_Layer = value; }
		}

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (!m_ActiveSelf || m_Destroyed)
				{
					return false;
				}
				Transform parent = m_Transform.m_Parent;
				return parent == null || parent.m_GameObject.activeInHierarchy;
			}
		}

		public Collider collider
		{
			get { return GetComponent<Collider>(); }
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public Rigidbody rigidbody
		{
			get { return GetComponent<Rigidbody>(); }
		}

		public Light light
		{
			get { return GetComponent<Light>(); }
		}

		public void SetActive(bool value)
		{
			SetActiveSelves(value, false);
		}

		public void SetActiveRecursively(bool state)
		{
			SetActiveSelves(state, true);
		}

		void SetActiveSelves(bool value, bool recursive)
		{
			List<GameObject> subtree = new List<GameObject>();
			CollectSubtree(subtree);
			bool[] wasActive = new bool[subtree.Count];
			for (int i = 0; i < subtree.Count; i++)
			{
				wasActive[i] = subtree[i].activeInHierarchy;
			}
			m_ActiveSelf = value;
			if (recursive)
			{
				foreach (GameObject go in subtree)
				{
					go.m_ActiveSelf = value;
				}
			}
			for (int i = 0; i < subtree.Count; i++)
			{
				bool isActive = subtree[i].activeInHierarchy;
				if (isActive != wasActive[i])
				{
					subtree[i].OnActiveChanged(isActive);
				}
			}
		}

		internal void CollectSubtree(List<GameObject> list)
		{
			list.Add(this);
			foreach (Transform child in m_Transform.m_Children.ToArray())
			{
				child.m_GameObject.CollectSubtree(list);
			}
		}

		internal void OnActiveChanged(bool active)
		{
			foreach (Component c in m_Components.ToArray())
			{
				if (active)
				{
					Scene.Wake(c);
				}
				else
				{
					Behaviour b = c as Behaviour;
					if (b != null && b.m_Awoken && b.enabled)
					{
						Scene.Send(b, "OnDisable");
					}
				}
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(string className)
		{
			Type type = Scene.FindType(className);
			if (type == null)
			{
				Debug.LogError("AddComponent: no component class named " + className);
				return null;
			}
			return AddComponent(type);
		}

		internal Component AddComponent(Type type)
		{
			foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (!HasComponent(required.m_Type0))
				{
					AddComponent(required.m_Type0);
				}
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			if (activeInHierarchy)
			{
				Scene.Wake(c);
			}
			return c;
		}

		bool HasComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (!c.m_Destroyed && type.IsInstanceOfType(c))
				{
					return true;
				}
			}
			return false;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in m_Components)
			{
				if (!c.m_Destroyed && c is T)
				{
					return (T)c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component c in m_Components)
			{
				if (!c.m_Destroyed && c is T)
				{
					list.Add((T)c);
				}
			}
			return list.ToArray();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> list = new List<T>();
			CollectInChildren(list);
			return list.ToArray();
		}

		internal void CollectInChildren<T>(List<T> list) where T : Component
		{
			if (!activeInHierarchy)
			{
				return;
			}
			list.AddRange(GetComponents<T>());
			foreach (Transform child in m_Transform.m_Children)
			{
				child.m_GameObject.CollectInChildren(list);
			}
		}

		public static GameObject Find(string name)
		{
			string[] path = name.Trim('/').Split('/');
			foreach (GameObject go in Scene.Objects())
			{
				if (go.name != path[0] || !go.activeInHierarchy)
				{
					continue;
				}
				if (name.StartsWith("/") && go.transform.m_Parent != null)
				{
					continue;
				}
				Transform t = go.transform;
				for (int i = 1; i < path.Length && t != null; i++)
				{
					t = t.Find(path[i]);
				}
				if (t != null && t.gameObject.activeInHierarchy)
				{
					return t.gameObject;
				}
			}
			return null;
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in m_Components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && !b.m_Destroyed && Scene.Send(b, methodName, value))
				{
					received = true;
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			List<GameObject> subtree = new List<GameObject>();
			CollectSubtree(subtree);
			foreach (GameObject go in subtree)
			{
				if (go.activeInHierarchy)
				{
					go.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		internal GameObject CloneHierarchy(Transform parent)
		{
			GameObject clone = new GameObject(name);
			clone.m_Layer = m_Layer;
			clone.m_ActiveSelf = m_ActiveSelf;
			clone.transform.m_Parent = parent;
			if (parent != null)
			{
				parent.m_Children.Add(clone.transform);
			}
			clone.transform.localPosition = transform.localPosition;
			clone.transform.localRotation = transform.localRotation;
			clone.transform.localScale = transform.localScale;
			foreach (Component c in m_Components)
			{
				if (c is Transform || c.m_Destroyed)
				{
					continue;
				}
				Component copy = c.CloneFor(clone);
				clone.m_Components.Add(copy);
			}
			foreach (Transform child in m_Transform.m_Children)
			{
				child.m_GameObject.CloneHierarchy(clone.transform);
			}
			if (parent == null && clone.activeInHierarchy)
			{
				List<GameObject> subtree = new List<GameObject>();
				clone.CollectSubtree(subtree);
				foreach (GameObject go in subtree)
				{
					if (go.activeInHierarchy)
					{
						go.OnActiveChanged(true);
					}
				}
			}
			return clone;
		}
	}
}
