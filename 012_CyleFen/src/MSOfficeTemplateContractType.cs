namespace CyleFen
{
    /// <summary>
    /// A contract type that may see a template that is not mapped to all.
    /// </summary>
    public class MSOfficeTemplateContractType
    {
        public int MSOfficeTemplateID { get; set; }
        public long ContractTypeID { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }

        public virtual ContractType ContractType { get; set; }
        public virtual MSOfficeTemplate MSOfficeTemplate { get; set; }
    }
}
