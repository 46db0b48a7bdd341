/*
 * Holds one user's login record; Authenticated has a private setter, so code outside this class
 * cannot change it.
 */
namespace JalbeLioBackend.Utility.Models
{
    public class AuthUserModel
    {
        public long UserId { get; set; }
        public string Email { get; set; }
        public string UserName { get; set; }
        public string MasterPassword { get; set; }
        public string ConnectionString { get; set; }
        public bool IsTempPassword { get; set; }
        public bool Authenticated { get; private set; }
    }
}
