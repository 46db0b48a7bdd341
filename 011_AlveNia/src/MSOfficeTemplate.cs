/*
 * Represents one Office document template and fills it from one of two sources. The constructor
 * that takes a base system-table DTO copies values only when the DTO is an MSOfficeTemplateDto,
 * and getListFromDto applies that constructor to a whole list. The constructor that takes a
 * CyleFen.MSOfficeTemplate entity goes through initDataFields. That method asks
 * GetMSOfficeTemplateFilePathByID for the file's local path, reads the file's name and size from
 * disk, builds the user's display name and gathers the visible contract type IDs. Each data-access
 * method reuses a TopContractsV01Entities passed in, or else creates one from
 * Utilities.getTestEnvName applied to the argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneVio;
using CyleFen;
using System.IO;
using TopContractsStorage;

namespace AlveNia
{
    public class MSOfficeTemplate : SysTableEntryBaseOfBase
    {
        /// <summary>
        /// The parameterless constructor leaves this null and the other two start it empty. The
        /// entity path adds to it only when IsMappedToAll is false, so an empty list there means
        /// either mapped to all or no mapping rows.
        /// </summary>
        public List<long> ContractTypeIDsVisible;
        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int MSOfficeTemplateType { get; set; }
        /// <summary>
        /// From an entity this is the enumMSOfficeFileType member name for the stored number, or
        /// null if the number names no member. From a DTO it is copied as given.
        /// </summary>
        public string MSOfficeFileType { get; set; }
        public string CultureID { get; set; }
        public bool IsShared { get; set; }
        public long UserID { get; set; }
        /// <summary>
        /// On the entity path this is the computed local path under the storage folder, not the
        /// stored path, and it stays null if that lookup fails.
        /// </summary>
        public string FilePath { get; set; }
        public string ExternalID { get; set; }
        public bool IsMappedToAll { get; set; }

        public DateTime Created { get; set; }
        public DateTime Updated { get; set; }
        public long CreatedBy { get; set; }
        public long UpdatedBy { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }

        public string UserName { get; internal set; }
        public string FileName { get; internal set; }
        public long FileSize { get; internal set; }

        /// <summary>
        /// Sets nothing, so ContractTypeIDsVisible stays null and every other member keeps its
        /// default.
        /// </summary>
        public MSOfficeTemplate()
        { }

        public MSOfficeTemplate(SysTableEntryBaseOfBaseDto sysTableEntryDto)
            : base(sysTableEntryDto)
        {
            this.ContractTypeIDsVisible = new List<long>();
            // Any other DTO type still runs the base constructor, but these members stay at their
            // defaults and ContractTypeIDsVisible stays empty.
            if (sysTableEntryDto is SystemTables.MSOfficeTemplateDto)
            {
                SystemTables.MSOfficeTemplateDto biDto = (SystemTables.MSOfficeTemplateDto)sysTableEntryDto;
                this.ID = biDto.ID;
                this.Name = biDto.Name;
                this.MSOfficeTemplateType = biDto.MSOfficeTemplateType;
                this.MSOfficeFileType = biDto.MSOfficeFileType;
                this.Description = biDto.Description;
                this.CultureID = biDto.CultureID;
                this.IsShared = biDto.IsShared;
                this.Name = biDto.Name;
                this.FilePath = biDto.FilePath;
                this.ExternalID = biDto.ExternalID;
                this.IsMappedToAll = biDto.IsMappedToAll;
                // Replaces the empty list with whatever the DTO holds, which may be null.
                this.ContractTypeIDsVisible = biDto.ContractTypeIDsVisible;
                this.Created = biDto.Created;
                this.CreatedBy = biDto.CreatedBy;
                this.Updated = biDto.Updated;
                this.UpdatedBy = biDto.UpdatedBy;
                this.UserID = biDto.UserID;
                this.OrganizationIdentifier = biDto.OrganizationIdentifier;
                this.FileName = biDto.FileName;
                this.FileSize = biDto.FileSize;
                this.UserName = biDto.UserName;
            }
        }

        /// <summary>
        /// A null list gives an empty result; otherwise there is one entry per DTO, in input order.
        /// </summary>
        public static List<SysTableEntryBaseOfBase> getListFromDto(List<SystemTables.MSOfficeTemplateDto> list)
        {
            List<SysTableEntryBaseOfBase> returnedList = new List<SysTableEntryBaseOfBase>();
            if (list != null)
                foreach (SystemTables.MSOfficeTemplateDto dto in list)
                {
                    MSOfficeTemplate Mso = new MSOfficeTemplate(dto);
                    returnedList.Add(Mso);
                }
            return returnedList;
        }
        public MSOfficeTemplate(CyleFen.MSOfficeTemplate efMSOfficeTemplate, object contextOrConnectionString = null)
        {
            this.ContractTypeIDsVisible = new List<long>();
            initDataFields(efMSOfficeTemplate, contextOrConnectionString);
        }

        /// <summary>
        /// SingleOrDefault gives null when no row has this ID, and the other overload then sets
        /// nothing; more than one matching row throws.
        /// </summary>
        private void initDataFields(int ID, object contextOrConnectionString = null)
        {
            var context = (contextOrConnectionString is TopContractsV01Entities)
                                ? (TopContractsV01Entities)contextOrConnectionString
                                : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            var efMSOfficeTemplate = context.MSOfficeTemplates.SingleOrDefault(ri => ri.ID == ID);

            initDataFields(efMSOfficeTemplate, context);
        }
        private void initDataFields(CyleFen.MSOfficeTemplate efMSOfficeTemplate, object contextOrConnectionString = null)
        {
            var context = (contextOrConnectionString is TopContractsV01Entities)
                                ? (TopContractsV01Entities)contextOrConnectionString
                                : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            if (efMSOfficeTemplate != null)
            {
                // Any exception from the path lookup, including one for an ID with no row, is
                // swallowed, which leaves localFullPath null and FileName and FileSize unset.
                string localFullPath = null;
                try
                {
                    MSOfficeTemplate.GetMSOfficeTemplateFilePathByID(efMSOfficeTemplate.ID, out localFullPath);
                }
                catch { }

                this.ID = efMSOfficeTemplate.ID;
                this.Name = efMSOfficeTemplate.Name;
                this.Description = efMSOfficeTemplate.Description;
                this.MSOfficeTemplateType = efMSOfficeTemplate.MSOfficeTemplateType;
                this.MSOfficeFileType = System.Enum.GetName(typeof(enumMSOfficeFileType), efMSOfficeTemplate.MSOfficeFileType);
                this.FilePath = localFullPath;
                this.IsShared = efMSOfficeTemplate.IsShared;
                this.CultureID = efMSOfficeTemplate.CultureID;

                this.ExternalID = efMSOfficeTemplate.ExternalID;
                this.IsMappedToAll = efMSOfficeTemplate.IsMappedToAll;
                this.Created = efMSOfficeTemplate.Created;
                this.CreatedBy = efMSOfficeTemplate.CreatedBy;
                this.OrganizationIdentifier = efMSOfficeTemplate.OrganizationIdentifier;
                this.Updated = efMSOfficeTemplate.Updated;
                this.UpdatedBy = efMSOfficeTemplate.UpdatedBy;
                this.UserID = efMSOfficeTemplate.UserID;

                // Name and size come from the file actually on disk, so a missing file leaves
                // FileName null and FileSize zero.
                if (localFullPath != null && File.Exists(localFullPath))
                {
                    var fileInfo = new FileInfo(localFullPath);
                    this.FileName = fileInfo.Name;
                    this.FileSize = fileInfo.Length;
                }
                // For example, first name A and last name B give "A B"; without a linked user the
                // name is null.
                if (efMSOfficeTemplate.User != null)
                    this.UserName = efMSOfficeTemplate.User.FirstName + " " + efMSOfficeTemplate.User.LastName;
                else
                    this.UserName = null;

                // When the template is mapped to all contract types the list stays empty;
                // otherwise each mapping row adds its ContractTypeID.
                if (!efMSOfficeTemplate.IsMappedToAll)
                {
                    if (efMSOfficeTemplate.MSOfficeTemplateContractTypes != null)
                    {
                        foreach (var ct in efMSOfficeTemplate.MSOfficeTemplateContractTypes)
                        {
                            this.ContractTypeIDsVisible.Add(ct.ContractTypeID);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the path stored on the row. Through localFullPath it also gives that file's name
        /// placed under StorageManager's DocTemplatesPath, keeping only the file-name part of the
        /// stored path. FirstOrDefault yields null when the ID is missing, and reading its FilePath
        /// then throws.
        /// </summary>
        public static string GetMSOfficeTemplateFilePathByID(long id, out string localFullPath, object contextOrConnectionString = null)
        {
            var context = (contextOrConnectionString is TopContractsV01Entities)
                      ? (TopContractsV01Entities)contextOrConnectionString
                      : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            CyleFen.MSOfficeTemplate template = context.MSOfficeTemplates.Where(x => x.ID == id).FirstOrDefault();

            var templateLocalPath = new StorageManager().DocTemplatesPath;
            // For example, a stored path "x/a.docx" with folder "/T" gives "/T/a.docx".
            localFullPath = Path.Combine(templateLocalPath, Path.GetFileName(template.FilePath));

            return template.FilePath;
        }

    }

}
