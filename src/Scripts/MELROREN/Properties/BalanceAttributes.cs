using System;

namespace MELROREN.Properties
{
	// Metadata for checking a balance file against the properties groups; the game itself does not read it.

	/// <summary>
	/// Marks a properties group. With <c>singleton</c> the name is the group's base key; otherwise it is the
	/// <c>type</c> value of the groups of this kind (a group per base key).
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class BalancePropertyClassAttribute : Attribute
	{
		public BalancePropertyClassAttribute(string name, bool singleton = false)
		{
			Name = name;
			Singleton = singleton;
		}

		public string Name { get; private set; }

		public bool Singleton { get; private set; }
	}

	/// <summary>Marks a group that adds keys to the groups of another properties class.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class BalancePropertyClassExtensionAttribute : Attribute
	{
		public BalancePropertyClassExtensionAttribute(Type extendedClass)
		{
			ExtendedClass = extendedClass;
		}

		public Type ExtendedClass { get; private set; }
	}

	/// <summary>Marks a member that reads the key; ParseType is the type of the value where it differs from the member's.</summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = true)]
	public class BalancePropertyAttribute : Attribute
	{
		public BalancePropertyAttribute(string key)
		{
			Key = key;
			RequiredKey = true;
		}

		public string Key { get; private set; }

		public Type ParseType { get; set; }

		public bool RequiredKey { get; set; }
	}

	/// <summary>A key of the group that no member reads by name (its name is built at runtime).</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class BalanceHiddenPropertyAttribute : Attribute
	{
		public BalanceHiddenPropertyAttribute(string key, Type type)
		{
			Key = key;
			Type = type;
			RequiredKey = true;
		}

		public string Key { get; private set; }

		public Type Type { get; private set; }

		public bool RequiredKey { get; set; }
	}
}
