using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using BelneVio.Configuration.Sections;
using TopContractsStorage;

namespace AlveNia
{
    /// <summary>
    /// The contract's lookups and updates that the business layer calls by contract or document ID.
    /// </summary>
    public partial class Contract
    {
        /// <summary>
        /// Set when the documents come from an outside file system instead of the contract's rows.
        /// </summary>
        [XmlIgnore]
        public bool InternalFilesNotAllowed { get; set; }

        [XmlIgnore]
        public StorageConfig.StorageDestination StorageDestinationType { get; set; }

        [XmlIgnore]
        public ExternalFilesStatus ExternalFilesRequestStatus { get; set; }

        private static CyleFen.TopContractsV01Entities getContext(object contextOrConnectionString)
        {
            return contextOrConnectionString is CyleFen.TopContractsV01Entities ? (CyleFen.TopContractsV01Entities)contextOrConnectionString : new CyleFen.TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
        }

        public static bool ContractExists(long ContractID, object contextOrConnectionString = null)
        {
            return getContext(contextOrConnectionString).Contracts.Any(c => c.ContractID == ContractID);
        }

        /// <summary>
        /// The user's role in the contract, or -1 when the user is not one of its users.
        /// </summary>
        public static long GetRoleIDInContract(long ContractID, long UserID, object contextOrConnectionString = null)
        {
            CyleFen.ContractUser contractUser = getContext(contextOrConnectionString).ContractUsers.FirstOrDefault(cu => cu.ContractID == ContractID && cu.UserID == UserID);
            return contractUser == null ? -1 : contractUser.RoleID;
        }

        /// <summary>
        /// True for an item whose type is not a catalog, and, with a root entity type, whose type
        /// belongs to that category.
        /// </summary>
        public static bool IsContract(long ContractID, long? rootEntityTypeID = null, object contextOrConnectionString = null)
        {
            return getContext(contextOrConnectionString).Contracts.Any(c => c.ContractID == ContractID && c.ContractType.IsCatalog != true
                && (rootEntityTypeID == null || c.ContractType.ParentContractTypeID == rootEntityTypeID));
        }

        public static string GetContractNameByID(long ContractID, object contextOrConnectionString = null)
        {
            return getContext(contextOrConnectionString).Contracts.Where(c => c.ContractID == ContractID).Select(c => c.Name).FirstOrDefault();
        }

        public static List<long> getContractsbyContractTypeID(long ContractTypeID, object contextOrConnectionString = null)
        {
            return getContext(contextOrConnectionString).Contracts.Where(c => c.ContractTypeID == ContractTypeID).Select(c => c.ContractID).ToList();
        }

        /// <summary>
        /// The contract's children and related contracts, walked as its relation tree.
        /// </summary>
        public static Tuple<List<ChildContract>, List<ContractRelation>> GetItemChildsAndRelated(long ContractID, object contextOrConnectionString = null)
        {
            CyleFen.TopContractsV01Entities context = getContext(contextOrConnectionString);
            ChildContract item = new ChildContract(ref context, context.Contracts.Single(c => c.ContractID == ContractID), new List<long>());
            return new Tuple<List<ChildContract>, List<ContractRelation>>(item.ChildContracts ?? new List<ChildContract>(), item.ContractRelations ?? new List<ContractRelation>());
        }

        public static ContractApplication GetApplications(long ContractID, int ApplicationID, object contextOrConnectionString = null)
        {
            CyleFen.TopContractsV01Entities context = getContext(contextOrConnectionString);
            CyleFen.ContractApplication efApplication = context.ContractApplications.FirstOrDefault(a => a.ContractID == ContractID && a.ApplicationID == ApplicationID);
            return efApplication == null ? null : new ContractApplication(efApplication, context);
        }

        public static ContractDoc GetContractDocByDocumentID(long DocumentID, object contextOrConnectionString = null)
        {
            CyleFen.TopContractsV01Entities context = getContext(contextOrConnectionString);
            CyleFen.ContractDoc efDoc = context.ContractDocs.FirstOrDefault(d => d.DocumentID == DocumentID);
            return efDoc == null ? null : new ContractDoc(efDoc, context);
        }

        /// <summary>
        /// The field groups of the contract that hold a field linked to the document.
        /// </summary>
        public static List<CyleFen.FieldGroup> GetFieldGroupList(long ContractID, long DocumentID, object contextOrConnectionString = null)
        {
            return getContext(contextOrConnectionString).ContractFields.Where(f => f.ContractID == ContractID && f.LinkedDocumentID == DocumentID)
                .Select(f => f.FieldGroup).Distinct().ToList();
        }

        /// <summary>
        /// True when the role may view every one of the groups: groups open to all roles, or mapped
        /// to the role with view rights.
        /// </summary>
        public static bool RolePermittedToViewContractFieldsDoc(List<CyleFen.FieldGroup> FieldGroups, long RoleID)
        {
            return FieldGroups.All(g => g.RolesVisibility == 1 || g.FieldGroupsRolesMAPs.Any(m => m.RoleID == RoleID && m.AllowView));
        }

        /// <summary>
        /// Copies the base contract's field values into the new contract, for the groups that the
        /// new contract's type shows (groups visible to all types or mapped to it).
        /// </summary>
        public static void CopyContractFields(long BaseContractID, long NewContractID, long BaseContractTypeID, long NewContractTypeID, string CultureIdentifier, object contextOrConnectionString = null)
        {
            CyleFen.TopContractsV01Entities context = getContext(contextOrConnectionString);
            CyleFen.Contract newContract = context.Contracts.Single(c => c.ContractID == NewContractID);
            foreach (CyleFen.ContractField field in context.ContractFields.Where(f => f.ContractID == BaseContractID
                && (f.FieldGroup.ContractTypeVisibility == 1 || f.FieldGroup.FieldGroupsContractTypesMAPs.Any(m => m.ContractTypeID == NewContractTypeID))).ToList())
            {
                newContract.ContractFields.Add(new CyleFen.ContractField()
                {
                    OrganizationIdentifier = field.OrganizationIdentifier,
                    FieldGroupID = field.FieldGroupID,
                    FieldID = field.FieldID,
                    RecordCounter = field.RecordCounter,
                    FieldValue = field.FieldValue,
                    FieldValueNumeric = field.FieldValueNumeric,
                    FieldValueDate = field.FieldValueDate,
                    FieldCurrencyID = field.FieldCurrencyID,
                    LinkedUserID = field.LinkedUserID,
                    CatalogFieldID = field.CatalogFieldID,
                    UpdateDate = DateTime.Now,
                    UpdateUserID = field.UpdateUserID
                });
            }
            context.SaveChanges();
        }

        /// <summary>
        /// Points the copied documents of a new contract at the new contract's folder.
        /// </summary>
        public static void UpdateCopyContractDocDirectory(long ContractID, object contextOrConnectionString = null)
        {
            CyleFen.TopContractsV01Entities context = getContext(contextOrConnectionString);
            string folder = new StorageManager().BuildRootPath(ContractID);
            foreach (CyleFen.ContractDoc doc in context.ContractDocs.Where(d => d.ContractID == ContractID).ToList())
            {
                doc.FileDirectory = folder;
            }
            context.SaveChanges();
        }

        /// <summary>
        /// A copied document carries its source document after a "^^||^^" divider in its
        /// external ID; the divider and what follows are removed once the copy is saved.
        /// </summary>
        public static void RemoveContractDocsDividerIfAny(long ContractID, object contextOrConnectionString = null)
        {
            CyleFen.TopContractsV01Entities context = getContext(contextOrConnectionString);
            foreach (CyleFen.ContractDoc doc in context.ContractDocs.Where(d => d.ContractID == ContractID && d.ExternalID.Contains("^^||^^")).ToList())
            {
                doc.ExternalID = doc.ExternalID.Substring(0, doc.ExternalID.IndexOf("^^||^^"));
            }
            context.SaveChanges();
        }

        public static void UpdateDocFileName(long DocumentID, string FileName, object contextOrConnectionString = null)
        {
            CyleFen.TopContractsV01Entities context = getContext(contextOrConnectionString);
            CyleFen.ContractDoc doc = context.ContractDocs.Single(d => d.DocumentID == DocumentID);
            doc.FileName = FileName;
            doc.FileDirectory = new StorageManager().BuildRootPath(doc.ContractID);
            context.SaveChanges();
        }

        public static void UpdateGalleryImageFilePath(long GalleryID, string FilePath, object contextOrConnectionString = null)
        {
            CyleFen.TopContractsV01Entities context = getContext(contextOrConnectionString);
            foreach (CyleFen.ContractGalleryImage image in context.ContractGalleryImages.Where(i => i.GalleryID == GalleryID).ToList())
            {
                image.FileDirectory = FilePath;
            }
            context.SaveChanges();
        }

        public long SaveEntityRecord(int UserID, bool AllowChangeAuditing, object contextOrConnectionString = null)
        {
            return Save(UserID, AllowChangeAuditing, contextOrConnectionString);
        }

        public List<ContractUser> GetAllContractUsers(long ContractID, string CultureIdentifier, object contextOrConnectionString = null)
        {
            CyleFen.TopContractsV01Entities context = getContext(contextOrConnectionString);
            return context.ContractUsers.Where(cu => cu.ContractID == ContractID).ToList().Select(cu => new ContractUser(cu, context)).ToList();
        }

        /// <summary>
        /// The contracts of a category: those whose contract type has it as parent.
        /// </summary>
        public static List<ContractInfo> GetContractsInfo(long categoryID, object contextOrConnectionString = null)
        {
            return getContext(contextOrConnectionString).Contracts.Where(c => c.ContractType.ParentContractTypeID == categoryID)
                .Select(c => new ContractInfo() { ContractID = c.ContractID, Name = c.Name, ContractTypeID = c.ContractTypeID }).ToList();
        }

        public List<ContractInfo> GetContractsInfo(List<long> ContractIDs, object contextOrConnectionString = null)
        {
            return getContext(contextOrConnectionString).Contracts.Where(c => ContractIDs.Contains(c.ContractID))
                .Select(c => new ContractInfo() { ContractID = c.ContractID, Name = c.Name, ContractTypeID = c.ContractTypeID }).ToList();
        }

        public Dictionary<long, ContractProperties> GetAllContractProperties(object contextOrConnectionString = null)
        {
            CyleFen.TopContractsV01Entities context = getContext(contextOrConnectionString);
            return context.Contracts.Select(c => c.ContractID).ToList().ToDictionary(id => id, id => new ContractProperties(id, null, context));
        }
    }
}
