/*
 * Carries an error's six display texts. They are given one by one, or copied once from an
 * ExceptionExtended, whose properties resolve them through resource lookups.
 */
using System;

namespace BelneVio
{
    /// <summary>
    /// An error as the user sees it: the texts of an ExceptionExtended, or texts given one by one.
    /// </summary>
    [Serializable]
    public class ErrorDTO
    {
        public string ErrorModule { get; set; }
        public string ErrorType { get; set; }
        public string Messages { get; set; }
        public string ErrorAction { get; set; }
        public string ErrorCause { get; set; }
        public string ErrorAdvice { get; set; }

        public ErrorDTO() { }

        public ErrorDTO(string ErrorModule, string ErrorType, string Messages, string ErrorAction, string ErrorCause, string ErrorAdvice)
        {
            this.ErrorModule = ErrorModule;
            this.ErrorType = ErrorType;
            this.Messages = Messages;
            this.ErrorAction = ErrorAction;
            this.ErrorCause = ErrorCause;
            this.ErrorAdvice = ErrorAdvice;
        }

        /// <summary>
        /// The texts are evaluated here, so later culture changes don't alter this object.
        /// </summary>
        public ErrorDTO(ExceptionExtended ex)
        {
            // A null exception leaves all six properties null.
            if (ex == null)
                return;
            ErrorModule = ex.ErrModule;
            ErrorType = ex.ErrType;
            // Only one inner level is joined. For example, messages "Save failed" and "Timeout"
            // give "Save failed; Timeout".
            Messages = ex.InnerException != null ? ex.Message + "; " + ex.InnerException.Message : ex.Message;
            ErrorAction = ex.ErrAction;
            ErrorCause = ex.ErrCause;
            ErrorAdvice = ex.ErrAdvice;
        }
    }
}
