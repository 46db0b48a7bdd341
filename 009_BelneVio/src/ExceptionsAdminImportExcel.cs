/*
 * Declares the errors of the Excel table import, each an ExceptionDataAdminImportData that adds
 * only the three usual constructors, so catching that base catches every one of them.
 * ExceptionExtended derives their display texts from the class name: Data, Admin and Import select
 * the shared ErrTypeData, ErrModuleAdmin and ErrActionImport strings, and the remainder is the
 * cause. ErrCause and ErrAdvice try the cause alone, then prefixed by Import, AdminImport and
 * DataAdminImport, taking the first string found. Renaming a class therefore changes which
 * resource strings it shows.
 */
namespace BelneVio
{
    #region Admin: Import errors the Excel table import (ObreVia) raises

    /// <summary>
    /// Cause part AlertDateNotDefined: ErrCause tries ErrCauseAlertDateNotDefined, then
    /// ErrCauseImportAlertDateNotDefined, ErrCauseAdminImportAlertDateNotDefined and
    /// ErrCauseDataAdminImportAlertDateNotDefined.
    /// </summary>
    public class ExceptionDataAdminImportAlertDateNotDefined : ExceptionDataAdminImportData
    {
        /// <summary>
        /// Without a message, the framework's default Exception message fills the cause string's
        /// {0}, or is shown alone where no cause string exists.
        /// </summary>
        public ExceptionDataAdminImportAlertDateNotDefined() : base() { }
        /// <summary>
        /// The message fills {0} of the cause string; a cause string with malformed braces is shown
        /// unformatted.
        /// </summary>
        public ExceptionDataAdminImportAlertDateNotDefined(string message) : base(message) { }
        /// <summary>
        /// ErrorDTO shows this message followed by "; " and the inner exception's message.
        /// </summary>
        public ExceptionDataAdminImportAlertDateNotDefined(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part AlertEventNameNotDefinedInExcel; when none of its four ErrAdvice keys exists,
    /// ErrAdvice is empty.
    /// </summary>
    public class ExceptionDataAdminImportAlertEventNameNotDefinedInExcel : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportAlertEventNameNotDefinedInExcel() : base() { }
        public ExceptionDataAdminImportAlertEventNameNotDefinedInExcel(string message) : base(message) { }
        public ExceptionDataAdminImportAlertEventNameNotDefinedInExcel(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// ErrType, ErrModule and ErrAction resolve through ErrTypeData, ErrModuleAdmin and
    /// ErrActionImport, falling back to Data, Admin and Import where those strings are missing.
    /// </summary>
    public class ExceptionDataAdminImportAlertRecipientsNotDefinedInExcel : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportAlertRecipientsNotDefinedInExcel() : base() { }
        public ExceptionDataAdminImportAlertRecipientsNotDefinedInExcel(string message) : base(message) { }
        public ExceptionDataAdminImportAlertRecipientsNotDefinedInExcel(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part AlertSectionColumnsMissing; where no ErrCause string exists under its keys,
    /// ErrCause returns the message itself.
    /// </summary>
    public class ExceptionDataAdminImportAlertSectionColumnsMissing : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportAlertSectionColumnsMissing() : base() { }
        public ExceptionDataAdminImportAlertSectionColumnsMissing(string message) : base(message) { }
        public ExceptionDataAdminImportAlertSectionColumnsMissing(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part AlertTitleMissing; lookups use the current thread's UI culture, so the language
    /// follows the thread reading the text.
    /// </summary>
    public class ExceptionDataAdminImportAlertTitleMissing : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportAlertTitleMissing() : base() { }
        public ExceptionDataAdminImportAlertTitleMissing(string message) : base(message) { }
        public ExceptionDataAdminImportAlertTitleMissing(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part AlertUserNotRegistered; if the ValriBex assembly cannot be loaded, every lookup
    /// yields null and the bare name parts are shown.
    /// </summary>
    public class ExceptionDataAdminImportAlertUserNotRegistered : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportAlertUserNotRegistered() : base() { }
        public ExceptionDataAdminImportAlertUserNotRegistered(string message) : base(message) { }
        public ExceptionDataAdminImportAlertUserNotRegistered(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part CatalogListNotFound; ErrCauseCatalogListNotFound, if present, wins over
    /// ErrCauseImportCatalogListNotFound and the longer keys.
    /// </summary>
    public class ExceptionDataAdminImportCatalogListNotFound : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportCatalogListNotFound() : base() { }
        public ExceptionDataAdminImportCatalogListNotFound(string message) : base(message) { }
        public ExceptionDataAdminImportCatalogListNotFound(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part CatalogListValueNotFound; lookups match whole resource names, so it never picks
    /// up CatalogListNotFound's strings.
    /// </summary>
    public class ExceptionDataAdminImportCatalogListValueNotFound : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportCatalogListValueNotFound() : base() { }
        public ExceptionDataAdminImportCatalogListValueNotFound(string message) : base(message) { }
        public ExceptionDataAdminImportCatalogListValueNotFound(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part CatalogNotFound; advice comes from the first existing ErrAdviceCatalogNotFound,
    /// ErrAdviceImportCatalogNotFound, ErrAdviceAdminImportCatalogNotFound or
    /// ErrAdviceDataAdminImportCatalogNotFound.
    /// </summary>
    public class ExceptionDataAdminImportCatalogNotFound : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportCatalogNotFound() : base() { }
        public ExceptionDataAdminImportCatalogNotFound(string message) : base(message) { }
        public ExceptionDataAdminImportCatalogNotFound(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part CatalogRecordNotFound; the name is split again on every property read, nothing is
    /// cached per instance.
    /// </summary>
    public class ExceptionDataAdminImportCatalogRecordNotFound : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportCatalogRecordNotFound() : base() { }
        public ExceptionDataAdminImportCatalogRecordNotFound(string message) : base(message) { }
        public ExceptionDataAdminImportCatalogRecordNotFound(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part ContractTypeMultipleMatches; action matching tries Export, Files and Identify
    /// before Import, and since none starts the remainder, Import is taken.
    /// </summary>
    public class ExceptionDataAdminImportContractTypeMultipleMatches : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportContractTypeMultipleMatches() : base() { }
        public ExceptionDataAdminImportContractTypeMultipleMatches(string message) : base(message) { }
        public ExceptionDataAdminImportContractTypeMultipleMatches(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part ContractTypeNameNoMatch; a message passed in is what the cause string's {0}
    /// shows.
    /// </summary>
    public class ExceptionDataAdminImportContractTypeNameNoMatch : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportContractTypeNameNoMatch() : base() { }
        public ExceptionDataAdminImportContractTypeNameNoMatch(string message) : base(message) { }
        public ExceptionDataAdminImportContractTypeNameNoMatch(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part ContractWithoutName; the three ContractWithout classes share type, module and
    /// action texts and differ only in cause and advice.
    /// </summary>
    public class ExceptionDataAdminImportContractWithoutName : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportContractWithoutName() : base() { }
        public ExceptionDataAdminImportContractWithoutName(string message) : base(message) { }
        public ExceptionDataAdminImportContractWithoutName(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part ContractWithoutStatus; catching ExceptionDataAdminImportData or any of its bases
    /// also catches this.
    /// </summary>
    public class ExceptionDataAdminImportContractWithoutStatus : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportContractWithoutStatus() : base() { }
        public ExceptionDataAdminImportContractWithoutStatus(string message) : base(message) { }
        public ExceptionDataAdminImportContractWithoutStatus(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part ContractWithoutType, resolved under ErrCauseContractWithoutType first.
    /// </summary>
    public class ExceptionDataAdminImportContractWithoutType : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportContractWithoutType() : base() { }
        public ExceptionDataAdminImportContractWithoutType(string message) : base(message) { }
        public ExceptionDataAdminImportContractWithoutType(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part DocFileNotFound; the inner exception, when given, is kept as InnerException for
    /// ErrorDTO to append.
    /// </summary>
    public class ExceptionDataAdminImportDocFileNotFound : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportDocFileNotFound() : base() { }
        public ExceptionDataAdminImportDocFileNotFound(string message) : base(message) { }
        public ExceptionDataAdminImportDocFileNotFound(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part EventNoDate; its four candidate keys are deduplicated and empty ones skipped
    /// before any lookup.
    /// </summary>
    public class ExceptionDataAdminImportEventNoDate : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportEventNoDate() : base() { }
        public ExceptionDataAdminImportEventNoDate(string message) : base(message) { }
        public ExceptionDataAdminImportEventNoDate(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part EventTypeColumnMissing, tried before ImportEventTypeColumnMissing.
    /// </summary>
    public class ExceptionDataAdminImportEventTypeColumnMissing : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportEventTypeColumnMissing() : base() { }
        public ExceptionDataAdminImportEventTypeColumnMissing(string message) : base(message) { }
        public ExceptionDataAdminImportEventTypeColumnMissing(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part EventTypeMultipleMatches; a more specific key always takes precedence over a
    /// prefixed one.
    /// </summary>
    public class ExceptionDataAdminImportEventTypeMultipleMatches : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportEventTypeMultipleMatches() : base() { }
        public ExceptionDataAdminImportEventTypeMultipleMatches(string message) : base(message) { }
        public ExceptionDataAdminImportEventTypeMultipleMatches(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part EventTypeNameNoMatch, independent of ContractTypeNameNoMatch's strings.
    /// </summary>
    public class ExceptionDataAdminImportEventTypeNameNoMatch : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportEventTypeNameNoMatch() : base() { }
        public ExceptionDataAdminImportEventTypeNameNoMatch(string message) : base(message) { }
        public ExceptionDataAdminImportEventTypeNameNoMatch(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part FieldNotFoundInGroup.
    /// </summary>
    public class ExceptionDataAdminImportFieldNotFoundInGroup : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportFieldNotFoundInGroup() : base() { }
        public ExceptionDataAdminImportFieldNotFoundInGroup(string message) : base(message) { }
        public ExceptionDataAdminImportFieldNotFoundInGroup(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part InvalidBoolInFieldCell; with no cause string, ErrCause shows the message
    /// unchanged.
    /// </summary>
    public class ExceptionDataAdminImportInvalidBoolInFieldCell : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportInvalidBoolInFieldCell() : base() { }
        public ExceptionDataAdminImportInvalidBoolInFieldCell(string message) : base(message) { }
        public ExceptionDataAdminImportInvalidBoolInFieldCell(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part InvalidDateInFieldCell.
    /// </summary>
    public class ExceptionDataAdminImportInvalidDateInFieldCell : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportInvalidDateInFieldCell() : base() { }
        public ExceptionDataAdminImportInvalidDateInFieldCell(string message) : base(message) { }
        public ExceptionDataAdminImportInvalidDateInFieldCell(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part InvalidNumberInFieldCell; the three InvalidInFieldCell classes each need their
    /// own cause string.
    /// </summary>
    public class ExceptionDataAdminImportInvalidNumberInFieldCell : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportInvalidNumberInFieldCell() : base() { }
        public ExceptionDataAdminImportInvalidNumberInFieldCell(string message) : base(message) { }
        public ExceptionDataAdminImportInvalidNumberInFieldCell(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part LinkedDocNotFound.
    /// </summary>
    public class ExceptionDataAdminImportLinkedDocNotFound : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportLinkedDocNotFound() : base() { }
        public ExceptionDataAdminImportLinkedDocNotFound(string message) : base(message) { }
        public ExceptionDataAdminImportLinkedDocNotFound(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part LinkedDocWithDocs; its keys share no prefix with LinkedDocNotFound beyond the
    /// fixed parts.
    /// </summary>
    public class ExceptionDataAdminImportLinkedDocWithDocs : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportLinkedDocWithDocs() : base() { }
        public ExceptionDataAdminImportLinkedDocWithDocs(string message) : base(message) { }
        public ExceptionDataAdminImportLinkedDocWithDocs(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part LinkedEventNotFound.
    /// </summary>
    public class ExceptionDataAdminImportLinkedEventNotFound : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportLinkedEventNotFound() : base() { }
        public ExceptionDataAdminImportLinkedEventNotFound(string message) : base(message) { }
        public ExceptionDataAdminImportLinkedEventNotFound(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part LinkedEventWithNoEvents.
    /// </summary>
    public class ExceptionDataAdminImportLinkedEventWithNoEvents : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportLinkedEventWithNoEvents() : base() { }
        public ExceptionDataAdminImportLinkedEventWithNoEvents(string message) : base(message) { }
        public ExceptionDataAdminImportLinkedEventWithNoEvents(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part MessageTypeNameNoMatch.
    /// </summary>
    public class ExceptionDataAdminImportMessageTypeNameNoMatch : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportMessageTypeNameNoMatch() : base() { }
        public ExceptionDataAdminImportMessageTypeNameNoMatch(string message) : base(message) { }
        public ExceptionDataAdminImportMessageTypeNameNoMatch(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part RoleNotFound; distinct from UserRoleNotExist, whose cause text is looked up
    /// separately.
    /// </summary>
    public class ExceptionDataAdminImportRoleNotFound : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportRoleNotFound() : base() { }
        public ExceptionDataAdminImportRoleNotFound(string message) : base(message) { }
        public ExceptionDataAdminImportRoleNotFound(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part StartCellMissing; ErrAdvice falls back to an empty string, never null.
    /// </summary>
    public class ExceptionDataAdminImportStartCellMissing : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportStartCellMissing() : base() { }
        public ExceptionDataAdminImportStartCellMissing(string message) : base(message) { }
        public ExceptionDataAdminImportStartCellMissing(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part StatusNameNoMatch.
    /// </summary>
    public class ExceptionDataAdminImportStatusNameNoMatch : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportStatusNameNoMatch() : base() { }
        public ExceptionDataAdminImportStatusNameNoMatch(string message) : base(message) { }
        public ExceptionDataAdminImportStatusNameNoMatch(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part UserNotFound; its keys do not overlap AlertUserNotRegistered's.
    /// </summary>
    public class ExceptionDataAdminImportUserNotFound : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportUserNotFound() : base() { }
        public ExceptionDataAdminImportUserNotFound(string message) : base(message) { }
        public ExceptionDataAdminImportUserNotFound(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part UserRoleNotExist.
    /// </summary>
    public class ExceptionDataAdminImportUserRoleNotExist : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportUserRoleNotExist() : base() { }
        public ExceptionDataAdminImportUserRoleNotExist(string message) : base(message) { }
        public ExceptionDataAdminImportUserRoleNotExist(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Cause part UsersSectionColumnsMissing, separate from AlertSectionColumnsMissing's strings.
    /// </summary>
    public class ExceptionDataAdminImportUsersSectionColumnsMissing : ExceptionDataAdminImportData
    {
        public ExceptionDataAdminImportUsersSectionColumnsMissing() : base() { }
        public ExceptionDataAdminImportUsersSectionColumnsMissing(string message) : base(message) { }
        public ExceptionDataAdminImportUsersSectionColumnsMissing(string message, System.Exception inner) : base(message, inner) { }
    }
    #endregion
}
