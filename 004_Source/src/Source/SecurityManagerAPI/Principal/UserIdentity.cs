/*
 * Holds a user's Guid id, name and authentication type as an IIdentity; the login page writes Id
 * into its Forms cookie.
 */
using System;
using System.Security.Principal;

namespace TelbeTro.Suite.Core.Security.API.Principal
{
	[Serializable]
	public class UserIdentity : IIdentity
	{
		private Guid id;
		private String name;
		private String authenticationType;

		public UserIdentity(Guid id, String name, String authenticationType)
		{
			this.id = id;
			this.name = name;
			this.authenticationType = authenticationType;
		}

		public Guid Id
		{get {return id;}}
		public String Name
		{get {return name;}}
		public String AuthenticationType
		{get {return authenticationType;}}
		/// <summary>
		/// Authenticated only when an authentication type was given; null or empty means not.
		/// </summary>
		public bool IsAuthenticated
		{get {return authenticationType != null && authenticationType != "";}}
	}
}
