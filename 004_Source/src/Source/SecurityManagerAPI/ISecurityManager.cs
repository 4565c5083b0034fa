using System;
using System.Web;
using System.Collections;
using System.Xml.Serialization;
using System.Security.Principal;
using System.Security;
using System.Globalization;
using TelbeTro.Suite.Core.Security.API.Principal;

namespace TelbeTro.Suite.Core.Security.API {
	/// <summary>
	/// A set of up to 64 permission bits that are granted (allow) and 64 that are refused (deny).
	/// </summary>
	[Serializable]
	public struct PermissionValue
	{
		public ulong	allow;
		public ulong	deny;

		public static PermissionValue Empty {
			get {
				PermissionValue	v;
				v.allow = 0;
				v.deny = 0;
				return v;
			}
		}

		/// <summary>
		/// Orders by allow first, then by deny. Any other type throws ArgumentException.
		/// </summary>
		public int CompareTo(object value)
		{
			if (value is PermissionValue) {
				int	v = allow.CompareTo(((PermissionValue) value).allow);
				if (v != 0)
					return v;
				v = deny.CompareTo(((PermissionValue) value).deny);
				return v;
			} else
				throw new ArgumentException();
		}
		public override bool Equals(object o)
		{
			return (o is PermissionValue && this.CompareTo(o) == 0);
		}
		/// <summary>
		/// Built from ToString, so equal values always give the same hash.
		/// </summary>
		public override int GetHashCode()
		{
			return this.ToString().GetHashCode();
		}
		/// <summary>
		/// Combines the allow masks and the deny masks separately.
		/// </summary>
		public static PermissionValue operator & (PermissionValue v1, PermissionValue v2) {
			PermissionValue	v;
			v.allow = v1.allow & v2.allow;
			v.deny = v1.deny & v2.deny;
			return v;
		}
		public static PermissionValue operator | (PermissionValue v1, PermissionValue v2) {
			PermissionValue	v;
			v.allow = v1.allow | v2.allow;
			v.deny = v1.deny | v2.deny;
			return v;
		}
		/// <summary>
		/// A denied bit beats an allowed one. With allow 0x6, asking for 0x2 gives true and 0x3
		/// gives false. If deny is 0x1, asking for 0x3 throws SecurityException. Asking for 0 gives
		/// true.
		/// </summary>
		public static bool operator & (PermissionValue v1, ulong permission) {
			if ((v1.deny & permission) != 0)
				throw new SecurityException();
			return ((v1.allow & permission) == permission);
		}
		/// <summary>
		/// The form is two hex numbers joined by exactly one '|', such as "6|1" for allow 6 and
		/// deny 1. A "0x" prefix is rejected.
		/// </summary>
		public static PermissionValue Parse(string s)
		{
			string[]	iv = s.Split('|');
			if (iv.Length != 2)
				throw new FormatException();
			PermissionValue	v;
			v.allow = UInt64.Parse(iv[0], NumberStyles.HexNumber);
			v.deny = UInt64.Parse(iv[1], NumberStyles.HexNumber);
			return v;
		}
		/// <summary>
		/// Lowercase hex without a prefix, so the result is what Parse reads back.
		/// </summary>
		public override string ToString()
		{
			return (this.allow.ToString("x") + "|" + this.deny.ToString("x"));
		}

		public static bool operator == (PermissionValue v1, PermissionValue v2) {
			return (v1.allow == v2.allow) && (v1.deny == v2.deny);
		}
		public static bool operator != (PermissionValue v1, PermissionValue v2) {
			return (v1.allow != v2.allow) || (v1.deny != v2.deny);
		}
	}

	/// <summary>
	/// Stores property definitions, applications, users, roles, their permissions and the
	/// languages. Applications, users and roles can be found by id or by name.
	/// </summary>
	public interface ISecurityManager
	{
		///////////////////////////
		// Property Definitions
		///////////////////////////

		PropertyDefinition			CreatePropertyDefinition(PropertyDefinition propertyDefinition);
		PropertyDefinition			GetPropertyDefinition(Guid propertyDefinitionId);
		bool						UpdatePropertyDefinition(PropertyDefinition propertyDefinition);
		bool						DeletePropertyDefinition(Guid propertyDefinitionId);
		string						GetPropertyDefinitionsList();

		///////////////////////////
		// Applications
		///////////////////////////

		Application					CreateApplication(Application application);
		Application					GetApplication(Guid applicationId);
		Application					GetApplication(string name);
		bool						UpdateApplication(Application application);
		bool						DeleteApplication(Guid applicationId);
		string						GetApplicationsList();

		///////////////////////////
		// Users
		///////////////////////////

		User						CreateUser(User user);
		bool						ChangePassword(Guid userId, string oldPassword, string newPassword);
		bool						ChangePassword(Guid userId, string newPassword);
		User						GetUser(Guid userId);
		User						GetUser(string name);
		bool						UpdateUser(User user);
		bool						DeleteUser(Guid userId);
		string						GetUsersList();

		bool						UpdateUserRoles(Guid userId, ArrayList roles);
		string						GetUserRolesList(Guid userId);

		/// <summary>
		/// Permissions are set per application, which can be named by id or by name.
		/// </summary>
		bool						UpdateUserPermissions(Guid userId, Guid applicationId, PermissionValue permissions);
		bool						UpdateUserPermissions(Guid userId, string applicationName, PermissionValue permissions);
		Hashtable					GetUserPermissions(Guid userId);

		///////////////////////////
		// Roles
		///////////////////////////

		Role						CreateRole(Role role);
		Role						GetRole(Guid roleId);
		Role						GetRole(string name);
		bool						UpdateRole(Role role);
		bool						DeleteRole(Guid roleId);
		string						GetRolesList();

		bool						UpdateRoleMembers(Guid roleId, ArrayList members);
		string						GetRoleMembersList(Guid roleId);
		string						GetRoleMembersList(string roleName);

		bool						UpdateRolePermissions(Guid roleId, Guid applicationId, PermissionValue permissions);
		bool						UpdateRolePermissions(Guid roleId, string applicationName, PermissionValue permissions);
		Hashtable					GetRolePermissions(Guid roleId);

		///////////////////////////
		// Authentication
		///////////////////////////

		UserPrincipal				AuthenticateUser(string name, string password);
		UserPrincipal				AuthenticateUser(Guid principalId);
		UserPrincipal				AuthenticateUser(string name);
		UserPrincipal				GetAnonymousUser();

		UserPrincipal				Impersonate(string name);

		///////////////////////////
		// Misc
		///////////////////////////

		ArrayList					GetLanguages();
		bool						UpdateLanguages(ArrayList languages);
	}

	public enum PropertyDefinitionType {
		Application,
		User,
		Role
	}
	public enum PermissionVisibility {
		Global,
		Application
	}
	public enum PropertyFormat {
		None,
		EMail,
		Custom
	}
	public enum PropertyInputType {
		Text,
		Number,
		CommaSeparated,
		Date,
		Time,
		DateTime,
		Language,
		Choice,
		Hierarchy,
		Custom
	}

}
