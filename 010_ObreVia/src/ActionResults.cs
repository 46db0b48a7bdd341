/*
 * Gathers the error and completion messages that action extensions report through an
 * ActionExtensionsManager and turns them into display text, an AggregateException or an ErrorDTO.
 * Both message sets are dictionaries keyed by the extension ID as a string, and each entry holds
 * that extension's name and its list of message parts. The constructors or takeMessagesFromManager
 * fill the dictionaries, and the text, exception and DTO methods only read them. The subclass adds
 * a numeric result ID and a one-object error summary built from the same error text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalraNor;
using ValriBex;
using BelneVio;

namespace ObreVia
{
    [Serializable]
    public class ActionResults
    {
        /// <summary>
        /// Keyed by the extension ID string, so repeated merges append parts to one entry per
        /// extension rather than adding duplicates; stays null when only the name constructor has
        /// run.
        /// </summary>
        public Dictionary<string, ActionExtensionMessage> ErrorMessages { get; private set; }
        public Dictionary<string, ActionExtensionMessage> CompletionMessages { get; private set; }

        /// <summary>
        /// Builds one line per message part, in the form "name message - text @ (time info)". The
        /// counter i runs across all extensions but is printed only for extensions with more than
        /// one part: one part from A and two from B give an unnumbered A line, then "02. " and "03.
        /// " for B. Returns an empty string when the dictionary is null or empty.
        /// </summary>
        public string ErrorMessagesText()
        {
            string fullList = "";

            if (ErrorMessages == null)
                return fullList;
            if (ErrorMessages.Count == 0)
                return fullList;

            int i = 1;
            // Resources come from the current UI culture, falling back to parent cultures,
            // whatever culture was passed to the manager.
            System.Resources.ResourceSet rs = RscErrorMessages.ResourceManager.GetResourceSet(System.Threading.Thread.
                                                                                                CurrentThread.CurrentUICulture, true, true);
            string messageTimeInformation ;
            
            foreach (KeyValuePair<string, ActionExtensionMessage> aeMessage in ErrorMessages)
            { 
                if(aeMessage.Value != null)
                {
                    foreach (ActionExtensionMessagePart part in aeMessage.Value.ActionExtensionMessageParts)
                    {
                        // The resource key is "ExtensionAction" plus the part's ActionPart; a
                        // missing key yields null, which concatenates as empty, leaving "()".
                        messageTimeInformation = rs.GetString("ExtensionAction" + part.ActionPart);

                        fullList += (aeMessage.Value.ActionExtensionMessageParts.Count > 1 ? i.ToString("00") + ". " : "") +
                                    string.Format(RscErrorMessages.TheExtensionReturnedMessage, aeMessage.Value.ActionExtensionName) +
                                    " - "
                                    + part.Message
                                    + " @ ("+ messageTimeInformation +")"
                                    + Environment.NewLine;
                        i++;
                    }
                }
            }


            return fullList;

        }
        /// <summary>
        /// Same layout and numbering rules as ErrorMessagesText, applied to CompletionMessages and
        /// using the same error-message resources for the header and time text.
        /// </summary>
        public string CompletionMessagesText()
        {
            string fullList = "";

            if (CompletionMessages == null)
                return fullList;
            if (CompletionMessages.Count == 0)
                return fullList;


            int i = 1;
            System.Resources.ResourceSet rs = RscErrorMessages.ResourceManager.GetResourceSet(System.Threading.Thread.
                                                                                                CurrentThread.CurrentUICulture, true, true);
            string messageTimeInformation;
            
            foreach (KeyValuePair<string, ActionExtensionMessage> aeMessage in CompletionMessages)
            {
                if (aeMessage.Value != null)
                {
                    foreach (ActionExtensionMessagePart part in aeMessage.Value.ActionExtensionMessageParts)
                    {

                        messageTimeInformation = rs.GetString("ExtensionAction" + part.ActionPart);

                        fullList += (aeMessage.Value.ActionExtensionMessageParts.Count > 1 ? i.ToString("00") + ". " : "") +
                                    string.Format(RscErrorMessages.TheExtensionReturnedMessage, aeMessage.Value.ActionExtensionName) +
                                    " - "
                                    + part.Message
                                    + " @ (" + messageTimeInformation + ")"
                                    + Environment.NewLine;
                        i++;
                    }
                }
            }


            return fullList;
        }

        public string ActionName { get; private set; }

        /// <summary>
        /// False both when the dictionary was never created and when it holds no entries.
        /// </summary>
        public bool HasErrors
        {
            get
            {
                if (ErrorMessages == null)
                    return false;
                if (ErrorMessages.Count == 0)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Returns null when HasErrors is false, otherwise one inner Exception per message part
        /// across all extensions, wrapped with a message that names ActionName.
        /// </summary>
        public AggregateException GetExceptionFromErrors()
        {
            List<Exception> exceptionQueue = new List<Exception>();
            if (HasErrors)
            {
                foreach (KeyValuePair<string, ActionExtensionMessage> kpa in ErrorMessages)
                {
                    foreach (ActionExtensionMessagePart part in kpa.Value.ActionExtensionMessageParts)
                    {
                        exceptionQueue.Add(new Exception(RscErrorMessages.RejectionError + ": " +
                                                            String.Format(RscErrorMessages.TheExtensionReturnedMessage, kpa.Value.ActionExtensionName) +
                                                        " - " +
                                                        part.Message));
                    }
                }

                AggregateException ex = new AggregateException(String.Format(RscErrorMessages.ActionRejectedByActionExtension, ActionName), exceptionQueue);
                               
                return ex;
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Leaves both dictionaries null, which HasErrors and the text methods treat as no
        /// messages.
        /// </summary>
        private ActionResults() { }

        /// <summary>
        /// Only sets the name; the message dictionaries stay null until takeMessagesFromManager is
        /// called.
        /// </summary>
        public ActionResults(string ActionName)
        {
            this.ActionName = ActionName;            
        }

        public ActionResults(string ActionName, ActionExtensionsManager aeManager, string cultureIdentifier = null)
        {
            this.ActionName = ActionName;
            // Passes false, so this instance starts with fresh, empty dictionaries before the
            // manager's messages are copied in.
            takeMessagesFromManager(false, aeManager, cultureIdentifier);
        }

        /// <summary>
        /// With KeepExistingMessages false both dictionaries are replaced; with true, parts are
        /// appended to existing entries whose key matches the incoming extension ID. Error messages
        /// are merged first, then completion messages, by the same steps.
        /// </summary>
        internal void takeMessagesFromManager(bool KeepExistingMessages, ActionExtensionsManager aeManager, string cultureIdentifier = null)
        {
            if(!KeepExistingMessages)
            {
                ErrorMessages = new Dictionary<string, ActionExtensionMessage>();
                CompletionMessages = new Dictionary<string, ActionExtensionMessage>();
            }

            // Covers the keep-existing path on an instance whose dictionaries were never created.
            if (ErrorMessages == null)
                ErrorMessages = new Dictionary<string, ActionExtensionMessage>();
            if(CompletionMessages == null)
                CompletionMessages = new Dictionary<string, ActionExtensionMessage>();

            Dictionary<string, ActionExtensionMessage> tempErrorMessagesFromActionExtensions = null;

            tempErrorMessagesFromActionExtensions = aeManager.GetErrorMessages(cultureIdentifier);
            if (tempErrorMessagesFromActionExtensions != null)
            {
                foreach (KeyValuePair<string, ActionExtensionMessage> tempAEMessage in tempErrorMessagesFromActionExtensions)
                {
                    ActionExtensionMessage ETM;
                    // The lookup key comes from the message value's ActionExtensionID, not from
                    // the source dictionary key.
                    if (ErrorMessages.Any(em => em.Key == tempAEMessage.Value.ActionExtensionID.ToString()))
                        ETM = ErrorMessages.First(em => em.Key == tempAEMessage.Value.ActionExtensionID.ToString()).Value;
                    else
                    {
                        ETM = new ActionExtensionMessage();
                        ErrorMessages.Add(tempAEMessage.Value.ActionExtensionID.ToString(), ETM);
                    }
                        

                    // The source key must be a GUID string; Guid.Parse throws FormatException
                    // otherwise, after a new entry may already have been added.
                    ETM.ActionExtensionID = Guid.Parse(tempAEMessage.Key);
                    ETM.ActionExtensionName = tempAEMessage.Value.ActionExtensionName;
                    if (ETM.ActionExtensionMessageParts == null)
                        ETM.ActionExtensionMessageParts = new List<ActionExtensionMessagePart>();
                    // ToList copies the incoming parts so later changes to the manager's list do
                    // not alter this result.
                    ETM.ActionExtensionMessageParts.AddRange(tempAEMessage.Value.ActionExtensionMessageParts.ToList());
                }
            }

            tempErrorMessagesFromActionExtensions = aeManager.GetCompletionMessages(cultureIdentifier);
            if (tempErrorMessagesFromActionExtensions != null)
            {
                foreach (KeyValuePair<string, ActionExtensionMessage> tempAEMessage in tempErrorMessagesFromActionExtensions)
                {
                    ActionExtensionMessage ETM;
                    if (CompletionMessages.Any(em => em.Key == tempAEMessage.Value.ActionExtensionID.ToString()))
                        ETM = CompletionMessages.First(em => em.Key == tempAEMessage.Value.ActionExtensionID.ToString()).Value;
                    else
                    {
                        ETM = new ActionExtensionMessage();
                        CompletionMessages.Add(tempAEMessage.Value.ActionExtensionID.ToString(), ETM);
                    }


                    // As for errors, the completion source key must parse as a GUID.
                    ETM.ActionExtensionID = Guid.Parse(tempAEMessage.Key);
                    ETM.ActionExtensionName = tempAEMessage.Value.ActionExtensionName;
                    if (ETM.ActionExtensionMessageParts == null)
                        ETM.ActionExtensionMessageParts = new List<ActionExtensionMessagePart>();

                    ETM.ActionExtensionMessageParts.AddRange(tempAEMessage.Value.ActionExtensionMessageParts.ToList());
                }
            }
        }
    }

    [Serializable]
    public class ActionResultsWithID : ActionResults
    {
        /// <summary>
        /// Public field; -1 when the constructor is given no ID.
        /// </summary>
        public long ResultID;

        public ActionResultsWithID(string ActionName)
            : base(ActionName)
        {
            ResultID = -1;
        }

        public ActionResultsWithID(string ActionName, long ResultID)
            : base(ActionName)
        {
            this.ResultID = ResultID;
        }

        public ActionResultsWithID(string ActionName, long ResultID, ActionExtensionsManager aeManager, string cultureIdentifier = null)
            : base(ActionName, aeManager, cultureIdentifier)
        {
            this.ResultID = ResultID;
        }

        /// <summary>
        /// Returns null when there are no errors; otherwise packs the joined extension names, an
        /// error-type label, the full ErrorMessagesText and ActionName, plus cause and advice
        /// titles, into one ErrorDTO.
        /// </summary>
        public ErrorDTO GetSummarizedErrorDTO()
        {
            if (HasErrors == false)
            {
                return null;
            }
            else
            {
                System.Resources.ResourceSet rs = RscErrorMessages.ResourceManager.GetResourceSet(System.Threading.Thread.CurrentThread.CurrentUICulture, true, true);

                // These three labels are read from the current UI culture's resource set, like the
                // message text itself.
                string ExtensionCauseTitle = rs.GetString("ExtensionCauseTitle");
                string ExtensionAdviceTitle = rs.GetString("ExtensionAdviceTitle");
                string ExtensionErrorType = rs.GetString("ErrTypeExtensions");
                
                ErrorDTO errorRender = new ErrorDTO(getCommaSeparatedExtensionNames(), ExtensionErrorType, 
                                                    ErrorMessagesText(), ActionName, ExtensionCauseTitle, ExtensionAdviceTitle);
                return errorRender;
            }

        }

        /// <summary>
        /// Joins extension names with a bare comma, so extensions A and B give "A,B"; empty when
        /// there are no error entries.
        /// </summary>
        private string getCommaSeparatedExtensionNames()
        {
            if (ErrorMessages == null)
                return "";
            if (ErrorMessages.Count() == 0)
                return "";

            List<string> names = ErrorMessages.Select(em => em.Value.ActionExtensionName).ToList();

            return String.Join(",", names);
        }
    }
}
