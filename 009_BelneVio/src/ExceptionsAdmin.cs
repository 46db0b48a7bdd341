/*
 * Defines the exception hierarchy for admin import failures, all rooted in ExceptionDataAdmin. Two
 * types sit directly under that base, ExceptionDataAdminImportUnknown and
 * ExceptionDataAdminImportData. The remaining sixteen derive from ExceptionDataAdminImportData, so
 * one catch of that type handles every specific import-data case and lets
 * ExceptionDataAdminImportUnknown fall through. Each type only forwards a parameterless, a message
 * and a message-plus-inner constructor to its base and adds no state. In a catch chain the
 * specific types must come before ExceptionDataAdminImportData, and that before
 * ExceptionDataAdmin, or the C# compiler rejects the later, unreachable clause.
 */
namespace BelneVio
{
    #region Admin: Import

    /// <summary>
    /// Intermediate base for the specific import-data exceptions below; it can be thrown directly,
    /// but code that catches it also receives all sixteen subtypes.
    /// </summary>
    public class ExceptionDataAdminImportData : ExceptionDataAdmin
    {
        /// <summary>
        /// No constructor takes only an inner exception, so wrapping a caught exception requires a
        /// message as well.
        /// </summary>
        public ExceptionDataAdminImportData() : base() { }
        public ExceptionDataAdminImportData(string message) : base(message) { }
        public ExceptionDataAdminImportData(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Sibling of ExceptionDataAdminImportData rather than its child, so handlers that catch only
    /// ExceptionDataAdminImportData do not see it; catch ExceptionDataAdmin to cover both.
    /// </summary>
    public class ExceptionDataAdminImportUnknown : ExceptionDataAdmin
    {
        public ExceptionDataAdminImportUnknown() : base() { }
        public ExceptionDataAdminImportUnknown(string message) : base(message) { }
        public ExceptionDataAdminImportUnknown(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// This catalog type and the next two have no common parent other than
    /// ExceptionDataAdminImportData, so no single type catches only the catalog cases.
    /// </summary>
    public class ExceptionDataAdminImportCatalogNotExist : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportCatalogNotExist() : base() { }
        public ExceptionDataAdminImportCatalogNotExist(string message) : base(message) { }
        public ExceptionDataAdminImportCatalogNotExist(string message, System.Exception inner) : base(message, inner) { }
    }

    public class ExceptionDataAdminImportCatalogImportedWithoutExtID : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportCatalogImportedWithoutExtID() : base() { }
        public ExceptionDataAdminImportCatalogImportedWithoutExtID(string message) : base(message) { }
        public ExceptionDataAdminImportCatalogImportedWithoutExtID(string message, System.Exception inner) : base(message, inner) { }
    }

    public class ExceptionDataAdminImportCatalogWithExtIDExist : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportCatalogWithExtIDExist() : base() { }
        public ExceptionDataAdminImportCatalogWithExtIDExist(string message) : base(message) { }
        public ExceptionDataAdminImportCatalogWithExtIDExist(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Both currency-record types derive directly from ExceptionDataAdminImportData, like the
    /// others below; telling them apart requires catching each type by name.
    /// </summary>
    public class ExceptionDataAdminImportRecordCurrencyWithoutExtID : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportRecordCurrencyWithoutExtID() : base() { }
        public ExceptionDataAdminImportRecordCurrencyWithoutExtID(string message) : base(message) { }
        public ExceptionDataAdminImportRecordCurrencyWithoutExtID(string message, System.Exception inner) : base(message, inner) { }
    }

    public class ExceptionDataAdminImportRecordCurrencyNotExist : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportRecordCurrencyNotExist() : base() { }
        public ExceptionDataAdminImportRecordCurrencyNotExist(string message) : base(message) { }
        public ExceptionDataAdminImportRecordCurrencyNotExist(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Takes no value or field argument, so any detail about the rejected value has to travel in
    /// the message string or the inner exception.
    /// </summary>
    public class ExceptionDataAdminImportListFieldBadValue : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportListFieldBadValue() : base() { }
        public ExceptionDataAdminImportListFieldBadValue(string message) : base(message) { }
        public ExceptionDataAdminImportListFieldBadValue(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// The three WithExtIDExist types for field groups, fields and list items are separate classes
    /// with no shared parent below ExceptionDataAdminImportData.
    /// </summary>
    public class ExceptionDataAdminImportFieldGroupWithExtIDExist : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportFieldGroupWithExtIDExist() : base() { }
        public ExceptionDataAdminImportFieldGroupWithExtIDExist(string message) : base(message) { }
        public ExceptionDataAdminImportFieldGroupWithExtIDExist(string message, System.Exception inner) : base(message, inner) { }
    }

    public class ExceptionDataAdminImportFieldWithExtIDExist : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportFieldWithExtIDExist() : base() { }
        public ExceptionDataAdminImportFieldWithExtIDExist(string message) : base(message) { }
        public ExceptionDataAdminImportFieldWithExtIDExist(string message, System.Exception inner) : base(message, inner) { }
    }

    public class ExceptionDataAdminImportFieldListItemWithExtIDExist : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportFieldListItemWithExtIDExist() : base() { }
        public ExceptionDataAdminImportFieldListItemWithExtIDExist(string message) : base(message) { }
        public ExceptionDataAdminImportFieldListItemWithExtIDExist(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// The WithoutExtID and WithoutIntID types for field groups, fields and list items are all
    /// distinct. A handler that treats both cases alike must catch each one or fall back to
    /// ExceptionDataAdminImportData.
    /// </summary>
    public class ExceptionDataAdminImportFieldGroupWithoutExtID : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportFieldGroupWithoutExtID() : base() { }
        public ExceptionDataAdminImportFieldGroupWithoutExtID(string message) : base(message) { }
        public ExceptionDataAdminImportFieldGroupWithoutExtID(string message, System.Exception inner) : base(message, inner) { }
    }

    public class ExceptionDataAdminImportFieldGroupWithoutIntID : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportFieldGroupWithoutIntID() : base() { }
        public ExceptionDataAdminImportFieldGroupWithoutIntID(string message) : base(message) { }
        public ExceptionDataAdminImportFieldGroupWithoutIntID(string message, System.Exception inner) : base(message, inner) { }
    }

    public class ExceptionDataAdminImportFieldWithoutExtID : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportFieldWithoutExtID() : base() { }
        public ExceptionDataAdminImportFieldWithoutExtID(string message) : base(message) { }
        public ExceptionDataAdminImportFieldWithoutExtID(string message, System.Exception inner) : base(message, inner) { }
    }

    public class ExceptionDataAdminImportFieldWithoutIntID : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportFieldWithoutIntID() : base() { }
        public ExceptionDataAdminImportFieldWithoutIntID(string message) : base(message) { }
        public ExceptionDataAdminImportFieldWithoutIntID(string message, System.Exception inner) : base(message, inner) { }
    }

    public class ExceptionDataAdminImportFieldListItemWithoutExtID : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportFieldListItemWithoutExtID() : base() { }
        public ExceptionDataAdminImportFieldListItemWithoutExtID(string message) : base(message) { }
        public ExceptionDataAdminImportFieldListItemWithoutExtID(string message, System.Exception inner) : base(message, inner) { }
    }

    public class ExceptionDataAdminImportFieldListItemWithoutIntID : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportFieldListItemWithoutIntID() : base() { }
        public ExceptionDataAdminImportFieldListItemWithoutIntID(string message) : base(message) { }
        public ExceptionDataAdminImportFieldListItemWithoutIntID(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Like the others in this region it adds no members. A new import case is added the same way:
    /// derive from ExceptionDataAdminImportData and forward the three constructors.
    /// </summary>
    public class ExceptionDataAdminImportMappedContractTypeWithoutExtID : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportMappedContractTypeWithoutExtID() : base() { }
        public ExceptionDataAdminImportMappedContractTypeWithoutExtID(string message) : base(message) { }
        public ExceptionDataAdminImportMappedContractTypeWithoutExtID(string message, System.Exception inner) : base(message, inner) { }
    }
    #endregion
}
