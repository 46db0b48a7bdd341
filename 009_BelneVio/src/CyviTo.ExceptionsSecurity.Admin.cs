/*
 * Declares eight security exception types for administrative work, and each one only forwards its
 * no-argument, message, or message-and-inner constructor to its base. Two derive from
 * ExceptionSecurityAdminIdentify, two from ExceptionSecurityAdminRead and four from
 * ExceptionSecurityAdminSave. A handler can therefore catch one case or a whole group through its
 * base. Each class is public, so C# requires all three bases to be public as well.
 */
using BelneVio;

namespace BelneVio
{
	public class ExceptionSecurityAdminIdentifyChannel : ExceptionSecurityAdminIdentify
	{
		public ExceptionSecurityAdminIdentifyChannel() : base () { }
		public ExceptionSecurityAdminIdentifyChannel(string message) : base(message) { }
		public ExceptionSecurityAdminIdentifyChannel(string message, System.Exception inner) : base(message, inner) { }
	}

	public class ExceptionSecurityAdminIdentifyUser : ExceptionSecurityAdminIdentify
	{
		public ExceptionSecurityAdminIdentifyUser() : base () { }
		public ExceptionSecurityAdminIdentifyUser(string message) : base(message) { }
		public ExceptionSecurityAdminIdentifyUser(string message, System.Exception inner) : base(message, inner) { }
	}

	/// <summary>
	/// This class shares the word User with ExceptionSecurityAdminIdentifyUser and
	/// ExceptionSecurityAdminSaveUser, but none of the three derives from another, so a catch for
	/// one never receives the others.
	/// </summary>
	public class ExceptionSecurityAdminReadUser : ExceptionSecurityAdminRead
	{
		public ExceptionSecurityAdminReadUser() : base () { }
		public ExceptionSecurityAdminReadUser(string message) : base(message) { }
		public ExceptionSecurityAdminReadUser(string message, System.Exception inner) : base(message, inner) { }
	}

	public class ExceptionSecurityAdminReadRestrictNonAdminUserAction : ExceptionSecurityAdminRead
	{
		public ExceptionSecurityAdminReadRestrictNonAdminUserAction() : base () { }
		public ExceptionSecurityAdminReadRestrictNonAdminUserAction(string message) : base(message) { }
		public ExceptionSecurityAdminReadRestrictNonAdminUserAction(string message, System.Exception inner) : base(message, inner) { }
	}

	public class ExceptionSecurityAdminSaveUser : ExceptionSecurityAdminSave
	{
		public ExceptionSecurityAdminSaveUser() : base () { }
		public ExceptionSecurityAdminSaveUser(string message) : base(message) { }
		public ExceptionSecurityAdminSaveUser(string message, System.Exception inner) : base(message, inner) { }
	}

	/// <summary>
	/// This is a sibling of ExceptionSecurityAdminSaveUser, not a subclass, so it must be caught on
	/// its own or through the Save base.
	/// </summary>
	public class ExceptionSecurityAdminSaveUserNotSysAdmin : ExceptionSecurityAdminSave
	{
		public ExceptionSecurityAdminSaveUserNotSysAdmin() : base () { }
		public ExceptionSecurityAdminSaveUserNotSysAdmin(string message) : base(message) { }
		public ExceptionSecurityAdminSaveUserNotSysAdmin(string message, System.Exception inner) : base(message, inner) { }
	}

	public class ExceptionSecurityAdminSaveRoleAssignedToRestrictedUser : ExceptionSecurityAdminSave
	{
		public ExceptionSecurityAdminSaveRoleAssignedToRestrictedUser() : base () { }
		public ExceptionSecurityAdminSaveRoleAssignedToRestrictedUser(string message) : base(message) { }
		public ExceptionSecurityAdminSaveRoleAssignedToRestrictedUser(string message, System.Exception inner) : base(message, inner) { }
	}

	/// <summary>
	/// It derives from ExceptionSecurityAdminSave despite the Import in its name, so any handler
	/// for the Save base also catches it.
	/// </summary>
	public class ExceptionSecurityAdminImportExceedsLicenseMaxItems : ExceptionSecurityAdminSave
	{
		public ExceptionSecurityAdminImportExceedsLicenseMaxItems() : base () { }
		public ExceptionSecurityAdminImportExceedsLicenseMaxItems(string message) : base(message) { }
		public ExceptionSecurityAdminImportExceedsLicenseMaxItems(string message, System.Exception inner) : base(message, inner) { }
	}
}
