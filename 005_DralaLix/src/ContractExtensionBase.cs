using System;
using System.Collections.Generic;
using System.Linq;
using AlveNia;
using AlbeRio;
using TopContractsBLBase;
using System.Xml.Serialization;
using BelneVio;


namespace DralaLix
{
    /// <summary>
    /// Base class of the extension classes that is designed to detect the events which a contract goes through and capture and execute contract actions through these events.
    /// </summary>
    public abstract class ContractExtensionBase
    {
        /// <summary>
        /// Identification key of the contract extension. This value need not be unique since the name of the extension is not used anywhere within the application
        /// </summary>
        public Guid ExtensionID { get; private set; }

        /// <summary>
        /// Execution order of the extension. This value needs to be unique since it is used to identify the contract actions of the extension within a action group
        /// </summary>
        public int ExecutionOrder { get; private set; }

        /// <summary>
        /// List of culture names that the extension supports
        /// </summary>
        public List<string> SupportedCultureNames { get; private set; }

        /// <summary>
        /// Name of the default culture
        /// </summary>
        public string DefaultCultureName { get; private set; }

        /// <summary>
        /// Name of the extension
        /// </summary>
        public string ExtensionName { get; private set; }

        // Default constructor is kept private to make sure it is not accessed externally and from any child classes.
        private ContractExtensionBase() { }

        /// <summary>
        /// Default constructor. Used by extension classes when inheriting from this class
        /// </summary>
        /// <param name="ExtensionID">Identification key of the extension class.</param>
        /// <param name="ExtensionName">Name of the extension</param>
        /// <param name="ExecutionOrder">Execution order of the extension within relevant actions</param>
        /// /// <param name="DefaultCultureName">Name of the default supported culture</param>
        /// <param name="SupportedCultures">List of culture names that the extension supports</param>
        protected ContractExtensionBase(Guid ExtensionID, string ExtensionName,
            int? ExecutionOrder = null, string DefaultCultureName = null,
            List<string> SupportedCultures = null)
        {
            // The name is stored before any validation, so it is already set when a later check
            // throws.
            this.ExtensionName = ExtensionName;

            // A null order becomes 0; any supplied value, including negatives, is kept as given.
            if (ExecutionOrder == null)
            {
                this.ExecutionOrder = 0; // By default, the extension has the lowest priority
            }
            else
            {
                this.ExecutionOrder = (int)ExecutionOrder;
            }

            // An empty ID is rejected before the culture lists and message dictionaries exist.
            // Because the constructor throws, the flag set here is never seen by a usable
            // instance.
            if (ExtensionID == Guid.Empty)
            {
                InitializationErrorDetected = true;
                throw new TypeInitializationException(this.GetType().FullName,
                    new Exception("ExtensionID cannot be empty"));
            }

            // With no supported list, the extension supports exactly one culture: the given
            // default, or else the UI culture of the thread running the constructor.
            if (SupportedCultures == null)
            {
                if (DefaultCultureName == null)
                {
                    this.DefaultCultureName = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
                }
                else
                {
                    this.DefaultCultureName = DefaultCultureName;
                }
                SupportedCultureNames = new List<string>() { this.DefaultCultureName };
            }
            else
            {
                // With a list but no default, the first entry becomes the default. An empty list
                // makes First() throw InvalidOperationException here.
                if (DefaultCultureName == null)
                {
                    this.DefaultCultureName = SupportedCultures.First();
                }
                else
                {
                    // The default culture passed as a parameter is expected to be found among the list of supported cultures
                    if (!SupportedCultures.Any(sc => sc == DefaultCultureName))
                    {
                        // The default must match an entry by exact, case-sensitive string
                        // comparison, so "en-us" does not match "en-US".
                        InitializationErrorDetected = true;
                        throw new TypeInitializationException(this.GetType().FullName,
                            new Exception("Supported culture list does not contain the default culture"));
                    }
                    this.DefaultCultureName = DefaultCultureName;
                }
                // The caller's list is kept by reference, so later changes to it by the caller
                // alter SupportedCultureNames too.
                SupportedCultureNames = SupportedCultures;
            }

            // Every supported culture gets a null slot in both dictionaries, so the Get and Set
            // methods work for them without first adding a key. A duplicate culture name in the
            // list makes Add throw ArgumentException here.
            errorMessagesByLanguages = new Dictionary<string, string>();
            completionMessagesByLanguages = new Dictionary<string, string>();
            foreach (var cName in SupportedCultureNames)
            {
                errorMessagesByLanguages.Add(cName, null);
                completionMessagesByLanguages.Add(cName, null);
            }

            // The statements that take the longest to run are above this line. Thus, if an exception occurs above this line, it is easier to track
            this.ExtensionID = ExtensionID;
        }

        /// <summary>
        /// Set only just before a constructor throw; initState checks it before every hook runs.
        /// </summary>
        private bool InitializationErrorDetected;
        private Dictionary<string, string> errorMessagesByLanguages;
        private Dictionary<string, string> completionMessagesByLanguages;

        /// <summary>
        /// Only resets existing slots; no keys are added or removed. The null guards cover calls
        /// made before the constructor has filled both fields.
        /// </summary>
        private void clearErrorMessages()
        {
            if (SupportedCultureNames != null && errorMessagesByLanguages != null)
            {
                foreach (var cName in SupportedCultureNames)
                {
                    try
                    {
                        errorMessagesByLanguages[cName] = null;
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Gets the error messages that can be reported by the extension in regards to a last run action on a contract.
        /// </summary>
        /// <param name="CultureName">Name of the culture for which the message will be retrieved. If not specified, the default culture will be used.</param>
        /// <returns>Error message in relation to an extension action</returns>
        public string GetErrorMessage(string CultureName = null)
        {
            // A culture outside SupportedCultureNames throws KeyNotFoundException instead of
            // returning null.
            if (CultureName == null) return errorMessagesByLanguages[DefaultCultureName];
            else return errorMessagesByLanguages[CultureName];
        }

        /// <summary>
        /// Sets an error message for an extension action
        /// </summary>
        /// <param name="ErrorMessage">Error message which will be set</param>
        /// <param name="CultureName">Name of the culture to set the message for. If not specified, the message will be set only for the default message.</param>
        public void SetErrorMessage(string ErrorMessage, string CultureName = null)
        {
            // Uses the indexer, so an unsupported culture name adds a new key instead of throwing.
            // That key is never cleared by clearErrorMessages, which walks only
            // SupportedCultureNames.
            if (CultureName == null) errorMessagesByLanguages[DefaultCultureName] = ErrorMessage;
            else errorMessagesByLanguages[CultureName] = ErrorMessage;
        }

        /// <summary>
        /// Sets an error message for all languages
        /// </summary>
        /// <param name="ErrorMessage">Error message which will be set</param>
        public void SetErrorMessageForAllLanguages(string ErrorMessage)
        {
            // Overwrites the message for every supported culture, including any already set for a
            // single culture.
            foreach (var cName in SupportedCultureNames)
            {
                errorMessagesByLanguages[cName] = ErrorMessage;
            }
        }

        /// <summary>
        /// Mirrors clearErrorMessages for the completion dictionary.
        /// </summary>
        private void clearCompletionMesaages()
        {
            if (SupportedCultureNames != null && completionMessagesByLanguages != null)
            {
                foreach (var cName in SupportedCultureNames)
                {
                    try
                    {
                        completionMessagesByLanguages[cName] = null;
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Gets the completion messages that can be reported by the extension in regards to a last run action on a contract.
        /// </summary>
        /// <param name="CultureName">Name of the culture for which the message will be retrieved. If not specified, the default culture will be used.</param>
        /// <returns>Completion message in relation to an extension action</returns>
        public string GetCompletionMessage(string CultureName = null)
        {
            // A culture outside SupportedCultureNames throws KeyNotFoundException.
            if (CultureName == null) return completionMessagesByLanguages[DefaultCultureName];
            else return completionMessagesByLanguages[CultureName];
        }

        /// <summary>
        /// Sets a completion message for an extension action
        /// </summary>
        /// <param name="CompletionMessage">Completion message which will be set</param>
        /// <param name="CultureName">Name of the culture to set the message for. If not specified, the message will be set only for the default culture.</param>
        public void SetCompletionMessage(string CompletionMessage, string CultureName = null)
        {
            // As with SetErrorMessage, an unsupported culture name adds a key that the clear step
            // never resets.
            if (CultureName == null) completionMessagesByLanguages[DefaultCultureName] = CompletionMessage;
            else completionMessagesByLanguages[CultureName] = CompletionMessage;
        }

        /// <summary>
        /// Sets a completion message for all languages
        /// </summary>
        /// <param name="CompletionMessage">Completion message which will be set</param>
        public void SetCompletionMessageForAllLanguages(string CompletionMessage)
        {
            foreach (var cName in SupportedCultureNames)
            {
                completionMessagesByLanguages[cName] = CompletionMessage;
            }
        }

        private void setTypeInitializationError()
        {
            // Clears first so that no message from an earlier call survives in any language.
            clearErrorMessages();
            SetErrorMessageForAllLanguages("Extension cannot be used because its initialization process failed");
        }

        /// <summary>
        /// Runs at the start of every hook. It returns false and sets the initialization error for
        /// all languages if setup failed; otherwise it wipes both message sets, so messages only
        /// ever describe the latest call.
        /// </summary>
        private bool initState()
        {
            if (InitializationErrorDetected)
            {
                setTypeInitializationError();
                return false;
            }
            clearErrorMessages();
            clearCompletionMesaages();
            return true;
        }

        /// <summary>
        /// Method called before a contract is created
        /// </summary>
        /// <param name="processID">Process ID assigned by the calling NavigatorContractAction to identify the related actions in relation to a contract process</param>
        /// <param name="ParentProcessID">Process ID assigned by the calling NavigatorContractAction to identify the ongoing actions under the process in which the action having the current processID value is run.</param>
        /// <param name="exInfo">Execution millieu information that provides some context about the state of the system</param>
        /// <param name="ContractName">Name of the contract to be created</param>
        /// <param name="ContractTypeID">Identification of the type of the contract to be created</param>
        /// <param name="ContractStatusID">Identification of the status that the contract to be created will have based on the user selection in the user interface.</param>
        /// <returns>Bool to indicate success or failure of the last extension action</returns>
        public virtual bool BeforeCreateContract(Guid processID, Guid? ParentProcessID, ExecutionInfo exInfo, ref string ContractName, ref long ContractTypeID, ref long ContractStatusID)
        {
            // Overrides should call the base first and return false when it does. A false result
            // reports failure of the step to the caller.
            return initState();
        }

        /// <summary>
        /// Method called after a contract is created and stored successfully, but its creation is not completely finished.
        /// This mehtod is called before the creation is completed as it is designed for actions that are expected to modify the contract that
        /// has been created already in order not to require an additional contract modification action.
        /// Since the contract modification actions can be assigned to a separate action group and do not need to be run right after the one that
        /// created the contract or including this one, this method is executed to facilitate the contract actions that need to modify the created contract
        /// in order for it to require these contract actions to be executed under the same process for the sake of integrity.
        /// One significant point is that since the contract creation action is not fully, it is not accepted to make API calls that would provide an expected output
        /// for another contract action.
        /// </summary>
        /// <param name="processID">Process ID assigned by the calling NavigatorContractAction to identify the related actions in relation to a contract process</param>
        /// <param name="InfoPipe">Information passing structure that passes some variables to other actions under the same process</param>
        /// <param name="ContractCreated">The contract record as captured in the database after it is stored and before any additional actions are executed for it</param>
        public virtual void AfterCreateContractInterim(Guid processID, InfoPipe InfoPipe, Contract ContractCreated)
        {
            // The return value of initState is ignored because this hook cannot veto the step.
            // Messages are still reset.
            initState();
        }

        /// <summary>
        /// Method called after a contract is created and stored successfully
        /// </summary>
        /// <param name="processID">Process ID assigned by the calling NavigatorContractAction to identify the related actions in relation to a contract process</param>
        /// <param name="ParentProcessID">Process ID assigned by the calling NavigatorContractAction to identify the ongoing actions under the process in which the action having the current processID value is run.</param>
        /// <param name="exInfo">Execution millieu information that provides some context about the state of the system</param>
        /// <param name="ContractName">Creation name of the contract</param>
        /// <param name="ContractTypeID">Identification of the type of the contract created</param>
        /// <param name="ContractStatusID">Identification of the status that the contract was created in based on the user selection in the user interface.</param>
        /// <param name="ContractIDCreated">Identification of the newly created contract</param>
        public virtual void AfterCreateContract(Guid processID, Guid? ParentProcessID, ExecutionInfo exInfo, string ContractName, long ContractTypeID, long ContractStatusID, long ContractIDCreated)
        {
            // Messages are reset, but the result cannot stop a creation that has already been
            // stored.
            initState();
        }

        /// <summary>
        /// Method called before a contract is modified
        /// </summary>
        /// <param name="processID">Process ID assigned by the calling NavigatorContractAction to identify the related actions in relation to a contract process</param>
        /// <param name="ParentProcessID">Process ID assigned by the calling NavigatorContractAction to identify the ongoing actions under the process in which the action having the current processID value is run.</param>
        /// <param name="exInfo">Execution millieu information that provides some context about the state of the system</param>
        /// <param name="ContractToModify">The contract record as currently captured in the database and meant to be modified.</param>
        /// <returns>Bool to indicate success or failure of the last extension action</returns>
        public virtual bool BeforeModifyContract(Guid processID, Guid? ParentProcessID, ExecutionInfo exInfo, ref Contract ContractToModify)
        {
            // A false result reports failure of the modification. Because the contract is passed
            // by ref, overrides can replace it.
            return initState();
        }

        /// <summary>
        /// Method called after a contract is modified and stored successfully
        /// </summary>
        /// <param name="processID">Process ID assigned by the calling NavigatorContractAction to identify the related actions in relation to a contract process</param>
        /// <param name="ParentProcessID">Process ID assigned by the calling NavigatorContractAction to identify the ongoing actions under the process in which the action having the current processID value is run.</param>
        /// <param name="exInfo">Execution millieu information that provides some context about the state of the system</param>
        /// <param name="ContractModified">The contract record as completely recaptured from the database after it is modified and stored</param>
        public virtual void AfterModifyContract(Guid processID, Guid? ParentProcessID, ExecutionInfo exInfo, Contract ContractModified)
        {
            // Only resets the messages; the result is not reported.
            initState();
        }

        /// <summary>
        /// Method called before a contract is deleted.
        /// Depending on the method of the API called after this method, the contract might be deleted permanently and
        /// it might not be possible to access it again
        /// </summary>
        /// <param name="processID">Process ID assigned by the calling NavigatorContractAction to identify the related actions in relation to a contract process</param>
        /// <param name="ParentProcessID">Process ID assigned by the calling NavigatorContractAction to identify the ongoing actions under the process in which the action having the current processID value is run.</param>
        /// <param name="exInfo">Execution millieu information that provides some context about the state of the system</param>
        /// <param name="ContractToDelete">The contract record that will be deleted</param>
        /// <returns>Bool to indicate success or failure of the last extension action</returns>
        public virtual bool BeforeDeleteContract(Guid processID, Guid? ParentProcessID, ExecutionInfo exInfo, Contract ContractToDelete)
        {
            // A false result reports failure of the deletion step.
            return initState();
        }

        /// <summary>
        /// Method called after a contract is deleted successfully.
        /// Depending on the method of the API called that led to this method, the contract might not only be deleted logically (Soft delete) or
        /// move the record permanently to a secondary repository (soft delete/archive).
        /// Make sure that its Deleted Flag is used in condition checking statements or its attributes are parsed for complete representation
        /// </summary>
        /// <param name="processID">Process ID assigned by the calling NavigatorContractAction to identify the related actions in relation to a contract process</param>
        /// <param name="ParentProcessID">Process ID assigned by the calling NavigatorContractAction to identify the ongoing actions under the process in which the action having the current processID value is run.</param>
        /// <param name="exInfo">Execution millieu information that provides some context about the state of the system</param>
        /// <param name="ContractDeleted">The contract record captured before the contract is deleted</param>
        public virtual void AfterDeleteContract(Guid processID, Guid? ParentProcessID, ExecutionInfo exInfo, Contract ContractDeleted)
        {
            // Only resets the messages; the result is not reported.
            initState();
        }
    }
}
