// Stand-in for the Security Manager service, which is not part of SiteNote:
// answers the authentication and user look-ups SiteNote calls from the users file beside it.
using System;
using System.Collections;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using TelbeTro.Suite.Core.Security.API;
using TelbeTro.Suite.Core.Security.API.Principal;
using TelbeTro.Suite.Core.Utils.Error;

namespace SecurityManager
{
	public class SecurityManagerService : MarshalByRefObject, ISecurityManager
	{
		private readonly XmlDocument data = new XmlDocument();

		public SecurityManagerService()
		{
			data.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["usersFile"] ?? "users.xml"));
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}

		private XmlElement FindUser(string attribute, string value)
		{
			foreach (XmlElement user in data.SelectNodes("securityManager/users/user"))
				if (string.Equals(user.GetAttribute(attribute), value, StringComparison.OrdinalIgnoreCase))
					return user;
			return null;
		}

		private static UserPrincipal BuildPrincipal(XmlElement user)
		{
			if (user == null)
				return null;
			Guid id = new Guid(user.GetAttribute("id"));
			UserIdentity identity = new UserIdentity(id, user.GetAttribute("name"), user.GetAttribute("anonymous") == "true" ? "" : "SecurityManager");
			ArrayList roles = new ArrayList();
			foreach (XmlNode role in user.SelectNodes("role"))
				roles.Add(role.InnerText);
			ArrayList applicationIds = new ArrayList(), applicationNames = new ArrayList(), permissionValues = new ArrayList();
			foreach (XmlElement permission in user.SelectNodes("permission"))
			{
				string name = permission.GetAttribute("application");
				XmlElement application = (XmlElement)user.OwnerDocument.SelectSingleNode("securityManager/applications/application[@name='" + name + "']");
				applicationIds.Add(new Guid(application.GetAttribute("id")));
				applicationNames.Add(name);
				permissionValues.Add(PermissionValue.Parse(permission.GetAttribute("value")));
			}
			SerializationInfo info = new SerializationInfo(typeof(UserPrincipal), new FormatterConverter());
			info.AddValue("id", id);
			info.AddValue("realIdentity", identity);
			info.AddValue("identity", identity);
			info.AddValue("roles", roles);
			info.AddValue("roleIds", new ArrayList());
			info.AddValue("applicationIds", applicationIds);
			info.AddValue("applicationNames", applicationNames);
			info.AddValue("permissionValues", permissionValues);
			return new UserPrincipal(info, new StreamingContext(StreamingContextStates.Remoting));
		}

		private static User BuildUser(XmlElement element)
		{
			if (element == null)
				return null;
			User user = new User(new Guid(element.GetAttribute("id")), element.GetAttribute("name"));
			user["Language"] = element.GetAttribute("language");
			user["EMail"] = element.GetAttribute("email");
			return user;
		}

		public UserPrincipal AuthenticateUser(string name, string password)
		{
			XmlElement user = FindUser("name", name);
			if (user == null)
				return null;
			if (user.GetAttribute("password") != password)
			{
				ErrorManagement.SetLastError(ApplicationCodes.Security, ClientCodes.UserLogin, InternalCodes.OK, TraceLevel.Warning, "Wrong password for " + name);
				return null;
			}
			return BuildPrincipal(user);
		}

		public UserPrincipal AuthenticateUser(Guid principalId)
		{
			return BuildPrincipal(FindUser("id", principalId.ToString()));
		}

		public UserPrincipal AuthenticateUser(string name)
		{
			return BuildPrincipal(FindUser("name", name));
		}

		public UserPrincipal GetAnonymousUser()
		{
			return BuildPrincipal(FindUser("anonymous", "true"));
		}

		public User GetUser(Guid userId)
		{
			return BuildUser(FindUser("id", userId.ToString()));
		}

		public User GetUser(string name)
		{
			return BuildUser(FindUser("name", name));
		}

		public PropertyDefinition CreatePropertyDefinition(PropertyDefinition propertyDefinition) { throw new NotSupportedException(); }
		public PropertyDefinition GetPropertyDefinition(Guid propertyDefinitionId) { throw new NotSupportedException(); }
		public bool UpdatePropertyDefinition(PropertyDefinition propertyDefinition) { throw new NotSupportedException(); }
		public bool DeletePropertyDefinition(Guid propertyDefinitionId) { throw new NotSupportedException(); }
		public string GetPropertyDefinitionsList() { throw new NotSupportedException(); }
		public Application CreateApplication(Application application) { throw new NotSupportedException(); }
		public Application GetApplication(Guid applicationId) { throw new NotSupportedException(); }
		public Application GetApplication(string name) { throw new NotSupportedException(); }
		public bool UpdateApplication(Application application) { throw new NotSupportedException(); }
		public bool DeleteApplication(Guid applicationId) { throw new NotSupportedException(); }
		public string GetApplicationsList() { throw new NotSupportedException(); }
		public User CreateUser(User user) { throw new NotSupportedException(); }
		public bool ChangePassword(Guid userId, string oldPassword, string newPassword) { throw new NotSupportedException(); }
		public bool ChangePassword(Guid userId, string newPassword) { throw new NotSupportedException(); }
		public bool UpdateUser(User user) { throw new NotSupportedException(); }
		public bool DeleteUser(Guid userId) { throw new NotSupportedException(); }
		public string GetUsersList() { throw new NotSupportedException(); }
		public bool UpdateUserRoles(Guid userId, ArrayList roles) { throw new NotSupportedException(); }
		public string GetUserRolesList(Guid userId) { throw new NotSupportedException(); }
		public bool UpdateUserPermissions(Guid userId, Guid applicationId, PermissionValue permissions) { throw new NotSupportedException(); }
		public bool UpdateUserPermissions(Guid userId, string applicationName, PermissionValue permissions) { throw new NotSupportedException(); }
		public Hashtable GetUserPermissions(Guid userId) { throw new NotSupportedException(); }
		public Role CreateRole(Role role) { throw new NotSupportedException(); }
		public Role GetRole(Guid roleId) { throw new NotSupportedException(); }
		public Role GetRole(string name) { throw new NotSupportedException(); }
		public bool UpdateRole(Role role) { throw new NotSupportedException(); }
		public bool DeleteRole(Guid roleId) { throw new NotSupportedException(); }
		public string GetRolesList() { throw new NotSupportedException(); }
		public bool UpdateRoleMembers(Guid roleId, ArrayList members) { throw new NotSupportedException(); }
		public string GetRoleMembersList(Guid roleId) { throw new NotSupportedException(); }
		public string GetRoleMembersList(string roleName) { throw new NotSupportedException(); }
		public bool UpdateRolePermissions(Guid roleId, Guid applicationId, PermissionValue permissions) { throw new NotSupportedException(); }
		public bool UpdateRolePermissions(Guid roleId, string applicationName, PermissionValue permissions) { throw new NotSupportedException(); }
		public Hashtable GetRolePermissions(Guid roleId) { throw new NotSupportedException(); }
		public UserPrincipal Impersonate(string name) { throw new NotSupportedException(); }
		public ArrayList GetLanguages() { throw new NotSupportedException(); }
		public bool UpdateLanguages(ArrayList languages) { throw new NotSupportedException(); }
	}
}
