/*
 * Maps MSOfficeTemplate entries into serializable objects that hold template metadata, audit
 * fields, file details and the IDs of contract types the template is visible to. Both constructors
 * create the visibility list, so it is never null after construction. Visibility IDs are copied
 * only when the template is not mapped to all types. The static list helper runs the base-level
 * batch routine before building each object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BelneVio;


namespace AlveNia.SystemTables
{
    [Serializable]
    public class MSOfficeTemplateDto : SysTableEntryBaseOfBaseDto
    {
        /// <summary>
        /// This class declares its own int ID, which the constructor fills from the template.
        /// </summary>
        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int MSOfficeTemplateType { get; set; }
        public string MSOfficeFileType { get; set; }
        public string CultureID { get; set; }
        public bool IsShared { get; set; }
        public Int64 UserID { get; set; }
        public string FilePath { get; set; }
        public string ExternalID { get; set; }
        public bool IsMappedToAll { get; set; }
        public DateTime Created { get; set; }
        public DateTime Updated { get; set; }
        public Int64 CreatedBy { get; set; }
        public Int64 UpdatedBy { get; set; }
        public Guid OrganizationIdentifier { get; set; }

        //==Foreign

        public string UserName { get; internal set; }

        public string FileName { get; internal set; }
        public long FileSize { get; internal set; }

        /// <summary>
        /// Empty when IsMappedToAll is true. Otherwise it holds the specific contract type IDs
        /// copied from the template.
        /// </summary>
        public List<Int64> ContractTypeIDsVisible { get; set; }

        public MSOfficeTemplateDto()
        { 
            ContractTypeIDsVisible = new List<Int64>();
        }

        /// <summary>
        /// The list is created before the type check. An entry that is not an MSOfficeTemplate
        /// still ends up with an empty list rather than null.
        /// </summary>
        public MSOfficeTemplateDto(SysTableEntryBaseOfBase baseEntry)
            : base(baseEntry) 
        {
            ContractTypeIDsVisible = new List<Int64>();

            if (baseEntry is MSOfficeTemplate)
            {
                MSOfficeTemplate reportInfo = (MSOfficeTemplate)baseEntry;
                ID = reportInfo.ID;
                Name = reportInfo.Name;
                MSOfficeTemplateType = reportInfo.MSOfficeTemplateType;
                MSOfficeFileType = reportInfo.MSOfficeFileType;
                CultureID = reportInfo.CultureID;
                IsShared = reportInfo.IsShared;
                Description = reportInfo.Description;
                
                Name = reportInfo.Name;
                FilePath = reportInfo.FilePath;
                ExternalID = reportInfo.ExternalID;
                IsMappedToAll = reportInfo.IsMappedToAll;

                // IsMappedToAll is assigned just above, so this test uses the value copied from
                // the template. With a value of true, any IDs on the source are ignored.
                if (!IsMappedToAll)
                {
                    // AddRange copies the IDs into this object's own list. Later changes to the
                    // source list do not show up here.
                    ContractTypeIDsVisible.AddRange(reportInfo.ContractTypeIDsVisible);
                }
                
                Created = reportInfo.Created;
                CreatedBy = reportInfo.CreatedBy;
                Updated = reportInfo.Updated;
                UpdatedBy = reportInfo.UpdatedBy;
                UserID = reportInfo.UserID;
                OrganizationIdentifier = reportInfo.OrganizationIdentifier;

                FileName = reportInfo.FileName;
                FileSize = reportInfo.FileSize;

                UserName = reportInfo.UserName;
            }
        }

        #region Static functions

        /// <summary>
        /// Keeps the input order, with one object per template.
        /// </summary>
        public static List<MSOfficeTemplateDto> CreateListFromReportsInfoes(List<MSOfficeTemplate> list)
        {
            List<SysTableEntryBaseOfBase> baseList = list.Cast<SysTableEntryBaseOfBase>().ToList();

            //Get the entry texts in one go, to save DB calls
            SysTableEntryBaseOfBaseDto.CreateListFromSysTableEntryBase(baseList);

            List<MSOfficeTemplateDto> returnList = new List<MSOfficeTemplateDto>();

            foreach (MSOfficeTemplate reportInfo in list)
            {
                MSOfficeTemplateDto baseObj = new MSOfficeTemplateDto(reportInfo);
                returnList.Add(baseObj);
            }

            return returnList;
        }

        #endregion Static functions
    }
}
