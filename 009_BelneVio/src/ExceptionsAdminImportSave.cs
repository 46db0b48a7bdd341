/*
 * Declares eighteen exception types with no members of their own. Eight derive from
 * ExceptionDataAdminImportData and ten from ExceptionDataAdminSaveData, so a handler can catch a
 * whole group through its base type, or a single case through its own type. Every class offers the
 * same three constructors (none, a message, or a message with an inner exception), and each passes
 * its arguments unchanged to the matching base constructor. The types hold no state, so only the
 * type and the message tell one case from another.
 */
namespace BelneVio
{
    #region Admin: Import and save errors the business layer raises

    /// <summary>
    /// This type is more specific than ExceptionDataAdminImportData. A catch clause for it must
    /// therefore come before a catch of the base in the same try statement, or the compiler rejects
    /// the later clause as unreachable.
    /// </summary>
    public class ExceptionDataAdminImportContractTypeWithExtIDExist : ExceptionDataAdminImportData
    {
        /// <summary>
        /// The parameterless form leaves the message to whatever the base constructor supplies.
        /// </summary>
        public ExceptionDataAdminImportContractTypeWithExtIDExist() : base() { }
        /// <summary>
        /// The message is stored only by the base. This class adds no field that could hold extra
        /// detail about the failing record.
        /// </summary>
        public ExceptionDataAdminImportContractTypeWithExtIDExist(string message) : base(message) { }
        /// <summary>
        /// The inner exception lets code that catches a lower-level failure rethrow it as this type
        /// with the cause still attached.
        /// </summary>
        public ExceptionDataAdminImportContractTypeWithExtIDExist(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Like its siblings, this type carries nothing beyond its type and message. A handler that
    /// must react to this case alone has to catch it by this exact type.
    /// </summary>
    public class ExceptionDataAdminImportContractTypeWithoutExtID : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportContractTypeWithoutExtID() : base() { }
        public ExceptionDataAdminImportContractTypeWithoutExtID(string message) : base(message) { }
        public ExceptionDataAdminImportContractTypeWithoutExtID(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// It shares the import base with the contract-type cases above, so a single catch of
    /// ExceptionDataAdminImportData takes all of them.
    /// </summary>
    public class ExceptionDataAdminImportMappedCatalogWithoutExtID : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportMappedCatalogWithoutExtID() : base() { }
        public ExceptionDataAdminImportMappedCatalogWithoutExtID(string message) : base(message) { }
        public ExceptionDataAdminImportMappedCatalogWithoutExtID(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// This type has the same three forwarding constructors, with no extra state.
    /// </summary>
    public class ExceptionDataAdminImportMappedRoleWithoutExtID : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportMappedRoleWithoutExtID() : base() { }
        public ExceptionDataAdminImportMappedRoleWithoutExtID(string message) : base(message) { }
        public ExceptionDataAdminImportMappedRoleWithoutExtID(string message, System.Exception inner) : base(message, inner) { }
    }

    public class ExceptionDataAdminImportRequiredCatalogNotExist : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportRequiredCatalogNotExist() : base() { }
        public ExceptionDataAdminImportRequiredCatalogNotExist(string message) : base(message) { }
        public ExceptionDataAdminImportRequiredCatalogNotExist(string message, System.Exception inner) : base(message, inner) { }
    }

    public class ExceptionDataAdminImportRequiredContractTypeNotExist : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportRequiredContractTypeNotExist() : base() { }
        public ExceptionDataAdminImportRequiredContractTypeNotExist(string message) : base(message) { }
        public ExceptionDataAdminImportRequiredContractTypeNotExist(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// This type has the same three forwarding constructors as the other import types.
    /// </summary>
    public class ExceptionDataAdminImportRequiredFormulaFieldNotExist : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportRequiredFormulaFieldNotExist() : base() { }
        public ExceptionDataAdminImportRequiredFormulaFieldNotExist(string message) : base(message) { }
        public ExceptionDataAdminImportRequiredFormulaFieldNotExist(string message, System.Exception inner) : base(message, inner) { }
    }

    public class ExceptionDataAdminImportRequiredRoleNotExist : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportRequiredRoleNotExist() : base() { }
        public ExceptionDataAdminImportRequiredRoleNotExist(string message) : base(message) { }
        public ExceptionDataAdminImportRequiredRoleNotExist(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// This is the first type with ExceptionDataAdminSaveData as its base. A catch of that base
    /// takes it and every type after it in this file.
    /// </summary>
    public class ExceptionDataAdminSaveCalculateFieldWithoutFormula : ExceptionDataAdminSaveData
    {
        /// <summary>
        /// The constructors mirror the import types exactly, so the two groups are built the same
        /// way.
        /// </summary>
        public ExceptionDataAdminSaveCalculateFieldWithoutFormula() : base() { }
        public ExceptionDataAdminSaveCalculateFieldWithoutFormula(string message) : base(message) { }
        public ExceptionDataAdminSaveCalculateFieldWithoutFormula(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// This type adds no state. Only the message passed in describes the particular record.
    /// </summary>
    public class ExceptionDataAdminSaveCatalogWithoutSelectorField : ExceptionDataAdminSaveData
    {
        public ExceptionDataAdminSaveCatalogWithoutSelectorField() : base() { }
        public ExceptionDataAdminSaveCatalogWithoutSelectorField(string message) : base(message) { }
        public ExceptionDataAdminSaveCatalogWithoutSelectorField(string message, System.Exception inner) : base(message, inner) { }
    }

    public class ExceptionDataAdminSaveDeleteApplicationsWithData : ExceptionDataAdminSaveData
    {
        public ExceptionDataAdminSaveDeleteApplicationsWithData() : base() { }
        public ExceptionDataAdminSaveDeleteApplicationsWithData(string message) : base(message) { }
        public ExceptionDataAdminSaveDeleteApplicationsWithData(string message, System.Exception inner) : base(message, inner) { }
    }

    public class ExceptionDataAdminSaveDeleteCurrencyWithData : ExceptionDataAdminSaveData
    {
        public ExceptionDataAdminSaveDeleteCurrencyWithData() : base() { }
        public ExceptionDataAdminSaveDeleteCurrencyWithData(string message) : base(message) { }
        public ExceptionDataAdminSaveDeleteCurrencyWithData(string message, System.Exception inner) : base(message, inner) { }
    }

    public class ExceptionDataAdminSaveDeleteEventTypeWithContract : ExceptionDataAdminSaveData
    {
        public ExceptionDataAdminSaveDeleteEventTypeWithContract() : base() { }
        public ExceptionDataAdminSaveDeleteEventTypeWithContract(string message) : base(message) { }
        public ExceptionDataAdminSaveDeleteEventTypeWithContract(string message, System.Exception inner) : base(message, inner) { }
    }

    public class ExceptionDataAdminSaveDeleteMessageTypeWithData : ExceptionDataAdminSaveData
    {
        public ExceptionDataAdminSaveDeleteMessageTypeWithData() : base() { }
        public ExceptionDataAdminSaveDeleteMessageTypeWithData(string message) : base(message) { }
        public ExceptionDataAdminSaveDeleteMessageTypeWithData(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// This type has the same three forwarding constructors as its siblings.
    /// </summary>
    public class ExceptionDataAdminSaveDeleteOrganizationWithData : ExceptionDataAdminSaveData
    {
        public ExceptionDataAdminSaveDeleteOrganizationWithData() : base() { }
        public ExceptionDataAdminSaveDeleteOrganizationWithData(string message) : base(message) { }
        public ExceptionDataAdminSaveDeleteOrganizationWithData(string message, System.Exception inner) : base(message, inner) { }
    }

    public class ExceptionDataAdminSaveDeleteRolesWithData : ExceptionDataAdminSaveData
    {
        public ExceptionDataAdminSaveDeleteRolesWithData() : base() { }
        public ExceptionDataAdminSaveDeleteRolesWithData(string message) : base(message) { }
        public ExceptionDataAdminSaveDeleteRolesWithData(string message, System.Exception inner) : base(message, inner) { }
    }

    public class ExceptionDataAdminSaveDeleteStatusesWithData : ExceptionDataAdminSaveData
    {
        public ExceptionDataAdminSaveDeleteStatusesWithData() : base() { }
        public ExceptionDataAdminSaveDeleteStatusesWithData(string message) : base(message) { }
        public ExceptionDataAdminSaveDeleteStatusesWithData(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// This is the last save type. Like every other class here, its constructors only forward their
    /// arguments.
    /// </summary>
    public class ExceptionDataAdminSaveNoUsersRemaining : ExceptionDataAdminSaveData
    {
        public ExceptionDataAdminSaveNoUsersRemaining() : base() { }
        public ExceptionDataAdminSaveNoUsersRemaining(string message) : base(message) { }
        public ExceptionDataAdminSaveNoUsersRemaining(string message, System.Exception inner) : base(message, inner) { }
    }
    #endregion
}
