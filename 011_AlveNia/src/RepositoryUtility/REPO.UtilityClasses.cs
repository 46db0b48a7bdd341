/*
 * Extension turning a user row into its ID and a display name built from the trimmed first,
 * optional middle, and last name.
 */
using System;
using System.Collections.Generic;
using BelneVio;
using TopContractsStorage;
using CyleFen;
using ValriBex;
using Cache = System.Web.Caching.Cache;
using System.Data.Entity;

namespace AlveNia.RepositoryUtility
{
    public static class UserRepositoryUtility
    {

        /// <summary>
        /// The space before the last name is unconditional, so a first name "Ann" alone gives "Ann
        /// ".
        /// </summary>
        public static KeyValuePair<long, string> ToModel(this CyleFen.User o)
        {
            return new KeyValuePair<long, string>(o.UserID, 
                (!string.IsNullOrWhiteSpace(o.FirstName) ? o.FirstName.Trim() : "") + 
                (!string.IsNullOrWhiteSpace(o.MiddleName) ? (" " + o.MiddleName.Trim()) : "") +  
                " " + 
                (!string.IsNullOrWhiteSpace(o.LastName) ? o.LastName.Trim() : ""));
        }
    }
          
}
