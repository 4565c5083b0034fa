/*
 * Adapts ASP.NET membership to a remote security manager, and only the lookup by user name works.
 * GetUser fetches the manager through ServiceHelper, using the service name from the security API
 * settings, asks it for the user and wraps the answer in a MembershipUser. Every other member,
 * each property getter and setter included, throws NotSupportedException. Code that only reads a
 * user by name can use this provider, but login validation, password handling, searches and user
 * administration cannot.
 */
using System;
using System.Web.Security;
using TelbeTro.Suite.Core.Security.API;
using TelbeTro.Suite.Core.Utils.Remoting;

namespace TelbeTro.SiteNote.Components
{
	/// <summary>
	/// Membership over the Security Manager: answers the site's users by name.
	/// </summary>
	public class SiteNoteMembershipProvider : MembershipProvider
	{
		public override MembershipUser GetUser(string username, bool userIsOnline)
		{
			// The manager is looked up anew on each call, and nothing is cached between calls.
			ISecurityManager manager = (ISecurityManager)ServiceHelper._GetManager(Suite.Core.Security.API.Configuration.Settings._ServiceName);
			User user = manager.GetUser(username);
			// An unknown name gives null, which is how a MembershipProvider reports that no user
			// has that name.
			if (user == null)
				return null;
			// The provider's own Name becomes providerName and the user's Id becomes
			// providerUserKey. The email comes from the user's "EMail" property. Password question
			// and comment are null, the user is approved and not locked out, and all five dates
			// are DateTime.MinValue.
			return new MembershipUser(Name, user.Name, user.Id, user["EMail"], null, null, true, false,
				DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue);
		}

		/// <summary>
		/// Assigning ApplicationName throws just as reading it does, so no caller may set it on
		/// this provider.
		/// </summary>
		public override string ApplicationName { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public override bool EnablePasswordReset { get { throw new NotSupportedException(); } }
		public override bool EnablePasswordRetrieval { get { throw new NotSupportedException(); } }
		public override int MaxInvalidPasswordAttempts { get { throw new NotSupportedException(); } }
		public override int MinRequiredNonAlphanumericCharacters { get { throw new NotSupportedException(); } }
		public override int MinRequiredPasswordLength { get { throw new NotSupportedException(); } }
		public override int PasswordAttemptWindow { get { throw new NotSupportedException(); } }
		public override MembershipPasswordFormat PasswordFormat { get { throw new NotSupportedException(); } }
		public override string PasswordStrengthRegularExpression { get { throw new NotSupportedException(); } }
		public override bool RequiresQuestionAndAnswer { get { throw new NotSupportedException(); } }
		public override bool RequiresUniqueEmail { get { throw new NotSupportedException(); } }
		public override bool ChangePassword(string username, string oldPassword, string newPassword) { throw new NotSupportedException(); }
		public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer) { throw new NotSupportedException(); }
		public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status) { throw new NotSupportedException(); }
		public override bool DeleteUser(string username, bool deleteAllRelatedData) { throw new NotSupportedException(); }
		public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
		public override MembershipUserCollection FindUsersByName(string usernameToMatch, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
		public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
		public override int GetNumberOfUsersOnline() { throw new NotSupportedException(); }
		public override string GetPassword(string username, string answer) { throw new NotSupportedException(); }
		/// <summary>
		/// The lookup by provider key throws, unlike the lookup by name above, even though the key
		/// handed out there is the user's Id.
		/// </summary>
		public override MembershipUser GetUser(object providerUserKey, bool userIsOnline) { throw new NotSupportedException(); }
		public override string GetUserNameByEmail(string email) { throw new NotSupportedException(); }
		public override string ResetPassword(string username, string answer) { throw new NotSupportedException(); }
		public override bool UnlockUser(string userName) { throw new NotSupportedException(); }
		public override void UpdateUser(MembershipUser user) { throw new NotSupportedException(); }
		/// <summary>
		/// Credentials cannot be checked here either: a login control bound to this provider gets
		/// an exception at ValidateUser.
		/// </summary>
		public override bool ValidateUser(string username, string password) { throw new NotSupportedException(); }
	}
}
