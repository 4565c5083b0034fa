/*
 * Defines the Security Manager's own permission flags as single bits of a ulong, each tagged with
 * a visibility attribute, and the attribute class that records that tag. Because each constant is
 * one distinct bit, several can be OR-ed into one mask and tested with &.
 */
using System;

namespace TelbeTro.Suite.Core.Security.API
{
	public class Permission
	{
		public const String ApplicationName = "SecurityManager";
		[PermissionVisibilityAttribute(PermissionVisibility.Global)]
		public const ulong UsersManagement						= 1UL << 44;
		[PermissionVisibilityAttribute(PermissionVisibility.Global)]
		public const ulong UserRolesManagement					= 1UL << 45;
		[PermissionVisibilityAttribute(PermissionVisibility.Global)]
		public const ulong UserPermissionsManagement			= 1UL << 46;
		[PermissionVisibilityAttribute(PermissionVisibility.Global)]
		public const ulong RolesManagement						= 1UL << 47;
		[PermissionVisibilityAttribute(PermissionVisibility.Global)]
		public const ulong RoleMembersManagement				= 1UL << 48;
		[PermissionVisibilityAttribute(PermissionVisibility.Global)]
		public const ulong RolePermissionsManagement			= 1UL << 49;
		[PermissionVisibilityAttribute(PermissionVisibility.Global)]
		public const ulong ApplicationsManagement				= 1UL << 50;
		[PermissionVisibilityAttribute(PermissionVisibility.Global)]
		public const ulong PropertiesManagement					= 1UL << 51;
		[PermissionVisibilityAttribute(PermissionVisibility.Global)]
		public const ulong PropertiesUsersManagement			= 1UL << 52;
		[PermissionVisibilityAttribute(PermissionVisibility.Global)]
		public const ulong PropertiesRolesManagement			= 1UL << 53;
		[PermissionVisibilityAttribute(PermissionVisibility.Global)]
		public const ulong PropertiesApplicationsManagement		= 1UL << 54;
		[PermissionVisibilityAttribute(PermissionVisibility.Global)]
		public const ulong AdministrationAccess					= 1UL << 55;
	}

	/// <summary>
	/// Only fields can carry this attribute, at most once each, and it is not inherited; the
	/// constructor stores the value that Visibility returns.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
	public class PermissionVisibilityAttribute : Attribute
	{
		private PermissionVisibility visibility;

		public PermissionVisibilityAttribute(PermissionVisibility visibility)
		{
			this.visibility = visibility;
		}

		public PermissionVisibility Visibility
		{get{return visibility;}}
	}
}
