/*
 * Reads the roles for the current culture in two shapes. Name pairs come straight from the role
 * text table; models and DTOs are built from the Roles system table. The models and DTOs share
 * getRoles, which keeps only entries that hold a text in the culture, so the culture lookups in
 * GetRoleModels always find their key.
 */
using System.Collections.Generic;
using System.Linq;
using AlveNia.Models.RolesModels;
using AlveNia.RepositoryUtility;
using AlveNia.SystemTables;

namespace AlveNia.Repository
{
    /// <summary>
    /// Reads the roles in the current culture, opening a new context for each call.
    /// </summary>
    public class RoleRepository
    {
        public List<KeyValuePair<long, string>> GetRoleNames()
        {
            using (CyleFen.TopContractsV01Entities context = new CyleFen.TopContractsV01Entities())
            {
                // Same two-step projection as ItemTypeRepository.GetNames: filter, order by the
                // role's DisplayOrder and project on the server, then build each KeyValuePair in
                // memory. A role with no text in the current culture is left out.
                return context.RolesLNGs.AsNoTracking()
                    .Where(x => x.CultureId.Trim() == CultureRepositoryUtility.CurrentCultureID)
                    .OrderBy(x => x.Role.DisplayOrder)
                    .Select(x => new { ID = x.RoleID, Name = x.DescShort }).AsEnumerable()
                    .Select(x => new KeyValuePair<long, string>(x.ID, x.Name)).ToList();
            }
        }

        public List<RoleViewModel> GetRoleModels()
        {
            string culture = CultureRepositoryUtility.CurrentCultureID;
            // The culture is read once, so the filter in getRoles and the lookups here use the
            // same value. ID.Value throws if an entry has no ID. Limited turns a null LimitedRole
            // into false, while LimitedRole itself is copied unchanged.
            return getRoles().Select(x => new RoleViewModel
            {
                ID = x.ID.Value,
                ShortDescription = x.EntryTexts[culture].DescShort,
                LongDescription = x.EntryTexts[culture].DescLong,
                ExternalID = x.ExternalID,
                DisplayOrder = x.DisplayOrder,
                Inactive = x.Inactive,
                ViewProperties = x.ViewProperties,
                EditProperties = x.EditProperties,
                ViewActivities = x.ViewActivities,
                EditActivities = x.EditActivities,
                AddActivities = x.AddActivities,
                DeleteActivities = x.DeleteActivities,
                ViewTodos = x.ViewTodos,
                EditTodos = x.EditTodos,
                AddTodos = x.AddTodos,
                DeleteTodos = x.DeleteTodos,
                ViewAuth = x.ViewAuth,
                EditAuth = x.EditAuth,
                ViewDocs = x.ViewDocs,
                EditDocs = x.EditDocs,
                AddDocs = x.AddDocs,
                DeleteDocs = x.DeleteDocs,
                ViewApps = x.ViewApps,
                EditApps = x.EditApps,
                LimitedRole = x.LimitedRole,
                ViewGallery = x.ViewGallery,
                EditGallery = x.EditGallery,
                AddGallery = x.AddGallery,
                DeleteGallery = x.DeleteGallery,
                CanEdit = x.CanEdit,
                Limited = x.LimitedRole == true
            }).ToList();
        }

        public List<RoleDto> GetRoleDTOs()
        {
            return RoleDto.CreateListFromRole(getRoles());
        }

        /// <summary>
        /// Every role, inactive ones included, that has a text in the current culture.
        /// </summary>
        private List<Role> getRoles()
        {
            string culture = CultureRepositoryUtility.CurrentCultureID;
            using (CyleFen.TopContractsV01Entities context = new CyleFen.TopContractsV01Entities())
            {
                // ToList runs the culture filter before the using block disposes the context.
                return Roles.Get(true, true, false, culture, context).Entries.Where(x => x.EntryTexts.ContainsKey(culture)).ToList();
            }
        }
    }
}
