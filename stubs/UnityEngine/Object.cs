// Stand-in for the Unity engine: Object, the base of what a scene holds. Written from the calls in src/.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_Destroyed;

		string m_Name = "";

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName()
		{
			return m_Name;
		}

		internal virtual void SetName(string value)
		{
			m_Name = value;
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_Destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a);
			bool bNull = IsNull(b);
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public override bool Equals(object o)
		{
			Object other = o as Object;
			if (ReferenceEquals(o, null) || !ReferenceEquals(other, null))
			{
				return this == other;
			}
			return false;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			// The short type name is used here, giving "Cube (GameObject)", where Unity prints the
			// full one, "Cube (UnityEngine.GameObject)".
			return name + " (" + GetType().Name + ")";
		}

		public static void Destroy(Object obj)
		{
			if (!IsNull(obj))
			{
				Scene.QueueDestroy(obj);
			}
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original as GameObject;
			// Only a GameObject is cloned here; Unity also clones a Component, by copying its
			// GameObject, and other assets.
			if (source == null)
			{
				throw new ArgumentException("Instantiate: only GameObjects can be cloned here");
			}
			GameObject clone = source.CloneHierarchy(null);
			clone.name = source.name + "(Clone)";
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			return clone;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Scene.Objects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
				}
				foreach (Component c in go.m_Components)
				{
					if (!c.m_Destroyed && type.IsInstanceOfType(c))
					{
						found.Add(c);
					}
				}
			}
			Object[] typed = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(typed);
			return typed;
		}
	}
}
