// Stand-in for Unity's script attributes: markers the stand-in reads (SerializeField for placeholders and
// Instantiate's copying, RequireComponent for AddComponent) or ignores (editor menus and inspector hints).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : System.Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : System.Attribute
	{
	}

	/// <summary>
	/// The stand-ins' own marker (no Unity attribute): a serialized reference that gets no blank placeholder
	/// when it is empty, because the plug-in gives an empty one its own meaning; Instantiate copies it as usual.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	internal sealed class NoPlaceholder : System.Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : System.Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : System.Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}

	/// AddComponent adds the required components first.
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : System.Attribute
	{
		internal readonly Type m_Type0;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}
}
