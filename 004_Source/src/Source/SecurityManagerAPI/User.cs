/*
 * Describes a serializable Security Manager user: a fixed Guid id and name plus named string
 * properties.
 */
using System;
using System.Collections;

namespace TelbeTro.Suite.Core.Security.API
{
	/// <summary>
	/// A user of the Security Manager, with its properties (Language, EMail, ...).
	/// </summary>
	[Serializable]
	public class User
	{
		private Guid id;
		private String name;
		/// <summary>
		/// Keys compare case-insensitively, so this["email"] and this["EMail"] read and write the
		/// same entry.
		/// </summary>
		private Hashtable properties = new Hashtable(CaseInsensitiveHashCodeProvider.Default, CaseInsensitiveComparer.Default);

		public User(Guid id, String name)
		{
			this.id = id;
			this.name = name;
		}

		public Guid Id
		{get {return id;}}
		public String Name
		{get {return name;}}
		public String this[String property]
		{
			// A property never set yields null.
			get {return (String)properties[property];}
			set {properties[property] = value;}
		}
	}

	[Serializable]
	public class Role
	{
	}

	[Serializable]
	public class Application
	{
	}

	[Serializable]
	public class PropertyDefinition
	{
	}
}
