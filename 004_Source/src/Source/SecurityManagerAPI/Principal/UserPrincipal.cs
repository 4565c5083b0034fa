/*
 * Serializable principal holding a user's id, two identities, role names and ids, and
 * per-application permission values. Permissions are serialized as three parallel lists of
 * application ids, names and values, and the deserializing constructor rebuilds them into a
 * NameIdHashtable. IsInRole and HasPermission answer false when the data they read is absent.
 */
using System;
using System.Collections;
using System.Security.Principal;
using System.Runtime.Serialization;
using TelbeTro.Suite.Core.Utils.Collections;

namespace TelbeTro.Suite.Core.Security.API.Principal
{
	[Serializable]
	public class UserPrincipal : IPrincipal, ISerializable
	{
		protected Guid id;
		protected UserIdentity realIdentity;
		protected UserIdentity identity;
		protected ArrayList roles;
		protected ArrayList roleIds;
		protected NameIdHashtable permissions;
		/// <summary>
		/// These three parallel lists are what GetObjectData writes for permissions; entries at the
		/// same index belong together.
		/// </summary>
		ArrayList applicationIds;
		ArrayList applicationNames;
		ArrayList permissionValues;

		/// <summary>
		/// Everything starts empty, so on a principal built this way IsInRole and HasPermission
		/// both return false.
		/// </summary>
		public UserPrincipal()
		{
			id = Guid.Empty;
			realIdentity = null;
			identity = null;
			roles = null;
			roleIds = null;
			permissions = null;
			applicationIds = null;
			applicationNames = null;
			permissionValues = null;
		}
		public UserPrincipal(SerializationInfo info, StreamingContext context)
		{
			id = (Guid)info.GetValue("id", typeof(Guid));
			realIdentity = (UserIdentity)info.GetValue("realIdentity", typeof(UserIdentity));
			identity = (UserIdentity)info.GetValue("identity", typeof(UserIdentity));
			roles = (ArrayList)info.GetValue("roles", typeof(ArrayList));
			roleIds = (ArrayList)info.GetValue("roleIds", typeof(ArrayList));
			applicationIds = (ArrayList)info.GetValue("applicationIds", typeof(ArrayList));
			applicationNames = (ArrayList)info.GetValue("applicationNames", typeof(ArrayList));
			permissionValues = (ArrayList)info.GetValue("permissionValues", typeof(ArrayList));
			// The permission table is rebuilt only when all three lists are present; otherwise
			// permissions stays null.
			if (applicationIds != null && applicationNames != null && permissionValues != null)
			{
				IEnumerator applicationIdsEnum = applicationIds.GetEnumerator();
				IEnumerator applicationNamesEnum = applicationNames.GetEnumerator();
				IEnumerator permissionValuesEnum = permissionValues.GetEnumerator();
				permissions = new NameIdHashtable(true);
				// The loop stops at the end of the shortest list, so with 3 ids, 3 names and 2
				// values only 2 entries are added.
				while(applicationIdsEnum.MoveNext() && applicationNamesEnum.MoveNext() && permissionValuesEnum.MoveNext())
					permissions.Add(
						(Guid)applicationIdsEnum.Current, 
						(String)applicationNamesEnum.Current, 
						(PermissionValue)permissionValuesEnum.Current);
			}
		}
		#region ISerializable implementation
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("id", id);
			info.AddValue("realIdentity", realIdentity);
			info.AddValue("identity", identity);
			info.AddValue("roles", roles);
			info.AddValue("roleIds", roleIds);
			info.AddValue("applicationIds", applicationIds);
			info.AddValue("applicationNames", applicationNames);
			info.AddValue("permissionValues", permissionValues);
		}
		#endregion

		#region IPrincipal implementation
		public bool IsInRole(String role)
		{
			if (roles == null)
				return false;
			else
				return roles.Contains(role);
		}
		#endregion

		/// <summary>
		/// Returns false when there is no permission table or no entry for the application name;
		/// otherwise the answer comes from the &amp; operator defined between PermissionValue and
		/// ulong.
		/// </summary>
		public bool HasPermission(String applicationName, ulong permission)
		{
			if (permissions == null || ! permissions.Contains(applicationName))
				return false;

			PermissionValue permissionValue = (PermissionValue)permissions[applicationName];

			return (permissionValue & permission);
		}
		#region Properties
		public Guid Id
		{get{return id;}}
		public IIdentity RealIdentity
		{get {return realIdentity;}}
		public IIdentity Identity
		{get {return identity;}}
		/// <summary>
		/// Copies the role list into a new string array, or returns null when no roles are held.
		/// </summary>
		public String[] Roles
		{
			get 
			{
				if (roles == null)
					return null;
				else
					return (string[])roles.ToArray(typeof(string));
			}
		}
		public NameIdHashtable Permissions
		{get {return permissions;}}
		public ArrayList RoleIds
		{get {return roleIds;}}
		#endregion
	}
}
