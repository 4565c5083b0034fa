/*
 * Tests against the running Security Manager that the fixture provides: authentication by password
 * and by ID, errors passed back to the caller, user lookup, and the caller's principal reaching a
 * server over a remoting call.
 */
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Security.Principal;
using System.Threading;
using TelbeTro.Suite.Core.Security.API;
using TelbeTro.Suite.Core.Security.API.Principal;
using TelbeTro.Suite.Core.Utils.Error;
using Xunit;

namespace SiteNote.Tests
{
	[Collection("SecurityManager")]
	public class SecurityManagerTests
	{
		private readonly SecurityManagerFixture fixture;

		public SecurityManagerTests(SecurityManagerFixture fixture)
		{
			this.fixture = fixture;
		}

		[Fact]
		public void TheRightPasswordGivesTheUsersPrincipal()
		{
			UserPrincipal principal = fixture.Manager.AuthenticateUser("alice", "alice-secret");
			Assert.Equal("alice", principal.Identity.Name);
			Assert.True(principal.Identity.IsAuthenticated);
			Assert.True(principal.IsInRole("Editors"));
			Assert.True(principal.HasPermission("Articles", 1UL << 24));
			Assert.False(principal.HasPermission("Articles", 1UL << 40));
			Assert.Equal(new Guid("4a7e9c3d-2b1f-4e6a-9d8c-5f0e1a2b3c04"), ((UserIdentity)fixture.Manager.AuthenticateUser(((UserIdentity)principal.Identity).Id).Identity).Id);
		}

		[Fact]
		public void AWrongPasswordGivesNullAndTheErrorComesBackToTheCaller()
		{
			ErrorManagement.Reset();
			Assert.Null(fixture.Manager.AuthenticateUser("alice", "wrong"));
			// The error raised on the server comes back through ErrorManagement, and its text
			// starts with the "02-001-" code.
			Assert.StartsWith("02-001-", ErrorManagement.GetLastError().ToString());
			ErrorManagement.Reset();
			Assert.Null(fixture.Manager.AuthenticateUser("nobody", "wrong"));
			Assert.Null(fixture.Manager.AuthenticateUser(Guid.NewGuid()));
			// An unknown user name or ID gives null without recording any error.
			Assert.False(ErrorManagement.HasErrors);
		}

		[Fact]
		public void GetUserGivesTheUsersLanguage()
		{
			Assert.Equal("nl-BE", fixture.Manager.GetUser("bob")["Language"]);
			// The anonymous user's ID also finds a user record with its own language.
			Assert.Equal("en-US", fixture.Manager.GetUser(((UserIdentity)fixture.Manager.GetAnonymousUser().Identity).Id)["Language"]);
			Assert.Null(fixture.Manager.GetUser("nobody"));
		}

		public class PrincipalEcho : MarshalByRefObject
		{
			public string CallerName()
			{
				UserPrincipal principal = Thread.CurrentPrincipal as UserPrincipal;
				// Returns null when the server thread's principal is not a UserPrincipal;
				// otherwise it returns the name, with " (Members)" added for that role.
				return principal == null ? null : principal.Identity.Name + (principal.IsInRole("Members") ? " (Members)" : "");
			}
		}

		[Fact]
		public void TheCallersPrincipalIsTheServerThreadsPrincipal()
		{
			// The server chain runs binary formatting at the Full type filter level, then the
			// principal sink, then the error sink.
			BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
			provider.TypeFilterLevel = TypeFilterLevel.Full;
			provider.Next = new TelbeTro.Suite.Core.Security.API.Principal.ServerSinkProvider(null, null);
			provider.Next.Next = new TelbeTro.Suite.Core.Utils.Error.ServerSinkProvider(null, null);
			Hashtable properties = new Hashtable();
			properties["name"] = "echo";
			properties["port"] = 9082;
			properties["bindTo"] = "127.0.0.1";
			TcpServerChannel channel = new TcpServerChannel(properties, provider);
			ChannelServices.RegisterChannel(channel, false);
			RemotingConfiguration.RegisterWellKnownServiceType(typeof(PrincipalEcho), "Echo.rem", WellKnownObjectMode.SingleCall);
			IPrincipal caller = Thread.CurrentPrincipal;
			try
			{
				Thread.CurrentPrincipal = fixture.Manager.AuthenticateUser("bob", "bob-secret");
				PrincipalEcho echo = (PrincipalEcho)Activator.GetObject(typeof(PrincipalEcho), "tcp://127.0.0.1:9082/Echo.rem");
				// The principal from AuthenticateUser travels with the call and becomes the server
				// thread's principal.
				Assert.Equal("bob (Members)", echo.CallerName());
				// a principal that the Security Manager did not issue is not taken
				Thread.CurrentPrincipal = UserPrincipalTests.Principal("bob", new[] { "Members" }, "Articles", "3f000000|0");
				Assert.Null(echo.CallerName());
			}
			finally
			{
				// Restoring the principal and unregistering the channel frees port 9082 and leaves
				// the thread as it was.
				Thread.CurrentPrincipal = caller;
				ChannelServices.UnregisterChannel(channel);
			}
		}
	}
}
