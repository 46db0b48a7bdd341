/*
 * Carries a new password together with the token that accompanies it.
 */
using System.ComponentModel.DataAnnotations;

namespace JalbeLioBackend.Utility.Models
{
    public class ConfirmPasswordModel
    {
        public string Password { get; set; }
        public string Token { get; set; }
    }
}
