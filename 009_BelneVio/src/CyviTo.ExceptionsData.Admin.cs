/*
 * Declares exception types for administrative data work, in three groups: save, read and export.
 * Each class adds only constructors, and each constructor passes its arguments unchanged to the
 * base constructor of the same shape, so the type itself is all a class adds. The save classes
 * derive from ExceptionDataAdminSaveData, the export classes from ExceptionDataAdminExportData,
 * and the single read class from ExceptionDataAdmin. A handler can therefore catch one case alone,
 * or a whole group through its base. When both kinds of catch appear in one try statement, the
 * specific catch must come before the base catch.
 */
using BelneVio;

namespace BelneVio
{
#region SaveAdmin

// ------------------------------ Save ------------------------------

	public class ExceptionDataAdminSaveConfirmPasswordDontMatch : ExceptionDataAdminSaveData
	{
		/// <summary>
		/// Sets no text here, so the message is whatever default the base chain supplies.
		/// </summary>
		public ExceptionDataAdminSaveConfirmPasswordDontMatch() : base () { }
		/// <summary>
		/// Passes the caller's message straight to the base without adding, trimming or checking
		/// anything, so a null or empty message reaches the base as given.
		/// </summary>
		public ExceptionDataAdminSaveConfirmPasswordDontMatch(string message) : base(message) { }
		/// <summary>
		/// Lets a caller wrap an exception it caught in this type; the message and the inner
		/// exception go to the base unchanged and in that order.
		/// </summary>
		public ExceptionDataAdminSaveConfirmPasswordDontMatch(string message, System.Exception inner) : base(message, inner) { }
	}

	/// <summary>
	/// This class has no fields or overrides, like the others in this file, so any detail beyond
	/// the type must travel in the message text or the inner exception.
	/// </summary>
	public class ExceptionDataAdminSaveAccessIdentifierAlreadyExists : ExceptionDataAdminSaveData
	{
		public ExceptionDataAdminSaveAccessIdentifierAlreadyExists() : base () { }
		public ExceptionDataAdminSaveAccessIdentifierAlreadyExists(string message) : base(message) { }
		public ExceptionDataAdminSaveAccessIdentifierAlreadyExists(string message, System.Exception inner) : base(message, inner) { }
	}

	/// <summary>
	/// The class is not sealed, so a type derived from it would still be caught by every handler
	/// written for it or for ExceptionDataAdminSaveData.
	/// </summary>
	public class ExceptionDataAdminSaveOldPasswordDontMatch : ExceptionDataAdminSaveData
	{
		public ExceptionDataAdminSaveOldPasswordDontMatch() : base () { }
		public ExceptionDataAdminSaveOldPasswordDontMatch(string message) : base(message) { }
		public ExceptionDataAdminSaveOldPasswordDontMatch(string message, System.Exception inner) : base(message, inner) { }
	}

	/// <summary>
	/// A catch clause for this type placed after one for ExceptionDataAdminSaveData in the same try
	/// statement is a compile error, because the earlier clause already catches it.
	/// </summary>
	public class ExceptionDataAdminSaveNoSysAdminRemaining : ExceptionDataAdminSaveData
	{
		public ExceptionDataAdminSaveNoSysAdminRemaining() : base () { }
		public ExceptionDataAdminSaveNoSysAdminRemaining(string message) : base(message) { }
		public ExceptionDataAdminSaveNoSysAdminRemaining(string message, System.Exception inner) : base(message, inner) { }
	}

	/// <summary>
	/// Renaming this class or giving it another base changes which catch clauses receive it, since
	/// a catch matches on the runtime type and its base chain.
	/// </summary>
	public class ExceptionDataAdminSaveDeleteApplicationWithContract : ExceptionDataAdminSaveData
	{
		public ExceptionDataAdminSaveDeleteApplicationWithContract() : base () { }
		public ExceptionDataAdminSaveDeleteApplicationWithContract(string message) : base(message) { }
		public ExceptionDataAdminSaveDeleteApplicationWithContract(string message, System.Exception inner) : base(message, inner) { }
	}

	/// <summary>
	/// This class and the next two have the same shape and base and differ only by name; code that
	/// treats them alike can catch ExceptionDataAdminSaveData and test the runtime type.
	/// </summary>
	public class ExceptionDataAdminSaveDeleteStatusWithDashboardButton : ExceptionDataAdminSaveData
	{
		public ExceptionDataAdminSaveDeleteStatusWithDashboardButton() : base () { }
		public ExceptionDataAdminSaveDeleteStatusWithDashboardButton(string message) : base(message) { }
		public ExceptionDataAdminSaveDeleteStatusWithDashboardButton(string message, System.Exception inner) : base(message, inner) { }
	}

	public class ExceptionDataAdminSaveDeleteContractTypeWithDashboardButton : ExceptionDataAdminSaveData
	{
		public ExceptionDataAdminSaveDeleteContractTypeWithDashboardButton() : base () { }
		public ExceptionDataAdminSaveDeleteContractTypeWithDashboardButton(string message) : base(message) { }
		public ExceptionDataAdminSaveDeleteContractTypeWithDashboardButton(string message, System.Exception inner) : base(message, inner) { }
	}

	/// <summary>
	/// This class is public, so C# requires ExceptionDataAdminSaveData to be public too; code
	/// outside this assembly can catch either one.
	/// </summary>
	public class ExceptionDataAdminSaveDeleteFieldGroupWithDashboardButton : ExceptionDataAdminSaveData
	{
		public ExceptionDataAdminSaveDeleteFieldGroupWithDashboardButton() : base () { }
		public ExceptionDataAdminSaveDeleteFieldGroupWithDashboardButton(string message) : base(message) { }
		public ExceptionDataAdminSaveDeleteFieldGroupWithDashboardButton(string message, System.Exception inner) : base(message, inner) { }

	}
	public class ExceptionDataAdminSaveDeleteSavedSearchWithDashboardElement : ExceptionDataAdminSaveData
	{
		public ExceptionDataAdminSaveDeleteSavedSearchWithDashboardElement() : base() { }
		public ExceptionDataAdminSaveDeleteSavedSearchWithDashboardElement(string message) : base(message) { }
		public ExceptionDataAdminSaveDeleteSavedSearchWithDashboardElement(string message, System.Exception inner) : base(message, inner) { }
	}

	/// <summary>
	/// Its constructors only forward, so creating one has no side effects beyond those of the base
	/// constructors.
	/// </summary>
	public class ExceptionDataAdminSaveDeleteDefaultCurrency : ExceptionDataAdminSaveData
	{
		public ExceptionDataAdminSaveDeleteDefaultCurrency() : base () { }
		public ExceptionDataAdminSaveDeleteDefaultCurrency(string message) : base(message) { }
		public ExceptionDataAdminSaveDeleteDefaultCurrency(string message, System.Exception inner) : base(message, inner) { }
	}

	public class ExceptionDataAdminSaveDeleteContractTodoRecipient : ExceptionDataAdminSaveData
	{
		public ExceptionDataAdminSaveDeleteContractTodoRecipient() : base () { }
		public ExceptionDataAdminSaveDeleteContractTodoRecipient(string message) : base(message) { }
		public ExceptionDataAdminSaveDeleteContractTodoRecipient(string message, System.Exception inner) : base(message, inner) { }
	}

	/// <summary>
	/// Each save class is a direct child of ExceptionDataAdminSaveData, and none here derives from
	/// another, so catching one never also catches a sibling.
	/// </summary>
	public class ExceptionDataAdminSaveDeleteRoleWithContractUser : ExceptionDataAdminSaveData
	{
		public ExceptionDataAdminSaveDeleteRoleWithContractUser() : base () { }
		public ExceptionDataAdminSaveDeleteRoleWithContractUser(string message) : base(message) { }
		public ExceptionDataAdminSaveDeleteRoleWithContractUser(string message, System.Exception inner) : base(message, inner) { }
	}

	/// <summary>
	/// DelUser is spelled this way in the type name, unlike the Delete prefix of nearby classes;
	/// any reference must use this exact spelling.
	/// </summary>
	public class ExceptionDataAdminSaveDelUserLinkedContract : ExceptionDataAdminSaveData
	{
		public ExceptionDataAdminSaveDelUserLinkedContract() : base () { }
		public ExceptionDataAdminSaveDelUserLinkedContract(string message) : base(message) { }
		public ExceptionDataAdminSaveDelUserLinkedContract(string message, System.Exception inner) : base(message, inner) { }
	}

	public class ExceptionDataAdminSaveDelUserLinkedTodoRecipient : ExceptionDataAdminSaveData
	{
		public ExceptionDataAdminSaveDelUserLinkedTodoRecipient() : base () { }
		public ExceptionDataAdminSaveDelUserLinkedTodoRecipient(string message) : base(message) { }
		public ExceptionDataAdminSaveDelUserLinkedTodoRecipient(string message, System.Exception inner) : base(message, inner) { }
	}

	public class ExceptionDataAdminSaveDelSysEntryLinkedContract : ExceptionDataAdminSaveData
	{
		public ExceptionDataAdminSaveDelSysEntryLinkedContract() : base () { }
		public ExceptionDataAdminSaveDelSysEntryLinkedContract(string message) : base(message) { }
		public ExceptionDataAdminSaveDelSysEntryLinkedContract(string message, System.Exception inner) : base(message, inner) { }
	}

	/// <summary>
	/// Throwing through the inner-exception constructor keeps the cause attached, while the
	/// parameterless constructor keeps nothing but the type.
	/// </summary>
	public class ExceptionDataAdminSaveDelCurrencyEntryLinkedContract : ExceptionDataAdminSaveData
	{
		public ExceptionDataAdminSaveDelCurrencyEntryLinkedContract() : base () { }
		public ExceptionDataAdminSaveDelCurrencyEntryLinkedContract(string message) : base(message) { }
		public ExceptionDataAdminSaveDelCurrencyEntryLinkedContract(string message, System.Exception inner) : base(message, inner) { }
	}

	public class ExceptionDataAdminSaveDelContractTypeOfFieldGroup : ExceptionDataAdminSaveData
	{
		public ExceptionDataAdminSaveDelContractTypeOfFieldGroup() : base () { }
		public ExceptionDataAdminSaveDelContractTypeOfFieldGroup(string message) : base(message) { }
		public ExceptionDataAdminSaveDelContractTypeOfFieldGroup(string message, System.Exception inner) : base(message, inner) { }
	}

	/// <summary>
	/// A throw site that can meet several save cases chooses one of these types per throw; a single
	/// exception object cannot be two sibling types.
	/// </summary>
	public class ExceptionDataAdminSaveDelRoleWithUser : ExceptionDataAdminSaveData
	{
		public ExceptionDataAdminSaveDelRoleWithUser() : base () { }
		public ExceptionDataAdminSaveDelRoleWithUser(string message) : base(message) { }
		public ExceptionDataAdminSaveDelRoleWithUser(string message, System.Exception inner) : base(message, inner) { }
	}

	/// <summary>
	/// This type has no numeric or other data fields, so any value a handler should show has to go
	/// into the message.
	/// </summary>
	public class ExceptionDataAdminSaveMaxViewUsers : ExceptionDataAdminSaveData
	{
		public ExceptionDataAdminSaveMaxViewUsers() : base () { }
		public ExceptionDataAdminSaveMaxViewUsers(string message) : base(message) { }
		public ExceptionDataAdminSaveMaxViewUsers(string message, System.Exception inner) : base(message, inner) { }
	}

	public class ExceptionDataAdminSaveMaxUnrestrictedUsers : ExceptionDataAdminSaveData
	{
		public ExceptionDataAdminSaveMaxUnrestrictedUsers() : base () { }
		public ExceptionDataAdminSaveMaxUnrestrictedUsers(string message) : base(message) { }
		public ExceptionDataAdminSaveMaxUnrestrictedUsers(string message, System.Exception inner) : base(message, inner) { }
	}

	public class ExceptionDataAdminSaveRestrictedUserWithEditableRole : ExceptionDataAdminSaveData
	{
		public ExceptionDataAdminSaveRestrictedUserWithEditableRole() : base () { }
		public ExceptionDataAdminSaveRestrictedUserWithEditableRole(string message) : base(message) { }
		public ExceptionDataAdminSaveRestrictedUserWithEditableRole(string message, System.Exception inner) : base(message, inner) { }
	}

	/// <summary>
	/// Its three constructors follow the usual .NET exception pattern of none, a message, and a
	/// message with an inner exception, so it is built like any standard exception.
	/// </summary>
	public class ExceptionDataAdminSaveDeleteUserLinkedWithContractField : ExceptionDataAdminSaveData
	{
		public ExceptionDataAdminSaveDeleteUserLinkedWithContractField() : base () { }
		public ExceptionDataAdminSaveDeleteUserLinkedWithContractField(string message) : base(message) { }
		public ExceptionDataAdminSaveDeleteUserLinkedWithContractField(string message, System.Exception inner) : base(message, inner) { }
	}

	/// <summary>
	/// An exception filter (catch ... when) can tell this type apart from
	/// ExceptionDataAdminSaveRestrictedUserWithEditableRole even inside a single catch on the
	/// shared base, by testing the runtime type.
	/// </summary>
	public class ExceptionDataAdminSaveRestrictedUserRole : ExceptionDataAdminSaveData
	{
		public ExceptionDataAdminSaveRestrictedUserRole() : base () { }
		public ExceptionDataAdminSaveRestrictedUserRole(string message) : base(message) { }
		public ExceptionDataAdminSaveRestrictedUserRole(string message, System.Exception inner) : base(message, inner) { }
	}

	public class ExceptionDataAdminSaveGroupWithContractTypeMapping : ExceptionDataAdminSaveData
	{
		public ExceptionDataAdminSaveGroupWithContractTypeMapping() : base () { }
		public ExceptionDataAdminSaveGroupWithContractTypeMapping(string message) : base(message) { }
		public ExceptionDataAdminSaveGroupWithContractTypeMapping(string message, System.Exception inner) : base(message, inner) { }
	}

	public class ExceptionDataAdminSaveUserWithoutUnit : ExceptionDataAdminSaveData
	{
		public ExceptionDataAdminSaveUserWithoutUnit() : base () { }
		public ExceptionDataAdminSaveUserWithoutUnit(string message) : base(message) { }
		public ExceptionDataAdminSaveUserWithoutUnit(string message, System.Exception inner) : base(message, inner) { }
	}

	public class ExceptionDataAdminSaveUserWithoutAccessIdentifier : ExceptionDataAdminSaveData
	{
		public ExceptionDataAdminSaveUserWithoutAccessIdentifier() : base () { }
		public ExceptionDataAdminSaveUserWithoutAccessIdentifier(string message) : base(message) { }
		public ExceptionDataAdminSaveUserWithoutAccessIdentifier(string message, System.Exception inner) : base(message, inner) { }
	}

	public class ExceptionDataAdminSaveUserWithoutFirstName : ExceptionDataAdminSaveData
	{
		public ExceptionDataAdminSaveUserWithoutFirstName() : base () { }
		public ExceptionDataAdminSaveUserWithoutFirstName(string message) : base(message) { }
		public ExceptionDataAdminSaveUserWithoutFirstName(string message, System.Exception inner) : base(message, inner) { }
	}

	/// <summary>
	/// This is the last save class; every class between the SaveAdmin region markers has the same
	/// base.
	/// </summary>
	public class ExceptionDataAdminSaveDuplicateApplicationName : ExceptionDataAdminSaveData
	{
		public ExceptionDataAdminSaveDuplicateApplicationName() : base () { }
		public ExceptionDataAdminSaveDuplicateApplicationName(string message) : base(message) { }
		public ExceptionDataAdminSaveDuplicateApplicationName(string message, System.Exception inner) : base(message, inner) { }
	}
	#endregion
	#region ReadAdmin

	/// <summary>
	/// Unlike the save and export classes, this one derives directly from ExceptionDataAdmin and
	/// has no subclasses here, so a handler for it catches only this type and anything derived from
	/// it.
	/// </summary>
	public class ExceptionDataAdminReadData : ExceptionDataAdmin
	{
		public ExceptionDataAdminReadData() : base() { }
		public ExceptionDataAdminReadData(string message) : base(message) { }
		public ExceptionDataAdminReadData(string message, System.Exception inner) : base(message, inner) { }
	}
	#endregion
	#region ExportAdminData

	/// <summary>
	/// The export classes share ExceptionDataAdminExportData as their base, so one catch on that
	/// base handles all nine export types at once.
	/// </summary>
	public class ExceptionDataAdminExportCatalogWithoutExtID : ExceptionDataAdminExportData
	{
		public ExceptionDataAdminExportCatalogWithoutExtID() : base() { }
		public ExceptionDataAdminExportCatalogWithoutExtID(string message) : base(message) { }
		public ExceptionDataAdminExportCatalogWithoutExtID(string message, System.Exception inner) : base(message, inner) { }
	}

	/// <summary>
	/// ExtID and SelectorFieldID are used as they stand in these names; only this export class
	/// names SelectorFieldID, and the other eight end in WithoutExtID.
	/// </summary>
	public class ExceptionDataAdminExportCatalogWithoutSelectorFieldID : ExceptionDataAdminExportData
	{
		public ExceptionDataAdminExportCatalogWithoutSelectorFieldID() : base() { }
		public ExceptionDataAdminExportCatalogWithoutSelectorFieldID(string message) : base(message) { }
		public ExceptionDataAdminExportCatalogWithoutSelectorFieldID(string message, System.Exception inner) : base(message, inner) { }
	}

	public class ExceptionDataAdminExportFieldGroupWithoutExtID : ExceptionDataAdminExportData
	{
		public ExceptionDataAdminExportFieldGroupWithoutExtID() : base() { }
		public ExceptionDataAdminExportFieldGroupWithoutExtID(string message) : base(message) { }
		public ExceptionDataAdminExportFieldGroupWithoutExtID(string message, System.Exception inner) : base(message, inner) { }
	}

	/// <summary>
	/// No export class derives from another, so catching this one does not catch the field group or
	/// field list item types, despite the shared words in their names.
	/// </summary>
	public class ExceptionDataAdminExportFieldWithoutExtID : ExceptionDataAdminExportData
	{
		public ExceptionDataAdminExportFieldWithoutExtID() : base() { }
		public ExceptionDataAdminExportFieldWithoutExtID(string message) : base(message) { }
		public ExceptionDataAdminExportFieldWithoutExtID(string message, System.Exception inner) : base(message, inner) { }
	}

	public class ExceptionDataAdminExportFieldListItemWithoutExtID : ExceptionDataAdminExportData
	{
		public ExceptionDataAdminExportFieldListItemWithoutExtID() : base() { }
		public ExceptionDataAdminExportFieldListItemWithoutExtID(string message) : base(message) { }
		public ExceptionDataAdminExportFieldListItemWithoutExtID(string message, System.Exception inner) : base(message, inner) { }
	}

	/// <summary>
	/// The three Mapped classes are siblings with no shared Mapped base, so handling them together
	/// takes three catch clauses or a catch on the export base.
	/// </summary>
	public class ExceptionDataAdminExportMappedContractTypeWithoutExtID : ExceptionDataAdminExportData
	{
		public ExceptionDataAdminExportMappedContractTypeWithoutExtID() : base() { }
		public ExceptionDataAdminExportMappedContractTypeWithoutExtID(string message) : base(message) { }
		public ExceptionDataAdminExportMappedContractTypeWithoutExtID(string message, System.Exception inner) : base(message, inner) { }
	}

	public class ExceptionDataAdminExportMappedRoleWithoutExtID : ExceptionDataAdminExportData
	{
		public ExceptionDataAdminExportMappedRoleWithoutExtID() : base() { }
		public ExceptionDataAdminExportMappedRoleWithoutExtID(string message) : base(message) { }
		public ExceptionDataAdminExportMappedRoleWithoutExtID(string message, System.Exception inner) : base(message, inner) { }
	}

	public class ExceptionDataAdminExportMappedCatalogWithoutExtID : ExceptionDataAdminExportData
	{
		public ExceptionDataAdminExportMappedCatalogWithoutExtID() : base() { }
		public ExceptionDataAdminExportMappedCatalogWithoutExtID(string message) : base(message) { }
		public ExceptionDataAdminExportMappedCatalogWithoutExtID(string message, System.Exception inner) : base(message, inner) { }
	}

	/// <summary>
	/// This is the last export class; like the rest, it takes an inner exception, so export code
	/// can pass the error it caught to the base while reporting this case.
	/// </summary>
	public class ExceptionDataAdminExportFormulaFieldsWithoutExtID : ExceptionDataAdminExportData
	{
		public ExceptionDataAdminExportFormulaFieldsWithoutExtID() : base() { }
		public ExceptionDataAdminExportFormulaFieldsWithoutExtID(string message) : base(message) { }
		public ExceptionDataAdminExportFormulaFieldsWithoutExtID(string message, System.Exception inner) : base(message, inner) { }
	}
	#endregion

}
