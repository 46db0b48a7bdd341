/*
 * Holds registration form data: email, site base URL, full name, organization names in two forms,
 * and organization type and primary language ids. Every property is Required and has a display
 * label for validation messages.
 */
using System;
using System.ComponentModel.DataAnnotations;
namespace JalbeLioBackend.Utility.Models
{
    public class RegisterModel
    {
        [Required, Display(Name = "Email")]
        public string Email { get; set; }
        [Required, Display(Name = "WebSiteBaseURL")]
        public string WebSiteBaseURL { get; set; }
        [Required, Display(Name = "User name")]
        public string FullName { get; set; }
        [Required, Display(Name = "Organization Name")]
        public string OrgName { get; set; }
        [Required, Display(Name = "Organization Name English")]
        public string OrgNameEnglish { get; set; }
        /// <summary>
        /// These ints are non-nullable, so Required is met by the default 0, and a missing id
        /// arrives as 0.
        /// </summary>
        [Required, Display(Name = "Organization Type")]
        public int OrgTypeID { get; set; }
        [Required, Display(Name = "Primary Language")]
        public int PrimaryLangID { get; set; }
    }
}
