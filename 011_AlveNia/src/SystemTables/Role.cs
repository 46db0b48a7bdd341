using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using BelneVio;
using CyleFen;

namespace AlveNia.SystemTables
{
    public class Role : SysTableEntryBase
    {
        public bool? ViewProperties { get; set; }
        public bool? EditProperties { get; set; }
        public bool? ViewActivities { get; set; }
        public bool? EditActivities { get; set; }
        public bool? AddActivities { get; set; }
        public bool? DeleteActivities { get; set; }
        public bool? ViewTodos { get; set; }
        public bool? EditTodos { get; set; }
        public bool? AddTodos { get; set; }
        public bool? DeleteTodos { get; set; }
        public bool? ViewAuth { get; set; }
        public bool? EditAuth { get; set; }
        public bool? ViewDocs { get; set; }
        public bool? EditDocs { get; set; }
        public bool? AddDocs { get; set; }
        public bool? DeleteDocs { get; set; }
        public bool? ViewApps { get; set; }
        public bool? EditApps { get; set; }
        public bool? LimitedRole { get; set; }
        public bool? ViewGallery { get; set; }
        public bool? EditGallery { get; set; }
        public bool? AddGallery { get; set; }
        public bool? DeleteGallery { get; set; }

        /// <summary>
        /// Only setCanEdit assigns this value. It stays false until a constructor path reaches that
        /// call.
        /// </summary>
        public bool CanEdit { get; internal set; }

        public Role() { }
        /// <summary>
        /// The flags are copied only when the DTO is a RoleDto. For any other SysTableEntryBaseDto
        /// only the base constructor runs, and CanEdit stays false.
        /// </summary>
        public Role(SysTableEntryBaseDto sysTableDto)
            : base(sysTableDto)
        {
            if (sysTableDto is RoleDto)
            {
                this.LimitedRole = (sysTableDto as RoleDto).LimitedRole;
                this.ViewProperties = (sysTableDto as RoleDto).ViewProperties;
                this.EditProperties = (sysTableDto as RoleDto).EditProperties;
                this.ViewActivities = (sysTableDto as RoleDto).ViewActivities;
                this.EditActivities = (sysTableDto as RoleDto).EditActivities;
                this.AddActivities = (sysTableDto as RoleDto).AddActivities;
                this.DeleteActivities = (sysTableDto as RoleDto).DeleteActivities;
                this.ViewTodos = (sysTableDto as RoleDto).ViewTodos;
                this.EditTodos = (sysTableDto as RoleDto).EditTodos;
                this.AddTodos = (sysTableDto as RoleDto).AddTodos;
                this.DeleteTodos = (sysTableDto as RoleDto).DeleteTodos;
                this.ViewAuth = (sysTableDto as RoleDto).ViewAuth;
                this.EditAuth = (sysTableDto as RoleDto).EditAuth;
                this.ViewDocs = (sysTableDto as RoleDto).ViewDocs;
                this.EditDocs = (sysTableDto as RoleDto).EditDocs;
                this.AddDocs = (sysTableDto as RoleDto).AddDocs;
                this.DeleteDocs = (sysTableDto as RoleDto).DeleteDocs;
                this.ViewApps = (sysTableDto as RoleDto).ViewApps;
                this.EditApps = (sysTableDto as RoleDto).EditApps;
                // Locked, Inactive, ExternalID and DisplayOrder are also taken from the RoleDto on
                // this path.
                this.Locked = (sysTableDto as RoleDto).Locked;
                this.Inactive = (sysTableDto as RoleDto).Inactive;
                this.ExternalID = (sysTableDto as RoleDto).ExternalID;
                this.DisplayOrder = (sysTableDto as RoleDto).DisplayOrder;
                this.ViewGallery = (sysTableDto as RoleDto).ViewGallery;
                this.EditGallery = (sysTableDto as RoleDto).EditGallery;
                this.AddGallery = (sysTableDto as RoleDto).AddGallery;
                this.DeleteGallery = (sysTableDto as RoleDto).DeleteGallery;
                // This call must come after the flag copies, because CanEdit is computed from
                // them.
                this.setCanEdit();
            }
        }

        /// <summary>
        /// Loads one role by ID. SingleOrDefault yields null when no row matches, and
        /// initDataFields leaves the fields at their defaults for null.
        /// </summary>
        public Role(long RoleID, string CultureIdentifier = null, object contextOrConnectionString = null)
        {
            // An existing context is used as it is. Any other value, null included, goes through
            // Utilities.getTestEnvName to build a new context.
            var Context = ((contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)));
            CyleFen.Role efRole = Context.Roles.Where(u => u.RoleID == RoleID).SingleOrDefault<CyleFen.Role>();
            this.initDataFields(efRole);
            // Texts are keyed by the trimmed culture ID. Sorting Locked in descending order puts
            // rows for locked languages first, because true sorts after false. ToDictionary throws
            // if two rows share the same trimmed culture ID.
            this.EntryTexts = (
                from lngent in efRole.RolesLNGs.OrderByDescending(lngent => lngent.Language.Locked)
                select lngent
                    ).ToDictionary(k => k.CultureId.Trim(), e => new SysTableEntryText { DescLong = e.DescLong, DescShort = e.DescShort });
            // With no culture identifier all language texts are kept; otherwise FilterData is
            // applied with the given identifier.
            if (CultureIdentifier != null)
                this.FilterData(CultureIdentifier);
        }

        /// <summary>
        /// Builds a role from an entity that is already loaded, without any culture filtering. The
        /// entity's RolesLNGs and each row's Language must be readable here.
        /// </summary>
        public Role(CyleFen.Role efRole)
        {
            this.initDataFields(efRole);
            this.EntryTexts = (
                from lngent in efRole.RolesLNGs.OrderByDescending(lngent => lngent.Language.Locked)
                select lngent
                    ).ToDictionary(k => k.CultureId.Trim(), e => new SysTableEntryText { DescLong = e.DescLong, DescShort = e.DescShort });
        }

        /// <summary>
        /// Converts each DTO with the RoleDto constructor. A DTO whose Languages is null gets every
        /// culture ID from Languages.Get, which is written back into the caller's DTO object.
        /// Languages.Get is called again for each such DTO.
        /// </summary>
        public static List<SysTableEntryBaseOfBase> GetListFromDto(List<RoleDto> list, string cultureIdentifier = null, object contextOrConnectionString = null)
        {
            var resultList = new List<SysTableEntryBaseOfBase>();

            foreach (var dto in list)
            {
                if (dto.Languages == null)
                {
                    var allLanguages = Languages.Get(cultureIdentifier, contextOrConnectionString);
                    dto.Languages = new List<string>();
                    dto.Languages.AddRange(allLanguages.Entries.Select(entry => entry.CultureId));
                }

                var role = new Role(dto);

                resultList.Add(role);
            }
            return resultList;
        }

        /// <summary>
        /// A null entity is skipped, so the fields keep their defaults and CanEdit stays false.
        /// </summary>
        protected void initDataFields(CyleFen.Role efRole)
        {
            if (efRole != null)
            {
                this.ID = efRole.RoleID;
                this.ViewProperties = efRole.ViewProperties;
                this.EditProperties = efRole.EditProperties;
                this.ViewActivities = efRole.ViewActivities;
                this.EditActivities = efRole.EditActivities;
                this.AddActivities = efRole.AddActivities;
                this.DeleteActivities = efRole.DeleteActivities;
                this.ViewTodos = efRole.ViewTodos;
                this.EditTodos = efRole.EditTodos;
                this.AddTodos = efRole.AddTodos;
                this.DeleteTodos = efRole.DeleteTodos;
                this.ViewAuth = efRole.ViewAuth;
                this.EditAuth = efRole.EditAuth;
                this.ViewDocs = efRole.ViewDocs;
                this.EditDocs = efRole.EditDocs;
                this.AddDocs = efRole.AddDocs;
                this.DeleteDocs = efRole.DeleteDocs;
                this.ViewApps = efRole.ViewApps;
                this.EditApps = efRole.EditApps;
                // The entity has no LimitedRole column, so EditFields holds that value.
                // IsRoleLimited and ReasonRoleCannotSwitchLimitedProperty read the same column.
                this.LimitedRole = efRole.EditFields;
                this.ViewGallery = efRole.ViewGallery;
                this.EditGallery = efRole.EditGallery;
                this.AddGallery = efRole.AddGallery;
                this.DeleteGallery = efRole.DeleteGallery;
                this.Inactive = efRole.Inactive;
                this.Locked = efRole.Locked;
                this.ExternalID = efRole.ExternalID;
                this.DisplayOrder = efRole.DisplayOrder;
                // OrganizationIdentifier is set only on the entity path; the DTO constructor does
                // not copy it.
                this.OrganizationIdentifier = efRole.OrganizationIdentifier;
                this.setCanEdit();
            }
        }

        /// <summary>
        /// Setting and evaluating required properties.
        /// </summary>
        private void setCanEdit()
        {
            // The expression negates "all false", so CanEdit is true when any of the 12 edit, add
            // or delete flags is true, with null counted as false. View flags, the gallery flags
            // and LimitedRole are not part of the check. For example, only AddDocs = true gives
            // true, while only ViewDocs = true gives false.
            this.CanEdit = !(!this.EditProperties.GetValueOrDefault() && !this.EditActivities.GetValueOrDefault() && !this.AddActivities.GetValueOrDefault() && !this.DeleteActivities.GetValueOrDefault() 
                && !this.EditTodos.GetValueOrDefault() && !this.AddTodos.GetValueOrDefault() && !this.DeleteTodos.GetValueOrDefault()
                && !this.EditAuth.GetValueOrDefault() && !this.EditDocs.GetValueOrDefault() && !this.AddDocs.GetValueOrDefault() && !this.DeleteDocs.GetValueOrDefault() && !this.EditApps.GetValueOrDefault());
        }

        /// <summary>
        /// Determines whether this role can be changed from limited to unlimited (and vice versa). This can happen only, if the role is not assigned to any user directly or indirectly.
        /// </summary>
        /// <param name="RoleID">The Role-ID of the role, for which to determine switching status.</param>
        /// <returns>The reason, why it cannot be changed or "NoReason", if it can be.</returns>
        public static ReasonForRoleLimitationSwitchNotAllowed ReasonRoleCannotSwitchLimitedProperty(long RoleID, object contextOrConnectionString = null)
        {
            // An unknown RoleID skips every check and returns NoReason.
            var context = ((contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)));

            if (context.Roles.Any(ro => ro.RoleID == RoleID))
            {
                var role = context.Roles.Single(ro => ro.RoleID == RoleID);
                var vmRole = new Role(role);

                // EditFields true means the role is currently limited. Switching it to unlimited
                // is blocked while a restricted user (Unrestricted == false) has it as their
                // default role, and that check runs before the contract-user check, so its reason
                // wins when both apply. Switching to limited is blocked when a field-group mapping
                // gives the role edit rights on a group that belongs to contracts.
                if (role.EditFields.GetValueOrDefault()) // limited to unlimited
                {
                    if (context.Users.Any(usr => usr.Unrestricted == false && usr.DefaultRoleID == RoleID))
                        return ReasonForRoleLimitationSwitchNotAllowed.AssignedToLimitedPermissionUserDefaultRoles;
                    if (context.ContractUsers.Any(cu => cu.User1.Unrestricted == false && cu.RoleID == RoleID))
                        return ReasonForRoleLimitationSwitchNotAllowed.AssignedToLimitedPermissionContractUsers;
                }
                else // unlimited to limited
                    if (role.FieldGroupsRolesMAPs.Any(map => map.AllowEdit && map.FieldGroup.BelongsToContracts)) // assigned to field groups, the role has write-permission in
                        return ReasonForRoleLimitationSwitchNotAllowed.AssignedToContractFieldGroupsInWhichItHasWritePermission;
            }
            return ReasonForRoleLimitationSwitchNotAllowed.NoReason;
        }

        /// <summary>
        /// This overload compares ExternalID exactly, without the trimming that
        /// GetRoleIDByExternalID applies to its argument.
        /// </summary>
        public static bool CheckRoleExistance(string ExternalId, object contextOrConnectionString = null)
        {
            var context = ((contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)));
            return context.Roles.Any(ro => ro.ExternalID == ExternalId);
        }

        public static bool CheckRoleExistance(long RoleId, object contextOrConnectionString = null)
        {
            var context = ((contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)));
            return context.Roles.Any(ro => ro.RoleID == RoleId);
        }

        /// <summary>
        /// Returns an empty string when no role has this ID.
        /// </summary>
        public static string GetRoleExternalID(long RoleID, object contextOrConnectionString = null)
        {
            var Context = ((contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)));

            if (Context.Roles.Any(et => et.RoleID == RoleID))
                return Context.Roles.Single(et => et.RoleID == RoleID).ExternalID;
            return string.Empty;
        }

        /// <summary>
        /// Only the argument is trimmed, not the stored values. A result of 0 means that no role
        /// has this external ID.
        /// </summary>
        public static long GetRoleIDByExternalID(string ExternalID, object contextOrConnectionString = null)
        {
            var Context = ((contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)));
            if (Context.Roles.Any(ct => ct.ExternalID == ExternalID.Trim()))
                return Context.Roles.Single(ct => ct.ExternalID == ExternalID.Trim()).RoleID;
            return 0;
        }

        /// <summary>
        /// A role counts as limited when EditFields is true. Convert.ToBoolean turns a null
        /// EditFields into false, and an unknown ID also returns false.
        /// </summary>
        public static bool IsRoleLimited(long RoleId, object contextOrConnectionString = null)
        {
            var context = ((contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)));
            if (context.Roles.Any(ro => ro.RoleID == RoleId))
            {
                var EditFields = context.Roles.Single(ro => ro.RoleID == RoleId).EditFields;
                return Convert.ToBoolean(EditFields);
            }
            return false;
        }

    }

    public class Roles : SysTableFull<Role>
    {
        /// <summary>
        /// The ToList call loads every role row before mapping, so each Role is built from an
        /// entity that is already loaded. Inactive entries, ordering and languages are then handled
        /// by FilterData with the four arguments.
        /// </summary>
        public static Roles Get(bool IncludeInactiveEntries, bool UseDisplayOrder = true, bool IncludeAllLanguages = true, string CultureIdentifier = null, object contextOrConnectionString = null)
        {
            var returnValue = new Roles();

            returnValue.Entries = new List<Role>();

            TopContractsV01Entities Context = ((contextOrConnectionString is TopContractsV01Entities) ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)));
            returnValue.Entries
                .AddRange(Context.Roles
                    .ToList()
                    .Select(ctp => new Role(ctp)));

            returnValue.FilterData(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureIdentifier);

            return returnValue;
        }
    }
}
