namespace CyleFen
{
    /// <summary>
    /// A request to run a job (JobKey) for an organization, written by the web application and
    /// polled by the jobs service.
    /// </summary>
    public class ServiceTrigger
    {
        public long Id { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        public string JobKey { get; set; }
    }
}
