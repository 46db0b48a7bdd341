namespace CyleFen
{
    /// <summary>
    /// Index a field value can be linked to (ContractField.FieldIndexTypeID).
    /// </summary>
    public class IndexType
    {
        public long IndexTypeID { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        public byte[] TS { get; set; }

        public virtual AppSetting AppSetting { get; set; }
    }
}
