/*
 * Links one contract to another within an organization and records when the link was made.
 */
namespace CyleFen
{
    using System;
    
    public class ContractRelation
    {
        /// <summary>
        /// The key is an int, while both contract ids are long.
        /// </summary>
        public int ID { get; set; }
        public long ContractID { get; set; }
        public long RelatedContractID { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        public System.DateTime Created { get; set; }
    
        public virtual AppSetting AppSetting { get; set; }
        public virtual Contract Contract { get; set; }
        /// <summary>
        /// Contract and Contract1 are two separate navigations to Contract.
        /// </summary>
        public virtual Contract Contract1 { get; set; }
    }
}
