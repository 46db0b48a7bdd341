using ClosedXML.Excel;
using DocumentFormat.OpenXml.Packaging;
using OpenXMLManager;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using AlbeRio.Service;
using TopContractsBLBase;
using BelneVio;
using BelneVio.Configuration.Sections;
using BelneVio.Diagnostics;
using AlveNia;
using AlveNia.Models.ContractFieldGroupModels;
using AlveNia.SystemTables;
using AlveNia.Quarera;
using ValriBex;
using TopContractsStorage;
using Alert = AlveNia.ContractTodo;
using Gallery = AlveNia.ContractGallery;

namespace AlbeRio
{
    /// <summary>
    /// This class contains bussiness logic method for all the operations associated with 
    /// Contract class. This class accepts/returns Entity class to the calling class.
    /// It handles the recommendaion given by the Framework Design 
    /// Guidelines for the Design patterns.
    /// </summary>
    public class ContractManager
    {
        /// <summary>
        /// Holds the item loaded by InitContract or InitCatalogRecord and stays null until one of
        /// them has run; CloneContract reads the base contract's sections from here after calling
        /// InitContract.
        /// </summary>
        public Contract SelectedContract;
        /// <summary>
        /// Written through the out argument of GetContract inside InitContract, so it holds the
        /// role after license adjustment; InitCatalogRecord does not touch it.
        /// </summary>
        public Role Role;

        /// <summary>
        /// Straight pass-through to the data layer; the nullable result goes back to the caller
        /// unchanged.
        /// </summary>
        public static long? GetCategoryOfContract(long contractID)
        {
            return Contracts.GetCategoryOfContract(contractID);
        }

        /// <summary>
        /// Applications are served only when the license includes the ApplicationsTracking module;
        /// otherwise a license-expired exception is thrown before any data is read.
        /// </summary>
        public static ContractApplication GetApplications(long contractID, int ApplicationID, InfoPipe infoPipe)
        {
            if (!infoPipe.AppLicense.IsVaildModule(CyviTo.Licence.enmLicenceModule.ApplicationsTracking))
                throw new ExceptionDataContractReadLicenseExpired();

            return Contract.GetApplications(contractID, ApplicationID);
        }

        /// <summary>
        /// resolve permission for deleting contracts without fields
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        private static bool AllowDeleteContractWithoutFields(ref Role role)
        {
            // All nine flags must be exactly true for the result to be true, so a null flag counts
            // the same as a denied one; a role with every flag true except DeleteDocs set to null
            // returns false.
            if (role.EditProperties == true && role.EditProperties != null
                && role.EditAuth == true && role.EditAuth != null
                && role.EditApps == true && role.EditApps != null
                && role.EditActivities == true && role.EditActivities != null
                && role.DeleteActivities == true && role.DeleteActivities != null
                && role.EditTodos == true && role.EditTodos != null
                && role.DeleteTodos == true && role.DeleteTodos != null
                && role.EditDocs == true && role.EditDocs != null
                && role.DeleteDocs == true && role.DeleteDocs != null)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// remove all Field Groups that the user does not have view permissions
        /// </summary>
        /// <param name="Contract"></param>
        /// <param name="role"></param>
        private static void RemoveUnauthorizedFieldGroups(ref Contract Contract, Role role)
        {
            // A null list and an empty list both leave the contract as it is.
            if (Contract.ContractFieldGroups != null)
            {
                if (Contract.ContractFieldGroups.Count() == 0)
                    return;

                // The loop walks from the end so that removing the current group does not shift
                // the groups still to be visited; with three groups, removing index 2 leaves
                // indexes 0 and 1 where they were.
                for (int i = Contract.ContractFieldGroups.Count() - 1; i >= 0; i--)
                {
                    ContractFieldGroup fg = Contract.ContractFieldGroups[i];

                    // Each group is checked on its own through FieldGroup.AllowRoleToView; role.ID
                    // must hold a value, because reading .Value on an empty nullable throws.
                    if (!FieldGroup.AllowRoleToView((int)fg.EntryId, (int)role.ID.Value))
                    {
                        Contract.ContractFieldGroups.Remove(fg);
                    }
                }
            }
        }

        private static void RemoveUnaeditableFieldGroups(ref Contract Contract, Role role)
        {
        }

        public InfoPipe InfoPipe { get; protected set; }
        /// <summary>
        /// Starts as an empty Permissions from the constructor and is replaced by the permissions
        /// that InitContract computes.
        /// </summary>
        public Permissions UserPermissions { get; protected set; }


        public ContractManager()
        {
            UserPermissions = new Permissions();
        }

        /// <summary>
        /// Runs the full read path with role processing and keeps the contract, the role and the
        /// field permissions on this instance, so that later calls such as CloneContract can read
        /// SelectedContract.
        /// </summary>
        public void InitContract(long contractID, InfoPipe InfoPipe, ContractSectionPaging paging, ContractSections content = ContractSections.All)
        {
            Permissions permissionsFound = null;
            // The out argument writes straight into the Role field, so the field holds the role as
            // it was after license adjustment in InitContractRoles2.
            SelectedContract = GetContract(contractID, InfoPipe, paging, out Role, out permissionsFound, content);
            this.UserPermissions = permissionsFound;
        }
        /// <summary>
        /// Order matters: the external documents are attached before roles are processed, so the
        /// document trimming in InitContractRoles2 also applies to the external file list. The
        /// method throws if InfoPipe is null, the contract does not exist, the user is not listed
        /// in it or the role can neither view nor edit properties.
        /// </summary>
        public static Contract GetContract(long contractID, InfoPipe InfoPipe, ContractSectionPaging paging, out Role roleFound, out Permissions permissionsFound, ContractSections content = ContractSections.All)
        {
            Contract Contract = GetContractAsCatalogRecord(contractID, InfoPipe, paging, content);

            // QUARERA file-system: get external doc URLs, if any.
            ProcessExternalDocs(ref Contract);

            Logger.WriteGeneralVerbose("ContractManager-GetContract", "Processing permissions and roles of item");
            // The contract is passed by ref and its section lists may be replaced or set to null
            // inside; the role and permissions come back through the out arguments.
            InitContractRoles2(InfoPipe, ref Contract, out roleFound, out permissionsFound);

            return Contract;
        }

        /// <summary>
        /// Loads the item with no role or permission processing; only a null InfoPipe and a missing
        /// contract are rejected. Catalog-record code paths use this because such records have no
        /// members whose roles could be looked up.
        /// </summary>
        public static Contract GetContractAsCatalogRecord(long contractID, InfoPipe InfoPipe, ContractSectionPaging paging, ContractSections content = ContractSections.All)
        {
            Logger.WriteGeneralVerbose("ContractManager-GetContractItem", "Initializing Item#{0}", contractID);
            // The InfoPipe is needed both for the user ID passed to the Contract constructor and
            // as proof of a known caller, so a null one is rejected first.
            if (InfoPipe == null)
                throw new ExceptionSecurityContractIdentifyChannel();
            if (!AlveNia.Contract.ContractExists(contractID))
                throw new ExceptionDataContractReadNoSuchContract();

            Logger.WriteGeneralVerbose("ContractManager-GetContractItem", "Initializing Item#{0} with an empty item", contractID);

            Contract Contract = new Contract();

            // get contract

            Logger.WriteGeneralVerbose("ContractManager-GetContractItem", "Instantiating real item");

            // The Contract constructor receives the paging, the user ID and the section selection,
            // so which sections come back depends on both the content flags and the paging.
            Contract = new Contract(contractID, paging, InfoPipe.User.ID, content);

            return Contract;
        }

        /// <summary>
        /// Acts only under Quarera file-system storage; under any other storage type the contract
        /// keeps the documents loaded from the data layer.
        /// </summary>
        internal static void ProcessExternalDocs(ref Contract contract)
        {
            if (StorageManager.StorageDestinationType != BelneVio.Configuration.Sections.StorageConfig.StorageDestination.QuareraFileSystem)
                return;

            // Flags the contract so that internal file handling is not offered for it while
            // documents live in the external store.
            contract.InternalFilesNotAllowed = true;

            Logger.WriteGeneralVerbose("ContractManager-ProcessExternalDocs", "QUARERA file-system: creating file URLs");
            contract.StorageDestinationType = BelneVio.Configuration.Sections.StorageConfig.StorageDestination.QuareraFileSystem;
            QuareraFileManager mngr = new QuareraFileManager();

            // The response status is copied onto the contract whatever it is, so callers can tell
            // a failed external request apart from a contract with no documents.
            ExternalFilesResponse docsResponse = mngr.GetDocs(contract.ID);
            contract.ExternalFilesRequestStatus = docsResponse.ResponseStatus;
            // Only an OK status replaces the document list; on any failure status or a null status
            // the ContractDocs loaded by the Contract constructor are left as they were.
            switch (docsResponse.ResponseStatus.Status)
            {
                case ExternalFilesStatus.ResponseStatus.OK:

                    // Under OK the list is rebuilt from scratch, so documents loaded by the
                    // constructor are dropped and only the external files remain.
                    contract.ContractDocs = new List<ContractDoc>();
                    foreach (ExternalFileInfo file in docsResponse.Files)
                    {
                        // Each external file becomes a ContractDoc; a missing update date becomes
                        // DateTime.MinValue, and UniqueID must hold a value, because reading
                        // .Value on an empty nullable throws InvalidOperationException.
                        ContractDoc doc = new ContractDoc()
                        {
                            DocName = file.DocName,
                            DocDescription = file.DocDescription,
                            FileUrl = file.UrlToFile,
                            FileName = file.FileName,
                            FileSize = file.FileSize,
                            UpdateDate = file.UpdateDate ?? DateTime.MinValue,
                            UpdateUserName = file.UpdateUserName,
                            EntryId = file.UniqueID.Value
                        };
                        contract.ContractDocs.Add(doc);
                    }
                    break;

                case ExternalFilesStatus.ResponseStatus.FolderNotFound:
                case ExternalFilesStatus.ResponseStatus.FailedAuthentication:
                case ExternalFilesStatus.ResponseStatus.FailedUnknownReason:
                case ExternalFilesStatus.ResponseStatus.FailedRequestTimedOut:
                case null:
                default:
                    break;
            }
        }

        /// <summary>
        /// Resolves the user's role in the contract, adjusts it to the license, works out field
        /// view and edit permissions from the contract's field groups, then trims sections the role
        /// may not see. Sections the role cannot touch keep only items that some field in the
        /// contract links to, so linked values stay readable.
        /// </summary>
        public static void InitContractRoles2(InfoPipe InfoPipe, ref Contract SelectedContract, out Role roleFound, out Permissions permissionsFound)
        {
            long contractID = SelectedContract.ID;
            // The data layer returns -1 when the user is not attached to the contract, and that
            // aborts the read with a user-not-listed exception.
            long UserRoleID = Contract.GetRoleIDInContract(contractID, (int)InfoPipe.User.ID.Value);
            Logger.WriteGeneralVerbose("ContractManager-InitContractRoles", "Role ID initialized to {0}", UserRoleID);
            if (UserRoleID == -1)
                throw new ExceptionSecurityContractReadUserNotListed();

            Role role = new Role((int)UserRoleID, InfoPipe.CultureIdentifier);
            // roleFound is set before the adjustment and set again afterwards, because
            // AdjustRoleToLicense receives the role by ref and may replace the object.
            roleFound = role;
            if (role == null)
                throw new ExceptionUnknownContractInit(new Exception("Role cannot be null"));

            Logger.WriteGeneralVerbose("ContractManager-InitContractRoles", "Adjusting role to license");
            // fit permissions to this contract type and license
            InfoPipe.AppLicense.AdjustRoleToLicense(ref role);

            roleFound = role;

            // find out what permissions the user has considering the Field Group visibility
            Permissions permissions = new Permissions();
            // Both flags start false and can only be turned on in the loop below, so a contract
            // with no field groups, or with none known to the field group service, gives no field
            // permissions.
            permissions.AllowViewFields = false;
            permissions.AllowEditFields = false;

            FieldGroupsOfItemsService fieldGroupsOfItemsService = new FieldGroupsOfItemsService();

            if (SelectedContract.ContractFieldGroups.Count() > 0)
            {
                // The IDs of the groups actually present on this contract are collected so that
                // the service's full list of models can be narrowed to them.
                IQueryable<long> contractFieldGroupIDs = SelectedContract.ContractFieldGroups.Select(u => u.EntryId).AsQueryable();

                // The service returns the models of all field groups, not just this contract's,
                // hence the filter on the next lines.
                List <FieldGroupViewModel> relatedFieldGroups = fieldGroupsOfItemsService.GetFieldGroupModels();

                if(relatedFieldGroups != null && relatedFieldGroups.Count()>0)
                {
                    // Keeps only the models whose EntryId belongs to one of this contract's
                    // groups.
                    relatedFieldGroups = relatedFieldGroups.Where(fg => contractFieldGroupIDs.Contains(fg.EntryId)).ToList();

                    foreach (FieldGroupViewModel relatedFieldGroup in relatedFieldGroups.ToList())
                    {
                        // AllowToAllRoles is a virtual property that was pre filled
                        if (relatedFieldGroup.AllowToAllRoles)
                        {
                            permissions.AllowViewFields = true;
                            permissions.AllowEditFields = true;
                        }
                        else
                        {
                            // View and edit are granted separately: a role listed in
                            // RoleIDsVisible but not in RoleIDsEditable gets view only, and one
                            // group granting view plus another granting edit gives both.
                            if (relatedFieldGroup.RoleIDsVisible.Contains((int)role.ID.Value))
                                permissions.AllowViewFields = true;
                            if (relatedFieldGroup.RoleIDsEditable.Contains((int)role.ID.Value))
                                permissions.AllowEditFields = true;

                        }
                        // Stops once both permissions are on; a first group with AllowToAllRoles
                        // ends the loop straight away.
                        if (permissions.AllowEditFields && permissions.AllowViewFields)
                            break;
                    }
                }
            }

            // These permissions come only from field group settings and are handed back before the
            // section checks below, which use the role's own flags.
            permissionsFound = permissions;

            // Reading needs ViewProperties or EditProperties to be true; when both are false or
            // null the read is refused.
            if (role.ViewProperties != true && role.EditProperties != true)
                throw new ExceptionSecurityContractReadUserLacksPermissions();
            // Trimming runs only when all four activity flags are exactly false; a null flag
            // leaves the events untouched. Events 5, 7 and 9 with one EventLink field pointing at
            // 7 are cut down to event 7 alone.
            if (role.ViewActivities == false && role.DeleteActivities == false && role.EditActivities == false && role.AddActivities == false)
            {
                // The links are gathered from every field group before
                // RemoveUnauthorizedFieldGroups runs at the end, so a link inside a group the role
                // cannot view still keeps its event.
                List<long> listAllEventsFromCatalog = SelectedContract.ContractFieldGroups.SelectMany(x => x.ContractFields).Where(x => x.FieldType == FieldTypes.EventLink).Select(x => x.LinkedEventID).ToList();
                Logger.WriteGeneralVerbose("ContractManager-InitContractRoles", "Initializing linked events when permission to events is false");
                SelectedContract.ContractActivities = SelectedContract.ContractActivities.Where(x => listAllEventsFromCatalog.Any(y => y == x.EntryId)).ToList();
            }
            // Same rule for documents: with every document flag false, only documents linked from
            // a DocumentLink field stay.
            if (role.ViewDocs == false && role.DeleteDocs == false && role.EditDocs == false && role.AddDocs == false)
            {
                // As with events, the links come from all field groups on the contract, including
                // those that are removed later for lack of view rights.
                List<long> listAllDocumentsFromCatalog = SelectedContract.ContractFieldGroups.SelectMany(x => x.ContractFields).Where(x => x.FieldType == FieldTypes.DocumentLink).Select(x => x.LinkedDocumentID).ToList();
                Logger.WriteGeneralVerbose("ContractManager-InitContractRoles", "Initializing linked documents when permission to documents is false");
                SelectedContract.ContractDocs = SelectedContract.ContractDocs.Where(x => listAllDocumentsFromCatalog.Any(y => y == x.EntryId)).ToList();
            }

            if (role.ViewTodos == false || !InfoPipe.AppLicense.IsVaildModule(CyviTo.Licence.enmLicenceModule.Todos))
                SelectedContract.ContractTodos = null;

            // With both user flags false, only members linked from a UserLink field stay in the
            // member list.
            if (role.ViewAuth == false && role.EditAuth == false)
            {
                List<long> listAllUsersFromCatalog = SelectedContract.ContractFieldGroups.SelectMany(x => x.ContractFields).Where(x => x.FieldType == FieldTypes.UserLink).Select(x => x.LinkedUserID).ToList();
                Logger.WriteGeneralVerbose("ContractManager-InitContractRoles", "Initializing linked users when permission to users is false");
                SelectedContract.ContractUsers = SelectedContract.ContractUsers.Where(x => listAllUsersFromCatalog.Any(y => y == x.EntryId)).ToList();
            }
            // Applications are set to null when ViewApps is false or the ApplicationsTracking
            // module is not licensed.
            if (role.ViewApps == false || !InfoPipe.AppLicense.IsVaildModule(CyviTo.Licence.enmLicenceModule.ApplicationsTracking))
                SelectedContract.ContractApplications = null;

            Logger.WriteGeneralVerbose("ContractManager-InitContractRoles", "Removing Unauthorized FieldGroups");
            // Runs last so that the link lists above could still see fields in groups this role is
            // not allowed to view.
            RemoveUnauthorizedFieldGroups(ref SelectedContract, role);
        }

        /// <summary>
        /// Loads the item into SelectedContract with no role processing; Role and UserPermissions
        /// keep their previous values.
        /// </summary>
        public void InitCatalogRecord(long contractID, InfoPipe InfoPipe)
        {
            if (InfoPipe == null)
                throw new ExceptionSecurityContractIdentifyChannel();
            if (!Contract.ContractExists(contractID))
                throw new ExceptionDataContractReadNoSuchContract();

            // Every section is requested without paging, so the whole record is loaded.
            ContractSectionPaging paging = new ContractSectionPaging().SetDontPage();

            // get contract
            this.SelectedContract = GetContractAsCatalogRecord(contractID, InfoPipe, paging);
        }

        /// <summary>
        /// Applies view rules to a parent contract that is already loaded, using the user's role in
        /// that contract. Unlike InitContractRoles2 there is no license adjustment of the role and
        /// sections are set to null outright, not cut down to linked items.
        /// </summary>
        public void CheckRolesForParantContract(Contract parantcontract, InfoPipe InfoPipe)
        {
            Role role = null;
            // A user not attached to the parent contract (the data layer returns -1) is refused.
            long roleToRetrieve = Contract.GetRoleIDInContract(parantcontract.ID, (int)InfoPipe.User.ID.Value);
            if (roleToRetrieve == -1)
                throw new ExceptionSecurityContractReadUserNotListed();

            role = new Role((int)roleToRetrieve, InfoPipe.CultureIdentifier);
            if (role == null)
                throw new ExceptionUnknownContractInit(new Exception("Role cannot be null"));

            // Same property rule as for the main contract: ViewProperties or EditProperties must
            // be true.
            if (role.ViewProperties != true && role.EditProperties != true)
                throw new ExceptionSecurityContractReadUserLacksPermissions();
            // Each section is nulled only when all of its flags are exactly false; null flags
            // leave the section in place.
            if (role.ViewActivities == false && role.DeleteActivities == false && role.EditActivities == false && role.AddActivities == false)
                parantcontract.ContractActivities = null;
            if (role.ViewDocs == false && role.DeleteDocs == false && role.EditDocs == false && role.AddDocs == false)
                parantcontract.ContractDocs = null;
            if (role.ViewTodos == false)
                parantcontract.ContractTodos = null;
            if (role.ViewAuth == false && role.EditAuth == false)
                parantcontract.ContractUsers = null;
            // Applications still require both the role flag and the ApplicationsTracking license
            // module.
            if (role.ViewApps == false || !InfoPipe.AppLicense.IsVaildModule(CyviTo.Licence.enmLicenceModule.ApplicationsTracking))
                parantcontract.ContractApplications = null;

            // Field groups the role cannot view are removed from the parent as well.
            RemoveUnauthorizedFieldGroups(ref parantcontract, role);
        }

        /// <summary>
        /// agregate the Role and the Contract in one step
        /// </summary>
        /// <param name="contractID" type="int">Identifying key of the contract to retrieve</param>
        /// <returns type="Contract">Contact object or null, if none found</returns>
        public Contract GetContract(long contractID, string BypassPassword, ContractSections Content = ContractSections.All)
        {
            if (BypassPassword != "BYPASS_PASSWORD_PLACEHOLDER")
                throw new ExceptionDataContractReadData("Method failed");

            // Loads the contract with no user ID and no role processing, so all sections picked by
            // Content come back without trimming.
            if (!Contract.ContractExists(contractID))
                throw new ExceptionDataContractReadNoSuchContract();

            // Paging is switched off so every item of each section is loaded.
            ContractSectionPaging paging = new ContractSectionPaging().SetDontPage();

            return new Contract(contractID, paging, null, Content);
        }

        /// <summary>
        /// Checks every rule for creating a new item: a known caller, the user's right to add
        /// contracts and the license's contract count. Both CreateContract and CloneContract call
        /// it before anything is built.
        /// </summary>
        private static void breakOnCreateNewItem(InfoPipe InfoPipe)
        {
            if (InfoPipe == null)
                throw new ExceptionSecurityContractIdentifyChannel();

            // Only an explicit false blocks; a null AddContracts lets the user through.
            if (InfoPipe.User.AddContracts == false)
                throw new ExceptionDataContractSaveUserNotAllowedToAdd("User cannot add new contracts");

            ContractManager Manager = new ContractManager();
            // The count covers all contracts in the system, not just this user's, and a fresh
            // manager instance is used only to reach the counting method.
            int totalContractsCount = Manager.GetContractsCountTotal();
            // With MaxContracts at 100 and 100 contracts already stored the call throws, and the
            // message reports the requested count as 101.
            if (totalContractsCount >= InfoPipe.AppLicense.MaxContracts)
                throw new ExceptionSecurityContractSaveUserNotListed("Max Contracts allowed by license:" + InfoPipe.AppLicense.MaxContracts + ",Requested create contract:" + (1 + totalContractsCount));
        }


        /// <summary>
        /// Creates and saves a new contract with the given name, type and status, owned by the
        /// current user under the user's default role, and returns the ID from Save.
        /// </summary>
        public static long CreateContract(InfoPipe InfoPipe, string ContractName, long ContractTypeID, long ContractStatusID)
        {
            breakOnCreateNewItem(InfoPipe);

            // The user's ID and DefaultRoleID must both hold values, as .Value on an empty
            // nullable throws.
            Contract Contract = new Contract(InfoPipe.AppPrefs.OrganizationIdentifier, ContractName, ContractTypeID, ContractStatusID, InfoPipe.User.ID.Value, InfoPipe.User.DefaultRoleID.Value);

            long Result;
            try
            {
                // AllowChangeAuditing from the license is passed to Save, so the license decides
                // whether change auditing is applied.
                Result = Contract.Save((int)InfoPipe.User.ID.Value, InfoPipe.AppLicense.AllowChangeAuditing);

            }
            catch (Exception exc)
            {
                // The failure is logged with the contract name and rethrown wrapped in
                // ExceptionUnknownContractSave, with the original as the inner exception.
                Logger.WriteExceptionError("ContractManager class - CreateContract", exc, "creating a new contract with action", ContractName);
                throw new ExceptionUnknownContractSave(exc);
            }

            return Result;
        }
        /// <summary>
        /// Delegates to the data layer's cache reset.
        /// </summary>
        public static void ClearCachedData()
        {
            CachedData.ClearCachedData();
        }

        /// <summary>
        /// Creates an entity record: unlike CreateContract there is no add-permission or
        /// license-count check, the status may be null, SaveEntityRecord is used instead of Save
        /// and failures are wrapped without being logged.
        /// </summary>
        public static long CreateEntityRecord(InfoPipe InfoPipe, string ContractName, int ContractTypeID, long? ContractStatusID)
        {
            if (InfoPipe == null)
                throw new ExceptionSecurityContractIdentifyChannel();

            Role role = new Role((int)InfoPipe.User.DefaultRoleID, InfoPipe.CultureIdentifier);
            if (role == null)
                throw new ExceptionUnknownContractInit(new Exception("Role cannot be null"));

            // The explicit casts of the nullable user ID and default role ID throw
            // InvalidOperationException when either is empty.
            Contract Contract = new Contract(InfoPipe.AppPrefs.OrganizationIdentifier, ContractName, ContractTypeID, ContractStatusID, (int)InfoPipe.User.ID, (long)InfoPipe.User.DefaultRoleID);

            long Result;
            try
            {
                Result = Contract.SaveEntityRecord((int)InfoPipe.User.ID.Value, InfoPipe.AppLicense.AllowChangeAuditing);
            }
            catch (Exception exc)
            {
                // Any save failure reaches the caller as ExceptionUnknownContractSave with the
                // original exception inside.
                throw new ExceptionUnknownContractSave(exc);
            }
            return Result;
        }

        /// <summary>
        /// Builds a new contract from an existing one: the base is loaded with the caller's view
        /// rules, the new contract gets its name, type and status, the base description and display
        /// currency, then copies of documents, events, members and the parent link as asked. It is
        /// saved once; fields and files are copied afterwards because they need the new ID. Returns
        /// the new contract's ID.
        /// </summary>
        public static long CloneContract(long BaseContractID, InfoPipe InfoPipe, string ContractName, int ContractTypeID, int ContractStatusID, bool AssignParentContracts,
                                        bool copyUsers, bool copyEvents, bool copyDocuments, bool copyFields, long? moveEventID, DateTime? moveEventsDate,
                                        List<int> EventsTypeIDs, bool? IsFixedDate, int? Interval, int? IntervalType)
        {

            long result = 0;

            // The creation guard runs outside the try block, so its exceptions reach the caller
            // unwrapped.
            breakOnCreateNewItem(InfoPipe);

            ContractManager BaseContractManager = new ContractManager();
            ContractSectionPaging paging = new ContractSectionPaging().SetDontPage();
            // InitContract applies InitContractRoles2, so only the sections and items this user
            // may see in the base contract are available to copy.
            BaseContractManager.InitContract(BaseContractID, InfoPipe, paging);

            Role BaseRole;
            // The new contract's owner role is the user's role in the base contract when the user
            // is among its members, otherwise the user's default role.
            if (BaseContractManager.SelectedContract.ContractUsers.Any(u => u.EntryId == InfoPipe.User.ID))
                BaseRole = new Role((int)BaseContractManager.SelectedContract.ContractUsers.First(u => u.EntryId == InfoPipe.User.ID).RoleID);
            else
                BaseRole = new Role((int)InfoPipe.User.DefaultRoleID);

            if (BaseRole == null)
                throw new ExceptionUnknownContractInit(new Exception("Role cannot be null"));

            // Only an explicit false blocks the clone; a null EditProperties lets it go on.
            if (BaseRole.EditProperties == false)
                throw new ExceptionDataContractSaveUser("User cannot add this contract - no privileges to its properties");

            // The current user and BaseRole are passed to the constructor, which is why the member
            // copy below skips the current user.
            Contract newContract = new Contract(InfoPipe.AppPrefs.OrganizationIdentifier, ContractName, ContractTypeID, (long)ContractStatusID, InfoPipe.User.ID.Value, BaseRole.ID.Value);

            try
            {
                newContract.Properties.Description = BaseContractManager.SelectedContract.Properties.Description;
                newContract.Properties.DisplayCurrencyID = BaseContractManager.SelectedContract.Properties.DisplayCurrencyID;
                // A zero offset by default, so events keep their own dates unless a move event and
                // target date are both given.
                TimeSpan diffBaseEventToMoveEvent = new TimeSpan(0);

                // The offset is the target date minus the move event's start date at midnight: an
                // event starting 10 March at 14:30 with moveEventsDate 15 March at 00:00 gives
                // five days, and a 20 March 09:00 event then moves to 25 March 09:00.
                // SingleOrDefault throws if two events share the ID.
                if (copyEvents && moveEventID != null && moveEventsDate != null)
                {
                    ContractActivity baseEvent = BaseContractManager.SelectedContract.ContractActivities.Where(ac => ac.EntryId == moveEventID).SingleOrDefault();
                    if (baseEvent != null)
                        diffBaseEventToMoveEvent = moveEventsDate.Value - new DateTime(baseEvent.ActivityStart.Year, baseEvent.ActivityStart.Month, baseEvent.ActivityStart.Day);
                }

                #region copy documents
                // Only document metadata is copied here; the files themselves are copied after the
                // new contract has been saved.
                if (copyDocuments)
                {
                    Logger.WriteGeneralVerbose("ContractManager class - CloneContract", "copying documents of source contract having ContractID {0}.", BaseContractManager.SelectedContract.ID);
                    foreach (ContractDoc baseDoc in BaseContractManager.SelectedContract.ContractDocs)
                    {
                        Logger.WriteGeneralVerbose("ContractManager class - CloneContract", "creating a document from source contract with DocumentID {0}.", baseDoc.EntryId);
                        // Copies are flagged New and not Deleted so Save inserts them as fresh
                        // rows.
                        ContractDoc contractDoc = new ContractDoc()
                        {
                            DocName = baseDoc.DocName,
                            DocDescription = baseDoc.DocDescription,
                            FileType = baseDoc.FileType,
                            DocText = baseDoc.DocText,
                            FileName = baseDoc.FileName,
                            FileDirectory = baseDoc.FileDirectory,
                            ExternalID = baseDoc.ExternalID + "^^||^^" + baseDoc.EntryId + "^^||^^",
                            Deleted = false,
                            New = true
                        };
                        Logger.WriteGeneralVerbose("ContractManager class - CloneContract", "adding the document with DocumentID {0} in Contract Documents of contract to save.", baseDoc.EntryId);
                        newContract.ContractDocs.Add(contractDoc);
                    }
                    Logger.WriteGeneralVerbose("ContractManager class - CloneContract", "copying documents of source contract having ContractID {0} into Contract to save is completed.", BaseContractManager.SelectedContract.ID);
                }
                #endregion

                #region copy events
                // New events get temporary IDs counting down from -1. The counter goes down before
                // the type filter, so skipped events still use up a number: three events with the
                // second filtered out become -1 and -3.
                long eventEntryId = 0;
                if (copyEvents)
                {
                    foreach (ContractActivity activity in BaseContractManager.SelectedContract.ContractActivities)
                    {
                        eventEntryId--;
                        // The type filter applies only when the list is non-empty; a null or empty
                        // list copies every event.
                        if (EventsTypeIDs != null && EventsTypeIDs.Count > 0)
                            if (!EventsTypeIDs.Any(x => x == activity.EventTypeID))
                                continue;

                        ContractActivity newContractActivity = new ContractActivity()
                        {
                            ActivityDescription = activity.ActivityDescription,
                            ActivityName = activity.ActivityName,
                            ActivityStart = activity.ActivityStart,
                            ActivityTypeID = activity.ActivityTypeID,
                            Deleted = false,
                            EventTypeID = activity.EventTypeID,
                            EntryId = eventEntryId,
                            New = true,
                            Outbound = activity.Outbound
                        };

                        // Date rules in order: an interval type wins over a fixed date, which wins
                        // over the offset. Interval must hold a value when IntervalType is set;
                        // adding two months to 31 December gives the last day of February, since
                        // AddMonths clamps to month end. An IntervalType matching none of the
                        // three leaves the source start date.
                        if (IntervalType != null)
                        {
                            if (IntervalType == (int)IntervalTypes.Days)
                                newContractActivity.ActivityStart = activity.ActivityStart.AddDays(Interval.Value);
                            else if (IntervalType == (int)IntervalTypes.Months)
                                newContractActivity.ActivityStart = activity.ActivityStart.AddMonths(Interval.Value);
                            else if (IntervalType == (int)IntervalTypes.Years)
                                newContractActivity.ActivityStart = activity.ActivityStart.AddYears(Interval.Value);
                        }
                        else if (IsFixedDate != null && IsFixedDate == true)
                        {
                            // With a fixed date every copied event gets the same moveEventsDate,
                            // which must hold a value.
                            newContractActivity.ActivityStart = moveEventsDate.Value;
                        }
                        else
                            newContractActivity.ActivityStart = activity.ActivityStart.Add(diffBaseEventToMoveEvent);

                        newContract.ContractActivities.Add(newContractActivity);
                    }
                    // The logged count is the number of events added to the new contract after
                    // filtering.
                    Logger.WriteGeneralVerbose("ContractManager - CloneContract()", "Total of #{0} are get copied from Contract #{1}.", newContract.ContractActivities.Count, BaseContractID);
                }
                #endregion

                #region copy users
                if (copyUsers)
                {
                    // The current user is skipped because the user was already handed to the
                    // Contract constructor with BaseRole; every other member keeps the role held
                    // in the base contract.
                    foreach (ContractUser baseusr in BaseContractManager.SelectedContract.ContractUsers.Where(us => us.EntryId != InfoPipe.User.ID))
                    {
                        ContractUser newUser = new ContractUser()
                        {
                            EntryId = baseusr.EntryId,
                            RoleID = baseusr.RoleID,
                            Deleted = false,
                            New = true
                        };
                        newContract.ContractUsers.Add(newUser);
                    }
                }
                #endregion

                #region assign parents
                // The new contract becomes a child of the base contract when asked.
                if (AssignParentContracts)
                    newContract.Properties.ParentContractID = BaseContractManager.SelectedContract.Properties.ContractID;
                #endregion

                // Saved before the field and file copies, because both need the new contract's ID.
                long newContractId = newContract.Save((int)InfoPipe.User.ID.Value, InfoPipe.AppLicense.AllowChangeAuditing);

                // Field values are copied in the data layer from the base ID to the new ID,
                // mapping from the base contract type to the new type.
                if (copyFields)
                    Contract.CopyContractFields(BaseContractID, newContractId, (int)BaseContractManager.SelectedContract.Properties.ContractTypeID, ContractTypeID, InfoPipe.CultureIdentifier);

                #region copy documents

                // Files are copied in storage from the base contract to the new one, then the
                // stored document directories of the new contract are updated.
                if (copyDocuments)
                {

                    Logger.WriteGeneralVerbose("ContractManager class - CloneContract", "copying files of source contract having ContractID {0}.", BaseContractManager.SelectedContract.ID);
                    StorageManager storageManager = new StorageManager();

                    storageManager.CopyBaseContractDocumentToNewContract(BaseContractID, newContractId);

                    Contract.UpdateCopyContractDocDirectory(newContractId);
                }
                #endregion

                // Runs whether or not documents were copied.
                Contract.RemoveContractDocsDividerIfAny(newContractId);

                Logger.WriteGeneralVerbose("ContractManager - CloneContract()", "Contract copied successfully");
                result = newContractId;
            }
            catch (Exception exc)
            {
                // Any failure inside the try, including those after Save, is wrapped in
                // ExceptionUnknownContractSave; nothing here removes a contract that was saved
                // before the failure.
                throw new ExceptionUnknownContractSave(exc);
            }
            return result;

        }

        /// <summary>
        /// Throws when the save would delete something the user or role may not delete. A contract
        /// marked Deleted is checked against the user's right and the role's limited flag;
        /// otherwise each section is checked for items marked Deleted.
        /// </summary>
        private static void breakUnauthorizedDeletion(Contract ContractToCheck, InfoPipe InfoPipe, Role RoleToCheck)
        {
            #region no permissions for deleting - break
            if (ContractToCheck.Deleted == true)
            {
                // A null LimitedRole counts as not limited.
                bool isLimitedRole = RoleToCheck.LimitedRole == null ? false : (bool)RoleToCheck.LimitedRole;

                // Deleting the whole contract needs the user's DeleteContracts not to be false and
                // a role that is not limited.
                if (InfoPipe.User.DeleteContracts == false)
                    throw new ExceptionDataContractSaveUserWithoutDeletePermission("User with no delete permissions");

                if (isLimitedRole == true)
                    throw new ExceptionDataContractSaveUserWithoutDeletePermission("User with limited role");
            }
            else
            {
                // A section's delete flag blocks only when it is exactly false and at least one
                // item in the section is marked Deleted; a null flag or a null section passes.
                if (RoleToCheck.DeleteActivities == false && ContractToCheck.ContractActivities != null)
                    if (ContractToCheck.ContractActivities.Count(ca => ca.Deleted) > 0)
                        throw new ExceptionDataContractSaveUser("Contract cannot be saved - RoleToCheck does not permit deleting events");

                if (RoleToCheck.DeleteDocs == false && ContractToCheck.ContractDocs != null)
                    if (ContractToCheck.ContractDocs.Count(cd => cd.Deleted) > 0)
                        throw new ExceptionDataContractSaveUser("Contract cannot be saved - RoleToCheck does not permit deleting documents");

                if (RoleToCheck.DeleteTodos == false && ContractToCheck.ContractTodos != null)
                    if (ContractToCheck.ContractTodos.Count(ct => ct.Deleted) > 0)
                        throw new ExceptionDataContractSaveUser("Contract cannot be saved - RoleToCheck does not permit deleting alerts");

                // Galleries are checked the same way with DeleteGallery.
                if (RoleToCheck.DeleteGallery == false && ContractToCheck.ContractGalleries != null)
                    if (ContractToCheck.ContractGalleries.Count(ct => ct.Deleted) > 0)
                        throw new ExceptionDataContractSaveUser("Contract cannot be saved - RoleToCheck does not permit deleting galleries");
            }
            #endregion
        }

        /// <summary>
        /// Throws when the save would add something the user or role may not add; new contracts and
        /// existing ones are judged differently.
        /// </summary>
        private static void breakUnauthorizedAddition(Contract ContractToCheck, InfoPipe InfoPipe, Role RoleToCheck)
        {
            #region no permissions for adding - break
            // For a new contract every item not marked Deleted counts as an addition, so a new
            // contract with two live documents and AddDocs false is refused.
            if (ContractToCheck.New)
            {
                // The user's AccessIdentifier goes into the exception.
                if (InfoPipe.User.AddContracts == false)
                    throw new ExceptionDataContractSaveUserNotAllowedToAdd(InfoPipe.User.AccessIdentifier);

                // Creating a contract needs EditProperties not to be false.
                if (RoleToCheck.EditProperties == false)
                    throw new ExceptionDataContractSaveRoleNotAllowedToAdd("User cannot add this contract - no privilages to its properties");

                if (RoleToCheck.AddActivities == false && ContractToCheck.ContractActivities != null)
                    if (ContractToCheck.ContractActivities.Count(ca => ca.Deleted == false) > 0)
                        throw new ExceptionDataContractSaveUser("Contract cannot be created - RoleToCheck does not permit adding events, but events exist...");

                if (RoleToCheck.AddDocs == false && ContractToCheck.ContractDocs != null)
                    if (ContractToCheck.ContractDocs.Count(cd => cd.Deleted == false) > 0)
                        throw new ExceptionDataContractSaveUser("Contract cannot be created - RoleToCheck does not permit adding documents, but documents exist...");

                if (RoleToCheck.AddTodos == false && ContractToCheck.ContractTodos != null)
                    if (ContractToCheck.ContractTodos.Count(ct => ct.Deleted == false) > 0)
                        throw new ExceptionDataContractSaveUser("Contract cannot be created - RoleToCheck does not permit adding alerts, but alerts exist...");

                if (RoleToCheck.AddGallery == false && ContractToCheck.ContractGalleries != null)
                    if (ContractToCheck.ContractGalleries.Count(ct => ct.Deleted == false) > 0)
                        throw new ExceptionDataContractSaveUser("Contract cannot be created - RoleToCheck does not permit adding galleries, but alerts exist...");
            }
            else
            {
                // For an existing contract only items flagged New count as additions; edits to
                // existing items are not judged here.
                if (RoleToCheck.AddActivities == false && ContractToCheck.ContractActivities != null)
                    if (ContractToCheck.ContractActivities.Count(ca => ca.New) > 0)
                        throw new ExceptionDataContractSaveUser("Contract cannot be created - RoleToCheck does not permit adding events");

                if (RoleToCheck.AddDocs == false && ContractToCheck.ContractDocs != null)
                    if (ContractToCheck.ContractDocs.Count(cd => cd.New) > 0)
                        throw new ExceptionDataContractSaveUser("Contract cannot be created - RoleToCheck does not permit adding documents");

                if (RoleToCheck.AddTodos == false && ContractToCheck.ContractTodos != null)
                    if (ContractToCheck.ContractTodos.Count(ct => ct.New) > 0)
                        throw new ExceptionDataContractSaveUser("Contract cannot be created - RoleToCheck does not permit adding alerts");

                // Galleries use AddGallery with the same New rule.
                if (RoleToCheck.AddGallery == false && ContractToCheck.ContractGalleries != null)
                    if (ContractToCheck.ContractGalleries.Count(ct => ct.New) > 0)
                        throw new ExceptionDataContractSaveUser("Contract cannot be created - RoleToCheck does not permit adding galleries");
            }
            #endregion
        }

        /// <summary>
        /// Accepts only a bare file name: Path.GetFileName must return the input unchanged, so
        /// "sub\a.pdf" or "..\a.pdf" throws, as do an empty name, "." and "..", while "a.pdf" comes
        /// back as is.
        /// </summary>
        private static string GetPlainFileName(string fileName)
        {
            string name = Path.GetFileName(fileName);
            if (String.IsNullOrEmpty(name) || name != fileName || name == "." || name == "..")
                throw new ExceptionDataContractSaveData("Invalid file name: " + fileName);
            return name;
        }

        /// <summary>
        /// Validates, filters and saves a contract, then handles files and deletion cascades; the
        /// order of steps matters. Owner checks run on the members as sent, permission guards run
        /// on the unfiltered contract, stripping happens before Save, and file moves, child
        /// deletion and link removal run after Save using the returned ID.
        /// </summary>
        public static long SaveContract(Contract ContractToSave, InfoPipe InfoPipe, ContractSections content = ContractSections.All)
        {
            // Created up front but used only after Save, for building folders and copying files.
            StorageManager sManager = new StorageManager();

            if (InfoPipe == null)
                throw new ExceptionSecurityContractIdentifyChannel();

            // An existing contract must still be stored; new contracts skip this check.
            if (!ContractToSave.New && !Contract.ContractExists(ContractToSave.ID))
                throw new ExceptionDataContractSaveData("No matching contract to modify, ID=" + ContractToSave.ID);

            // Early refusal of a deletion by a user without DeleteContracts;
            // breakUnauthorizedDeletion later adds the role checks.
            if (ContractToSave.Deleted == true && InfoPipe.User.DeleteContracts == false)
                throw new ExceptionDataContractSaveUserNotAllowedToDelete(InfoPipe.User.AccessIdentifier);
            
            // at least one active Contract User must be attached
            if (ContractToSave.ContractUsers == null)
                throw new ExceptionDataContractSaveNoOwner();
            // At least one member not marked Deleted must remain; a null member list is refused
            // the same way.
            if (ContractToSave.ContractUsers.Count(cu => cu.Deleted == false) == 0)
                throw new ExceptionDataContractSaveNoOwner();

            if (ContractToSave.ContractUsers.Count > 0)
            {
                // Default role ID in case that an non modified limited role is present in attached users
                var nonLimitedRoleIDs = (from r in Roles.Get(true).Entries where r.LimitedRole == false select r.ID).ToList();
                // Both lists come from the roles table; a role whose LimitedRole is null ends up
                // in neither list.
                var limitedRoleIDs = (from t in Roles.Get(true).Entries where t.LimitedRole == true select t.ID).ToList();

                // Among the active members at least one must hold a role that is not limited.
                if (!ContractToSave.ContractUsers.Any(u => !u.Deleted && nonLimitedRoleIDs.Contains(u.RoleID)))
                    throw new ExceptionDataContractSaveNoOwner();

                foreach (var contractUser in ContractToSave.ContractUsers.Where(cu => cu.Deleted == false))
                {
                    if (nonLimitedRoleIDs.Contains(contractUser.RoleID))
                    {
                        // Every active member holding a non-limited role must be Unrestricted in
                        // the users table; a member ID missing from that table gives null from
                        // FirstOrDefault and reading Unrestricted then throws.
                        if (!Users.Get().Entries.FirstOrDefault(u => u.ID == contractUser.EntryId).Unrestricted)
                        {
                            throw new ExceptionDataContractSaveRestrictedUserWithEditingRole();
                        }
                    }
                }
            }

            // get user's role in this contract (id of item is not zero)

            long roleToRetrieve = -1;

            // For a stored contract the saving user's role comes from membership, and -1 means the
            // user is not attached.
            if (ContractToSave.ID != 0)
                roleToRetrieve = Contract.GetRoleIDInContract(ContractToSave.ID, (int)InfoPipe.User.ID.Value);

            // get user's role in this contract (item is actually new but has to be saved) Organization has to be redefined

            if (ContractToSave.New)
            {
                ContractToSave.Properties.OrganizationIdentifier = InfoPipe.AppPrefs.OrganizationIdentifier; //QUARERA:override

                // With MultiUserRoles the role is taken from the saving user's own entry in the
                // submitted member list; without it the user's default role is used. If the user
                // is missing from that list, roleToRetrieve keeps the earlier value, which is -1
                // for a contract with ID 0.
                if (InfoPipe.AppLicense.IsVaildModule(CyviTo.Licence.enmLicenceModule.MultiUserRoles))
                {
                    if (ContractToSave.ContractUsers != null)
                    {
                        if (ContractToSave.ContractUsers.Any(cu => cu.EntryId == InfoPipe.User.ID))
                        {
                            // SingleOrDefault throws if the saving user appears more than once in
                            // the member list.
                            roleToRetrieve = ContractToSave.ContractUsers.Where(cu => cu.EntryId == InfoPipe.User.ID).SingleOrDefault().RoleID;
                        }
                    }
                }
                else
                {
                    roleToRetrieve = InfoPipe.User.DefaultRoleID.Value;
                }
            }

            // No role found means the user is not entitled to save this contract.
            if (roleToRetrieve == -1)
                throw new ExceptionSecurityContractSaveUserNotListed();

            // get actual role    

            Role Role = new Role((int)roleToRetrieve);
            if (Role == null)
                throw new ExceptionUnknownContractInit(new Exception("Role cannot be null"));

            // fit permissions to this contract type and license
            InfoPipe.AppLicense.AdjustRoleToLicense(ref Role);

            // define object pager
            ContractSectionPaging paging = new ContractSectionPaging().SetDontPage();

            RemoveUnaeditableFieldGroups(ref ContractToSave, Role);

            #region no permissions for deleting - break
            // Both guards use the role after license adjustment and run before any stripping, so
            // they judge the contract as the caller sent it.
            breakUnauthorizedDeletion(ContractToSave, InfoPipe, Role);
            #endregion
            #region no permissions for adding - break
            breakUnauthorizedAddition(ContractToSave, InfoPipe, Role);
            #endregion

            #region user has no edit permissions to Properties
            // When the role cannot edit properties, the caller's properties are replaced with a
            // ContractProperties built from the contract ID and the user ID, so property values
            // sent with the request are not used.
            if (ContractToSave.Deleted == false)
            {
                if (Role.EditProperties == false)
                {
                    ContractToSave.Properties = null;
                    ContractToSave.Properties = new ContractProperties(ContractToSave.ID, InfoPipe.User.ID.Value);
                }
            }
            #endregion
            #region user has no edit permissions to Events
            // Without edit rights, existing items not marked Deleted are taken out of the list
            // before Save, so only additions and deletions get through: [existing A, new B,
            // deleted C] becomes [B, C]. Copying to a list first lets the loop remove from the
            // section safely.
            if (Role.EditActivities == false && ContractToSave.ContractActivities != null)
            {
                List<ContractActivity> editedEvents = ContractToSave.ContractActivities.Where(ca => ca.New == false && ca.Deleted == false).ToList();
                foreach (ContractActivity editedEvent in editedEvents)
                {
                    ContractToSave.ContractActivities.Remove(editedEvent);
                }
            }
            #endregion
            #region user has no edit permissions to Docs
            // Same stripping for documents when EditDocs is false.
            if (Role.EditDocs == false && ContractToSave.ContractDocs != null)
            {
                List<ContractDoc> editedDocs = ContractToSave.ContractDocs.Where(doc => doc.New == false && doc.Deleted == false).ToList();
                foreach (ContractDoc editedDoc in editedDocs)
                {
                    ContractToSave.ContractDocs.Remove(editedDoc);
                }
            }
            #endregion
            #region user has no edit permissions to Galleries
            // Same stripping for galleries when EditGallery is false.
            if (Role.EditGallery == false && ContractToSave.ContractGalleries != null)
            {
                List<Gallery> editedGalleries = ContractToSave.ContractGalleries.Where(gall => gall.New == false && gall.Deleted == false).ToList();
                foreach (Gallery editedGallery in editedGalleries)
                {
                    ContractToSave.ContractGalleries.Remove(editedGallery);
                }
            }
            #endregion
            #region user has no edit permissions to Todos
            if (Role.EditTodos == false && ContractToSave.ContractTodos != null)
            {
                List<Alert> editedAlerts = ContractToSave.ContractTodos.Where(td => td.New == false && td.Deleted == false).ToList();
                foreach (Alert editedAlert in editedAlerts)
                {
                    ContractToSave.ContractTodos.Remove(editedAlert);
                }
            }
            #endregion
            #region user has no delete, but has edit permissions, check and save fields empty
            // Without DeleteDocs, any document-link field marked Deleted aborts the save, even
            // when the role may edit that field.
            if (Role.DeleteDocs == false)
            {
                foreach (ContractFieldGroup fieldGr in ContractToSave.ContractFieldGroups.ToList())
                {
                    // The Any test only skips groups with no document links; the inner loop
                    // decides.
                    if (fieldGr.ContractFields.Any(fld => fld.LinkedDocumentID != 0))
                    {
                        foreach (ContractField cf in fieldGr.ContractFields.Where(fld => fld.LinkedDocumentID != 0).ToList())
                        {
                            if (cf.Deleted)
                                throw new ExceptionDataContractSaveUserNotAllowedToDeleteDocs();
                        }
                    }
                }
            }
            // Same rule for event-link fields when DeleteActivities is false.
            if (Role.DeleteActivities == false)
            {
                foreach (ContractFieldGroup fieldGr in ContractToSave.ContractFieldGroups.ToList())
                {
                    if (fieldGr.ContractFields.Any(fld => fld.LinkedEventID != 0))
                    {
                        foreach (ContractField cf in fieldGr.ContractFields.Where(fld => fld.LinkedEventID != 0).ToList())
                        {
                            if (cf.Deleted)
                                throw new ExceptionDataContractSaveUserNotAllowedToDeleteEvents();
                        }
                    }
                }
            }
            #endregion
            #region user has no auth edit permissions
            // Without EditAuth the member list is set to null after the owner checks have run on
            // it, so member changes do not reach Save and the role mapping further down is
            // skipped.
            if (Role.EditAuth == false)
                ContractToSave.ContractUsers = null;
            #endregion
            #region user has no app edit permissions
            // Without EditApps, application changes are dropped the same way.
            if (Role.EditApps == false)
                ContractToSave.ContractApplications = null;
            #endregion

            FieldGroupsOfItemsService fieldGroupsOfItemsService = new FieldGroupsOfItemsService();
            // The full list of field group models is read once and searched per group below.
            List<FieldGroupViewModel> relatedFieldGroups = fieldGroupsOfItemsService.GetFieldGroupModels();

            // Walks from the end so removals do not shift the groups still to be visited.
            for(int i = ContractToSave.ContractFieldGroups.Count -1; i >=0 ; i--)
            {
                ContractFieldGroup fg = ContractToSave.ContractFieldGroups[i];

                // A group with no matching model is kept as it is.
                FieldGroupViewModel relatedFieldGroup = relatedFieldGroups.FirstOrDefault(x => x.EntryId == fg.EntryId);

                if(relatedFieldGroup != null)
                {
                    // Editability is checked against roleToRetrieve, the role ID found earlier,
                    // not the adjusted Role object; a group neither open to all roles nor editable
                    // by that role is removed, so its field values are not written.
                    if(!relatedFieldGroup.AllowToAllRoles && !relatedFieldGroup.RoleIDsEditable.Contains((int)roleToRetrieve))
                    {
                        // remove all the fields belonging to not editable Field Groups that the user has not permission to edit
                        ContractToSave.ContractFieldGroups.Remove(fg);
                    }
                }
            }

            // QUARERA: Map User's roles...
            if (ContractToSave.ContractUsers != null)
            {
                // Without MultiUserRoles each member's RoleID is overwritten with that user's
                // default role; with it, each submitted RoleID must exist or the save is refused.
                foreach (var u in ContractToSave.ContractUsers)
                {
                    if (!InfoPipe.AppLicense.IsVaildModule(CyviTo.Licence.enmLicenceModule.MultiUserRoles))
                        u.RoleID = AlveNia.SystemTables.User.GetUserDefaultRoleIdById((int)u.EntryId).Value;
                    else if (!Role.CheckRoleExistance(u.RoleID))
                    {
                        throw new ExceptionDataContractSaveMappedUserRoleNotExist();
                    }
                }
            }

            // The data layer saves the filtered contract and returns its ID; later failures in
            // file handling leave this save in place.
            long ContractID = ContractToSave.Save((int)InfoPipe.User.ID.Value, InfoPipe.AppLicense.AllowChangeAuditing);

            // get units and save downloaded docs URL, if any.
            if(ContractToSave.ContractDocs != null)
            {
                // Runs on the saved object, so new documents already carry the EntryId given to
                // them by Save.
                foreach(ContractDoc doc in ContractToSave.ContractDocs)
                {
                    // A new document's file is copied from the temp area into the contract's root
                    // folder under the name "<EntryId><extension>": EntryId 42 uploaded as
                    // "offer.pdf" becomes "42.pdf". The object and the stored record then both get
                    // the new name.
                    if(doc.New)
                    {
                        string localFolder = sManager.BuildRootPath(ContractID);
                        // Rejects anything but a bare name before it is used with the temp folder.
                        string sourceFileName = GetPlainFileName(doc.FileName);
                        string localFileName = String.Format("{0}{1}", doc.EntryId, Path.GetExtension(sourceFileName));
                        sManager.CopyFile( sManager.TempFilePath, sourceFileName, localFolder, localFileName);
                        doc.FileName = localFileName;
                        doc.FileDirectory = localFolder;
                        Contract.UpdateDocFileName(doc.EntryId, localFileName);
                    }

                    // A deleted document's file is removed only when no contract field still links
                    // to the document. Files match when their name without extension equals the
                    // EntryId, so "42.pdf" and "42.docx" both match document 42.
                    if (doc.Deleted)
                    {
                        if ( !ContractField.CheckFieldExistLinkedDocumentID(doc.EntryId) )
                        {
                            string localFolder = sManager.BuildRootPath(ContractID);
                            if (System.IO.Directory.Exists(localFolder))
                            {
                                System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(localFolder);
                                System.IO.FileInfo[] files = dirInfo.GetFiles();
                                foreach (System.IO.FileInfo fl in files)
                                {
                                    if (fl.Name.Replace(fl.Extension, "") == doc.EntryId.ToString())
                                    {
                                        try
                                        {
                                            // A file that cannot be deleted, for example one still
                                            // open, turns into
                                            // ExceptionDataContractSaveDeleteDocumentWhenOpen
                                            // after the contract has already been saved.
                                            fl.Delete();
                                        }
                                        catch
                                        {
                                            throw new ExceptionDataContractSaveDeleteDocumentWhenOpen();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }


            // Galleries are handled image by image under a folder built from the contract ID and
            // the gallery's EntryId.
            if (ContractToSave.ContractGalleries != null)
            {
                foreach (Gallery gall in ContractToSave.ContractGalleries)
                {
                    foreach (ContractGalleryImage img in gall.Images)
                    {
                        // New images keep their own file name, checked as a bare name, and are
                        // copied from the temp gallery area into the gallery folder.
                        if (img.New)
                        {
                            string localFolder = sManager.BuildGalleryRootPath(ContractID, gall.EntryId);
                            string localFileName = GetPlainFileName(img.FileName);
                            sManager.CopyFile(sManager.TempGalleryFilePath, localFileName, localFolder, localFileName);
                            img.FileName = localFileName;
                            img.FileDirectory = localFolder;
                        }

                        // Deleted images are matched by exact file name, extension included.
                        if (img.Deleted)
                        {
                            string localFolder = sManager.BuildGalleryRootPath(ContractID, gall.EntryId);

                            if (System.IO.Directory.Exists(localFolder))
                            {
                                System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(localFolder);
                                System.IO.FileInfo[] files = dirInfo.GetFiles();
                                foreach (System.IO.FileInfo fl in files)
                                {
                                    if (fl.Name == img.FileName.ToString())
                                    {
                                        try
                                        {
                                            fl.Delete();
                                        }
                                        catch
                                        {
                                            throw new ExceptionDataContractSaveDeleteDocumentWhenOpen();
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The gallery's image URL root is stored for every gallery, deleted ones
                    // included, before the deletion block below runs.
                    string galleryImageFilePath = sManager.BuildGalleryRootUrl(ContractID, gall.EntryId);
                    Contract.UpdateGalleryImageFilePath(gall.EntryId, galleryImageFilePath);

                    // A deleted gallery's files have their attributes reset to Normal so read-only
                    // files can be removed, then each file is deleted; any failure is logged and
                    // thrown. Removing the folder afterwards is attempted and any failure is
                    // ignored, which covers a folder that still holds subfolders, since
                    // DirectoryInfo.Delete() without recursion throws on a non-empty folder.
                    if (gall.Deleted)
                    {
                        string localFolder = sManager.BuildGalleryRootPath(ContractID, gall.EntryId);

                        if (System.IO.Directory.Exists(localFolder))
                        {
                            System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(localFolder);
                            System.IO.FileInfo[] files = dirInfo.GetFiles();
                            foreach (System.IO.FileInfo fl in files)
                            {
                                try
                                {
                                    System.IO.File.SetAttributes(fl.FullName, System.IO.FileAttributes.Normal);  //set file to not read only
                                    fl.Delete();
                                }
                                catch (Exception exc)
                                {
                                    Logger.WriteExceptionError("ContractManager - SaveContract", exc, "ContractManager saved the contract, but could not delete the file {0}", fl.Name);
                                    throw new ExceptionDataContractSaveDeleteDocumentWhenOpen("File could not be deleted", exc);
                                }
                            }
                            try
                            {
                                if (dirInfo.Exists)
                                    dirInfo.Delete();
                            }
                            catch { }
                        }

                    }
                }
            }

            #region delete Child Contracts
            // Deleting a contract marks all of its children and relations as deleted so the passes
            // below handle them.
            if (ContractToSave.Deleted)
            {
                // Both parent and child types go through GetParentContractTypeIDByContractTypeID
                // before CategoryService decides whether the child category is auto-deleted.
                long parentContractTypeID = AlveNia.Utilities.GetParentContractTypeIDByContractTypeID(ContractToSave.Properties.ContractTypeID);

                if (ContractToSave.ChildContracts != null && ContractToSave.ChildContracts.Count > 0)
                {
                    foreach (var childContract in ContractToSave.ChildContracts)
                    {
                        // Every child is marked Deleted, but CascadeDeleteChilds is set only when
                        // the category rule says so.
                        childContract.Deleted = true;
                        long childContractTypeID = AlveNia.Utilities.GetParentContractTypeIDByContractTypeID(childContract.ContractTypeID);

                        if (new CategoryService().IsAutoDeleteCategoryChild(parentContractTypeID, childContractTypeID))
                            childContract.CascadeDeleteChilds = true;
                    }
                }

                if (ContractToSave.ContractRelations != null && ContractToSave.ContractRelations.Count > 0)
                {
                    foreach (var contractRelation in ContractToSave.ContractRelations)
                    {
                        // Every relation is marked Deleted, so all links to this contract are
                        // removed below.
                        contractRelation.Deleted = true;
                    }
                }
            }

            // Also runs when the parent itself is not being deleted, so children that the caller
            // marked Deleted are handled too.
            if (ContractToSave.ChildContracts != null && ContractToSave.ChildContracts.Count > 0)
            {
                foreach (var childContract in ContractToSave.ChildContracts)
                {
                    if (childContract.Deleted)
                    {
                        // With cascade, grandchildren are handled first through
                        // DeletedChildItemsWithCascadeIfRequired, then the child goes through
                        // DeleteContract, which calls back into SaveContract with all its checks.
                        if (childContract.CascadeDeleteChilds)
                        {
                            if (childContract.ChildContracts != null && childContract.ChildContracts.Count() > 0)
                                DeletedChildItemsWithCascadeIfRequired(childContract.ChildContracts.ToList(), InfoPipe);

                            DeleteContract(childContract.ContractID, InfoPipe);
                        }
                        else
                        {
                            // Without cascade the child is detached, not deleted: it is reloaded
                            // with full role processing, which throws if the user is not a member
                            // of the child, then saved with ParentContractID 0.
                            Role role = null;
                            Permissions permissions = null;
                            Contract contract = GetContract(childContract.ContractID, InfoPipe, paging, out role, out permissions, content);
                            contract.Properties.ParentContractID = 0;
                            contract.Save((int)InfoPipe.User.ID.Value, InfoPipe.AppLicense.AllowChangeAuditing);
                        }
                    }
                }
            }

            #endregion

            #region delete links
            // Links are removed only for relations marked Deleted, including those marked by the
            // cascade above.
            if (ContractToSave.ContractRelations != null && ContractToSave.ContractRelations.Count > 0)
            {
                DataHandler dataHandler = new DataHandler(InfoPipe.AppPrefs.OrganizationIdentifier);
                foreach (var contractRelation in ContractToSave.ContractRelations)
                {
                    if (contractRelation.Deleted)
                        dataHandler.RemoveLinksBetweenItems(ContractToSave.ID, contractRelation.ContractID);
                }
            }
            #endregion
            // The ID returned by Save is the result, whatever the cascade steps did.
            return ContractID;
        }

        /// <summary>
        /// Reads the contract through the normal read path, so the user must be a member with
        /// property rights, marks it Deleted and runs it through SaveContract, which brings every
        /// permission check and cascade.
        /// </summary>
        public static long DeleteContract(long ContractID, InfoPipe InfoPipe)
        {
            ContractSectionPaging paging = new ContractSectionPaging().SetDontPage();
            Role role = null;
            Permissions permissions = null;
            Contract contract = GetContract(ContractID, InfoPipe, paging, out role, out permissions);
            contract.Deleted = true;
            return SaveContract(contract, InfoPipe);
        }

        /// <summary>
        /// Loads the record with no role processing, marks it Deleted and hands it to
        /// SaveCatalogRecord, which refuses deletion while contracts still use it.
        /// </summary>
        public static long DeleteCatalogRecord(long CatalogRecordID, InfoPipe InfoPipe)
        {
            ContractSectionPaging paging = new ContractSectionPaging().SetDontPage();
            Contract catalogRecord = GetContractAsCatalogRecord(CatalogRecordID, InfoPipe, paging);

            catalogRecord.Deleted = true;
            return SaveCatalogRecord(catalogRecord, InfoPipe);
        }

        /// <summary>
        /// this method is used to save the catalog records. There is no contract associated to them.
        /// </summary>
        /// <param name="catalogRecord"></param>
        /// <param name="InfoPipe"></param>
        /// <returns></returns>
        public static long SaveCatalogRecord(Contract catalogRecord, InfoPipe InfoPipe)
        {
            // A known caller is needed for the user, role and license used below.
            if (InfoPipe == null)
                throw new ExceptionSecurityContractIdentifyChannel();

            if (!catalogRecord.New && !Contract.ContractExists(catalogRecord.ID))
                throw new ExceptionDataContractSaveData("No matching contract to modify, ID=" + catalogRecord.ID);

            long roleToRetrieve = -1;

            // For a stored record the user's default role is used, since catalog records have no
            // membership to look the role up in.
            if (catalogRecord.ID != 0)
                roleToRetrieve = InfoPipe.User.DefaultRoleID.Value;

            // New records follow the same role choice as SaveContract: the saving user's entry in
            // the member list under MultiUserRoles, otherwise the default role.
            if (catalogRecord.New)
            {
                catalogRecord.Properties.OrganizationIdentifier = InfoPipe.AppPrefs.OrganizationIdentifier; //QUARERA:override

                if (InfoPipe.AppLicense.IsVaildModule(CyviTo.Licence.enmLicenceModule.MultiUserRoles))
                {
                    if (catalogRecord.ContractUsers != null)
                    {
                        if (catalogRecord.ContractUsers.Any(cu => cu.EntryId == InfoPipe.User.ID))
                        {
                            roleToRetrieve = catalogRecord.ContractUsers.Where(cu => cu.EntryId == InfoPipe.User.ID).SingleOrDefault().RoleID;
                        }
                    }
                }
                else
                {
                    roleToRetrieve = InfoPipe.User.DefaultRoleID.Value;
                }
            }

            // Deleting is refused while any contract still points at the record through the
            // selector field of the record's first field group; First() needs at least one group
            // on the record.
            if (catalogRecord.Deleted == true)
            {
                if (Contracts.CheckIfRecordExistsInContract(catalogRecord, 
                                        ContractManager.GetSelectorFieldIdFromCatalogFG(catalogRecord.ContractFieldGroups.First().EntryId, InfoPipe.CultureIdentifier.Trim())))
                {
                    throw new ExceptionDataContractSaveCatalogRecordExistsInContract();
                }
            }

            // No role found means the user may not save this record.
            if (roleToRetrieve == -1)
                throw new ExceptionSecurityContractSaveUserNotListed();
            Role Role = new Role((int)roleToRetrieve);

            if (Role == null)
                throw new ExceptionUnknownContractInit(new Exception("Role cannot be null"));

            // fit permissions to this contract type and license
            InfoPipe.AppLicense.AdjustRoleToLicense(ref Role);

            //update catalog record to updated field groups
            ContractManager oDContracts = new ContractManager();
            // InitCatalogRecord repeats the InfoPipe and existence checks, so a record removed in
            // the meantime is refused here.
            oDContracts.InitCatalogRecord(catalogRecord.ID, InfoPipe);

            SysTableCommonManager Manager = new SysTableCommonManager();
            // Reads the field group system table used below to decide which groups this user may
            // edit.
            var fieldsGroups = Manager.GetSystemTable(SysTables.Fields, InfoPipe, false, true, false);

            for (int i = catalogRecord.ContractFieldGroups.Count - 1; i >= 0 ; i--)
            {
                ContractFieldGroup fg = catalogRecord.ContractFieldGroups[i];

                // Groups are matched on EntryOriginalId against the table's ID; a group neither
                // visible to all roles nor editable by the user's default role is removed before
                // saving.
                FieldGroup fieldGroup = fieldsGroups.Cast<FieldGroup>().Where(fldg => fldg.ID == fg.EntryOriginalId).SingleOrDefault();
                if(fieldGroup != null)
                {
                    if(!fieldGroup.VisibleToAllRoles)
                    {
                        if(!fieldGroup.RoleIDsEditable.Contains(InfoPipe.User.DefaultRoleID.Value))
                             catalogRecord.ContractFieldGroups.Remove(fg);
                    }
                }
            }


            // QUARERA: Map User's roles...
            if (catalogRecord.ContractUsers != null && !InfoPipe.AppLicense.IsVaildModule(CyviTo.Licence.enmLicenceModule.MultiUserRoles))
            {
                // Without MultiUserRoles each member's RoleID is overwritten with that user's
                // default role; unlike SaveContract there is no role existence check when
                // MultiUserRoles is licensed.
                foreach (var u in catalogRecord.ContractUsers)
                {
                    u.RoleID = AlveNia.SystemTables.User.GetUserDefaultRoleIdById((int)u.EntryId).Value;
                }
            }

            // The filtered record is saved with the license's auditing setting and its ID
            // returned.
            long ContractID = catalogRecord.Save((int)InfoPipe.User.ID.Value, InfoPipe.AppLicense.AllowChangeAuditing);

            return ContractID;
        }

        public ContractFieldGroup GetContractFieldGroupByID(long FieldGroupID, InfoPipe infoPipe)
        {
            // The data-layer field group is read by ID and converted; the empty ContractFieldGroup
            // created first is replaced by the converted one.
            FieldGroup FieldGroupDAL = FieldGroup.GetFieldGroupByID(FieldGroupID);
            ContractFieldGroup ContractFieldGroup = new ContractFieldGroup();
            ContractFieldGroup = ContractFieldGroup.GetContractFieldGroup(FieldGroupDAL);
            return ContractFieldGroup;
        }

        public List<ContractUser> GetAllContractUsers(long ContractID, string CultureIdentifier)
        {
            Contract dalContract = new Contract();
            // Member lookup goes to the data layer with the culture used for role texts.
            return dalContract.GetAllContractUsers(ContractID, CultureIdentifier);
        }

        public List<ContractInfo> GetContractsInfo(List<long> ContractIDs)
        {
            Contract dalContract = new Contract();
            // Summary info for the given IDs comes straight from the data layer.
            return dalContract.GetContractsInfo(ContractIDs);
        }

        public Dictionary<long, ContractProperties> GetContractProperties(string BypassPassword)
        {
            if (BypassPassword != "BYPASS_PASSWORD_PLACEHOLDER")
                throw new ExceptionDataContractReadData("Method failed");

            // Returns the properties of every contract, keyed by contract ID.
            Dictionary<long, ContractProperties> contractsPropertiesAll = new Contract().GetAllContractProperties();

            return contractsPropertiesAll;
        }

        /// <summary>
        /// Returns the EntryId of the selector field in the cached field group, or 0 when the group
        /// is unknown, has no fields or has no selector field. Single throws if the group ID
        /// appears twice or the group holds more than one selector field.
        /// </summary>
        public static long GetSelectorFieldIdFromCatalogFG(long FieldGroupId, string CultureID)
        {
            long FieldId = 0;
            var cachedGroups = new FieldGroupsOfItemsService().GetFieldGroupModels(); ;

            if (cachedGroups.Any(fg => fg.EntryId == FieldGroupId))
            {
                var cachedFields = cachedGroups.Where(fg => fg.EntryId == FieldGroupId).Single().Fields;
                if (cachedFields.Count() > 0)
                {
                    if (cachedFields.Any(fld => fld.IsSelectorField == true))
                    {
                        FieldId = cachedFields.Where(fld => fld.IsSelectorField == true).Single().EntryId;
                    }
                }
            }
            return FieldId;
        }

        

        /// <summary>
        /// Builds one search result per contract the user belongs to, each with an edit flag from
        /// Utils.UserCanEditContract, so there is one permission check per contract.
        /// </summary>
        public List<ContractSearchResult> GetAllContractsOfCurrentUser(InfoPipe infoPipe)
        {
            
            List<long> userContractIDs = Contracts.GetAllContractsOfUser((int)infoPipe.User.ID.Value);
            List<ContractSearchResult> contractSearchResults = new List<ContractSearchResult>();


            foreach (long contractID in userContractIDs)
            {
                contractSearchResults.Add(new ContractSearchResult(contractID, Utils.UserCanEditContract(contractID, infoPipe), infoPipe.User.ID.Value));
            }
            return contractSearchResults;
        }

        public int GetContractsCountOfUser(InfoPipe infoPipe)
        {
            // The explicit cast of the nullable user ID throws when it is empty.
            return Contracts.GetContractsCountOfUser((int)infoPipe.User.ID);
        }
        /// <summary>
        /// Counts every contract in the system; breakOnCreateNewItem compares this with the license
        /// maximum.
        /// </summary>
        public int GetContractsCountTotal()
        {
            return Contracts.GetAllContractsCount();
        }

        /// <summary>
        /// Copies a named template into the temp folder under a fresh GUID file name, fills its
        /// tags with contract data and returns that file name without its folder. Returns null when
        /// the contract is null, the template name is empty, the template cache is missing or
        /// empty, or no template has that name; no temp file is created in those cases.
        /// </summary>
        public string MergeContractInWordDoc(TopContractsBLBase.InfoPipe infoPipe, AlveNia.Contract contract, string DocTemplate)
        {
            TopContractsStorage.StorageManager storageManager = new TopContractsStorage.StorageManager();

            // A GUID name keeps separate merges from writing to the same temp file.
            string fileName = Path.Combine(storageManager.TempFilePath, Guid.NewGuid() + ".docx");
            // Texts are looked up in the user's default culture, not InfoPipe.CultureIdentifier.
            string cultureID = infoPipe.User.DefaultCultureIdentifier;
            if (contract != null && !String.IsNullOrEmpty(DocTemplate))
            {
                if (AlveNia.ApplicationCachedData.WordDocTemplatesName == null)
                    return null;
                if (AlveNia.ApplicationCachedData.WordDocTemplatesName.Count == 0)
                    return null;
                var templateDoc = AlveNia.ApplicationCachedData.WordDocTemplatesName.Where(wt => wt.TemplateName == DocTemplate).FirstOrDefault();
                if (templateDoc == null)
                    return null;

                // The template is copied first so the original is never edited.
                File.Copy(templateDoc.FileName, fileName);

                // The copy is opened for editing and wrapped in AnalyzedWordDoc, which exposes the
                // tags found in the document.
                DocumentFormat.OpenXml.Packaging.WordprocessingDocument wordDoc = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(fileName, true);
                OpenXMLManager.AnalyzedWordDoc wordTransformation = new OpenXMLManager.AnalyzedWordDoc(ref wordDoc);

                //replace primary tags
                var status = (from st in AlveNia.SystemTables.Statuses.Get(true).Entries where st.ID == contract.Properties.StatusID select st.EntryTexts[cultureID].DescShort).First();
                // Status and type names are looked up by ID in the system tables in the user's
                // culture; First() throws when no entry matches.
                wordTransformation.ReplaceHyperLinks(OpenXMLManager.TagType.ContractStatus, status);
                var contractype = (from ct in AlveNia.SystemTables.ContractTypes.Get(true).Entries where ct.ID == contract.Properties.ContractTypeID select ct.EntryTexts[cultureID].DescShort).First();
                wordTransformation.ReplaceHyperLinks(OpenXMLManager.TagType.ContractType, contractype);

                // The primary tags get the contract ID, title and description.
                wordTransformation.ReplaceHyperLinks(OpenXMLManager.TagType.ContractID, contract.Properties.ContractID.ToString());
                wordTransformation.ReplaceHyperLinks(OpenXMLManager.TagType.ContractTitle, contract.Properties.Name);
                wordTransformation.ReplaceHyperLinks(OpenXMLManager.TagType.ContractDescription, contract.Properties.Description);

                // Each ContractField tag carries GroupID, FieldID and CatalogFieldID attributes; a
                // tag whose group is not on the contract, for example one removed by role
                // trimming, is left in the document unchanged.
                foreach (OpenXMLManager.Tag tagField in wordTransformation.Tags.Where(t => t.Type == OpenXMLManager.TagType.ContractField))
                {
                    var group = contract.ContractFieldGroups.FirstOrDefault(cfg => cfg.EntryId == Convert.ToInt32(tagField.Attributes.First(tg => tg.Key == "GroupID").Value));
                    if (group != null)
                    {
                        var cachedGroup = new AlbeRio.FieldGroupsOfItemsService().GetFieldGroupModels().SingleOrDefault(fgl => fgl.EntryId == group.EntryId);
                        long fieldId = Convert.ToInt32(tagField.Attributes.First(tg => tg.Key == "FieldID").Value);
                        long catalogFieldId = Convert.ToInt32(tagField.Attributes.First(tg => tg.Key == "CatalogFieldID").Value);
                        // Formatting is done by GetFieldValueForTableCell, then the tag's parent
                        // element gets the resulting text.
                        string fieldValueForCell = GetFieldValueForTableCell(fieldId, catalogFieldId, ref contract, ref cachedGroup, ref group, cultureID);

                        wordTransformation.ReplaceDocElement(tagField.ParentElement, fieldValueForCell);
                    }
                }

                // A ContractGroup tag renders a whole field group as a table, either inside the
                // table the tag already sits in or in a new one at the end of the body.
                foreach (OpenXMLManager.Tag tagGroup in wordTransformation.Tags.Where(t => t.Type == OpenXMLManager.TagType.ContractGroup))
                {
                    var group = contract.ContractFieldGroups.FirstOrDefault(cfg => cfg.EntryId == Convert.ToInt32(tagGroup.Attributes.First(tg => tg.Key == "ID").Value));
                    if (group != null)
                    {
                        var cachedGroup = new AlbeRio.FieldGroupsOfItemsService().GetFieldGroupModels().SingleOrDefault(fgl => fgl.EntryId == group.EntryId);
                        Dictionary<long, long> fieldIds = new Dictionary<long, long>();
                        bool allFields = true;
                        // Fields are sorted by name, so rows or columns appear in alphabetical
                        // order.
                        var cachedFields = cachedGroup.Fields.OrderBy(fld => fld.FieldName).ToList();
                        // When TryParse cannot read the AllFields value it sets allFields to
                        // false, so only the fields named by nested tags are used.
                        bool.TryParse(tagGroup.Attributes.FirstOrDefault(tg => tg.Key == "AllFields").Value, out allFields);
                        if (allFields)
                        {
                            for (int i = 0; i < cachedFields.Count; i++)
                            {
                                var filedCache = cachedFields.ElementAt(i);
                                // Key is the field's EntryId and value its associated field ID, or
                                // 0; a catalog-linked field has both above zero. A repeated
                                // EntryId would make Add throw.
                                fieldIds.Add(filedCache.EntryId, filedCache.AssociatedToFieldID > 0 ? filedCache.AssociatedToFieldID : 0);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < cachedFields.Count; i++)
                            {
                                var filedCache = cachedFields.ElementAt(i);
                                // Only fields named by a nested Field tag whose FieldID matches
                                // are taken.
                                if (tagGroup.Tags.Any(t => t.Type == OpenXMLManager.TagType.Field && t.Attributes.Any(tg => tg.Key == "FieldID" && tg.Value == filedCache.EntryId.ToString())))
                                {
                                    fieldIds.Add(filedCache.EntryId, filedCache.AssociatedToFieldID > 0 ? filedCache.AssociatedToFieldID : 0);
                                }
                            }
                        }

                        // An existing table is reused: every row but the first is removed by
                        // deleting the row at index 1 each time, so a four-row table loses three
                        // rows and keeps its first row.
                        bool exists = OpenXMLManager.Tag.CheckExistanceInTable(tagGroup.ParentElement);
                        DocumentFormat.OpenXml.Wordprocessing.Table myTable = null;
                        if (exists)
                        {
                            myTable = OpenXMLManager.Tag.GetTableElement(tagGroup.ParentElement);
                            var tableGrid = myTable.Elements<DocumentFormat.OpenXml.Wordprocessing.TableGrid>().ElementAt(0);
                            if (tableGrid != null)
                            {
                                var rowsCount = myTable.Elements<DocumentFormat.OpenXml.Wordprocessing.TableRow>().Count();
                                if (rowsCount > 1)
                                {
                                    for (byte i = 1; i < rowsCount; i++)
                                    {
                                        myTable.Elements<DocumentFormat.OpenXml.Wordprocessing.TableRow>().ElementAt(1).Remove();
                                    }
                                }
                                // For a single-record group the first two grid columns get widths
                                // 33 and 67, which needs a grid with at least two columns.
                                if (cachedGroup.SingleRecord)
                                {
                                    var g1 = tableGrid.Elements<DocumentFormat.OpenXml.Wordprocessing.GridColumn>().ElementAt(0);
                                    g1.Width = "33";
                                    var g2 = tableGrid.Elements<DocumentFormat.OpenXml.Wordprocessing.GridColumn>().ElementAt(1);
                                    g2.Width = "67";
                                }
                            }
                        }
                        else
                        {
                            // A new table gets the TableGrid style and a width of 5000 in Pct
                            // units, which OOXML counts in fiftieths of a percent, so it spans the
                            // full width.
                            myTable = new DocumentFormat.OpenXml.Wordprocessing.Table();

                            DocumentFormat.OpenXml.Wordprocessing.TableProperties tblProp = new DocumentFormat.OpenXml.Wordprocessing.TableProperties(
                                            new DocumentFormat.OpenXml.Wordprocessing.TableStyle() { Val = "TableGrid" },
                                            new DocumentFormat.OpenXml.Wordprocessing.TableWidth() { Width = "5000", Type = DocumentFormat.OpenXml.Wordprocessing.TableWidthUnitValues.Pct });
                            myTable.AppendChild<DocumentFormat.OpenXml.Wordprocessing.TableProperties>(tblProp);

                            if (cachedGroup.SingleRecord)
                            {
                                var column1 = new DocumentFormat.OpenXml.Wordprocessing.GridColumn() { Width = "33" };
                                var column2 = new DocumentFormat.OpenXml.Wordprocessing.GridColumn() { Width = "67" };
                                var tableGrid = new DocumentFormat.OpenXml.Wordprocessing.TableGrid(column1, column2);
                                myTable.AppendChild<DocumentFormat.OpenXml.Wordprocessing.TableGrid>(tableGrid);
                            }

                            DocumentFormat.OpenXml.Wordprocessing.Body body = wordDoc.MainDocumentPart.Document.Body;
                            // The new table is appended at the end of the body, not where the tag
                            // was.
                            body.AppendChild<DocumentFormat.OpenXml.Wordprocessing.Table>(myTable);
                        }

                        // A single-record group writes one row per field, holding a name cell and
                        // a value cell.
                        if (cachedGroup.SingleRecord)  // Single record start
                        {
                            foreach (var fieldId in fieldIds)
                            {
                                DocumentFormat.OpenXml.Wordprocessing.TableRow singleRecordRow = new DocumentFormat.OpenXml.Wordprocessing.TableRow();

                                DocumentFormat.OpenXml.Wordprocessing.TableCell cellFieldName = null, cellFieldValue = null;
                                // For a catalog-linked field the key is the catalog field ID and
                                // the value the contract field ID; the contract field must match
                                // both, and the name cell reads "FieldName - CatalogFieldName".
                                if (fieldId.Key > 0 && fieldId.Value > 0)
                                {
                                    var fldType = cachedGroup.Fields.Single(c => c.EntryId == fieldId.Key && c.AssociatedToFieldID == fieldId.Value).FieldType;
                                    var grpFldVal = group.ContractFields.Single(c => c.EntryId == fieldId.Value && c.CatalogFieldID == fieldId.Key);
                                    string valueToWrite = string.Empty;

                                    // For a selector field FieldValue holds the ID of the chosen
                                    // record; its display text is looked up among the selector's
                                    // values, and no match leaves the cell empty.
                                    if (cachedGroup.Fields.Any(c => c.EntryId == fieldId.Key && c.AssociatedToFieldID == fieldId.Value && c.IsSelectorField == true))
                                    {
                                        if (!String.IsNullOrEmpty(grpFldVal.FieldValue))
                                        {
                                            List<AlveNia.EntityRecordValues> EntityValues = AlveNia.DataHandler.GetSelectorFieldValues(fieldId.Key, cultureID.Trim());
                                            if (EntityValues.Any(rec => rec.ContractID == Convert.ToInt64(grpFldVal.FieldValue)))
                                                valueToWrite = EntityValues.Single(rec => rec.ContractID == Convert.ToInt64(grpFldVal.FieldValue)).FieldValue;
                                        }
                                    }
                                    else
                                    {
                                        // Other types are formatted by kind: a list item's text in
                                        // the culture, Yes or No for booleans, a user's full name,
                                        // an event as name plus start date, an amount plus
                                        // currency text, otherwise the raw value.
                                        switch ((BelneVio.FieldTypes)fldType)
                                        {
                                            case BelneVio.FieldTypes.ListSingle:
                                                if (!String.IsNullOrEmpty(grpFldVal.FieldValue))
                                                {
                                                    CyleFen.FieldListItem fli = AlveNia.SystemTables.FieldListItem.GetEfFieldListItemByID(Convert.ToInt64(grpFldVal.FieldValue));
                                                    if (fli != null)
                                                    {
                                                        var fliltext = fli.FieldListItemsLNGs.Single(lng => lng.CultureId.Trim() == cultureID.Trim());
                                                        if (fliltext != null)
                                                            valueToWrite = fliltext.DescShort;
                                                    }
                                                }
                                                break;
                                            case BelneVio.FieldTypes.Boolean:
                                                // Only "1" reads as Yes; anything else, null
                                                // included, gives No.
                                                valueToWrite = grpFldVal.FieldValue == "1" ? RscActions.ResourceManager.GetString("Yes", new CultureInfo(cultureID.Trim())) : RscActions.ResourceManager.GetString("No", new CultureInfo(cultureID.Trim()));
                                                break;
                                            case BelneVio.FieldTypes.UserLink:
                                                if (grpFldVal.LinkedUserID > 0)
                                                {
                                                    var user = AlveNia.SystemTables.User.GetUserById(grpFldVal.LinkedUserID);
                                                    if (user != null)
                                                        valueToWrite = user.FullName;
                                                }
                                                break;
                                            case BelneVio.FieldTypes.EventLink:
                                                if (grpFldVal.LinkedEventID > 0)
                                                {
                                                    var linkedEvent = contract.ContractActivities.Single(usr => usr.EntryId == grpFldVal.LinkedEventID);
                                                    if (linkedEvent != null)
                                                        valueToWrite = string.Format("{0} [Starting: {1}]", linkedEvent.ActivityName, linkedEvent.ActivityStart.ToShortDateString());
                                                }
                                                break;
                                            case BelneVio.FieldTypes.Currency:
                                                {
                                                    valueToWrite = grpFldVal.FieldValue;
                                                    // An amount "1500" with a currency whose short text
                                                    // in the culture is "EUR" is written as "1500 EUR";
                                                    // with no currency or no text for the culture the
                                                    // bare amount stays.
                                                    if (grpFldVal.FieldCurrencyID > 0)
                                                    {
                                                        CyleFen.Currency currency = AlveNia.SystemTables.Currency.GetCurrencyByID(grpFldVal.FieldCurrencyID);
                                                        if (currency != null)
                                                        {
                                                            var currencyLng = currency.CurrenciesLNGs.SingleOrDefault(lng => lng.CultureId.Trim() == cultureID.Trim());
                                                            if (currencyLng != null)
                                                                valueToWrite += String.Format(" {0}", currencyLng.DescShort);
                                                        }
                                                    }
                                                    break;
                                                }
                                            default:
                                                valueToWrite = grpFldVal.FieldValue;
                                                break;
                                        }
                                    }


                                    cellFieldName = new DocumentFormat.OpenXml.Wordprocessing.TableCell(new DocumentFormat.OpenXml.Wordprocessing.Paragraph(
                                        new DocumentFormat.OpenXml.Wordprocessing.Run(
                                             new DocumentFormat.OpenXml.Wordprocessing.Text(String.Format("{0} - {1}", cachedGroup.Fields.Single(c => c.EntryId == fieldId.Key && c.AssociatedToFieldID == fieldId.Value).FieldName,
                                                                                                 cachedGroup.Fields.Single(c => c.EntryId == fieldId.Key && c.AssociatedToFieldID == fieldId.Value).CatalogFieldName)))));

                                    cellFieldValue = new DocumentFormat.OpenXml.Wordprocessing.TableCell(new DocumentFormat.OpenXml.Wordprocessing.Paragraph(
                                        new DocumentFormat.OpenXml.Wordprocessing.Run(
                                             new DocumentFormat.OpenXml.Wordprocessing.Text(valueToWrite))));
                                }
                                else
                                {
                                    // For a plain field the contract field is matched on EntryId
                                    // alone and the name cell holds just the field name.
                                    var fldType = cachedGroup.Fields.Single(c => c.EntryId == fieldId.Key && c.AssociatedToFieldID == fieldId.Value).FieldType;
                                    var grpFldVal = group.ContractFields.Single(c => c.EntryId == fieldId.Key);
                                    string valueToWrite = string.Empty;

                                    switch ((BelneVio.FieldTypes)fldType)
                                    {
                                        case BelneVio.FieldTypes.ListSingle:
                                            if (!String.IsNullOrEmpty(grpFldVal.FieldValue))
                                            {
                                                CyleFen.FieldListItem fli = AlveNia.SystemTables.FieldListItem.GetEfFieldListItemByID(Convert.ToInt64(grpFldVal.FieldValue));
                                                if (fli != null)
                                                {
                                                    var fliltext = fli.FieldListItemsLNGs.Single(lng => lng.CultureId.Trim() == cultureID.Trim());
                                                    if (fliltext != null)
                                                        valueToWrite = fliltext.DescShort;
                                                }
                                            }
                                            break;
                                        case BelneVio.FieldTypes.Boolean:
                                            valueToWrite = grpFldVal.FieldValue == "1" ? RscActions.ResourceManager.GetString("Yes", new CultureInfo(cultureID.Trim())) : RscActions.ResourceManager.GetString("No", new CultureInfo(cultureID.Trim()));
                                            break;
                                        case BelneVio.FieldTypes.UserLink:
                                            if (grpFldVal.LinkedUserID > 0)
                                            {
                                                var user = AlveNia.SystemTables.User.GetUserById(grpFldVal.LinkedUserID);
                                                if (user != null)
                                                    valueToWrite = user.FullName;
                                            }
                                            break;
                                        case BelneVio.FieldTypes.EventLink:
                                            if (grpFldVal.LinkedEventID > 0)
                                            {
                                                var linkedEvent = contract.ContractActivities.Single(usr => usr.EntryId == grpFldVal.LinkedEventID);
                                                if (linkedEvent != null)
                                                    valueToWrite = string.Format("{0} [Starting: {1}]", linkedEvent.ActivityName, linkedEvent.ActivityStart.ToShortDateString());
                                            }
                                            break;
                                        case BelneVio.FieldTypes.Currency:
                                            {
                                                valueToWrite = grpFldVal.FieldValue;
                                                if (grpFldVal.FieldCurrencyID > 0)
                                                {
                                                    CyleFen.Currency currency = AlveNia.SystemTables.Currency.GetCurrencyByID(grpFldVal.FieldCurrencyID);
                                                    if (currency != null)
                                                    {
                                                        var currencyLng = currency.CurrenciesLNGs.SingleOrDefault(lng => lng.CultureId.Trim() == cultureID.Trim());
                                                        if (currencyLng != null)
                                                            valueToWrite += String.Format(" {0}", currencyLng.DescShort);
                                                    }
                                                }
                                                break;
                                            }
                                        default:
                                            valueToWrite = grpFldVal.FieldValue;
                                            break;
                                    }

                                    cellFieldName = new DocumentFormat.OpenXml.Wordprocessing.TableCell(new DocumentFormat.OpenXml.Wordprocessing.Paragraph(
                                        new DocumentFormat.OpenXml.Wordprocessing.Run(
                                             new DocumentFormat.OpenXml.Wordprocessing.Text(String.Format("{0}", cachedGroup.Fields.Single(c => c.EntryId == fieldId.Key && c.AssociatedToFieldID == fieldId.Value).FieldName)))));

                                    cellFieldValue = new DocumentFormat.OpenXml.Wordprocessing.TableCell(new DocumentFormat.OpenXml.Wordprocessing.Paragraph(
                                        new DocumentFormat.OpenXml.Wordprocessing.Run(
                                             new DocumentFormat.OpenXml.Wordprocessing.Text(valueToWrite))));
                                }

                                // Each field's name and value cells make up one row of the table.
                                singleRecordRow.Append(cellFieldName, cellFieldValue);
                                myTable.Append(singleRecordRow);
                            }
                        }
                        else
                        {
                            // A multi-record group writes a header row of field names, then a row
                            // of values in the same column order.
                            DocumentFormat.OpenXml.Wordprocessing.TableRow fieldsRow = new DocumentFormat.OpenXml.Wordprocessing.TableRow();
                            foreach (var fieldId in fieldIds)
                            {
                                DocumentFormat.OpenXml.Wordprocessing.TableCell cellField = new DocumentFormat.OpenXml.Wordprocessing.TableCell(new DocumentFormat.OpenXml.Wordprocessing.Paragraph(
                                        new DocumentFormat.OpenXml.Wordprocessing.Run(
                                             new DocumentFormat.OpenXml.Wordprocessing.Text(cachedGroup.Fields.Single(c => c.EntryId == fieldId.Key && c.AssociatedToFieldID == fieldId.Value).FieldName))));
                                fieldsRow.Append(cellField);
                            }
                            myTable.Append(fieldsRow);

                            // The values go in a row of their own under the names.
                            fieldsRow = new DocumentFormat.OpenXml.Wordprocessing.TableRow();
                            // The values row is added to the table while still empty; cells
                            // appended to it afterwards still land in it, since it is the same
                            // object.
                            myTable.Append(fieldsRow);

                            foreach (var fieldId in fieldIds)
                            {
                                //When trying to merge a group record, where group has only connected Events Field,
                                //tye result is empty, due to fact that all events are saved in the ContractTable. 
                                //The code check for a value in ContractField, but because no value is assgned to the FieldValue,
                                //the Record is not added.

                                //For events this works as, we are using only the LinkedEvents (FieldType == VerEvent). 

                                if (fieldId.Key > 0 && fieldId.Value > 0)
                                {
                                    var fldType = cachedGroup.Fields.Single(c => c.EntryId == fieldId.Key && c.AssociatedToFieldID == fieldId.Value).FieldType;
                                    var grpFldVal = group.ContractFields.Single(c => c.EntryId == fieldId.Value && c.CatalogFieldID == fieldId.Key);
                                    string valueToWrite = string.Empty;

                                    // Same selector handling as in the single-record layout,
                                    // written as one cell of the values row.
                                    if (cachedGroup.Fields.Any(c => c.EntryId == fieldId.Key && c.AssociatedToFieldID == fieldId.Value && c.IsSelectorField == true))
                                    {
                                        if (!String.IsNullOrEmpty(grpFldVal.FieldValue))
                                        {
                                            List<AlveNia.EntityRecordValues> EntityValues = AlveNia.DataHandler.GetSelectorFieldValues(fieldId.Key, cultureID.Trim());
                                            if (EntityValues.Any(rec => rec.ContractID == Convert.ToInt64(grpFldVal.FieldValue)))
                                                valueToWrite = EntityValues.Single(rec => rec.ContractID == Convert.ToInt64(grpFldVal.FieldValue)).FieldValue;
                                        }
                                    }
                                    else
                                    {
                                        switch ((BelneVio.FieldTypes)fldType)
                                        {
                                            case BelneVio.FieldTypes.ListSingle:
                                                if (!String.IsNullOrEmpty(grpFldVal.FieldValue))
                                                {
                                                    CyleFen.FieldListItem fli = AlveNia.SystemTables.FieldListItem.GetEfFieldListItemByID(Convert.ToInt64(grpFldVal.FieldValue));
                                                    if (fli != null)
                                                    {
                                                        var fliltext = fli.FieldListItemsLNGs.Single(lng => lng.CultureId.Trim() == cultureID.Trim());
                                                        if (fliltext != null)
                                                            valueToWrite = fliltext.DescShort;
                                                    }
                                                }
                                                break;
                                            case BelneVio.FieldTypes.Boolean:
                                                valueToWrite = grpFldVal.FieldValue == "1" ? RscActions.ResourceManager.GetString("Yes", new CultureInfo(cultureID.Trim())) : RscActions.ResourceManager.GetString("No", new CultureInfo(cultureID.Trim()));
                                                break;
                                            case BelneVio.FieldTypes.UserLink:
                                                if (grpFldVal.LinkedUserID > 0)
                                                {
                                                    var user = AlveNia.SystemTables.User.GetUserById(grpFldVal.LinkedUserID);
                                                    if (user != null)
                                                        valueToWrite = user.FullName;
                                                }
                                                break;
                                            case BelneVio.FieldTypes.EventLink:
                                                if (grpFldVal.LinkedEventID > 0)
                                                {
                                                    var linkedEvent = contract.ContractActivities.Single(usr => usr.EntryId == grpFldVal.LinkedEventID);
                                                    if (linkedEvent != null)
                                                        valueToWrite = String.Format("{0} [Starting: {1}]", linkedEvent.ActivityName, linkedEvent.ActivityStart.ToShortDateString());
                                                }
                                                break;
                                            case BelneVio.FieldTypes.Currency:
                                                {
                                                    valueToWrite = grpFldVal.FieldValue;
                                                    if (grpFldVal.FieldCurrencyID > 0)
                                                    {
                                                        CyleFen.Currency currency = AlveNia.SystemTables.Currency.GetCurrencyByID(grpFldVal.FieldCurrencyID);
                                                        if (currency != null)
                                                        {
                                                            var currencyLng = currency.CurrenciesLNGs.SingleOrDefault(lng => lng.CultureId.Trim() == cultureID.Trim());
                                                            if (currencyLng != null)
                                                                valueToWrite += String.Format(" {0}", currencyLng.DescShort);
                                                        }
                                                    }
                                                    break;
                                                }
                                            default:
                                                valueToWrite = grpFldVal.FieldValue;
                                                break;
                                        }
                                    }
                                    DocumentFormat.OpenXml.Wordprocessing.TableCell cellField = new DocumentFormat.OpenXml.Wordprocessing.TableCell(new DocumentFormat.OpenXml.Wordprocessing.Paragraph(
                                        new DocumentFormat.OpenXml.Wordprocessing.Run(
                                             new DocumentFormat.OpenXml.Wordprocessing.Text(valueToWrite))));
                                    fieldsRow.Append(cellField);
                                }
                                else
                                {
                                    // Plain fields are matched on EntryId alone, as in the
                                    // single-record layout.
                                    var fldType = cachedGroup.Fields.Single(c => c.EntryId == fieldId.Key && c.AssociatedToFieldID == fieldId.Value).FieldType;
                                    var grpFldVal = group.ContractFields.Single(c => c.EntryId == fieldId.Key);
                                    string valueToWrite = string.Empty;

                                    switch ((BelneVio.FieldTypes)fldType)
                                    {
                                        case BelneVio.FieldTypes.ListSingle:
                                            if (!String.IsNullOrEmpty(grpFldVal.FieldValue))
                                            {
                                                CyleFen.FieldListItem fli = AlveNia.SystemTables.FieldListItem.GetEfFieldListItemByID(Convert.ToInt64(grpFldVal.FieldValue));
                                                if (fli != null)
                                                {
                                                    var fliltext = fli.FieldListItemsLNGs.Single(lng => lng.CultureId.Trim() == cultureID.Trim());
                                                    if (fliltext != null)
                                                        valueToWrite = fliltext.DescShort;
                                                }
                                            }
                                            break;
                                        case BelneVio.FieldTypes.Boolean:
                                            valueToWrite = grpFldVal.FieldValue == "1" ? RscActions.ResourceManager.GetString("Yes", new CultureInfo(cultureID.Trim())) : RscActions.ResourceManager.GetString("No", new CultureInfo(cultureID.Trim()));
                                            break;
                                        case BelneVio.FieldTypes.UserLink:
                                            if (grpFldVal.LinkedUserID > 0)
                                            {
                                                var user = AlveNia.SystemTables.User.GetUserById(grpFldVal.LinkedUserID);
                                                if (user != null)
                                                    valueToWrite = user.FullName;
                                            }
                                            break;
                                        case BelneVio.FieldTypes.EventLink:
                                            if (grpFldVal.LinkedEventID > 0)
                                            {
                                                var linkedEvent = contract.ContractActivities.Single(usr => usr.EntryId == grpFldVal.LinkedEventID);
                                                if (linkedEvent != null)
                                                    valueToWrite = string.Format("{0} [Starting: {1}]", linkedEvent.ActivityName, linkedEvent.ActivityStart.ToShortDateString());
                                            }
                                            break;
                                        case BelneVio.FieldTypes.Currency:
                                            {
                                                valueToWrite = grpFldVal.FieldValue;
                                                if (grpFldVal.FieldCurrencyID > 0)
                                                {
                                                    CyleFen.Currency currency = AlveNia.SystemTables.Currency.GetCurrencyByID(grpFldVal.FieldCurrencyID);
                                                    if (currency != null)
                                                    {
                                                        var currencyLng = currency.CurrenciesLNGs.SingleOrDefault(lng => lng.CultureId.Trim() == cultureID.Trim());
                                                        if (currencyLng != null)
                                                            valueToWrite += String.Format(" {0}", currencyLng.DescShort);
                                                    }
                                                }
                                                break;
                                            }
                                        default:
                                            valueToWrite = grpFldVal.FieldValue;
                                            break;
                                    }
                                    DocumentFormat.OpenXml.Wordprocessing.TableCell cellField = new DocumentFormat.OpenXml.Wordprocessing.TableCell(new DocumentFormat.OpenXml.Wordprocessing.Paragraph(
                                        new DocumentFormat.OpenXml.Wordprocessing.Run(
                                             new DocumentFormat.OpenXml.Wordprocessing.Text(valueToWrite))));
                                    fieldsRow.Append(cellField);
                                }
                            }

                        }


                        // The tag's runs are replaced by a single run holding the group name as a
                        // caption for the table.
                        var parentElement = tagGroup.ParentElement;
                        parentElement.RemoveAllChildren<DocumentFormat.OpenXml.Wordprocessing.Run>();
                        parentElement.AppendChild<DocumentFormat.OpenXml.Wordprocessing.Run>(new DocumentFormat.OpenXml.Wordprocessing.Run(new DocumentFormat.OpenXml.Wordprocessing.Text(cachedGroup.FieldGroupName)));
                    }
                }

                string htmlPart = null;
                // The main part's XML is read in full and written back through a stream opened
                // with FileMode.Create, which empties the part before writing.
                using (StreamReader sr = new StreamReader(wordDoc.MainDocumentPart.GetStream()))
                {
                    htmlPart = sr.ReadToEnd();
                }
                using (StreamWriter sw = new StreamWriter(wordDoc.MainDocumentPart.GetStream(FileMode.Create)))
                {
                    sw.Write(htmlPart);
                }
                // Closing the document writes the changes to the temp file.
                wordDoc.Close();
            }
            else
                return null;

            // Only the file name is returned; the file itself sits in the storage manager's temp
            // folder.
            return Path.GetFileName(fileName);

        }
        /// <summary>
        /// Formats one contract field for a ContractField tag. When both IDs are above zero the
        /// field is catalog-linked and only selector, ListSingle and Currency values get special
        /// formatting, other types give the raw value; otherwise the plain-field switch also
        /// handles Boolean, UserLink and EventLink.
        /// </summary>
        private string GetFieldValueForTableCell(long fieldId, long catalogFieldId, ref AlveNia.Contract contract, ref AlveNia.Models.ContractFieldGroupModels.FieldGroupViewModel cachedGroup, ref AlveNia.ContractFieldGroup group, string cultureID)
        {
            string valueToWrite = string.Empty;
            // In the catalog branch the cached field is found by EntryId equal to catalogFieldId
            // and AssociatedToFieldID equal to fieldId, and the contract field by both IDs; Single
            // throws if either is missing or repeated.
            if (fieldId > 0 && catalogFieldId > 0)
            {
                var fldType = cachedGroup.Fields.Single(c => c.EntryId == catalogFieldId && c.AssociatedToFieldID == fieldId).FieldType;
                var grpFldVal = group.ContractFields.Single(c => c.EntryId == fieldId && c.CatalogFieldID == catalogFieldId);

                // A selector field's FieldValue is a record ID that is mapped to the record's
                // display value; an empty value or no match gives an empty string.
                if (cachedGroup.Fields.Any(c => c.EntryId == catalogFieldId && c.AssociatedToFieldID == fieldId && c.IsSelectorField == true))
                {
                    if (!String.IsNullOrEmpty(grpFldVal.FieldValue))
                    {
                        List<AlveNia.EntityRecordValues> EntityValues = AlveNia.DataHandler.GetSelectorFieldValues(catalogFieldId, cultureID.Trim());
                        if (EntityValues.Any(rec => rec.ContractID == Convert.ToInt64(grpFldVal.FieldValue)))
                            valueToWrite = EntityValues.Single(rec => rec.ContractID == Convert.ToInt64(grpFldVal.FieldValue)).FieldValue;
                    }
                }
                else
                {
                    switch ((BelneVio.FieldTypes)fldType)
                    {
                        case BelneVio.FieldTypes.ListSingle:
                            if (!String.IsNullOrEmpty(grpFldVal.FieldValue))
                            {
                                CyleFen.FieldListItem fli = AlveNia.SystemTables.FieldListItem.GetEfFieldListItemByID(Convert.ToInt64(grpFldVal.FieldValue));
                                if (fli != null)
                                {
                                    var fliltext = fli.FieldListItemsLNGs.Single(lng => lng.CultureId.Trim() == cultureID.Trim());
                                    if (fliltext != null)
                                        valueToWrite = fliltext.DescShort;
                                }
                            }
                            break;
                        case BelneVio.FieldTypes.Currency:
                            {
                                // The amount is kept as stored and the currency's short text in
                                // the culture is appended when one is found.
                                valueToWrite = grpFldVal.FieldValue;
                                if (grpFldVal.FieldCurrencyID > 0)
                                {
                                    CyleFen.Currency currency = AlveNia.SystemTables.Currency.GetCurrencyByID(grpFldVal.FieldCurrencyID);
                                    if (currency != null)
                                    {
                                        var currencyLng = currency.CurrenciesLNGs.SingleOrDefault(lng => lng.CultureId.Trim() == cultureID.Trim());
                                        if (currencyLng != null)
                                            valueToWrite += String.Format(" {0}", currencyLng.DescShort);
                                    }
                                }
                                break;
                            }
                        default:
                            valueToWrite = grpFldVal.FieldValue;
                            break;
                    }
                }
            }
            else
            {
                // A plain field is found in the cache by EntryId equal to fieldId with
                // AssociatedToFieldID equal to catalogFieldId, and in the contract by EntryId
                // alone.
                var fldType = cachedGroup.Fields.Single(c => c.EntryId == fieldId && c.AssociatedToFieldID == catalogFieldId).FieldType;
                var grpFldVal = group.ContractFields.Single(c => c.EntryId == fieldId);

                switch ((BelneVio.FieldTypes)fldType)
                {
                    case BelneVio.FieldTypes.ListSingle:
                        if (!String.IsNullOrEmpty(grpFldVal.FieldValue))
                        {
                            CyleFen.FieldListItem fli = AlveNia.SystemTables.FieldListItem.GetEfFieldListItemByID(Convert.ToInt64(grpFldVal.FieldValue));
                            if (fli != null)
                            {
                                var fliltext = fli.FieldListItemsLNGs.Single(lng => lng.CultureId.Trim() == cultureID.Trim());
                                if (fliltext != null)
                                    valueToWrite = fliltext.DescShort;
                            }
                        }
                        break;
                    case BelneVio.FieldTypes.Boolean:
                        // Only "1" reads as Yes; any other value, null included, gives No.
                        valueToWrite = grpFldVal.FieldValue == "1" ? RscActions.ResourceManager.GetString("Yes", new CultureInfo(cultureID.Trim())) : RscActions.ResourceManager.GetString("No", new CultureInfo(cultureID.Trim()));
                        break;
                    case BelneVio.FieldTypes.UserLink:
                        if (grpFldVal.LinkedUserID > 0)
                        {
                            var user = AlveNia.SystemTables.User.GetUserById(grpFldVal.LinkedUserID);
                            if (user != null)
                                valueToWrite = user.FullName;
                        }
                        break;
                    case BelneVio.FieldTypes.EventLink:
                        if (grpFldVal.LinkedEventID > 0)
                        {
                            // The linked event is looked up among the contract's loaded activities
                            // and written as "name [Starting: short date]".
                            var linkedEvent = contract.ContractActivities.Single(usr => usr.EntryId == grpFldVal.LinkedEventID);
                            if (linkedEvent != null)
                                valueToWrite = string.Format("{0} [Starting: {1}]", linkedEvent.ActivityName, linkedEvent.ActivityStart.ToShortDateString());
                        }
                        break;
                    case BelneVio.FieldTypes.Currency:
                        {
                            valueToWrite = grpFldVal.FieldValue;
                            if (grpFldVal.FieldCurrencyID > 0)
                            {
                                CyleFen.Currency currency = AlveNia.SystemTables.Currency.GetCurrencyByID(grpFldVal.FieldCurrencyID);
                                if (currency != null)
                                {
                                    var currencyLng = currency.CurrenciesLNGs.SingleOrDefault(lng => lng.CultureId.Trim() == cultureID.Trim());
                                    if (currencyLng != null)
                                        valueToWrite += String.Format(" {0}", currencyLng.DescShort);
                                }
                            }
                            break;
                        }
                    default:
                        valueToWrite = grpFldVal.FieldValue;
                        break;
                }
            }

            // An empty string comes back when no branch sets a value.
            return valueToWrite;
        }

        #region QUARERA
        /// <summary>
        /// Returns a document of the contract and, through localFullPath, where its file sits under
        /// the contract's root folder. The user must be a member; under local storage the role also
        /// needs ViewDocs true and, when field groups link to the document, the right to view those
        /// groups; under Quarera those two checks are skipped.
        /// </summary>
        public AlveNia.ContractDoc GetContractDocByDocID(long contractID, long docID, TopContractsBLBase.InfoPipe InfoPipe, out string localFullPath)
        {
            if (InfoPipe == null)
                throw new BelneVio.ExceptionSecurityContractIdentifyChannel();

            if (!AlveNia.Contract.ContractExists(contractID))
                throw new BelneVio.ExceptionDataContractReadNoSuchContract();

            // -1 from the data layer means the user is not attached to the contract.
            long roleToRetrieve = AlveNia.Contract.GetRoleIDInContract(contractID, (int)InfoPipe.User.ID.Value);
            if (roleToRetrieve == -1)
                throw new BelneVio.ExceptionSecurityContractReadUserNotListed();

            AlveNia.SystemTables.Role role = new AlveNia.SystemTables.Role((int)roleToRetrieve, InfoPipe.CultureIdentifier);
            if (role == null)
                throw new BelneVio.ExceptionUnknownContractInit(new Exception("Role cannot be null"));

            bool isQuarera = false;

            #region QUARERA logic!
            // The storage type decides the branch: Quarera skips the view checks and refreshes
            // file information from storage first.
            if (TopContractsStorage.StorageManager.StorageDestinationType == BelneVio.Configuration.Sections.StorageConfig.StorageDestination.QuareraFileSystem)
                isQuarera = true;
            #endregion

            if (!isQuarera)
            {
                #region CODE for Local storage - not used for QUARERA
                if (role.ViewDocs == true)
                {
                    // The field groups that link to the document; an empty list means ViewDocs
                    // alone is enough.
                    List<CyleFen.FieldGroup> foundFieldGroups = AlveNia.Contract.GetFieldGroupList(contractID, docID);
                    if (foundFieldGroups.Count > 0 && !AlveNia.Contract.RolePermittedToViewContractFieldsDoc(foundFieldGroups, roleToRetrieve))
                        throw new BelneVio.ExceptionSecurityContractReadUserNotListed();
                }
                else
                {
                    throw new BelneVio.ExceptionSecurityContractReadUserNotListed();
                }
                #endregion
            }

            AlveNia.ContractDoc foundContractDocument = null;

            TopContractsStorage.StorageManager storageManager = new TopContractsStorage.StorageManager();

            if (isQuarera)
            {
                // Under Quarera the storage manager is asked for the contract's file information
                // before the document record is read.
                storageManager.GetFileInfos(contractID);

                foundContractDocument = AlveNia.Contract.GetContractDocByDocumentID(docID);

                // The local path joins the contract's root folder with the stored file name.
                localFullPath = Path.Combine(storageManager.BuildRootPath(contractID), foundContractDocument.FileName);

                return foundContractDocument;
            }

            foundContractDocument = AlveNia.Contract.GetContractDocByDocumentID(docID);
            // Under local storage the path is built the same way, after the view checks have
            // passed.
            localFullPath = Path.Combine(storageManager.BuildRootPath(contractID), foundContractDocument.FileName);

            return foundContractDocument;
        }

        #endregion

        public static void CreateLinkBetweenItems(InfoPipe infopipe, long sourceItemID, long targetItemID)
        {
            // Links are created in the data handler for the caller's organization.
            DataHandler dataHandler = new DataHandler(infopipe.AppPrefs.OrganizationIdentifier);
            dataHandler.CreateLinkBetweenItems(sourceItemID, targetItemID);
        }

        /// <summary>
        /// If one of the child contracts is deleted, delete all child items with appropriate parentcontracttype and Cascade if required
        /// </summary>
        public static void DeletedChildItemsWithCascadeIfRequired(List<ChildContract> childContracts, InfoPipe infopipe)
        {
            // Deletes each given child and, depth first, those of its children whose category is
            // set to auto-delete; grandchildren without that setting are left in place. A null
            // list does nothing.
            if (childContracts != null){
                foreach (ChildContract childContract in childContracts){
                    Role role = null;
                    Permissions permissions = null;

                    // Each child is reloaded through the full read path, so the user must be a
                    // member of every child with property rights or the call throws part way
                    // through.
                    Contract contract = GetContract(childContract.ContractID, infopipe, new ContractSectionPaging().SetDontPage(), out role, out permissions);
                    if (contract.ChildContracts != null && contract.ChildContracts.Count() > 0)
                    {
                        foreach (ChildContract child in contract.ChildContracts)
                        {
                            // Parent and child types go through
                            // GetParentContractTypeIDByContractTypeID before CategoryService
                            // decides on auto-delete.
                            long parentContractTypeID = AlveNia.Utilities.GetParentContractTypeIDByContractTypeID(contract.Properties.ContractTypeID);
                            long childContractTypeID = AlveNia.Utilities.GetParentContractTypeIDByContractTypeID(child.ContractTypeID);

                            if (new CategoryService().IsAutoDeleteCategoryChild(parentContractTypeID, childContractTypeID))
                            {
                                Role role2 = null;
                                Permissions permissions2 = null;

                                Contract contract2 = GetContract(child.ContractID, infopipe, new ContractSectionPaging().SetDontPage(), out role2, out permissions2);
                                // Recursion goes one level deeper before the grandchild itself is
                                // deleted, so the deepest items go first.
                                DeletedChildItemsWithCascadeIfRequired(contract2.ChildContracts, infopipe);
                                contract2.Deleted = true;
                                // Saved directly with auditing off, without SaveContract's
                                // permission checks or file cleanup.
                                contract2.Save((int)infopipe.User.ID.Value, false);
                            }
                        }
                    }

                    // The child passed in is deleted whatever its category rule says; only its own
                    // children depend on the auto-delete setting.
                    contract.Deleted = true;
                    contract.Save((int)infopipe.User.ID.Value, false);
                }
            }
        }
    }
}
