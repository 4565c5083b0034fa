/*
 * Unit tests for PermissionValue, an "allow|deny" pair of hexadecimal masks, and for
 * UserPrincipal's role and per-application permission checks. Principal builds a UserPrincipal
 * through its serialization constructor, so other test classes get one without the Security
 * Manager.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Security;
using TelbeTro.Suite.Core.Security.API;
using TelbeTro.Suite.Core.Security.API.Principal;
using Xunit;

namespace SiteNote.Tests
{
	public class PermissionValueTests
	{
		[Fact]
		public void ParseAndToStringRoundTrip()
		{
			PermissionValue value = PermissionValue.Parse("3000000|8");
			Assert.Equal(0x3000000UL, value.allow);
			Assert.Equal(8UL, value.deny);
			Assert.Equal("3000000|8", value.ToString());
			// A value without the "|" separator and deny part is rejected.
			Assert.Throws<FormatException>(() => PermissionValue.Parse("3000000"));
		}

		[Fact]
		public void AndTellsAllowedBitsAndThrowsOnADeniedOne()
		{
			PermissionValue value = PermissionValue.Parse("3|8");
			Assert.True(value & 1UL);
			Assert.True(value & 3UL);
			Assert.False(value & 4UL);
			// The & operator throws SecurityException for a denied bit instead of returning false.
			Assert.Throws<SecurityException>(() => value & 8UL);
		}
	}

	public class UserPrincipalTests
	{
		/// <summary>
		/// The list fields are parallel, one entry per application: one new ID, the given name and
		/// the parsed value. The real and current identity are the same object.
		/// </summary>
		internal static UserPrincipal Principal(string name, string[] roles, string application, string permission)
		{
			Guid id = Guid.NewGuid();
			SerializationInfo info = new SerializationInfo(typeof(UserPrincipal), new FormatterConverter());
			UserIdentity identity = new UserIdentity(id, name, "SecurityManager");
			info.AddValue("id", id);
			info.AddValue("realIdentity", identity);
			info.AddValue("identity", identity);
			info.AddValue("roles", new ArrayList(roles));
			info.AddValue("roleIds", new ArrayList());
			info.AddValue("applicationIds", new ArrayList(new object[] { Guid.NewGuid() }));
			info.AddValue("applicationNames", new ArrayList(new object[] { application }));
			info.AddValue("permissionValues", new ArrayList(new object[] { PermissionValue.Parse(permission) }));
			return new UserPrincipal(info, new StreamingContext());
		}

		[Fact]
		public void RolesAndPermissionsPerApplication()
		{
			UserPrincipal principal = Principal("alice", new[] { "Editors" }, "Articles", "1000000|0");
			Assert.Equal("alice", principal.Identity.Name);
			Assert.True(principal.IsInRole("Editors"));
			Assert.False(principal.IsInRole("Administrators"));
			// The application name is matched without regard to case.
			Assert.True(principal.HasPermission("ARTICLES", 1UL << 24));
			Assert.False(principal.HasPermission("Articles", 1UL << 25));
			Assert.False(principal.HasPermission("Comments", 1UL << 24));
		}
	}
}
