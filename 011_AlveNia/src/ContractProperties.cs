/*
 * Maps a contract between the CyleFen entity model and an XML-serializable property object, adding
 * description, type, status, role, currency and parent fields to the public contract info. The ID
 * constructor loads one contract through a given or newly created context. It then fills the data
 * fields and then the private fields from that same entity. Another constructor copies only the
 * public info from an existing object. updateEfFields writes the values back onto an entity,
 * including its update detail record.
 */
using System;
using System.Linq;

using CyleFen;

using System.Web.Script.Serialization;

using System.Xml.Serialization;
using System.Data.Entity;
namespace AlveNia
{
    public class ContractProperties:ContractPropertiesPublicInfo
    {
        [XmlElement(ElementName = "Description")]
        public String Description { get; set;}

        [XmlIgnore]
        public long ParentContractID { get; set; }
        
        [XmlElement(ElementName = "ContractTypeID")]
        public long ContractTypeID { get; set; }
        
        [XmlElement(ElementName = "StatusID")]
        public int? StatusID { get; set; }


        [XmlElement(ElementName = "RoleID")]
        public int? RoleID { get; set; }
        
        [XmlIgnore]
        public int? DisplayCurrencyID { get; set; }
        
        [XmlIgnore]
        public String ExternalID { get; set; }

        [XmlIgnore]
        public Guid OrganizationIdentifier { get; set; }

        [XmlIgnore]
        public String ParentContractName{get;set;}

        public long? ParentContractTypeID { get; set; }

        public ContractProperties()
            : base()
        {
           
       
        }


        /// <summary>
        /// If contextOrConnectionString is already a context, it is reused. Otherwise a new context
        /// is opened with the value returned by Utilities.getTestEnvName.
        /// </summary>
        public ContractProperties(long ContractId, long? UserId=null,object contextOrConnectionString=null)
        {
            CyleFen.TopContractsV01Entities context = (
                            (contextOrConnectionString is CyleFen.TopContractsV01Entities)
                                       ? (CyleFen.TopContractsV01Entities)contextOrConnectionString
                                       : new CyleFen.TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)));

            // SingleOrDefault yields null when no contract matches and throws if several match.
            // initDataFields skips a null entity, but initPrivateFields dereferences it, so an
            // unknown ID fails in the next call.
            var efContract = context.Contracts.Where(u => u.ContractID == ContractId).SingleOrDefault();

            this.initDataFields(efContract, true);
            // Passes the same context on, so the base private-field setup works against the
            // context the entity came from.
            this.initPrivateFields(efContract,UserId,context);
           
            
        }

        /// <summary>
        /// Copies only the public-info fields. Contract-specific properties keep their defaults,
        /// such as ParentContractID 0 and StatusID null.
        /// </summary>
        public ContractProperties(ContractPropertiesPublicInfo ContractPublicInfo)
        { 
            this.ContractID=ContractPublicInfo.ContractID;
            this.Name=ContractPublicInfo.Name;
            this.OwnerName=ContractPublicInfo.OwnerName;
            this.UpdateDate=ContractPublicInfo.UpdateDate;
            this.UpdateUserID=ContractPublicInfo.UpdateUserID;
            this.UpdateUserName=ContractPublicInfo.UpdateUserName;
            this.DateCreated = ContractPublicInfo.DateCreated;
        }


        internal override void initDataFields(CyleFen.Contract efContract, bool bringNameWhenNotPermitted=true)
        {
            // The bringNameWhenNotPermitted argument is not used here; true is always passed to
            // the base.
            base.initDataFields(efContract,true);
            if (efContract != null)
            {
                this.ContractTypeID = efContract.ContractTypeID;
                // The entity stores these IDs as long while this class holds int?, so the cast
                // narrows them on read and updateEfFields widens them again.
                this.DisplayCurrencyID = (efContract.DisplayCurrencyID != null ) ? ((int?)efContract.DisplayCurrencyID) : null;
               
                this.Description = efContract.Description;
                this.ExternalID = efContract.ExternalID;
                this.OrganizationIdentifier = efContract.OrganizationIdentifier;
                // A missing parent is stored as 0, which updateEfFields maps back to null.
                this.ParentContractID = (efContract.ParentContractID != null) ? efContract.ParentContractID.Value : 0;
                this.StatusID = (efContract.StatusID != null) ? ((int?)efContract.StatusID) : null;
                
                this.DateCreated = efContract.DateCreated;
            }
        }


        /// <summary>
        /// Assigns directly onto efContract.ContractUpdateDetail, so that record must already exist
        /// on the entity.
        /// </summary>
        internal void updateEfFields(ref CyleFen.Contract efContract)
        {

            efContract.ContractTypeID = this.ContractTypeID ;
            efContract.ContractUpdateDetail.UpdateDate= this.UpdateDate;
            efContract.ContractUpdateDetail.UpdateUserID= this.UpdateUserID;
            efContract.ContractUpdateDetail.OrganizationIdentifier = this.OrganizationIdentifier;
            efContract.DisplayCurrencyID = (this.DisplayCurrencyID != null) ? ((long)this.DisplayCurrencyID.Value) : (long?)null;
            efContract.Description = this.Description;
            efContract.ExternalID = this.ExternalID;
            efContract.OrganizationIdentifier = this.OrganizationIdentifier;
            efContract.Name = this.Name;
            // 0 stands for no parent. For example, a contract loaded with a null parent holds 0
            // and is saved back with a null parent.
            if (this.ParentContractID == 0)
                efContract.ParentContractID = null;
            else
                efContract.ParentContractID = (long?)this.ParentContractID;

            efContract.StatusID = (this.StatusID != null) ? ((long?)this.StatusID.Value) : (long?)null;
            

            efContract.DateCreated = this.DateCreated;
        }


        internal void initPrivateFields(CyleFen.Contract efContract , long? UserId=null, object contextOrConnectionString = null)
        {
            base.initPrivateFields(efContract, contextOrConnectionString);

            // Reads through efContract.ContractType, so a contract without a loaded type throws
            // here.
            this.ParentContractTypeID = efContract.ContractType.ParentContractTypeID;


            if (UserId != null)
             {
                     try
                     {
                       // If the user has no matching ContractUsers row, accessing Role on null
                       // throws. A duplicate match also throws in SingleOrDefault. The empty catch
                       // swallows both cases and leaves RoleID null.
                       this.RoleID = (int)efContract.ContractUsers.SingleOrDefault(user => user.UserID == (int)UserId.Value).Role.RoleID;
                     }
                     catch { }
             }
        }

    }
}
