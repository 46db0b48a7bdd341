/*
 * Turns contract-related Entity Framework rows that sit in a many-to-many link into domain
 * objects, writes their changes back, and builds link URLs for contract applications by filling
 * placeholders from entity properties. ContractRelatedEntryManyToMany reads the linked entry id,
 * keeps a copy of it, and in UpdateEntity adds, finds or removes the EF row before handing off to
 * UpdateEntityInherited. ContractApplication's constructor fills each URL template in a fixed
 * order: contract properties first, then its update detail, then the child entry. Any link whose
 * placeholders hit a null property value is dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Reflection;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Data.Entity;
using CyleFen;
using Newtonsoft;
namespace AlveNia
{
    public abstract class ContractRelatedEntryManyToMany<T> : ContractRelatedEntryBase<T> where T: EFContractRelatedEntry, new()
    {
        /// <summary>
        /// Set equal to EntryId at load time. UpdateEntity finds the existing row by this value
        /// rather than EntryId, so the old row is still found if EntryId is changed later.
        /// </summary>
        public long EntryOriginalId { get; set; }

        public ContractRelatedEntryManyToMany()
            : base()
        { }

        // this is the constructor that takes in the EF entity      
        internal ContractRelatedEntryManyToMany(EFContractRelatedEntry efEntry, object contextOrConnectionString = null)
            : base(efEntry)
        {   // populate many-to-many relationship fields             
            // EntryIdentifier is nullable, and reading Value throws InvalidOperationException when
            // it has no value.
            EntryId = efEntry.EntryIdentifier.Value;
            EntryOriginalId = EntryId;

            // get the user name of the last updating user
            if (efEntry is EFContractRelatedEntryWithUpdate)
            {
                // Runs only for the update-tracking entity subtype. The lookup uses UpdateUserID,
                // which this constructor does not set itself.
                SystemTables.User thisUser = SystemTables.User.GetUserById(UpdateUserID, null, contextOrConnectionString);
                UpdateUserName = thisUser.FullName;
            }
        }    

        /// <summary>
        /// There are three cases. A new, undeleted entry creates a row. A loaded entry looks up its
        /// row in List. A deleted entry removes its row and stops. Every case that is not deleted
        /// goes on to UpdateEntityInherited.
        /// </summary>
        internal override Exception UpdateEntity(ref TopContractsV01Entities Context, ICollection<T> List, DbSet<T> ContextEntities, long ParentID, Guid OrganizationIdentifier)
        {
            T thisEntity = default(T);
            if (New && !Deleted)
            {
                thisEntity = new T();
                thisEntity.ParentIdentifier = ParentID;
                thisEntity.EntryIdentifier = EntryId;
                thisEntity.TheOrganizationIdentifier = OrganizationIdentifier;
                List.Add(thisEntity);     // this add is necessary for many-to-many management in EF  
            }
            if (!New)
            {
                // SingleOrDefault returns null when no row matches and throws if more than one row
                // has the same EntryIdentifier.
                thisEntity = List.Where(ca => ca.EntryIdentifier == EntryOriginalId).SingleOrDefault();
            }

            // Do the actual removal
            if (Deleted)
            {
                // If an entry is both new and deleted, thisEntity is still default here, so there
                // is nothing to remove.
                if (thisEntity != null)
                    ContextEntities.Remove(thisEntity);
                // Deletion returns here and never reaches UpdateEntityInherited.
                return null;
            }

            // The entity is passed by ref so that the override can work on the same row that was
            // added or found above.
            return UpdateEntityInherited(ref thisEntity, ParentID);
        }

        /// <summary>
        /// Redeclared abstract so each concrete class must copy its own fields onto the row.
        /// </summary>
        protected abstract override Exception UpdateEntityInherited(ref T entity, long ParentID);
    }

    public class ContractApplication : ContractRelatedEntryManyToMany<CyleFen.ContractApplication>
    {
        /// <summary>
        /// The link properties below are computed in the constructor and kept out of XML
        /// serialization.
        /// </summary>
        [XmlIgnore]
        public List<KeyValuePair<Int64, string>> ActivityLinks { get; internal set; }
        [XmlIgnore]
        public List<KeyValuePair<Int64, string>> DocLinks { get; internal set; }
        [XmlIgnore]
        public string FieldLinks { get; internal set; }
        [XmlIgnore]
        public List<KeyValuePair<Int64, string>> TodoLinks { get; internal set; }
        [XmlIgnore]
        public List<KeyValuePair<Int64, string>> UserLinks { get; internal set; }
        [XmlIgnore]
        public string ContractLink { get; internal set; }

        public String ApplicationName { get; set; }

        public ContractApplication()
            : base()
        { }

        // this is the constructor that takes in the EF entity      
        internal ContractApplication(CyleFen.ContractApplication efContractApp, object contextOrConnectionString = null)
            : base((EFContractRelatedEntry)efContractApp, contextOrConnectionString)
        {
            // populate many-to-many relationship fields     
            ApplicationName = efContractApp.Application.ApplicationName;
             // Link URLs 
            String LinkURL = null;

            // Two passes build the contract link. Placeholders for the contract are filled first,
            // then the partly filled string is matched against the update detail's properties.
            ContractLink = getURL(efContractApp.Application.URLContract, efContractApp.Contract);
            ContractLink = getURL(ContractLink, efContractApp.Contract.ContractUpdateDetail);

            // ACTIVITY LINKS
            if (efContractApp.Contract.ContractActivities.Count > 0 && efContractApp.Application.URLContractActivity != null)
            {
                // The list is created only when the contract has activities and the application
                // has a template, so otherwise it stays null rather than empty.
                ActivityLinks = new List<KeyValuePair<Int64, string>>();
                foreach (CyleFen.ContractActivity caa in efContractApp.Contract.ContractActivities)
                {
                    // Each iteration starts again from the raw template, because getURL returns a
                    // new string and leaves the template unchanged.
                    LinkURL = getURL(efContractApp.Application.URLContractActivity, efContractApp.Contract);
                    LinkURL = getURL(LinkURL, efContractApp.Contract.ContractUpdateDetail);
                    LinkURL = getURL(LinkURL, caa); 
                    // An activity whose placeholders referenced a null property gets no entry, so
                    // the list can be shorter than the activity collection.
                    if (LinkURL != null)
                        ActivityLinks.Add(new KeyValuePair<Int64, string>((Int64)caa.EntryIdentifier, LinkURL));
                }
            }
            // DOC LINKS
            if (efContractApp.Contract.ContractDocs.Count > 0 && efContractApp.Application.URLContractDoc != null)
            {
                DocLinks = new List<KeyValuePair<Int64, string>>();
                foreach (CyleFen.ContractDoc rfa in efContractApp.Contract.ContractDocs)
                {
                    LinkURL = getURL(efContractApp.Application.URLContractDoc, efContractApp.Contract);
                    LinkURL = getURL(LinkURL, efContractApp.Contract.ContractUpdateDetail);
                    LinkURL = getURL(LinkURL, rfa);
                    if (LinkURL != null)
                        DocLinks.Add(new KeyValuePair<Int64, string>((Int64)rfa.EntryIdentifier, LinkURL));
                }
            }
            // FIELD LINKS
            if (efContractApp.Contract.ContractFields.Count > 0 && efContractApp.Application.URLContractField != null)
            {
                // The field template yields a single URL for the whole contract, not one URL per
                // field.
                LinkURL = getURL(efContractApp.Application.URLContractField, efContractApp.Contract);
                LinkURL = getURL(LinkURL, efContractApp.Contract.ContractUpdateDetail);
                LinkURL = getURL(LinkURL, efContractApp.Contract.ContractFields);
                // process fields with values
                if (LinkURL != null)
                {
                    foreach (CyleFen.ContractField field in efContractApp.Contract.ContractFields)
                    {
                        // After one referenced field has no value, the link is null and the
                        // remaining fields are skipped.
                        if (LinkURL != null)
                        {
                            // For example, the template "/f?v={Field.7.Value}" and a field with
                            // FieldID 7 and FieldValue "abc" give "/f?v=abc". The same field with
                            // a null value discards the whole link.
                            if (LinkURL.Contains("Field." + field.FieldID + ".Value") && field.FieldValue != null)
                            {
                                  LinkURL = LinkURL.Replace("{Field." + field.FieldID + ".Value}", field.FieldValue);
                            }
                            else if (LinkURL.Contains("Field." + field.FieldID + ".Value") && field.FieldValue == null)
                            {
                                LinkURL = null;
                            }
                        }
                    }
                    
                }
                // FieldLinks stays null unless every referenced field had a value.
                if (LinkURL != null)
                    FieldLinks = LinkURL;
            }

            // TASK LINKS
            if (efContractApp.Contract.ContractTodos.Count > 0 && efContractApp.Application.URLContractTodo != null)
            {
                TodoLinks = new List<KeyValuePair<Int64, string>>();
                foreach (CyleFen.ContractTodo rfa in efContractApp.Contract.ContractTodos)
                {
                    LinkURL = getURL(efContractApp.Application.URLContractTodo, efContractApp.Contract);
                    LinkURL = getURL(LinkURL, efContractApp.Contract.ContractUpdateDetail);
                    LinkURL = getURL(LinkURL, rfa);
                    if (LinkURL != null)
                        TodoLinks.Add(new KeyValuePair<Int64, string>((Int64)rfa.EntryIdentifier, LinkURL));
                }
            }
            // USER LINKS
            if (efContractApp.Contract.ContractUsers.Count > 0 && efContractApp.Application.URLContractUser != null)
            {
                UserLinks = new List<KeyValuePair<Int64, string>>();
                foreach (CyleFen.ContractUser rfa in efContractApp.Contract.ContractUsers)
                {
                    LinkURL = getURL(efContractApp.Application.URLContractUser, efContractApp.Contract);
                    LinkURL = getURL(LinkURL, efContractApp.Contract.ContractUpdateDetail);
                    // The placeholders are filled from the linked User object, but the key is the
                    // ContractUser row's EntryIdentifier.
                    LinkURL = getURL(LinkURL, rfa.User);
                    if (LinkURL != null)
                        UserLinks.Add(new KeyValuePair<Int64, string>((Int64)rfa.EntryIdentifier, LinkURL));
                }
            }

        }

        /// <summary>
        /// Replaces every "{Prefix+PropertyName}" in the template with that property's value on
        /// entry. The prefix comes from the entry's type name, checked in order, so a name
        /// containing both "ContractActivity" and "Field" gets "Activity.". Types that match none
        /// use no prefix. For example, a ContractDoc with property X = 5 turns "/d/{Doc.X}" into
        /// "/d/5". Returns null for a null or empty template, or when any matched property is null.
        /// </summary>
        private String getURL(String OriginalURL, Object entry)
        {
            // if no URL or no field to write it to, then don't bother 
            if (OriginalURL == null || OriginalURL == "")
                return null;

            String URL = OriginalURL;
            // Calling GetType on entry means a null entry throws NullReferenceException.
            Type t = entry.GetType();
            String Prefix = String.Empty;
            if (t.Name.Contains("ContractActivity"))
                Prefix = "Activity.";
            else if (t.Name.Contains("ContractDoc"))
                Prefix = "Doc.";
            else if (t.Name.Contains("Field"))
                Prefix = "Field.";
            else if (t.Name.Contains("ContractTodo"))
                Prefix = "Todo.";

            // Only public instance properties are checked, and placeholders that match none of
            // them stay in the URL unchanged.
            foreach (PropertyInfo prop in t.GetProperties())
            {
                // try to replace all fields we find
                if (URL.IndexOf("{" + Prefix + prop.Name + "}") >= 0)
                {
                    // replace with value if not null
                    if (prop.GetValue(entry, null) != null)
                    {
                        // Replace substitutes every occurrence, so a placeholder repeated in the
                        // template is filled everywhere.
                        URL = URL.Replace("{" + Prefix + prop.Name + "}", prop.GetValue(entry, null).ToString());
                    }
                    else
                    {
                        URL = null;
                        break;
                    }
                }
            }
            return URL;
        }

        /// <summary>
        /// No extra columns are copied for an application link, and null is returned as the result.
        /// </summary>
        protected override Exception UpdateEntityInherited(ref CyleFen.ContractApplication entity, long ParentID)
        {
            return null;
        }

    }

}
