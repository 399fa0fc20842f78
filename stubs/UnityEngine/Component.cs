// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour and coroutines. Written from the calls in src/.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		internal bool m_Awoken;

		public GameObject gameObject
		{
			get { return m_GameObject; }
		}

		public Transform transform
		{
			get { return m_GameObject.transform; }
		}

		public Renderer renderer
		{
			get { return m_GameObject.renderer; }
		}

		public Rigidbody rigidbody
		{
			get { return m_GameObject.rigidbody; }
		}

		public Light light
		{
			get { return m_GameObject.light; }
		}

		internal override string GetName()
		{
			return m_GameObject != null ? m_GameObject.name : base.GetName();
		}

		internal override void SetName(string value)
		{
			if (m_GameObject != null)
			{
				m_GameObject.name = value;
			}
			else
			{
				base.SetName(value);
			}
		}

		public T GetComponent<T>() where T : Component
		{
			return m_GameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>() where T : Component
		{
			return m_GameObject.GetComponents<T>();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return m_GameObject.GetComponentsInChildren<T>();
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			m_GameObject.BroadcastMessage(methodName, null, options);
		}

		internal Component CloneFor(GameObject owner)
		{
			Component copy = (Component)MemberwiseClone();
			copy.m_GameObject = owner;
			copy.m_Awoken = false;
			copy.m_Destroyed = false;
			Behaviour b = copy as Behaviour;
			if (b != null)
			{
				b.m_Started = false;
			}
			return copy;
		}
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;

		internal bool m_Started;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
				{
					return;
				}
				m_Enabled = value;
				if (m_Awoken && m_GameObject != null && m_GameObject.activeInHierarchy)
				{
					Scene.Send(this, value ? "OnEnable" : "OnDisable");
				}
			}
		}

		internal bool IsLive
		{
			get { return !m_Destroyed && m_Enabled && m_Awoken && m_GameObject.activeInHierarchy; }
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;

		internal Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();

		internal bool m_Done;

		// Runs the routine until it yields; returns false once it has ended.
		internal bool Step()
		{
			while (m_Stack.Count > 0)
			{
				IEnumerator top = m_Stack.Peek();
				if (!top.MoveNext())
				{
					m_Stack.Pop();
					continue;
				}
				IEnumerator nested = top.Current as IEnumerator;
				if (nested != null)
				{
					m_Stack.Push(nested);
					continue;
				}
				Coroutine awaited = top.Current as Coroutine;
				if (awaited != null && awaited.m_Done)
				{
					continue;
				}
				return true;
			}
			m_Done = true;
			return false;
		}
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// Unity does not start a coroutine on an inactive game object, but this stub never checks
		/// whether the owner is active or enabled. As in Unity, the routine runs at once up to its
		/// first yield, and it is handed to Scene for later frames only if it has not already ended
		/// by then.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine();
			co.m_Owner = this;
			co.m_Stack.Push(routine);
			if (co.Step())
			{
				Scene.AddCoroutine(co);
			}
			return co;
		}
	}
}
