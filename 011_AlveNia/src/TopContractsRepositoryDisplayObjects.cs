/*
 * Turns system-table entities into plain display objects made of settable properties and public
 * fields. The base constructor checks the entry's runtime type against three entry classes and
 * copies only the fields that each matching class has. The role view builds on that constructor.
 * The user view and the application view copy their source fields directly instead.
 */
namespace AlveNia
{
    using System.Linq;
    using System.Data.Entity;

    using CyleFen;

    using BelneVio;
    using ValriBex;
    using AlveNia.SystemTables;

    #region SysTableEntryDisplayBase

    public class SysTableEntryDisplayBase
    {
        public int ID { get; set; }
        public string ShortDescription { get; set; }
        public string LongDescription { get; set; }
        public int DisplayOrder { get; set; }

        public SysTableEntryDisplayBase() { }

        /// <summary>
        /// Each check is a separate if, so an entry that matches several of them gets every
        /// matching field. An entry that matches none keeps ID 0, DisplayOrder 0 and null
        /// descriptions.
        /// </summary>
        public SysTableEntryDisplayBase(SysTableEntryBaseOfBase EntryBase)
        {
            if (EntryBase is SysTableEntryBaseWithID) { this.ID = (int)((SysTableEntryBaseWithID)EntryBase).ID.Value; }
            if (EntryBase is SysTableEntryBaseWithCommonFields)
            {
                // A missing DisplayOrder becomes 0.
                this.DisplayOrder = ((SysTableEntryBaseWithCommonFields) EntryBase).DisplayOrder ?? 0;
            }
            if (EntryBase is SysTableEntryBase)
            {
                // Both descriptions come from the first element of EntryTexts. If EntryTexts is
                // empty, First() throws InvalidOperationException.
                this.ShortDescription = ((SysTableEntryBase) EntryBase).EntryTexts.First().Value.DescShort;
                this.LongDescription = ((SysTableEntryBase) EntryBase).EntryTexts.First().Value.DescLong;
            }
        }
    }

    #endregion

    #region User

    public class UserDisplay : SysTableEntryDisplayBase
    {
        public bool Unrestricted;
        public int? DefaultRoleID;
        public long UnitID;
        public string DefaultRoleName;

        public UserDisplay() { }
        public UserDisplay(SystemTables.User user)
        {
            // The user is never passed to the base constructor, so every base property is set
            // here, and DisplayOrder is always 0.
            this.ID = (int)user.ID;
            this.DisplayOrder = 0;
            this.ShortDescription = user.FullName;
            // This gives "FullName(Title, UnitName)", with no space before the opening
            // parenthesis.
            this.LongDescription = user.FullName + "(" + user.Title + ", " + user.UnitName + ")";
            this.Unrestricted = user.Unrestricted;
            this.DefaultRoleID = user.DefaultRoleID;
            this.UnitID = user.UnitID;
            this.DefaultRoleName = user.DefaultRoleName;
        }
    }

    #endregion

    #region Role

    public class RoleDisplay : SysTableEntryDisplayBase
    {
        public bool CanEdit;
        public bool Limited;

        public RoleDisplay() { }
        /// <summary>
        /// base(role) fills the shared fields according to which entry classes Role belongs to, and
        /// then the role flags are added.
        /// </summary>
        public RoleDisplay(SystemTables.Role role) : base(role)
        {
            this.CanEdit = role.CanEdit;
            // A null LimitedRole counts as not limited.
            this.Limited = role.LimitedRole ?? false;
        }
    }

    #endregion

    #region Application

    public class ApplicationsDisplay
    {
        public long ApplicationID { get; set; }
        public string ApplicationName { get; set; }
        public string URLContract { get; set; }
        public string URLContractActivity { get; set; }
        public string URLContractDoc { get; set; }
        public string URLContractField { get; set; }
        public string URLContractTodo { get; set; }
        public string URLContractUser { get; set; }

        /// <summary>
        /// Copies the id, the name and six URL fields one to one. This class has no parameterless
        /// constructor.
        /// </summary>
        public ApplicationsDisplay(Application app)
        {
            this.ApplicationID = app.ApplicationID;
            this.ApplicationName = app.ApplicationName;
            this.URLContract = app.URLContract;
            this.URLContractActivity = app.URLContractActivity;
            this.URLContractDoc = app.URLContractDoc;
            this.URLContractField = app.URLContractField;
            this.URLContractTodo = app.URLContractTodo;
            this.URLContractUser = app.URLContractUser;
        }
    }

    #endregion

}
