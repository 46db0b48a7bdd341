namespace ObreVia.Diagnostics
{
    using BelneVio.Instrumentation;

    public enum LogCategory
    {
        [StringValueAttribute("General")]
        General = 0,

        /// <summary>
        /// The stored string is "ErrorMessage", not the member name "Exception".
        /// </summary>
        [StringValueAttribute("ErrorMessage")]
        Exception = 1,

        [StringValueAttribute("Mail")]
        Mail = 2,
    }

}

namespace ObreVia
{
    public enum CommonEntityTables
    {
        /// <summary>
        /// Щифърник на обектите
        /// </summary>
        Entities = 0,

        /// <summary>
        /// Полета на обекта
        /// </summary>
        EntityFields = 1,

        /// <summary>
        /// Запис на обект
        /// </summary>
        EntityRecords = 2,
    }

    /// <summary>
    /// The values are explicit and not contiguous, so an int cast to this enum must use exactly
    /// these numbers.
    /// </summary>
    public enum CommonTables
    {
        /// <summary>
        /// Видове договори
        /// </summary>
        ContractTypes = 2,

        /// <summary>
        /// Видове събития
        /// </summary>
        EventTypes = 4,

        /// <summary>
        /// Статуси
        /// </summary>
        Statuses = 7,
    }

    /// <summary>
    /// ErrorNameFromEnum turns these names into message text, so renaming a member changes the text
    /// callers see; for example, IntIdMixNotSupported reads "Int Id Mix Not Supported".
    /// </summary>
    public enum ErrorCodes
    {
        /// <summary>
        /// No member is 0, so default(ErrorCodes) has no name and ErrorNameFromEnum returns "0" for
        /// it.
        /// </summary>
        Unknown = 1,
        /// <summary>
        /// Authentication failed
        /// </summary>
        AuthenticationFailed = 100,
        /// <summary>
        /// Няма данни които да бъдат записани.
        /// Няма да позволим да се записва без данни
        /// Заявения обект не е позволявал запис в конкретният случай
        /// </summary>
        NoDataToWrite = 300,
        IntIdMixNotSupported = 301,
        RecordNewAndDeleted = 302,
        UpdatedRecordMustHaveIntIdOrExtId = 303,
        RecordKeyFieldTypeMustHaveFieldIDs = 304,
        RecordCompareFieldTypeMustHaveFieldIDs = 305,


        IncorrectTableName = 500,
    }
}
