using System;
using System.Linq;

namespace DralaLix
{
    /// <summary>
    /// Role extends SystemTableRecord and takes ShortDescription, LongDescription, DisplayOrder,
    /// Inactive, Locked, ExternalID, New and Deleted from it, since the prepare methods assign
    /// these without Role declaring them.
    /// </summary>
    public class Role : SystemTableRecord
    {
        #region fields
        /// <summary>
        /// Every permission flag is a bool?, so it has three states. A Role made with the
        /// parameterless constructor leaves each flag null until something assigns it. The bulk
        /// prepare overloads only ever set flags to true, so flags they do not reach stay null
        /// rather than false.
        /// </summary>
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
        /// <summary>
        /// Set by the prepare methods rather than passed in. The permission-list overloads set it
        /// true as soon as any edit, add or delete flag is true. The alternate overloads set it
        /// when AllowEditAll, AllowAddAll, AllowDeleteAll or AllowEditOfAllOthers is set. The
        /// per-area overloads set it when any area flag is set. The fixed-profile methods hard-code
        /// it.
        /// </summary>
        public bool? LimitedRole { get; set; }
        public bool? ViewGallery { get; set; }
        public bool? EditGallery { get; set; }
        public bool? AddGallery { get; set; }
        public bool? DeleteGallery { get; set; }
        /// <summary>
        /// Unlike the flags above, this is a plain bool that starts false, and only code in the
        /// same assembly can set it. None of the constructors or prepare methods in this class
        /// assign it.
        /// </summary>
        public bool CanEdit { get; internal set; }
        #endregion

        #region constructors

        /// <summary>
        /// Leaves all permission flags and LimitedRole null. Every prepare method starts from this
        /// constructor and fills in only what it needs.
        /// </summary>
        public Role() : base()
        {

        }
        /// <summary>
        /// The DTO is handed to the SystemTableRecord constructor first, which the language runs
        /// before this body. Then each permission flag is copied one to one, with nulls kept as
        /// nulls.
        /// </summary>
        public Role(AlveNia.RoleDto BaseDtoRecord) : base(BaseDtoRecord)
        {
            // LimitedRole is taken from the DTO as stored. It is not recomputed from the copied
            // flags the way the prepare methods do, so whatever combination the DTO holds is kept.
            LimitedRole = BaseDtoRecord.LimitedRole;
            ViewProperties = BaseDtoRecord.ViewProperties;
            EditProperties = BaseDtoRecord.EditProperties;
            ViewActivities = BaseDtoRecord.ViewActivities;
            EditActivities = BaseDtoRecord.EditActivities;
            AddActivities = BaseDtoRecord.AddActivities;
            DeleteActivities = BaseDtoRecord.DeleteActivities;
            ViewTodos = BaseDtoRecord.ViewTodos;
            EditTodos = BaseDtoRecord.EditTodos;
            AddTodos = BaseDtoRecord.AddTodos;
            DeleteTodos = BaseDtoRecord.DeleteTodos;
            ViewAuth = BaseDtoRecord.ViewAuth;
            EditAuth = BaseDtoRecord.EditAuth;
            ViewDocs = BaseDtoRecord.ViewDocs;
            EditDocs = BaseDtoRecord.EditDocs;
            AddDocs = BaseDtoRecord.AddDocs;
            DeleteDocs = BaseDtoRecord.DeleteDocs;
            ViewApps = BaseDtoRecord.ViewApps;
            EditApps = BaseDtoRecord.EditApps;
            ViewGallery = BaseDtoRecord.ViewGallery;
            EditGallery = BaseDtoRecord.EditGallery;
            AddGallery = BaseDtoRecord.AddGallery;
            DeleteGallery = BaseDtoRecord.DeleteGallery;
        }
        #endregion

        #region prepare for testing
        //main use case
        public Role prepareRole(string ShortDesc, string LongDesc, bool Deleted, bool New, int DisplayOrder, string ExternalID,
            bool EditProperties,
            bool ViewActivities, bool EditActivities, bool AddActivities, bool DeleteActivities, bool ViewActivitiesOfOthers, bool ModifyActivitiesOfOthers,
            bool ViewTodos, bool EditTodos, bool AddTodos, bool DeleteTodos, bool ViewTodosOfOthers, bool ModifyTodosOfOthers,
            bool ViewAuth, bool EditAuth,
            bool ViewDocs, bool EditDocs, bool AddDocs, bool DeleteDocs, bool ViewDocsOfOthers, bool ModifyDocsOfOthers,
            bool ViewApps, bool EditApps,
            bool ViewGallery, bool EditGallery, bool AddGallery, bool DeleteGallery, bool ViewGalleryOfOthers, bool ModifyGalleryOfOthers,
            bool Inactive = false, bool Locked = false)
        {
            // Builds a role from one explicit argument per permission, so each of the 22
            // permission flags ends up true or false and never null.
            Role preparedToTestRole = new Role();
            // ViewProperties is forced to true whatever else is passed, and there is no argument
            // that could turn it off.
            preparedToTestRole.ViewProperties = true;
            preparedToTestRole.EditProperties = EditProperties;
            preparedToTestRole.ViewActivities = ViewActivities;
            preparedToTestRole.EditActivities = EditActivities;
            preparedToTestRole.AddActivities = AddActivities;
            preparedToTestRole.DeleteActivities = DeleteActivities;
            preparedToTestRole.ViewTodos = ViewTodos;
            preparedToTestRole.EditTodos = EditTodos;
            preparedToTestRole.AddTodos = AddTodos;
            preparedToTestRole.DeleteTodos = DeleteTodos;
            preparedToTestRole.ViewAuth = ViewAuth;
            preparedToTestRole.EditAuth = EditAuth;
            preparedToTestRole.ViewDocs = ViewDocs;
            preparedToTestRole.EditDocs = EditDocs;
            preparedToTestRole.AddDocs = AddDocs;
            preparedToTestRole.DeleteDocs = DeleteDocs;
            preparedToTestRole.ViewApps = ViewApps;
            preparedToTestRole.EditApps = EditApps;
            preparedToTestRole.ViewGallery = ViewGallery;
            preparedToTestRole.EditGallery = EditGallery;
            preparedToTestRole.AddGallery = AddGallery;
            preparedToTestRole.DeleteGallery = DeleteGallery;

            // Starts false and flips to true if any of the 15 edit, add or delete arguments is
            // true; view arguments never affect it. Example: ViewDocs=true with every other
            // argument false gives false, while adding EditDocs=true gives true.
            preparedToTestRole.LimitedRole = false;
            if (EditProperties || EditActivities || AddActivities || DeleteActivities || EditTodos || AddTodos || DeleteTodos
                || EditAuth || EditDocs || AddDocs || DeleteDocs || EditApps || EditGallery || AddGallery || DeleteGallery)
            {
                preparedToTestRole.LimitedRole = true;
            }

            // Descriptive and state fields are copied straight from the arguments. No combination
            // of New and Deleted is rejected here.
            preparedToTestRole.ShortDescription = ShortDesc;
            preparedToTestRole.LongDescription = LongDesc;
            preparedToTestRole.DisplayOrder = DisplayOrder;
            // Inactive and Locked fall back to false when the caller omits them.
            preparedToTestRole.Inactive = Inactive;
            preparedToTestRole.Locked = Locked;
            preparedToTestRole.ExternalID = ExternalID;
            preparedToTestRole.New = New;
            preparedToTestRole.Deleted = Deleted;

            return preparedToTestRole;
        }

        //alternate full use case
        public Role prepareRole(string ShortDesc, string LongDesc, bool Deleted, bool New, int DisplayOrder, string ExternalID,
                bool AllowViewAll, bool AllowAddAll, bool AllowEditAll, bool AllowDeleteAll, bool AllowViewOfAllOthers, bool AllowEditOfAllOthers,
                bool Inactive = false, bool Locked = false)
        {
            // Grants permissions in bulk by action instead of by area: each Allow argument
            // switches a whole set of flags on. Nothing is ever set to false, so any flag that no
            // chosen argument reaches stays null.
            Role preparedToTestRole = new Role();
            // ViewProperties is always granted, even when every Allow argument is false.
            preparedToTestRole.ViewProperties = true;
            // Turns on the six area view flags. ViewProperties is already set above.
            if (AllowViewAll)
            {
                preparedToTestRole.ViewActivities = true;
                preparedToTestRole.ViewTodos = true;
                preparedToTestRole.ViewAuth = true;
                preparedToTestRole.ViewDocs = true;
                preparedToTestRole.ViewApps = true;
                preparedToTestRole.ViewGallery = true;
            }
            // Turns on the seven edit flags, one per area, including EditProperties.
            if (AllowEditAll)
            {
                preparedToTestRole.EditProperties = true;
                preparedToTestRole.EditActivities = true;
                preparedToTestRole.EditTodos = true;
                preparedToTestRole.EditAuth = true;
                preparedToTestRole.EditDocs = true;
                preparedToTestRole.EditApps = true;
                preparedToTestRole.EditGallery = true;
                // When editing is granted without AllowViewAll, only ViewTodos, ViewGallery and
                // ViewApps are added. ViewActivities, ViewAuth and ViewDocs stay null. Example:
                // AllowEditAll alone yields EditActivities=true with ViewActivities=null.
                if (!AllowViewAll)
                {
                    preparedToTestRole.ViewTodos = true;
                    preparedToTestRole.ViewGallery = true;
                    preparedToTestRole.ViewApps = true;
                }
            }
            // Only four areas have an add flag; properties, auth and apps have none, so
            // AllowAddAll leaves them untouched.
            if (AllowAddAll)
            {
                preparedToTestRole.AddActivities = true;
                preparedToTestRole.AddTodos = true;
                preparedToTestRole.AddDocs = true;
                preparedToTestRole.AddGallery = true;
                // The same three view flags as in the edit branch. Assigning true again when an
                // earlier branch already did changes nothing, so the branch order does not matter.
                if (!AllowViewAll)
                {
                    preparedToTestRole.ViewTodos = true;
                    preparedToTestRole.ViewGallery = true;
                    preparedToTestRole.ViewApps = true;
                }
            }
            // Turns on the four delete flags, which cover the same four areas as the add flags.
            if (AllowDeleteAll)
            {
                preparedToTestRole.DeleteActivities = true;
                preparedToTestRole.DeleteTodos = true;
                preparedToTestRole.DeleteDocs = true;
                preparedToTestRole.DeleteGallery = true;
                if (!AllowViewAll)
                {
                    preparedToTestRole.ViewTodos = true;
                    preparedToTestRole.ViewGallery = true;
                    preparedToTestRole.ViewApps = true;
                }
            }

            // True when AllowEditAll, AllowAddAll, AllowDeleteAll or AllowEditOfAllOthers is set.
            // AllowViewAll alone leaves it false. AllowEditOfAllOthers sets no permission flag
            // itself and only affects this value.
            preparedToTestRole.LimitedRole = false;
            if (AllowEditAll || AllowAddAll || AllowDeleteAll || AllowEditOfAllOthers)
            {
                preparedToTestRole.LimitedRole = true;
            }

            // As in the other prepareRole overloads, these values pass through from the arguments
            // unchanged.
            preparedToTestRole.ShortDescription = ShortDesc;
            preparedToTestRole.LongDescription = LongDesc;
            preparedToTestRole.DisplayOrder = DisplayOrder;
            preparedToTestRole.Inactive = Inactive;
            preparedToTestRole.Locked = Locked;
            preparedToTestRole.ExternalID = ExternalID;
            preparedToTestRole.New = New;
            preparedToTestRole.Deleted = Deleted;

            return preparedToTestRole;
        }

        //very basic permissions from the original version
        public Role prepareRole(string ShortDesc, string LongDesc, bool Deleted, bool New, int DisplayOrder, string ExternalID,
            bool AllowPropertiesAllPermissions, bool AllowActivitiesAllPermissions, bool AllowToDosAllPermissions, bool AllowUsersAllPermissions,
            bool AllowDocumentsAllPermissions, bool AllowGalleriesAllPermissions, bool AllowAppsAllPermission,
            bool Inactive = false, bool Locked = false)
        {
            // Grants every action within one area per argument. Areas left off keep their flags
            // null, and ViewProperties is set true regardless of any argument.
            Role preparedToTestRole = new Role();
            preparedToTestRole.ViewProperties = true;
            // Properties has only view and edit flags, and view is already on, so this argument
            // controls EditProperties alone.
            if (AllowPropertiesAllPermissions)
            {
                preparedToTestRole.EditProperties = true;
            }
            // Activities get all four actions together; there is no way here to grant view without
            // delete.
            if (AllowActivitiesAllPermissions)
            {
                preparedToTestRole.ViewActivities = true;
                preparedToTestRole.EditActivities = true;
                preparedToTestRole.AddActivities = true;
                preparedToTestRole.DeleteActivities = true;
            }
            if (AllowToDosAllPermissions)
            {
                preparedToTestRole.ViewTodos = true;
                preparedToTestRole.EditTodos = true;
                preparedToTestRole.AddTodos = true;
                preparedToTestRole.DeleteTodos = true;
            }
            // The users argument maps onto the auth flags, which have only view and edit.
            if (AllowUsersAllPermissions)
            {
                preparedToTestRole.ViewAuth = true;
                preparedToTestRole.EditAuth = true;
            }
            if (AllowDocumentsAllPermissions)
            {
                preparedToTestRole.ViewDocs = true;
                preparedToTestRole.EditDocs = true;
                preparedToTestRole.AddDocs = true;
                preparedToTestRole.DeleteDocs = true;
            }
            // Apps are handled before galleries even though the parameters come in the other
            // order. Each block writes its own flags only, so the order has no effect on the
            // result.
            if (AllowAppsAllPermission)
            {
                preparedToTestRole.ViewApps = true;
                preparedToTestRole.EditApps = true;
            }
            if (AllowGalleriesAllPermissions)
            {
                preparedToTestRole.ViewGallery = true;
                preparedToTestRole.EditGallery = true;
                preparedToTestRole.AddGallery = true;
                preparedToTestRole.DeleteGallery = true;
            }

            // True when any of the seven area arguments is set. Example: only
            // AllowDocumentsAllPermissions=true gives four doc flags true, ViewProperties true,
            // the rest null, and LimitedRole true; all seven false gives LimitedRole false.
            preparedToTestRole.LimitedRole = false;
            if (AllowPropertiesAllPermissions || AllowActivitiesAllPermissions || AllowToDosAllPermissions || AllowUsersAllPermissions
                || AllowDocumentsAllPermissions || AllowAppsAllPermission || AllowGalleriesAllPermissions )
            {
                preparedToTestRole.LimitedRole = true;
            }

            // Descriptive fields come from the arguments, exactly as in the other prepareRole
            // overloads.
            preparedToTestRole.ShortDescription = ShortDesc;
            preparedToTestRole.LongDescription = LongDesc;
            preparedToTestRole.DisplayOrder = DisplayOrder;
            preparedToTestRole.Inactive = Inactive;
            preparedToTestRole.Locked = Locked;
            preparedToTestRole.ExternalID = ExternalID;
            preparedToTestRole.New = New;
            preparedToTestRole.Deleted = Deleted;

            return preparedToTestRole;
        }

        //main use case
        public Role prepareRoleForTest(bool EditProperties,
            bool ViewActivities, bool EditActivities, bool AddActivities, bool DeleteActivities, bool ViewActivitiesOfOthers, bool ModifyActivitiesOfOthers,
            bool ViewTodos, bool EditTodos, bool AddTodos, bool DeleteTodos, bool ViewTodosOfOthers, bool ModifyTodosOfOthers,
            bool ViewAuth, bool EditAuth,
            bool ViewDocs, bool EditDocs, bool AddDocs, bool DeleteDocs, bool ViewDocsOfOthers, bool ModifyDocsOfOthers,
            bool ViewApps, bool EditApps,
            bool ViewGallery, bool EditGallery, bool AddGallery, bool DeleteGallery, bool ViewGalleryOfOthers, bool ModifyGalleryOfOthers,
            bool Inactive = false, bool Locked = false)
        {
            // Applies the same permission handling as the permission-list prepareRole overload,
            // but the caller passes flags only and the identity and description fields are
            // generated. The value returned by GetCallerIdentity is used only in ShortDescription.
            string callerIdentity = BelneVio.Tests.GetCallerIdentity();
            Role preparedToTestRole = new Role();

            // ViewProperties is always true, matching every other prepare method.
            preparedToTestRole.ViewProperties = true;
            preparedToTestRole.EditProperties = EditProperties;
            preparedToTestRole.ViewActivities = ViewActivities;
            preparedToTestRole.EditActivities = EditActivities;
            preparedToTestRole.AddActivities = AddActivities;
            preparedToTestRole.DeleteActivities = DeleteActivities;
            preparedToTestRole.ViewTodos = ViewTodos;
            preparedToTestRole.EditTodos = EditTodos;
            preparedToTestRole.AddTodos = AddTodos;
            preparedToTestRole.DeleteTodos = DeleteTodos;
            preparedToTestRole.ViewAuth = ViewAuth;
            preparedToTestRole.EditAuth = EditAuth;
            preparedToTestRole.ViewDocs = ViewDocs;
            preparedToTestRole.EditDocs = EditDocs;
            preparedToTestRole.AddDocs = AddDocs;
            preparedToTestRole.DeleteDocs = DeleteDocs;
            preparedToTestRole.ViewApps = ViewApps;
            preparedToTestRole.EditApps = EditApps;
            preparedToTestRole.ViewGallery = ViewGallery;
            preparedToTestRole.EditGallery = EditGallery;
            preparedToTestRole.AddGallery = AddGallery;
            preparedToTestRole.DeleteGallery = DeleteGallery;

            // Same rule as the permission-list prepareRole overload: any of the 15 edit, add or
            // delete arguments makes it true, and view arguments alone leave it false.
            preparedToTestRole.LimitedRole = false;
            if (EditProperties || EditActivities || AddActivities || DeleteActivities || EditTodos || AddTodos || DeleteTodos
                || EditAuth || EditDocs || AddDocs || DeleteDocs || EditApps || EditGallery || AddGallery || DeleteGallery)
            {
                preparedToTestRole.LimitedRole = true;
            }

            // Local time formatted down to milliseconds. Both descriptions use this one value, so
            // they can be matched to each other.
            string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            // A new Random is created on every call, and it feeds only DisplayOrder.
            Random rand = new Random();

            // Built from the caller identity and the timestamp, so generated roles can be told
            // apart by who created them and when.
            preparedToTestRole.ShortDescription = "Role from " + callerIdentity + " created at " + timestamp;
            preparedToTestRole.LongDescription = "Long Description " + timestamp;
            // The upper bound of Random.Next is exclusive, so DisplayOrder falls in 1..999. Two
            // generated roles can receive the same value.
            preparedToTestRole.DisplayOrder = rand.Next(1, 1000);
            preparedToTestRole.Inactive = Inactive;
            preparedToTestRole.Locked = Locked;
            // A new Guid makes ExternalID differ for every generated role, unlike DisplayOrder.
            preparedToTestRole.ExternalID = "External ID " + Guid.NewGuid().ToString();
            // Generated roles are always New and not Deleted, whereas the prepareRole overloads
            // let the caller choose both.
            preparedToTestRole.New = true;
            preparedToTestRole.Deleted = false;

            return preparedToTestRole;
        }

        //alternate full use case
        public Role prepareRoleForTest(bool AllowViewAll, bool AllowAddAll, bool AllowEditAll, bool AllowDeleteAll, bool AllowViewOfAllOthers, bool AllowEditOfAllOthers,
            bool Inactive = false, bool Locked = false)
        {
            // Mirrors the alternate prepareRole overload flag for flag, including which view flags
            // an edit, add or delete grant adds. Only the generated descriptive fields differ.
            string callerIdentity = BelneVio.Tests.GetCallerIdentity();
            Role preparedToTestRole = new Role();
            preparedToTestRole.ViewProperties = true;
            // With AllowViewAll, all six area view flags are on, and the extra view assignments in
            // the later branches are skipped.
            if (AllowViewAll)
            {
                preparedToTestRole.ViewActivities = true;
                preparedToTestRole.ViewTodos = true;
                preparedToTestRole.ViewAuth = true;
                preparedToTestRole.ViewDocs = true;
                preparedToTestRole.ViewApps = true;
                preparedToTestRole.ViewGallery = true;
            }
            if (AllowEditAll)
            {
                preparedToTestRole.EditProperties = true;
                preparedToTestRole.EditActivities = true;
                preparedToTestRole.EditTodos = true;
                preparedToTestRole.EditAuth = true;
                preparedToTestRole.EditDocs = true;
                preparedToTestRole.EditApps = true;
                preparedToTestRole.EditGallery = true;
                // Without AllowViewAll this adds only ViewTodos, ViewGallery and ViewApps. The
                // remaining view flags stay null.
                if (!AllowViewAll)
                {
                    preparedToTestRole.ViewTodos = true;
                    preparedToTestRole.ViewGallery = true;
                    preparedToTestRole.ViewApps = true;
                }
            }
            if (AllowAddAll)
            {
                preparedToTestRole.AddActivities = true;
                preparedToTestRole.AddTodos = true;
                preparedToTestRole.AddDocs = true;
                preparedToTestRole.AddGallery = true;
                // Repeats the three view grants of the edit branch, so add or delete alone still
                // yields those view flags.
                if (!AllowViewAll)
                {
                    preparedToTestRole.ViewTodos = true;
                    preparedToTestRole.ViewGallery = true;
                    preparedToTestRole.ViewApps = true;
                }
            }
            if (AllowDeleteAll)
            {
                preparedToTestRole.DeleteActivities = true;
                preparedToTestRole.DeleteTodos = true;
                preparedToTestRole.DeleteDocs = true;
                preparedToTestRole.DeleteGallery = true;
                // Same three view grants as the edit and add branches. They are idempotent when
                // more than one branch runs.
                if (!AllowViewAll)
                {
                    preparedToTestRole.ViewTodos = true;
                    preparedToTestRole.ViewGallery = true;
                    preparedToTestRole.ViewApps = true;
                }
            }

            // Same condition as the alternate prepareRole overload: any edit, add or delete grant,
            // or AllowEditOfAllOthers, makes it true.
            preparedToTestRole.LimitedRole = false;
            if (AllowEditAll || AllowAddAll || AllowDeleteAll || AllowEditOfAllOthers)
            {
                preparedToTestRole.LimitedRole = true;
            }

            // Timestamp and Random are created after the flags are set. Only the descriptive
            // fields below use them.
            string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            Random rand = new Random();

            preparedToTestRole.ShortDescription = "Role from " + callerIdentity + " created at " + timestamp;
            preparedToTestRole.LongDescription = "Long Description " + timestamp;
            // Falls in 1..999 because the upper bound of Next is exclusive.
            preparedToTestRole.DisplayOrder = rand.Next(1, 1000);
            preparedToTestRole.Inactive = Inactive;
            preparedToTestRole.Locked = Locked;
            preparedToTestRole.ExternalID = "External ID " + Guid.NewGuid().ToString();
            // Always a fresh, undeleted record, whatever the permission arguments are.
            preparedToTestRole.New = true;
            preparedToTestRole.Deleted = false;

            return preparedToTestRole;
        }
        //very basic permissions from the original version
        public Role prepareRoleForTest(bool AllowPropertiesAllPermissions, bool AllowActivitiesAllPermissions, bool AllowToDosAllPermissions, bool AllowUsersAllPermissions,
            bool AllowDocumentsAllPermissions, bool AllowGalleriesAllPermissions, bool AllowAppsAllPermission, bool Inactive = false, bool Locked = false)
        {
            // Per-area counterpart of the third prepareRole overload. The seven area arguments
            // grant all actions of their area, and the descriptive fields are generated rather
            // than passed.
            string callerIdentity = BelneVio.Tests.GetCallerIdentity();
            Role preparedToTestRole = new Role();
            preparedToTestRole.ViewProperties = true;
            // Only EditProperties depends on the argument, because ViewProperties was already set
            // true unconditionally.
            if (AllowPropertiesAllPermissions)
            {
                preparedToTestRole.EditProperties = true;
            }
            if (AllowActivitiesAllPermissions)
            {
                preparedToTestRole.ViewActivities = true;
                preparedToTestRole.EditActivities = true;
                preparedToTestRole.AddActivities = true;
                preparedToTestRole.DeleteActivities = true;
            }
            if (AllowToDosAllPermissions)
            {
                preparedToTestRole.ViewTodos = true;
                preparedToTestRole.EditTodos = true;
                preparedToTestRole.AddTodos = true;
                preparedToTestRole.DeleteTodos = true;
            }
            // The users argument controls the auth view and edit flags.
            if (AllowUsersAllPermissions)
            {
                preparedToTestRole.ViewAuth = true;
                preparedToTestRole.EditAuth = true;
            }
            if (AllowDocumentsAllPermissions)
            {
                preparedToTestRole.ViewDocs = true;
                preparedToTestRole.EditDocs = true;
                preparedToTestRole.AddDocs = true;
                preparedToTestRole.DeleteDocs = true;
            }
            // Apps have only view and edit, so this block sets two flags. The gallery block after
            // it sets four.
            if (AllowAppsAllPermission)
            {
                preparedToTestRole.ViewApps = true;
                preparedToTestRole.EditApps = true;
            }
            if (AllowGalleriesAllPermissions)
            {
                preparedToTestRole.ViewGallery = true;
                preparedToTestRole.EditGallery = true;
                preparedToTestRole.AddGallery = true;
                preparedToTestRole.DeleteGallery = true;
            }

            // True when any area argument is set. Example: only AllowAppsAllPermission=true gives
            // ViewApps and EditApps true and LimitedRole true.
            preparedToTestRole.LimitedRole = false;
            if (AllowPropertiesAllPermissions || AllowActivitiesAllPermissions || AllowToDosAllPermissions || AllowUsersAllPermissions
                || AllowDocumentsAllPermissions || AllowAppsAllPermission || AllowGalleriesAllPermissions)
            {
                preparedToTestRole.LimitedRole = true;
            }

            // Formatted to milliseconds, so roles generated in quick succession usually get
            // distinct descriptions.
            string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            Random rand = new Random();

            preparedToTestRole.ShortDescription = "Role from " + callerIdentity + " created at " + timestamp;
            preparedToTestRole.LongDescription = "Long Description " + timestamp;
            // Random value in 1..999, so it is not unique across roles.
            preparedToTestRole.DisplayOrder = rand.Next(1, 1000);
            preparedToTestRole.Inactive = Inactive;
            preparedToTestRole.Locked = Locked;
            // A Guid-based ExternalID is the generated field that differs for every role.
            preparedToTestRole.ExternalID = "External ID " + Guid.NewGuid().ToString();
            preparedToTestRole.New = true;
            preparedToTestRole.Deleted = false;

            return preparedToTestRole;
        }

        /// <summary>
        /// Fixed profile: every view flag is true, every edit, add and delete flag is explicitly
        /// false, and LimitedRole is true. The permission-list overload given this same set of
        /// flags would produce LimitedRole false, because that overload derives it; here it is set
        /// directly.
        /// </summary>
        public Role prepareLimitedAllViewRole(string ShortDesc, string LongDesc, bool Deleted, bool New, int DisplayOrder, string ExternalID,
            bool Inactive = false, bool Locked = false)
        {
            // The object initializer runs its assignments after the parameterless constructor, so
            // every permission flag is replaced with a definite true or false.
            return new Role()
            {
                LimitedRole = true,
                ViewProperties = true,
                EditProperties = false,
                ViewActivities = true,
                EditActivities = false,
                AddActivities = false,
                DeleteActivities = false,
                ViewTodos = true,
                EditTodos = false,
                AddTodos = false,
                DeleteTodos = false,
                ViewAuth = true,
                EditAuth = false,
                ViewDocs = true,
                EditDocs = false,
                AddDocs = false,
                DeleteDocs = false,
                ViewApps = true,
                EditApps = false,
                ViewGallery = true,
                EditGallery = false,
                AddGallery = false,
                DeleteGallery = false,
                ShortDescription = ShortDesc,
                LongDescription = LongDesc,
                DisplayOrder = DisplayOrder,
                Inactive = Inactive,
                Locked = Locked,
                ExternalID = ExternalID,
                New = New,
                Deleted = Deleted
            };
        }

        /// <summary>
        /// Fixed profile with all 22 permission flags true and LimitedRole set directly to false.
        /// The permission-list overload given all-true arguments would produce LimitedRole true
        /// instead.
        /// </summary>
        public Role prepareNonlimitedFullEditRole(string ShortDesc, string LongDesc, bool Deleted, bool New, int DisplayOrder, string ExternalID,
            bool Inactive = false, bool Locked = false)
        {
            // Descriptive fields come from the arguments, as in the other caller-supplied prepare
            // methods.
            return new Role()
            {
                LimitedRole = false,
                ViewProperties = true,
                EditProperties = true,
                ViewActivities = true,
                EditActivities = true,
                AddActivities = true,
                DeleteActivities = true,
                ViewTodos = true,
                EditTodos = true,
                AddTodos = true,
                DeleteTodos = true,
                ViewAuth = true,
                EditAuth = true,
                ViewDocs = true,
                EditDocs = true,
                AddDocs = true,
                DeleteDocs = true,
                ViewApps = true,
                EditApps = true,
                ViewGallery = true,
                EditGallery = true,
                AddGallery = true,
                DeleteGallery = true,
                ShortDescription = ShortDesc,
                LongDescription = LongDesc,
                DisplayOrder = DisplayOrder,
                Inactive = Inactive,
                Locked = Locked,
                ExternalID = ExternalID,
                New = New,
                Deleted = Deleted
            };
        }

        /// <summary>
        /// ForTest counterpart of prepareLimitedAllViewRole, with the same fixed flags and
        /// LimitedRole=true. ShortDescription, DisplayOrder and ExternalID are generated as in the
        /// other ForTest methods.
        /// </summary>
        public Role prepareLimitedAllViewRoleForTest(bool Inactive = false, bool Locked = false)
        {
            string callerIdentity = BelneVio.Tests.GetCallerIdentity();
            Role preparedToTestRole = new Role();
            // Hard-coded rather than derived. With every edit, add and delete flag false, the
            // derivation used elsewhere would give false.
            preparedToTestRole.LimitedRole = true;
            preparedToTestRole.ViewProperties = true;
            preparedToTestRole.EditProperties = false;
            preparedToTestRole.ViewActivities = true;
            preparedToTestRole.EditActivities = false;
            preparedToTestRole.AddActivities = false;
            preparedToTestRole.DeleteActivities = false;
            preparedToTestRole.ViewTodos = true;
            preparedToTestRole.EditTodos = false;
            preparedToTestRole.AddTodos = false;
            preparedToTestRole.DeleteTodos = false;
            preparedToTestRole.ViewAuth = true;
            preparedToTestRole.EditAuth = false;
            preparedToTestRole.ViewDocs = true;
            preparedToTestRole.EditDocs = false;
            preparedToTestRole.AddDocs = false;
            preparedToTestRole.DeleteDocs = false;
            preparedToTestRole.ViewApps = true;
            preparedToTestRole.EditApps = false;
            preparedToTestRole.ViewGallery = true;
            preparedToTestRole.EditGallery = false;
            preparedToTestRole.AddGallery = false;
            preparedToTestRole.DeleteGallery = false;

            // One timestamp per call, used in ShortDescription.
            string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            Random rand = new Random();

            preparedToTestRole.ShortDescription = "Role from " + callerIdentity + " created at " + timestamp;
            // Falls in 1..999 because Next excludes its upper bound.
            preparedToTestRole.DisplayOrder = rand.Next(1, 1000);
            preparedToTestRole.Inactive = Inactive;
            preparedToTestRole.Locked = Locked;
            preparedToTestRole.ExternalID = "External ID " + Guid.NewGuid().ToString();
            // The role is returned as new and not deleted, regardless of the Inactive and Locked
            // arguments.
            preparedToTestRole.New = true;
            preparedToTestRole.Deleted = false;

            return preparedToTestRole;
        }

        /// <summary>
        /// ForTest counterpart of prepareNonlimitedFullEditRole: every permission flag is true and
        /// LimitedRole is hard-coded false. Identity and description fields are generated.
        /// </summary>
        public Role prepareNonlimitedFullEditRoleForTest(bool Inactive = false, bool Locked = false)
        {
            string callerIdentity = BelneVio.Tests.GetCallerIdentity();
            Role preparedToTestRole = new Role();
            // Set directly to false even though every edit, add and delete flag below is true.
            preparedToTestRole.LimitedRole = false;
            preparedToTestRole.ViewProperties = true;
            preparedToTestRole.EditProperties = true;
            preparedToTestRole.ViewActivities = true;
            preparedToTestRole.EditActivities = true;
            preparedToTestRole.AddActivities = true;
            preparedToTestRole.DeleteActivities = true;
            preparedToTestRole.ViewTodos = true;
            preparedToTestRole.EditTodos = true;
            preparedToTestRole.AddTodos = true;
            preparedToTestRole.DeleteTodos = true;
            preparedToTestRole.ViewAuth = true;
            preparedToTestRole.EditAuth = true;
            preparedToTestRole.ViewDocs = true;
            preparedToTestRole.EditDocs = true;
            preparedToTestRole.AddDocs = true;
            preparedToTestRole.DeleteDocs = true;
            preparedToTestRole.ViewApps = true;
            preparedToTestRole.EditApps = true;
            preparedToTestRole.ViewGallery = true;
            preparedToTestRole.EditGallery = true;
            preparedToTestRole.AddGallery = true;
            preparedToTestRole.DeleteGallery = true;

            // Both descriptions share this timestamp, so the pair can be matched to a single call.
            string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            Random rand = new Random();

            preparedToTestRole.ShortDescription = "Role from " + callerIdentity + " created at " + timestamp;
            preparedToTestRole.LongDescription = "Long Description " + timestamp;
            // Random value in 1..999, which can collide with other generated roles.
            preparedToTestRole.DisplayOrder = rand.Next(1, 1000);
            preparedToTestRole.Inactive = Inactive;
            preparedToTestRole.Locked = Locked;
            // A new Guid gives every generated role its own ExternalID.
            preparedToTestRole.ExternalID = "External ID " + Guid.NewGuid().ToString();
            preparedToTestRole.New = true;
            preparedToTestRole.Deleted = false;

            // The returned role is a new object that no other code holds. The receiver instance is
            // left unchanged.
            return preparedToTestRole;
        }

        #endregion
    }
}
