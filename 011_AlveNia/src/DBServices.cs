/*
 * Entity Framework data helpers. HistManager has public audit methods marked obsolete, a private
 * routine that copies entity entry values onto an audit object by reflection, and a reader for the
 * test-environment setting. JobsServiceData writes and reads ServiceTrigger rows keyed by the job
 * key string and the organization, so PollAlerter finds an alerter that ActivateAlerter recorded
 * for the same pair. Both methods open their own context, log any failure and rethrow it. Two
 * small classes hold event type and role IDs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using CyleFen;
using BelneVio;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using BelneVio.Diagnostics;
using System.Reflection;
using System.Data.Entity.Infrastructure;
using System.Data.Entity;

namespace AlveNia
{
    [Obsolete]
    public class HistManager
    {
        [Obsolete]
        public int AuditChanges(DateTime UpdateDate, int UpdatingUserID, bool New, bool Deleted, IEnumerable<DbEntityEntry> Entries, object contextOrConnectionString = null)
        {           
            return 0;
        }
        /// <summary>
        /// Copies values onto the audit object by matching property names through reflection. An
        /// added entry gives all of its current values and a deleted entry all of its original
        /// values. Any other state gives only the properties whose current value differs from the
        /// original.
        /// </summary>
        private void createAuditEntry(DbEntityEntry entry, object auditEntry)
        {
            if (entry.State == System.Data.Entity.EntityState.Added)
            {
                // For each changed record, get the audit record entries and add them
                foreach (string propName in entry.CurrentValues.PropertyNames)
                {
                    // When the audit type lacks a property, GetProperty returns null and the call
                    // throws. That case and a type mismatch in SetValue are caught, so the loop
                    // moves on to the next property.
                    try
                    {
                        auditEntry.GetType().GetProperty(propName).SetValue(auditEntry, entry.CurrentValues[propName], null);
                    }
                    catch (Exception) { }
                }
            }
            else if (entry.State == System.Data.Entity.EntityState.Deleted)
                foreach (string propName in entry.OriginalValues.PropertyNames)
                    try
                    {
                        auditEntry.GetType().GetProperty(propName).SetValue(auditEntry, entry.OriginalValues[propName], null);
                    }
                    catch (Exception) { }
            else   // Modified
                foreach (string propName in entry.OriginalValues.PropertyNames)
                    try
                    {
                        // Boxed values are compared by reference only when one side is null:
                        // exactly one null counts as a change, and both null counts as none.
                        // Otherwise Equals compares the values, so a boxed 5 and another boxed 5
                        // are equal.
                        if (entry.CurrentValues[propName] == null || entry.OriginalValues[propName] == null)
                        {
                            if (entry.CurrentValues[propName] != entry.OriginalValues[propName])
                                auditEntry.GetType().GetProperty(propName).SetValue(auditEntry, entry.CurrentValues[propName], null);
                        }
                        else if (!entry.CurrentValues[propName].Equals(entry.OriginalValues[propName]))
                            auditEntry.GetType().GetProperty(propName).SetValue(auditEntry, entry.CurrentValues[propName], null);
                    }
                    catch (Exception) { }
        }

        [Obsolete]
        public void AuditFieldRemoval(DateTime UpdateDate, Int64 UpdatingUserID, ContractField ContractFieldRemoved, object contextOrConnectionString = null)
        {
        }
        /// <summary>
        /// Parses the environment variable under the fixed key as a TestsEnvironments name. A
        /// missing variable gives null, which makes Enum.Parse throw, as an unknown name does, so
        /// both fall back to Debug.
        /// </summary>
        internal static TestsEnvironments getTestEnvName()
        {
            string s;
            IDictionary dict = Environment.GetEnvironmentVariables();
            try
            {
                s = (String)dict["180BA838-6BEE-40A7-BD21-66C0BBFB5377"];
                TestsEnvironments e = (TestsEnvironments)Enum.Parse(typeof(TestsEnvironments), s);
                return e;
            }
            catch
            {
                return TestsEnvironments.Debug;
            }
        }
    }
    public class JobsServiceData
    {
        /// <summary>
        /// Records an alerter request by inserting one ServiceTrigger row. A null job key falls
        /// back to the alerts service key, which is stored as the Guid's string form.
        /// </summary>
        public void ActivateAlerter(Guid OrganizationIdentifier, Guid? jobKey = null, object contextOrConnectionString = null)
        {
            if (jobKey == null)
                jobKey = BelneVio.Utilities.AlertsServiceKey;
            // The context is built from Utilities.getTestEnvName applied to the optional argument
            // and is disposed when the block ends.
            using (TopContractsV01Entities ent = new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)))
            {
                try
                {
                    ServiceTrigger st = new ServiceTrigger
                    {
                        JobKey = jobKey.ToString(),
                        OrganizationIdentifier = OrganizationIdentifier
                    };
                    ent.ServiceTriggers.Add(st);
                    ent.SaveChanges();
                }
                catch(Exception ex)
                {
                    // The failure is logged together with the job key and then rethrown, so the
                    // caller still sees the exception.
                    Logger.Write(LogCategory.General, "ActivateAlerter", 
                        string.Format("Error detected with jobKey {0}: {1}", jobKey, Logger.GetErrorsText(ex)), 
                        System.Diagnostics.TraceEventType.Error);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Looks for a trigger with the same job key string and organization that ActivateAlerter
        /// writes. Returns null when none exists, and leaves any found row in place, so repeated
        /// polls find it again.
        /// </summary>
        public ServiceTrigger PollAlerter(Guid OrganizationIdentifier, Guid? jobKey = null, object contextOrConnectionString = null)
        {
            if (jobKey == null)
                jobKey = BelneVio.Utilities.AlertsServiceKey;
            ServiceTrigger st;
            using (TopContractsV01Entities ent = new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString)))
            {
                try
                {
                    // The key is turned into a string before the query, so the expression compares
                    // JobKey against a plain string value.
                    string jobKeyStr = jobKey.ToString();
                    // If several rows match, for example after two activations for the same pair,
                    // FirstOrDefault returns just one of them.
                    st = ent.ServiceTriggers.Where(s => (s.JobKey == jobKeyStr && s.OrganizationIdentifier == OrganizationIdentifier)).FirstOrDefault();
                }
                catch (Exception ex)
                {
                    Logger.Write(LogCategory.General, "PollAlerter", 
                        string.Format("Error detected with jobKey {0}: {1}", jobKey, Logger.GetErrorsText(ex)), 
                        System.Diagnostics.TraceEventType.Error);
                    throw ex;
                }
            }
            return st;
        }
    }
    /// <summary>
    /// The setters are internal, so only code inside this assembly can assign these IDs.
    /// </summary>
    public class EventTypesConstants
    {
        public int EventTypeIdContractStart { get; internal set; }
        public int EventTypeIdContractEnd { get; internal set; }
        public int EventTypeIdItemEvent { get; internal set; }
    }
    public class SpecialRolesConstants
    {
        public int RoleIdOwner { get; internal set; }
        public int RoleIdViewer { get; internal set; }
    }
}
