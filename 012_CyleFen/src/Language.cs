namespace CyleFen
{
    using System;

    /// <summary>
    /// A culture the organization works in; the LNG rows and users point at it by CultureId.
    /// </summary>
    public class Language
    {
        public string CultureId { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        public string LanguageName { get; set; }
        public string LocationName { get; set; }
        public string LanguageNameAtLanguage { get; set; }
        public string LocationNameAtLanguage { get; set; }
        public bool Locked { get; set; }
        public byte[] TS { get; set; }
        public Nullable<System.DateTime> UpdateDate { get; set; }
        public Nullable<long> UpdateUserID { get; set; }

        public virtual AppSetting AppSetting { get; set; }
        public virtual User User { get; set; }
    }
}
