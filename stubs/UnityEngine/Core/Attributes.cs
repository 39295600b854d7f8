// Stand-in for Unity's script attributes and serialization interfaces: markers only, the stand-in reads none of them.
using System;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute {}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute {
		/// <summary>
		/// Discards menuName; Unity's attribute keeps it as componentMenu.
		/// </summary>
		public AddComponentMenu(string menuName) {}
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute {
		public ContextMenu(string itemName) {}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute {}

	public interface ISerializationCallbackReceiver {
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}
}

namespace UnityEngine.Serialization {
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class FormerlySerializedAsAttribute : Attribute {
		public FormerlySerializedAsAttribute(string oldName) {}
	}
}

// A namespace with no type is not in the assembly, so `using UnityEngine.Assertions;` needs one; nothing in src calls it.
namespace UnityEngine.Assertions {
	public static class Assert {}
}
