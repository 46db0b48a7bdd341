/*
 * Holds the role table as a list of Role records and converts between RoleDto lists and that list
 * in both directions. The constructor wraps each incoming DTO in a Role. GetDtoList rebuilds one
 * RoleDto per Role, copying the common record flags and every view, edit, add and delete
 * permission.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using BelneVio;
using AlveNia;
using YAXLib;

namespace DralaLix
{
    #region Roles
    [Serializable]
    [XmlRoot("Roles")]
    public class Roles : SystemTableBase
    {
        /// <summary>
        /// A null records argument leaves Records empty rather than null, and each RoleDto becomes
        /// one Role through its constructor.
        /// </summary>
        public Roles(string CultureIdentifier, List<RoleDto> records = null) : base(CultureIdentifier)
        {
            Records = new List<Role>();
            if (records != null)
            {
                foreach (RoleDto rec in records)
                {
                    Records.Add(new Role(rec));
                }
            }
        }
        public List<Role> Records;
        /// <summary>
        /// Records starts empty here too, so callers can add to it without a null check.
        /// </summary>
        public Roles()
        {
            Records = new List<Role>();
        }
        public List<RoleDto> GetDtoList()
        {
            List<RoleDto> ReturnList = new List<RoleDto>();
            foreach (var op in Records)
            {
                // EntryTexts gets exactly one entry holding this record's long and short
                // descriptions; the CultureIdentifier given to the constructor plays no part in
                // this mapping.
                var record = new RoleDto()
                {
                    Deleted = op.Deleted,
                    DisplayOrder = op.DisplayOrder,
                    ExternalID = op.ExternalID,
                    ID = op.ID,
                    Inactive = op.Inactive,
                    Locked = op.Locked,
                    New = op.New,
                    EntryTexts = new List<SysTableEntryText> { new SysTableEntryText { DescLong = op.LongDescription, DescShort = op.ShortDescription } },
                    LimitedRole = op.LimitedRole,
                    ViewProperties = op.ViewProperties,
                    EditProperties = op.EditProperties,
                    ViewActivities = op.ViewActivities,
                    EditActivities = op.EditActivities,
                    AddActivities = op.AddActivities,
                    DeleteActivities = op.DeleteActivities,
                    ViewTodos = op.ViewTodos,
                    EditTodos = op.EditTodos,
                    AddTodos = op.AddTodos,
                    DeleteTodos = op.DeleteTodos,
                    ViewAuth = op.ViewAuth,
                    EditAuth = op.EditAuth,
                    ViewDocs = op.ViewDocs,
                    EditDocs = op.EditDocs,
                    AddDocs = op.AddDocs,
                    DeleteDocs = op.DeleteDocs,
                    ViewApps = op.ViewApps,
                    EditApps = op.EditApps,
                    ViewGallery = op.ViewGallery,
                    EditGallery = op.EditGallery,
                    AddGallery = op.AddGallery,
                    DeleteGallery = op.DeleteGallery,
                };
                ReturnList.Add(record);
            }
            // An empty Records list yields an empty, non-null list.
            return ReturnList;
        }
    }
    #endregion
}
