using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using DralaLix;
using ZalraNor;
using TopContractsBLBase;
using BelneVio.Diagnostics;

namespace ZalraNor
{
    public class ActionExtensionMessage
    {
        public Guid ActionExtensionID { get; set; }
        public string ActionExtensionName { get; set; }
        public List<ActionExtensionMessagePart> ActionExtensionMessageParts { get; set; }
    }

    public class ActionExtensionMessagePart
    {
        public ActionExtensionMessagePart(ActionParts ActionPart, string Message)
        {
            this.Message = Message;
            this.ActionPart = ActionPart;
        }

        public ActionParts ActionPart { get; set; }
        public string Message { get; set; }
    }

    public class ActionMultiCultureMessages
    {
        private ActionMultiCultureMessages() { }

        /// <summary>
        /// Every supported culture is pre-seeded with null so later indexer writes always hit an
        /// existing key. A duplicate culture name makes Add throw here.
        /// </summary>
        public ActionMultiCultureMessages(ContractExtensionBase extension, ActionParts ActionPart)
        {
            ErrorMessagesByLanguages = new Dictionary<string, string>();
            CompletionMessagesByLanguages = new Dictionary<string, string>();
            MessagesCultureNames = new List<string>();

            ActionExtensionID = extension.ExtensionID;
            ActionExtensionName = extension.ExtensionName;
            this.ActionPart = ActionPart;
            MessagesDefaultCultureName = extension.DefaultCultureName;

            foreach (var cultureName in extension.SupportedCultureNames)
            {
                MessagesCultureNames.Add(cultureName);
                ErrorMessagesByLanguages.Add(cultureName,null);
                CompletionMessagesByLanguages.Add(cultureName,null);
            }
        }

        public Guid ActionExtensionID { get; private set; }
        public string ActionExtensionName { get; private set; }
        public ActionParts ActionPart { get; private set; }
        public Dictionary<string, string> ErrorMessagesByLanguages { get; internal set; }
        public Dictionary<string, string> CompletionMessagesByLanguages { get; internal set; }
        public List<string> MessagesCultureNames { get; internal set; }
        public string MessagesDefaultCultureName { get; internal set; }
    }

    public class ActionExtensionsManager
    {
        private List<ActionParts> implementedActionParts;
        private List<Type> contractExtensions;
        private List<ActionMultiCultureMessages> actionExtensionsMessages;


        public ReadOnlyCollection<ActionParts> ImplementedActionParts
        {
            get
            {
                return implementedActionParts.AsReadOnly();
            }
        }

        public ReadOnlyCollection<ActionMultiCultureMessages> ActionExtensionsMessages
        {
            get
            {
                return actionExtensionsMessages.AsReadOnly();
            }
        }

        /// <summary>
        /// Returns null when no extension produced a message, not an empty dictionary. The result
        /// is keyed by ExtensionID as a string, and parts from several actions of one extension are
        /// merged into one entry.
        /// </summary>
        public Dictionary<string, ActionExtensionMessage> GetErrorMessages(string cultureIdentifier = null)
        {
            Dictionary<string, ActionExtensionMessage> list = null;

            if (actionExtensionsMessages == null)
                return null;

            foreach (var ms in actionExtensionsMessages)
            {
                // A null culture means each record uses its own extension's default culture, so
                // different extensions may answer in different languages.
                var culture = cultureIdentifier == null ? ms.MessagesDefaultCultureName : cultureIdentifier;

                string errorMessage = null;
                if (ms.ErrorMessagesByLanguages != null)
                {

                    try
                    {
                        // An unknown culture raises KeyNotFoundException and falls back to the
                        // default culture. If the default is not a supported culture either, that
                        // second lookup throws out of this method.
                        errorMessage = ms.ErrorMessagesByLanguages[culture];
                    }
                    catch
                    {
                        errorMessage = ms.ErrorMessagesByLanguages[ms.MessagesDefaultCultureName];
                    }
                }

                // Extensions that returned null for the chosen culture are left out entirely.
                if (errorMessage != null)
                {
                    if (list == null)
                        list = new Dictionary<string, ActionExtensionMessage>();

                    var msgToAdd = new ActionExtensionMessagePart(ms.ActionPart, errorMessage);

                    if (list.ContainsKey(ms.ActionExtensionID.ToString()))
                    {
                        list[ms.ActionExtensionID.ToString()].ActionExtensionMessageParts.Add(msgToAdd);
                        continue;
                    }

                    ActionExtensionMessage aeMessage = new ActionExtensionMessage();
                    aeMessage.ActionExtensionID = ms.ActionExtensionID;
                    aeMessage.ActionExtensionName = ms.ActionExtensionName;

                    aeMessage.ActionExtensionMessageParts = new List<ActionExtensionMessagePart>();
                    aeMessage.ActionExtensionMessageParts.Add(msgToAdd);

                    list.Add(ms.ActionExtensionID.ToString(), aeMessage);
                }
            }
            return list;
        }

        /// <summary>
        /// Same rules as GetErrorMessages: null when nothing was found, merge by ExtensionID,
        /// fallback to the default culture.
        /// </summary>
        public Dictionary<string, ActionExtensionMessage> GetCompletionMessages(string cultureIdentifier = null)
        {
            Dictionary<string, ActionExtensionMessage> list = null;

            if (actionExtensionsMessages == null)
                return null;

            foreach (var ms in actionExtensionsMessages)
            {
                var culture = cultureIdentifier == null ? ms.MessagesDefaultCultureName : cultureIdentifier;

                string completionMessage = null;
                if (ms.CompletionMessagesByLanguages != null)
                {

                    try
                    {
                        // Unknown culture falls back to the default culture; a missing default
                        // throws to the caller.
                        completionMessage = ms.CompletionMessagesByLanguages[culture];
                    }
                    catch
                    {
                        completionMessage = ms.CompletionMessagesByLanguages[ms.MessagesDefaultCultureName];
                    }
                }

                if (completionMessage != null)
                {
                    if (list == null)
                        list = new Dictionary<string, ActionExtensionMessage>();

                    var msgToAdd = new ActionExtensionMessagePart(ms.ActionPart, completionMessage);

                    if (list.ContainsKey(ms.ActionExtensionID.ToString()))
                    {
                        list[ms.ActionExtensionID.ToString()].ActionExtensionMessageParts.Add(msgToAdd);
                        continue;
                    }

                    ActionExtensionMessage aeMessage = new ActionExtensionMessage();
                    aeMessage.ActionExtensionID = ms.ActionExtensionID;
                    aeMessage.ActionExtensionName = ms.ActionExtensionName;

                    aeMessage.ActionExtensionMessageParts = new List<ActionExtensionMessagePart>();
                    aeMessage.ActionExtensionMessageParts.Add(msgToAdd);

                    list.Add(ms.ActionExtensionID.ToString(), aeMessage);
                }
            }
            return list;
        }

        public ActionExtensionsManager()
        {
            contractExtensions = new List<Type>();
            implementedActionParts = new List<ActionParts>();
            actionExtensionsMessages = new List<ActionMultiCultureMessages>();

            string actionExtensionPath = null;
            // Without a private bin path (for example a console or service host), DLLs are read
            // straight from the base directory and no "ActionExtensions" subfolder is used.
            if (AppDomain.CurrentDomain.RelativeSearchPath == null)
            {
                actionExtensionPath = AppDomain.CurrentDomain.BaseDirectory;
            }
            else
            {
                actionExtensionPath = Path.Combine(AppDomain.CurrentDomain.RelativeSearchPath, "ActionExtensions");
            }

            Logger.WriteGeneralVerbose("ActionExtensionsManager - CTOR", "Looking for files to load by AE-Manager in path {0}", new object[] { actionExtensionPath });

            if (Directory.Exists(actionExtensionPath))
            {
                // Files are collected from the folder and at most two levels of subfolders below
                // it; deeper folders are ignored.
                List<string> dllFilesPath = findUnknownDlls(Directory.GetFiles(actionExtensionPath, "*.dll").ToList());

                var directories = Directory.GetDirectories(actionExtensionPath);
                foreach (var dir in directories)
                {
                    dllFilesPath.AddRange(findUnknownDlls(Directory.GetFiles(dir, "*.dll").ToList()));

                    var subDirs = Directory.GetDirectories(dir);

                    foreach (var subDir in subDirs)
                        dllFilesPath.AddRange(findUnknownDlls(Directory.GetFiles(subDir, "*.dll").ToList()));
                }

                if (dllFilesPath.Count > 0)
                {
                    // The ordinal full-path sort fixes the assembly load order and therefore the
                    // cross-assembly execution order, for example "A\x.dll" before "B\a.dll".
                    dllFilesPath.Sort();
                    Logger.WriteGeneralVerbose("ActionExtensionsManager - CTOR", "Loaded the following files: {0}", new object[] { String.Join(",", dllFilesPath.Select<string, string>(pth => pth.Split(Path.DirectorySeparatorChar).Last())) });
                }
                else
                {
                    Logger.WriteGeneralVerbose("ActionExtensionsManager - CTOR", "No DLLs to load", new object[] { });
                }

                foreach (var dllFilePath in dllFilesPath)
                {
                    try
                    {
                        // Duplicate ExtensionIDs are detected only within one assembly, because
                        // this dictionary is rebuilt per file; the same ID in two files registers
                        // twice.
                        var extensionRegisterationDictionary = new Dictionary<string, int>();

                        // LoadFile loads each path on its own, so identical assemblies at two
                        // paths load as separate copies with distinct types.
                        var asm = Assembly.LoadFile(dllFilePath);
                        var FileName = asm.GetName().Name;
                        // Candidate types are concrete or abstract classes deriving from
                        // ContractExtensionBase; a type named like this manager is excluded by
                        // name. If GetTypes throws, the whole file is logged and skipped.
                        var classesList = asm.GetTypes().Where(type => type.Name != typeof(ActionExtensionsManager).Name && type.IsClass && type.IsSubclassOf(typeof(ContractExtensionBase))).ToArray();

                        var tempContractExtensionList = new List<ContractExtensionBase>();

                        for (var k = 0; k < classesList.Length; ++k)
                        {
                            var contractExtensionClassType = classesList[k];

                            try
                            {
                                var instanceContractExtensionObject = (ContractExtensionBase)Activator.CreateInstance(contractExtensionClassType);

                                try
                                {
                                    extensionRegisterationDictionary.Add(instanceContractExtensionObject.ExtensionID.ToString(), instanceContractExtensionObject.ExecutionOrder);

                                    Logger.WriteGeneralInformation("ActionExtensionsManager - CTOR", "Action Extension loaded and registered; File={0}, ExtensionID={1}, ExecutionOrder={2}", 
                                        new object[] { FileName, instanceContractExtensionObject.ExtensionID.ToString(), instanceContractExtensionObject.ExecutionOrder });

                                }
                                catch
                                {
                                    // The duplicate is thrown to the catch below, so it is logged
                                    // and the second instance is never added to the run list.
                                    throw new Exception(string.Format("Extension ID {0} already loaded, the attempt to load it again failed", instanceContractExtensionObject.ExtensionID.ToString()));
                                }

                                tempContractExtensionList.Add(instanceContractExtensionObject);
                                foreach (ActionParts val in Enum.GetValues(typeof(ActionParts)))
                                {
                                    // Once any extension implements a part, later classes are not
                                    // checked for it, so the list holds each part at most once.
                                    if (!implementedActionParts.Contains(val))
                                    {
                                        try
                                        {
                                            // An action part counts as implemented only if the
                                            // class itself declares a public method with the enum
                                            // member's exact name. If no such method exists
                                            // (GetMethod returns null) or the name is overloaded
                                            // (AmbiguousMatchException), the empty catch skips
                                            // that part.
                                            if (contractExtensionClassType.GetMethod(val.ToString()).DeclaringType == contractExtensionClassType)
                                            {
                                                implementedActionParts.Add(val);
                                                Logger.WriteGeneralInformation("ActionExtensionsManager - CTOR", "Action Extension {0} added this implementation: {1}", new object[] { FileName, val });
                                            }
                                        }
                                        catch (Exception) { }
                                    }
                                }
                            }
                            catch (Exception error)
                            {
                                Logger.WriteExceptionError("ActionExtensionsManager - CTOR", error, "An error occurred while registering the following Action Extension: {0}", new object[] { FileName });
                            }
                        }

                        if (tempContractExtensionList.Count > 0)
                        {
                            // Sorting by ExecutionOrder happens per assembly only. The overall run
                            // order is file path order first, then ExecutionOrder within each
                            // file. List.Sort is not stable, so equal orders inside one file run
                            // in no fixed sequence.
                            tempContractExtensionList.Sort(delegate (ContractExtensionBase c1, ContractExtensionBase c2)
                            {
                                return c1.ExecutionOrder.CompareTo(c2.ExecutionOrder);
                            });

                            foreach (var instanceContractExtensionObject in tempContractExtensionList)
                            {

                                // Only the Type is kept; each hook call creates a fresh instance,
                                // so extensions share no state between calls or actions.
                                contractExtensions.Add(instanceContractExtensionObject.GetType());
                            }

                            Logger.WriteGeneralInformation("ActionExtensionsManager - CTOR", "Registered {0} Action Extensions", new object[] { tempContractExtensionList.Count });
                        }
                    }
                    catch (Exception error)
                    {
                        // A failure for one file is logged and the loop moves on to the next file.
                        Logger.WriteExceptionError("ActionExtensionsManager - CTOR", error, "An error occured in the process of registering Action Extensions.", new object[0]);
                    }
                }
            }
            else
            {
                Logger.WriteGeneralVerbose("ActionExtensionsManager - CTOR", "The path {0} does not exist - no Action Extensions are loaded", new object[] { actionExtensionPath });
            }
        }

        private void prepareMessages(ContractExtensionBase extension, ActionParts ActionPart)
        {
            // Must run before the hook so takeMessages finds a record to fill.
            actionExtensionsMessages.Add(new ActionMultiCultureMessages(extension, ActionPart));
        }

        /// <summary>
        /// A record is added on every hook call and the list is never cleared, but FirstOrDefault
        /// always picks the earliest record for this extension and part. Repeated calls therefore
        /// overwrite that first record, and later ones stay null.
        /// </summary>
        private void takeMessages(ContractExtensionBase extension, ActionParts actionPart)
        {
            foreach (var enuCultureName in extension.SupportedCultureNames)
            {
                var ms = actionExtensionsMessages.FirstOrDefault(ms2 => ms2.ActionExtensionID == extension.ExtensionID && ms2.ActionPart == actionPart);
                if (ms != null)
                {
                    // Messages are read after the hook runs, so they reflect what the extension
                    // set during the call.
                    ms.CompletionMessagesByLanguages[enuCultureName] = extension.GetCompletionMessage(enuCultureName);
                    ms.ErrorMessagesByLanguages[enuCultureName] = extension.GetErrorMessage(enuCultureName);
                }
            }
        }

        /// <summary>
        /// Extensions run in registered order. The first one returning false stops the loop and
        /// returns false; later extensions are not called and get no message records. The ref
        /// values changed by one extension are passed on to the next.
        /// </summary>
        public bool BeforeCreateContract(Guid ProcessID, Guid? ParentProcessID, ref ExecutionInfo exInfo, ref string ContractName, ref long ContractTypeID, ref long ContractStatusID)
        {
            if (actionExtensionsMessages == null)
                actionExtensionsMessages = new List<ActionMultiCultureMessages>();

            foreach (var extensionType in this.contractExtensions)
            {
                var extension = (ContractExtensionBase)Activator.CreateInstance(extensionType);

                prepareMessages(extension, ActionParts.BeforeCreateContract);

                var result = extension.BeforeCreateContract(ProcessID, ParentProcessID, exInfo, ref ContractName, ref ContractTypeID, ref ContractStatusID);

                takeMessages(extension, ActionParts.BeforeCreateContract);

                // Messages are taken before the stop check, so a refusing extension's error text
                // is still available.
                if (!result)
                    return result;
            }

            return true;
        }

        /// <summary>
        /// Every extension runs with no way to stop. An exception from any hook propagates and
        /// skips the rest.
        /// </summary>
        public void AfterCreateContract(Guid processID, Guid? ParentProcessID, ExecutionInfo exInfo, string ContractName, long ContractTypeID, long ContractStatusID, long ContractIDCreated)
        {
            if (actionExtensionsMessages == null)
                actionExtensionsMessages = new List<ActionMultiCultureMessages>();

            foreach (var contractExtension in this.contractExtensions)
            {
                ContractExtensionBase extension = (ContractExtensionBase)Activator.CreateInstance(contractExtension);

                prepareMessages(extension, ActionParts.AfterCreateContract);

                extension.AfterCreateContract(processID, ParentProcessID, exInfo, ContractName, ContractTypeID, ContractStatusID, ContractIDCreated);

                takeMessages(extension, ActionParts.AfterCreateContract);
            }
        }

        public void AfterCreateContractWithContract(Guid processID, InfoPipe InfoPipe, Contract ContractCreated)
        {
            if (actionExtensionsMessages == null)
                actionExtensionsMessages = new List<ActionMultiCultureMessages>();

            foreach (var contractExtension in this.contractExtensions)
            {
                ContractExtensionBase extension = (ContractExtensionBase)Activator.CreateInstance(contractExtension);

                prepareMessages(extension, ActionParts.AfterCreateContractWithContract);

                extension.AfterCreateContractInterim(processID, InfoPipe, ContractCreated);

                takeMessages(extension, ActionParts.AfterCreateContractWithContract);
            }
        }

        /// <summary>
        /// The first false stops the loop, and later extensions do not run.
        /// </summary>
        public bool BeforeDeleteContract(Guid processID, Guid? ParentProcessID, ExecutionInfo exInfo, Contract ContractToDelete)
        {
            if (actionExtensionsMessages == null)
                actionExtensionsMessages = new List<ActionMultiCultureMessages>();

            foreach (var extensionType in this.contractExtensions)
            {
                var extension = (ContractExtensionBase)Activator.CreateInstance(extensionType);
                prepareMessages(extension, ActionParts.BeforeDeleteContract);
                var result = extension.BeforeDeleteContract(processID, ParentProcessID, exInfo, ContractToDelete);
                takeMessages(extension, ActionParts.BeforeDeleteContract);
                if (!result)
                    return result;
            }

            return true;
        }

        /// <summary>
        /// ContractToModify is passed by ref, so an extension may replace it and the next one sees
        /// the replacement.
        /// </summary>
        public bool BeforeModifyContract(Guid processID, Guid? ParentProcessID, ExecutionInfo exInfo, ref Contract ContractToModify)
        {
            if (actionExtensionsMessages == null)
                actionExtensionsMessages = new List<ActionMultiCultureMessages>();

            foreach (var extensionType in this.contractExtensions)
            {
                var extension = (ContractExtensionBase)Activator.CreateInstance(extensionType);

                prepareMessages(extension, ActionParts.BeforeModifyContract);

                var result = extension.BeforeModifyContract(processID, ParentProcessID, exInfo, ref ContractToModify);

                takeMessages(extension, ActionParts.BeforeModifyContract);

                if (!result)
                    return result;
            }

            return true;
        }

        public void AfterDeleteContract(Guid processID, Guid? ParentProcessID, ExecutionInfo exInfo, Contract ContractToDelete)
        {
            if (actionExtensionsMessages == null)
                actionExtensionsMessages = new List<ActionMultiCultureMessages>();

            foreach (var contractExtension in this.contractExtensions)
            {
                var extension = (ContractExtensionBase)Activator.CreateInstance(contractExtension);

                prepareMessages(extension, ActionParts.AfterDeleteContract);

                extension.AfterDeleteContract(processID, ParentProcessID, exInfo, ContractToDelete);

                takeMessages(extension, ActionParts.AfterDeleteContract);

            }
        }

        public void AfterModifyContract(Guid processID, Guid? ParentProcessID, ExecutionInfo exInfo, Contract ContractToModify)
        {
            if (actionExtensionsMessages == null)
                actionExtensionsMessages = new List<ActionMultiCultureMessages>();

            foreach (var contractExtension in this.contractExtensions)
            {
                var extension = (ContractExtensionBase)Activator.CreateInstance(contractExtension);

                prepareMessages(extension, ActionParts.AfterModifyContract);

                extension.AfterModifyContract(processID, ParentProcessID, exInfo, ContractToModify);

                takeMessages(extension, ActionParts.AfterModifyContract);
            }
        }

        /// <summary>
        /// Matching is a case-insensitive substring test on the whole path, so any path containing
        /// one of these names (a folder name too) is excluded, and "x.entityframework.dll" is
        /// dropped as well.
        /// </summary>
        private static List<string> findUnknownDlls(List<string> originalList)
        {
            var resultsList = new List<string>();

            foreach (var item in originalList)
                if (!item.ToLower().Contains("cyvitoservicecommon.dll") &&
                     !item.ToLower().Contains("awssdk.dll") &&
                     !item.ToLower().Contains("calcengine.dll") &&
                     !item.ToLower().Contains("closedxml.dll") &&
                     !item.ToLower().Contains("jalbeliobackend.utility.dll") &&
                     !item.ToLower().Contains("common.logging.dll") &&
                     !item.ToLower().Contains("entityframework.dll") &&
                     !item.ToLower().Contains("entityframework.extended.dll") &&
                     !item.ToLower().Contains("kellermansoftware.compare-net-objects.dll") &&
                     !item.ToLower().Contains("microsoft.practices.enterpriselibrary.common.dll") &&
                     !item.ToLower().Contains("microsoft.practices.enterpriselibrary.logging.dll") &&
                     !item.ToLower().Contains("microsoft.practices.servicelocation.dll") &&
                     !item.ToLower().Contains("microsoft.practices.unity.configuration.dll") &&
                     !item.ToLower().Contains("microsoft.practices.unity.dll") &&
                     !item.ToLower().Contains("microsoft.practices.unity.interception.configuration.dll") &&
                     !item.ToLower().Contains("microsoft.practices.unity.interception.dll") &&
                     !item.ToLower().Contains("newtonsoft.json.dll") &&
                     !item.ToLower().Contains("openxmlmanager.dll") &&
                     !item.ToLower().Contains("quartz.dll") &&
                     !item.ToLower().Contains("cyvito.emailcollectorentities.dll") &&
                     !item.ToLower().Contains("cyvito.licence.dll") &&
                     !item.ToLower().Contains("dralalix.dll") &&
                     !item.ToLower().Contains("zalranor.dll") &&
                     !item.ToLower().Contains("alberio.dll") &&
                     !item.ToLower().Contains("cyvitoblbase.dll") &&
                     !item.ToLower().Contains("belnevio.dll") &&
                     !item.ToLower().Contains("obrevia.dll") &&
                     !item.ToLower().Contains("alvenia.dll") &&
                     !item.ToLower().Contains("cylefen.dll") &&
                     !item.ToLower().Contains("landatra.dll") &&
                     !item.ToLower().Contains("valribex.dll") &&
                     !item.ToLower().Contains("cyvitoservicecommon.dll") &&
                     !item.ToLower().Contains("cyvitoserviceengine.dll") &&
                     !item.ToLower().Contains("cyvitostorage.dll") &&
                     !item.ToLower().Contains("yaxlib.dll"))
                    resultsList.Add(item);

            return resultsList;
        }
    }
}
