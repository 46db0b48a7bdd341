/*
 * Builds a summary of one contract from the entity model, including display names for its last
 * updater and its owners. The constructor gets a context, loads the contract by ID, then copies
 * stored fields through initDataFields and resolves user names through initPrivateFields, passing
 * the same context along.
 */
using System;
using System.Linq;
using CyleFen;
using System.Xml.Serialization;

namespace AlveNia
{
    public class ContractPropertiesPublicInfo
    {
        public long ContractID { get; set; }
        public string Name { get; set; }
        public DateTime? DateCreated { get; set; }
        public DateTime UpdateDate { get; set; }
        public long UpdateUserID { get; set; }
        [XmlIgnore]
        public string UpdateUserName { get; internal set; }
        [XmlIgnore]
        public string OwnerName { get; internal set; }

        /// <summary>
        /// XmlSerializer needs a parameterless constructor; every field keeps its default value.
        /// </summary>
        public ContractPropertiesPublicInfo(){}

        public ContractPropertiesPublicInfo(long ContractId, object contextOrConnectionString = null)
        {
            // A passed entity context is reused as is; any other value, null included, goes to
            // Utilities.getTestEnvName to build a new context.
            TopContractsV01Entities context = (contextOrConnectionString is TopContractsV01Entities)?(TopContractsV01Entities)contextOrConnectionString:new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));

            // SingleOrDefault throws if several rows match; with no match the object keeps its
            // default values.
            CyleFen.Contract efContract = context.Contracts.Where(u => u.ContractID == ContractId).SingleOrDefault();

            if (efContract != null)
            {
                initDataFields(efContract);
                initPrivateFields(efContract, context);
            }
        }

        internal virtual void initDataFields(CyleFen.Contract efContract, bool bringNameWhenNotPermitted = true)
        {
            if (efContract != null)
            {
                this.ContractID = efContract.ContractID;
                this.UpdateDate = efContract.ContractUpdateDetail.UpdateDate;
                this.UpdateUserID = efContract.ContractUpdateDetail.UpdateUserID;

                if (bringNameWhenNotPermitted)
                    this.Name = efContract.Name;
                else
                    this.Name = ValriBex.RscMain.ConfidentialItem + " " + efContract.ContractID.ToString();
                
                this.DateCreated = efContract.DateCreated;
            }
        }

        internal void initPrivateFields(CyleFen.Contract efContract, object contextOrConnectionString = null)
        {
            SystemTables.User updateUser = SystemTables.User.GetUserById(efContract.ContractUpdateDetail.UpdateUserID, contextOrConnectionString: contextOrConnectionString);
            this.UpdateUserName = updateUser.FullName;

            SystemTables.User owner = null;
            this.OwnerName = "";

            // Owners are the contract users whose role cannot edit fields.
            if (efContract.ContractUsers.Any(cu => cu.Role.EditFields == false))
            {
                foreach (CyleFen.ContractUser cu in efContract.ContractUsers.Where(cu => cu.Role.EditFields == false))
                {
                    if (cu != null)
                        owner = SystemTables.User.GetUserById(cu.UserID, contextOrConnectionString: contextOrConnectionString);
                    if (owner == null)
                        this.OwnerName += ", Error";
                    else
                        this.OwnerName += ", " + owner.FullName;
                }
            }
            
            // Each name was added with a leading ", ", so owners A and B give ", A, B", which
            // becomes "A, B" here; with no owners the name stays "".
            if (this.OwnerName.Length >= 2)
                this.OwnerName = this.OwnerName.Remove(0, 2);
        }
    }
}
