/*
 * Serves a per-call WCF service that reads and writes configuration tables (currencies, currency
 * rates, organization units, roles, message types, users, field groups, catalogs and catalog
 * fields) and imports and exports contract types, field groups and catalogs as XML files.
 * Operations that take an access identifier and call impersonatedAccessIdentifier resolve the
 * caller into the inherited infoPipe and fault with AuthenticationFailed when no user results.
 * After that, a new DataManager fetches DTOs, and the DTOs are wrapped in a presentation table
 * tagged with a culture identifier. Write operations first pass through getErrors, which checks
 * the record flags and then authenticates, before DTO lists go to a DataManager save whose
 * exceptions become Unknown faults. Several user lookups, the field group existence check and most
 * import/export helpers skip authentication and work from their arguments alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Activation;
using System.ServiceModel;

using AlbeRio;
using AlveNia;
using BelneVio;

using DralaLix;
using AlveNia.SystemTables;
using BelneVio.Diagnostics;
using System.Linq.Expressions;
using System.Data;
using System.IO;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Serialization;

namespace ObreVia
{
    /// <summary>
    /// PerCall gives every request a fresh instance, so the inherited infoPipe state set by
    /// impersonatedAccessIdentifier belongs to one call only; IsMasterRoleExist relies on that when
    /// it calls ReadRoles inside its own call. XmlSerializerFormat with SupportFaults makes both
    /// message bodies and the Error fault details go through XmlSerializer, so types exchanged here
    /// must be serialisable by it. ASP.NET compatibility is Allowed rather than Required, so
    /// hosting works with or without that mode.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    [ServiceContract]
    [XmlSerializerFormat(SupportFaults = true)]
    public sealed class SystemTables : TestsUtilities
    {
        #region Read data functions ----------

        #region Common sys table functions
        /// <summary>
        /// Reads a whole common table chosen by commonTable. The CommonTables value is mapped to
        /// SysTables by its name through Enum.Parse, so every CommonTables member used here needs a
        /// SysTables member spelled the same; otherwise Enum.Parse throws ArgumentException, which
        /// is not wrapped as a typed fault. Inactive entries are included only when
        /// IncludeInactiveEntries is true, and the result is tagged with the table name and the
        /// user's default culture.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public DralaLix.SystemTable ReadSysTable(CommonTables commonTable, String accessIdentifier, bool IncludeInactiveEntries = false)
        {
            // Must come first: it resolves the caller into infoPipe, and the null-user test below
            // and every later use of infoPipe depend on it.
            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                // A missing user becomes a typed fault carrying AuthenticationFailed both in the
                // Error detail and in the fault code text, so clients can branch on either one.
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }

            DataManager dataManager = new DataManager();

            // Logs the table and the numeric user ID before reading, for example "Reading records
            // for table Roles; by user 42."; infoPipe.User is already known to be non-null at this
            // point.
            BelneVio.Diagnostics.Logger.WriteGeneralInformation("ObreVia.SystemTables - ReadSysTable", "Reading records for table {0}; by user {1}.", new String[] { commonTable.ToString(), infoPipe.User.ID.ToString() });
            List<SysTableEntryBaseDto> source = dataManager.GetCommonSystemTable(infoPipe, (SysTables)Enum.Parse(typeof(SysTables), commonTable.ToString()), IncludeInactiveEntries);
            // The string form of commonTable is handed to the SystemTable; WriteSysTable later
            // parses Table.TableName back into CommonTables, so the name text matters on the way
            // back.
            DralaLix.SystemTable result = new DralaLix.SystemTable(commonTable.ToString(), infoPipe.User.DefaultCultureIdentifier, source);
            return result;
        }

        /// <summary>
        /// Same flow as ReadSysTable, but DataManager filters by the internal integer ID. The
        /// answer is still a SystemTable wrapping a list rather than a single record, so callers
        /// read Records to reach the match.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public DralaLix.SystemTable ReadSysTableRecordByIntID(int ID, CommonTables commonTable, String accessIdentifier, bool IncludeInactiveEntries = false)
        {
            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }

            DataManager dataManager = new DataManager();

            BelneVio.Diagnostics.Logger.WriteGeneralInformation("ObreVia.SystemTables - ReadSysTableRecordByIntID", "Reading records for table {0}; by user {1}.", new String[] { commonTable.ToString(), infoPipe.User.ID.ToString() });
            List<SysTableEntryBaseDto> source = dataManager.GetCommonSystemTableRecordByIntID(ID, infoPipe, (SysTables)Enum.Parse(typeof(SysTables), commonTable.ToString()), IncludeInactiveEntries);
            DralaLix.SystemTable result = new DralaLix.SystemTable(commonTable.ToString(), infoPipe.User.DefaultCultureIdentifier, source);
            return result;
        }

        /// <summary>
        /// Same flow again, keyed on the external string ID; externalID is forwarded to DataManager
        /// as given, with no null or empty check in this method.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public DralaLix.SystemTable ReadSysTableRecordByExtID(String externalID, CommonTables commonTable, String accessIdentifier, bool IncludeInactiveEntries = false)
        {
            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }

            DataManager dataManager = new DataManager();

            BelneVio.Diagnostics.Logger.WriteGeneralInformation("ObreVia.SystemTables - ReadSysTableRecordByExtID", "Reading records for table {0}; by user {1}.", new String[] { commonTable.ToString(), infoPipe.User.ID.ToString() });
            List<SysTableEntryBaseDto> source = dataManager.GetCommonSystemTableRecordByExtID(externalID, infoPipe, (SysTables)Enum.Parse(typeof(SysTables), commonTable.ToString()), IncludeInactiveEntries);
            DralaLix.SystemTable result = new DralaLix.SystemTable(commonTable.ToString(), infoPipe.User.DefaultCultureIdentifier, source);
            return result;
        }
        #endregion

        #region Currencies functions
        /// <summary>
        /// Reads the Currencies table through the generic system-table query and re-types each
        /// entry for the Currencies presentation object. The "as CurrencyDto" cast turns an entry
        /// of any other type into a null element instead of dropping it, so the list length always
        /// equals the source count.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public DralaLix.Currencies ReadCurrencies(String accessIdentifier, bool IncludeInactiveEntries = false)
        {
            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }

            DataManager dataManager = new DataManager();

            // Extract data from data source
            List<SysTableEntryBaseDto> source = dataManager.GetCommonSystemTable(infoPipe, SysTables.Currencies, IncludeInactiveEntries);

            // Create Presentation object
            DralaLix.Currencies result = new DralaLix.Currencies(infoPipe.User.DefaultCultureIdentifier,
                source.Select(rec => rec as CurrencyDto).ToList());

            return result;
        }

        /// <summary>
        /// Currency lookup by internal ID, with the same authentication and the same
        /// null-on-mismatch cast as ReadCurrencies.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public DralaLix.Currencies ReadCurrenciesByIntID(int ID, String accessIdentifier, bool IncludeInactiveEntries = false)
        {
            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }

            DataManager dataManager = new DataManager();

            // Extract data from data source
            List<SysTableEntryBaseDto> source = dataManager.GetCommonSystemTableRecordByIntID(ID, infoPipe, SysTables.Currencies, IncludeInactiveEntries);

            // Create Presentation object
            DralaLix.Currencies result = new DralaLix.Currencies(infoPipe.User.DefaultCultureIdentifier,
                source.Select(rec => rec as CurrencyDto).ToList());

            return result;
        }

        /// <summary>
        /// Currency lookup by external ID; the table selector is fixed to SysTables.Currencies.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public DralaLix.Currencies ReadCurrenciesByExtID(String externalID, String accessIdentifier, bool IncludeInactiveEntries = false)
        {
            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }

            DataManager dataManager = new DataManager();

            // Extract data from data source
            List<SysTableEntryBaseDto> source = dataManager.GetCommonSystemTableRecordByExtID(externalID, infoPipe, SysTables.Currencies, IncludeInactiveEntries);

            // Create Presentation object
            DralaLix.Currencies result = new DralaLix.Currencies(infoPipe.User.DefaultCultureIdentifier,
                source.Select(rec => rec as CurrencyDto).ToList());

            return result;
        }
        #endregion

        #region Currency rates functions
        /// <summary>
        /// Unlike the other readers, the culture on the result is the caller's cultureID argument,
        /// not the user's default culture; when the argument is omitted the result is built with
        /// null. Rates come from a dedicated DataManager call that already returns CurrencyRateDto,
        /// so the cast in Select maps each element to itself and only copies the list. The second
        /// DataManager argument is fixed to false and callers can't change it.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public DralaLix.CurrencyRates ReadCurrencyRates(String accessIdentifier, String cultureID = null)
        {
            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }

            DataManager dataManager = new DataManager();

            // Extract data from data source
            List<CurrencyRateDto> source = dataManager.GetCurrencyRateSystemTable(infoPipe, false);

            // Create Presentation object
            DralaLix.CurrencyRates result = new DralaLix.CurrencyRates(cultureID, source.Select(rec => rec
                as CurrencyRateDto).ToList());

            return result;
        }
        /// <summary>
        /// Rate lookup by internal ID; here the culture is the user's default rather than a
        /// parameter, and the same fixed false goes to DataManager.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public DralaLix.CurrencyRates ReadCurrencyRatesByIntID(int ID, String accessIdentifier)
        {
            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }

            DataManager dataManager = new DataManager();

            // Extract data from data source
            List<CurrencyRateDto> source = dataManager.GetCurrencyRateRecordByIntID(ID, infoPipe, false);

            // Create Presentation object
            DralaLix.CurrencyRates result = new DralaLix.CurrencyRates(infoPipe.User.DefaultCultureIdentifier, source.Select(rec => rec as CurrencyRateDto).ToList());

            return result;
        }
        /// <summary>
        /// Rate lookup keyed by a long currency ID instead of the rate's own ID; the culture again
        /// comes from the authenticated user.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public DralaLix.CurrencyRates ReadCurrencyRatesByCurrencyID(long currencyID, String accessIdentifier)
        {
            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }

            DataManager dataManager = new DataManager();

            // Extract data from data source
            List<CurrencyRateDto> source = dataManager.GetCurrencyRateRecordByCurrencyId(currencyID, infoPipe, false);

            // Create Presentation object
            DralaLix.CurrencyRates result = new DralaLix.CurrencyRates(infoPipe.User.DefaultCultureIdentifier, source.Select(rec => rec
                as CurrencyRateDto).ToList());

            return result;
        }
        
        #endregion

        #region Organization functions
        /// <summary>
        /// Organization units come from the Organization system table and are re-typed as
        /// AlveNia.UnitDto; an entry of another type becomes a null element in the list.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public DralaLix.Organization ReadOrganization(String accessIdentifier, bool IncludeInactiveEntries = false)
        {
            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }

            DataManager dataManager = new DataManager();

            // Extract data from data source
            List<SysTableEntryBaseDto> source = dataManager.GetCommonSystemTable(infoPipe, SysTables.Organization, IncludeInactiveEntries);

            // Create Presentation object
            DralaLix.Organization result = new DralaLix.Organization(infoPipe.User.DefaultCultureIdentifier,
                source.Select(rec => rec as AlveNia.UnitDto).ToList());

            return result;
        }

        /// <summary>
        /// Organization lookup by internal ID, same steps as ReadOrganization.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public DralaLix.Organization ReadOrganizationByIntID(int ID, String accessIdentifier, bool IncludeInactiveEntries = false)
        {
            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }

            DataManager dataManager = new DataManager();

            // Extract data from data source
            List<SysTableEntryBaseDto> source = dataManager.GetCommonSystemTableRecordByIntID(ID, infoPipe, SysTables.Organization, IncludeInactiveEntries);

            // Create Presentation object
            DralaLix.Organization result = new DralaLix.Organization(infoPipe.User.DefaultCultureIdentifier,
                source.Select(rec => rec as AlveNia.UnitDto).ToList());

            return result;
        }

        /// <summary>
        /// Organization lookup by external ID, same steps as ReadOrganization.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public DralaLix.Organization ReadOrganizationByExtID(String externalID, String accessIdentifier, bool IncludeInactiveEntries = false)
        {
            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }

            DataManager dataManager = new DataManager();

            // Extract data from data source
            List<SysTableEntryBaseDto> source = dataManager.GetCommonSystemTableRecordByExtID(externalID, infoPipe, SysTables.Organization, IncludeInactiveEntries);

            // Create Presentation object
            DralaLix.Organization result = new DralaLix.Organization(infoPipe.User.DefaultCultureIdentifier,
                source.Select(rec => rec as AlveNia.UnitDto).ToList());

            return result;
        }
        #endregion

        #region Roles functions
        /// <summary>
        /// Reads the Roles table. IsMasterRoleExist builds on this method, so any change to its
        /// authentication or filtering also changes that check.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public DralaLix.Roles ReadRoles(String accessIdentifier, bool IncludeInactiveEntries = false)
        {
            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }

            DataManager dataManager = new DataManager();

            // Extract data from data source
            List<SysTableEntryBaseDto> source = dataManager.GetCommonSystemTable(infoPipe, SysTables.Roles, IncludeInactiveEntries);

            // Create Presentation object
            DralaLix.Roles result = new DralaLix.Roles(infoPipe.User.DefaultCultureIdentifier,
                source.Select(rec => rec as RoleDto).ToList());

            return result;
        }

        /// <summary>
        /// Role lookup by internal ID; entries that are not RoleDto become null elements.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public DralaLix.Roles ReadRolesByIntID(int ID, String accessIdentifier, bool IncludeInactiveEntries = false)
        {
            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }

            DataManager dataManager = new DataManager();

            // Extract data from data source
            List<SysTableEntryBaseDto> source = dataManager.GetCommonSystemTableRecordByIntID(ID, infoPipe, SysTables.Roles, IncludeInactiveEntries);

            // Create Presentation object
            DralaLix.Roles result = new DralaLix.Roles(infoPipe.User.DefaultCultureIdentifier,
                source.Select(rec => rec as RoleDto).ToList());

            return result;
        }

        /// <summary>
        /// Role lookup by external ID, same steps as ReadRoles.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public DralaLix.Roles ReadRolesByExtID(String externalID, String accessIdentifier, bool IncludeInactiveEntries = false)
        {
            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }

            DataManager dataManager = new DataManager();

            // Extract data from data source
            List<SysTableEntryBaseDto> source = dataManager.GetCommonSystemTableRecordByExtID(externalID, infoPipe, SysTables.Roles, IncludeInactiveEntries);

            // Create Presentation object
            DralaLix.Roles result = new DralaLix.Roles(infoPipe.User.DefaultCultureIdentifier,
                source.Select(rec => rec as RoleDto).ToList());

            return result;
        }

        /// <summary>
        /// To check if selected role(s) has all ITAM rights for master roles
        /// </summary>
        /// <param name="roleIds">to get role list</param>
        /// <param name="accessIdentifier">to authenticate</param>
        /// <param name="IncludeInactiveEntries">flag for inactive role list</param>
        /// <returns></returns>
        [OperationContract, FaultContract(typeof(Error))]
        public bool IsMasterRoleExist(List<long> roleIds, String accessIdentifier, bool IncludeInactiveEntries = false)
        {
            //default value is false
            bool isMasterIdExists = false;
            // An empty roleIds list returns false at once, before ReadRoles runs, so no
            // authentication happens in that case; otherwise ReadRoles authenticates and faults
            // for an unknown caller.
            if (roleIds.Count > 0)
            {
                //get all roles
                var roles = ReadRoles(accessIdentifier, IncludeInactiveEntries);
                // An empty role table leaves the default false.
                if (roles.Records.Count > 0)
                {
                    // Only roles whose ID appears in roleIds are examined; Contains is used for
                    // the match, so duplicates in roleIds change nothing. ID.Value is read on
                    // every role record, so each record here is expected to carry an ID.
                    foreach (var rec in roles.Records.Where(t => roleIds.Contains(t.ID.Value)))
                    {
                        //check viewproperty & editproperties = true
                        if (rec.ViewProperties.Value)
                        {
                            if (rec.EditProperties.Value)
                            {
                                //check activities rights
                                if (rec.ViewActivities.Value)
                                {
                                    if (rec.EditActivities.Value)
                                    {
                                        if (rec.AddActivities.Value)
                                        {
                                            if (rec.DeleteActivities.Value)
                                            {
                                                //check todos rights
                                                if (rec.ViewTodos.Value)
                                                {
                                                    if (rec.EditTodos.Value)
                                                    {
                                                        if (rec.AddTodos.Value)
                                                        {
                                                            if (rec.DeleteTodos.Value)
                                                            {
                                                                //check auth rights
                                                                if (rec.ViewAuth.Value)
                                                                {
                                                                    if (rec.EditAuth.Value)
                                                                    {
                                                                        //check doc rights
                                                                        if (rec.ViewDocs.Value)
                                                                        {
                                                                            if (rec.EditDocs.Value)
                                                                            {
                                                                                if (rec.AddDocs.Value)
                                                                                {
                                                                                    if (rec.DeleteDocs.Value)
                                                                                    {
                                                                                        // check app rights
                                                                                        if (rec.ViewApps.Value)
                                                                                        {
                                                                                            // After the app rights the chain flips once: the
                                                                                            // role must not be limited, and only then are the
                                                                                            // four gallery rights tested.
                                                                                            if (rec.EditApps.Value)
                                                                                            {
                                                                                                //check limit role true
                                                                                                if (!rec.LimitedRole.Value)
                                                                                                {
                                                                                                    if (rec.ViewGallery.Value)
                                                                                                    {
                                                                                                        if (rec.EditGallery.Value)
                                                                                                        {
                                                                                                            if (rec.AddGallery.Value)
                                                                                                            {
                                                                                                                if (rec.DeleteGallery.Value)
                                                                                                                {
                                                                                                                    // One qualifying role is enough; break ends the
                                                                                                                    // search with true, so later selected roles are not
                                                                                                                    // examined.
                                                                                                                    isMasterIdExists = true;
                                                                                                                    break;
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
            }

            // False when roleIds is empty, the role table is empty, no role ID matches, or no
            // matching role passes every check in the chain.
            return isMasterIdExists;
        }
        #endregion

        #region Message types functions
        /// <summary>
        /// Message types follow the common system-table path and are re-typed as
        /// AlveNia.MsgTypeDto, with non-matching entries becoming null.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public DralaLix.MsgTypes ReadMsgTypes(String accessIdentifier, bool IncludeInactiveEntries = false)
        {
            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }

            DataManager dataManager = new DataManager();

            // Extract data from data source
            List<SysTableEntryBaseDto> source = dataManager.GetCommonSystemTable(infoPipe, SysTables.MsgTypes, IncludeInactiveEntries);

            // Create Presentation object
            DralaLix.MsgTypes result = new DralaLix.MsgTypes(infoPipe.User.DefaultCultureIdentifier,
                source.Select(rec => rec as AlveNia.MsgTypeDto).ToList());

            return result;
        }

        /// <summary>
        /// Message type lookup by internal ID, same steps as ReadMsgTypes.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public DralaLix.MsgTypes ReadMsgTypesByIntID(int ID, String accessIdentifier, bool IncludeInactiveEntries = false)
        {
            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }

            DataManager dataManager = new DataManager();

            // Extract data from data source
            List<SysTableEntryBaseDto> source = dataManager.GetCommonSystemTableRecordByIntID(ID, infoPipe, SysTables.MsgTypes, IncludeInactiveEntries);

            // Create Presentation object
            DralaLix.MsgTypes result = new DralaLix.MsgTypes(infoPipe.User.DefaultCultureIdentifier,
                source.Select(rec => rec as AlveNia.MsgTypeDto).ToList());

            return result;
        }

        /// <summary>
        /// Message type lookup by external ID, same steps as ReadMsgTypes.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public DralaLix.MsgTypes ReadMsgTypesByExtID(String externalID, String accessIdentifier, bool IncludeInactiveEntries = false)
        {
            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }

            DataManager dataManager = new DataManager();

            // Extract data from data source
            List<SysTableEntryBaseDto> source = dataManager.GetCommonSystemTableRecordByExtID(externalID, infoPipe, SysTables.MsgTypes, IncludeInactiveEntries);

            // Create Presentation object
            DralaLix.MsgTypes result = new DralaLix.MsgTypes(infoPipe.User.DefaultCultureIdentifier,
                source.Select(rec => rec as AlveNia.MsgTypeDto).ToList());

            return result;
        }
        #endregion

        #region Users functions
        /// <summary>
        /// Users have their own DataManager query that already returns UserDto, so the Select cast
        /// only copies the list; the culture is the authenticated user's default.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public DralaLix.Users ReadUsers(String accessIdentifier, bool IncludeInactiveEntries = false)
        {
            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }

            DataManager dataManager = new DataManager();

            // Extract data from data source
            List<UserDto> source = dataManager.GetUserSystemTable(infoPipe, IncludeInactiveEntries);

            // Create Presentation object
            DralaLix.Users result = new DralaLix.Users(infoPipe.User.DefaultCultureIdentifier,
                source.Select(rec => rec as UserDto).ToList());

            return result;
        }

        /// <summary>
        /// This lookup and the ones after it in the Users region do not call
        /// impersonatedAccessIdentifier and never touch infoPipe; the culture comes from the caller
        /// and goes both to DataManager and onto the result.
        /// </summary>
        [OperationContract]
        public DralaLix.Users ReadUsersByUnitID(long UnitID, String cultureID, bool IncludeInactiveEntries = false)
        {
            DataManager dataManager = new DataManager();

            // Extract data from data source
            List<UserDto> source = dataManager.GetUsersByUnitID(UnitID, cultureID, IncludeInactiveEntries);

            // Create Presentation object
            DralaLix.Users result = new DralaLix.Users(cultureID,
                source.Select(rec => rec as UserDto).ToList());

            return result;
        }

        /// <summary>
        /// Returns one User rather than a table; whatever GetUserRecordByIntID returns is passed
        /// straight into the User constructor.
        /// </summary>
        [OperationContract]
        public DralaLix.User ReadUserByIntID(int ID, String cultureID)
        {
            DataManager dataManager = new DataManager();

            // Extract data from data source
            UserDto source = dataManager.GetUserRecordByIntID(ID, cultureID);

            // Create Presentation object
            DralaLix.User result = new DralaLix.User(source);

            return result;
        }

        /// <summary>
        /// accessIdentifierToSearch is a search key for the user to find, not the caller's
        /// credentials; the third DataManager argument is fixed to false.
        /// </summary>
        [OperationContract]
        public DralaLix.User ReadUserByAccessIdentifier(String accessIdentifierToSearch, String cultureID)
        {
            DataManager dataManager = new DataManager();

            // Extract data from data source
            UserDto source = dataManager.GetUserRecordByAccessIdentifier(accessIdentifierToSearch, cultureID, false);

            // Create Presentation object
            DralaLix.User result = new DralaLix.User(source);

            return result;
        }

        /// <summary>
        /// Batch lookup by a list of user IDs; the list is forwarded to DataManager as given, and
        /// the result is tagged with the caller's cultureID.
        /// </summary>
        [OperationContract]
        public DralaLix.Users ReadMultipleUserByIntID(List<long> UserIDs, String cultureID, bool IncludeInactiveEntries = false)
        {
            DataManager dataManager = new DataManager();

            // Extract data from data source
            List<UserDto> source = dataManager.GetMultipleUsersByID(UserIDs, cultureID,IncludeInactiveEntries);

            // Create Presentation object
            DralaLix.Users result = new DralaLix.Users(cultureID,
                source.Select(rec => rec as UserDto).ToList());

            return result;
		}
				/// <summary>
				/// Batch lookup by access identifiers; the strings in UserAccessIdentifiers are the
				/// search keys, and the result is wrapped with the caller's cultureID.
				/// </summary>
				[OperationContract]
				public DralaLix.Users ReadMultipleUserByAccessIdentifier(List<string> UserAccessIdentifiers, String accessIdentifier, String cultureID, bool IncludeInactiveEntries = false)
        {
            DataManager dataManager = new DataManager();

            // Extract data from data source
            List<UserDto> source = dataManager.GetMultipleUsersByAccessIdentifier(UserAccessIdentifiers, cultureID, IncludeInactiveEntries);

            // Create Presentation object
            DralaLix.Users result = new DralaLix.Users(cultureID,
                source.Select(rec => rec as UserDto).ToList());

            return result;
        }

        /// <summary>
        /// Gathers users across several units in one DataManager call, the multi-unit counterpart
        /// of ReadUsersByUnitID.
        /// </summary>
        [OperationContract]
        public DralaLix.Users ReadUsersOfMultipleUnits(List<long> UnitIDs, String cultureID, bool IncludeInactiveEntries = false)
        {
            DataManager dataManager = new DataManager();

            // Extract data from data source
            List<UserDto> source = dataManager.GetUsersOfMultipleUnits(UnitIDs, cultureID, IncludeInactiveEntries);

            // Create Presentation object
            DralaLix.Users result = new DralaLix.Users(cultureID,
                source.Select(rec => rec as UserDto).ToList());

            return result;
		}
		#endregion

        #region Field Groups ----------
        /// <summary>
        /// Field groups are stored under SysTables.Fields and re-typed as FieldGroupDto; entries of
        /// another type become null elements.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public DralaLix.FieldGroups ReadFieldGroups(String accessIdentifier, bool IncludeInactiveEntries = false)
        {
            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }

            DataManager dataManager = new DataManager();

            // Extract data from data source
            List<SysTableEntryBaseDto> source = dataManager.GetCommonSystemTable(infoPipe, SysTables.Fields, IncludeInactiveEntries);

            // Create Presentation object
            DralaLix.FieldGroups result = new DralaLix.FieldGroups(infoPipe.User.DefaultCultureIdentifier,
                source.Select(rec => rec as FieldGroupDto).ToList());

            return result;
        }

        /// <summary>
        /// Field group lookup by internal ID, same steps as ReadFieldGroups.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public DralaLix.FieldGroups ReadFieldGroupsByIntID(int ID, String accessIdentifier, bool IncludeInactiveEntries = false)
        {
            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }

            DataManager dataManager = new DataManager();

            // Extract data from data source
            List<SysTableEntryBaseDto> source = dataManager.GetCommonSystemTableRecordByIntID(ID, infoPipe, SysTables.Fields, IncludeInactiveEntries);

            // Create Presentation object
            DralaLix.FieldGroups result = new DralaLix.FieldGroups(infoPipe.User.DefaultCultureIdentifier,
                source.Select(rec => rec as FieldGroupDto).ToList());

            return result;
        }

        /// <summary>
        /// Field group lookup by external ID, same steps as ReadFieldGroups.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public DralaLix.FieldGroups ReadFieldGroupsByExtID(String externalID, String accessIdentifier, bool IncludeInactiveEntries = false)
        {
            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }

            DataManager dataManager = new DataManager();

            // Extract data from data source
            List<SysTableEntryBaseDto> source = dataManager.GetCommonSystemTableRecordByExtID(externalID, infoPipe, SysTables.Fields, IncludeInactiveEntries);

            // Create Presentation object
            DralaLix.FieldGroups result = new DralaLix.FieldGroups(infoPipe.User.DefaultCultureIdentifier,
                source.Select(rec => rec as FieldGroupDto).ToList());

            return result;
        }

        /// <summary>
        /// Existence check by external ID alone: no access identifier and no culture, and the
        /// boolean comes straight from DataManager.
        /// </summary>
        [OperationContract]
        public Boolean CheckFieldGroupExistance(String ExternalId)
        {
            DataManager dataManager = new DataManager();

            return dataManager.CheckFieldGroupExistance(ExternalId);
            
        }


        #endregion

        #region Catalogs ----------
        /// <summary>
        /// Catalogs come from the entity tables rather than the system tables: GetCommonEntityTable
        /// with CommonEntityTables.Entities, each entry re-typed as EntitiesDto.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public DralaLix.Catalogs ReadCatalogs(String accessIdentifier, bool IncludeInactiveEntries = false)
        {
            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }

            DataManager dataManager = new DataManager();

            // Extract data from data source
            List<SysTableEntryBaseDto> source = dataManager.GetCommonEntityTable(infoPipe, CommonEntityTables.Entities, IncludeInactiveEntries);

            // Create Presentation object
            DralaLix.Catalogs result = new DralaLix.Catalogs(infoPipe.User.DefaultCultureIdentifier,
                source.Select(rec => rec as EntitiesDto).ToList());

            return result;
        }

        /// <summary>
        /// Entity-table lookups use their own DataManager methods, here
        /// GetEntityTableRecordByIntID, instead of the system-table ones the other ByIntID readers
        /// call.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public DralaLix.Catalogs ReadCatalogsByIntID(int ID, String accessIdentifier, bool IncludeInactiveEntries = false)
        {
            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }

            DataManager dataManager = new DataManager();

            // Extract data from data source
            List<SysTableEntryBaseDto> source = dataManager.GetEntityTableRecordByIntID(ID, infoPipe, CommonEntityTables.Entities, IncludeInactiveEntries);

            // Create Presentation object
            DralaLix.Catalogs result = new DralaLix.Catalogs(infoPipe.User.DefaultCultureIdentifier,
                source.Select(rec => rec as EntitiesDto).ToList());

            return result;
        }

        /// <summary>
        /// Catalog lookup by external ID through GetEntityTableRecordByExtID, with the table fixed
        /// to Entities.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public DralaLix.Catalogs ReadCatalogsByExtID(String externalID, String accessIdentifier, bool IncludeInactiveEntries = false)
        {
            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }

            DataManager dataManager = new DataManager();

            // Extract data from data source
            List<SysTableEntryBaseDto> source = dataManager.GetEntityTableRecordByExtID(externalID, infoPipe, CommonEntityTables.Entities, IncludeInactiveEntries);

            // Create Presentation object
            DralaLix.Catalogs result = new DralaLix.Catalogs(infoPipe.User.DefaultCultureIdentifier,
                source.Select(rec => rec as EntitiesDto).ToList());

            return result;
        }
        #endregion        

        #region Catalog fields ---------- 
        /// <summary>
        /// Catalog field groups are read from CommonEntityTables.EntityFields but returned as the
        /// same FieldGroups type that ReadFieldGroups produces.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public DralaLix.FieldGroups ReadCatalogFieldGroups(String accessIdentifier, bool IncludeInactiveEntries = false)
        {
            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }

            DataManager dataManager = new DataManager();

            // Extract data from data source
            List<SysTableEntryBaseDto> source = dataManager.GetCommonEntityTable(infoPipe, CommonEntityTables.EntityFields, IncludeInactiveEntries);

            // Create Presentation object
            DralaLix.FieldGroups result = new DralaLix.FieldGroups(infoPipe.User.DefaultCultureIdentifier,
                source.Select(rec => rec as FieldGroupDto).ToList());

            return result;
        }

        /// <summary>
        /// The ID names a catalog, not a field group: the call returns the EntityFields entries
        /// DataManager links to that catalog.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public DralaLix.FieldGroups ReadCatalogFieldGroupsByCatalogID(int ID, String accessIdentifier, bool IncludeInactiveEntries = false)
        {
            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }

            DataManager dataManager = new DataManager();

            // Extract data from data source
            List<SysTableEntryBaseDto> source = dataManager.GetCatalogFieldGroupByCatalogID(ID, infoPipe, CommonEntityTables.EntityFields, IncludeInactiveEntries);

            // Create Presentation object
            DralaLix.FieldGroups result = new DralaLix.FieldGroups(infoPipe.User.DefaultCultureIdentifier,
                source.Select(rec => rec as FieldGroupDto).ToList());

            return result;
        }
        #endregion
        #endregion

        #region Write data functions ----------

        #region Basic write data check ----------
        /// <summary>
        /// Shared pre-write check for every Write method: it rejects null or empty input, enforces
        /// rules on the New, Deleted, ID and ExternalID values of the records, and only then
        /// impersonates the caller. Because of this order, a malformed table faults before
        /// authentication is tried, and a well-formed one leaves infoPipe ready for the caller's
        /// save. The method returns nothing; every failure is a typed Error fault.
        /// </summary>
        private void getErrors(String accessIdentifier, String cultureID, DralaLix.SystemTableBase Table)
        {
            // Basic validations
            if (Table == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.NoDataToWrite), "Table cannot be null", new FaultCode(ErrorCodes.NoDataToWrite.ToString()));
            }

            // Check combination errors
            List<SystemTableRecord> recordsToProcess = new List<SystemTableRecord>();
            // Records are gathered only for SystemTable, Currencies and Organization; for any
            // other table type the list stays empty, so the record rules below find nothing and
            // only the null-table and authentication checks apply.
            if (Table is DralaLix.SystemTable)
            {
                DralaLix.SystemTable t = Table as DralaLix.SystemTable;
                if (t.Records == null)
                {
                    throw new FaultException<Error>(new Error(ErrorCodes.NoDataToWrite), "Records cannot be null", new FaultCode(ErrorCodes.NoDataToWrite.ToString()));
                }
                if (t.Records.Count == 0)
                {
                    throw new FaultException<Error>(new Error(ErrorCodes.NoDataToWrite), "No Records to write", new FaultCode(ErrorCodes.NoDataToWrite.ToString()));
                }
                // Records are cast to SystemTableRecord so that one set of rules serves every
                // gathered table type.
                recordsToProcess.AddRange(t.Records.Cast<DralaLix.SystemTableRecord>());
            }
            if (Table is DralaLix.Currencies)
            {
                DralaLix.Currencies t = Table as DralaLix.Currencies;
                if (t.Records == null)
                {
                    throw new FaultException<Error>(new Error(ErrorCodes.NoDataToWrite), "Records cannot be null", new FaultCode(ErrorCodes.NoDataToWrite.ToString()));
                }
                if (t.Records.Count == 0)
                {
                    throw new FaultException<Error>(new Error(ErrorCodes.NoDataToWrite), "No Records to write", new FaultCode(ErrorCodes.NoDataToWrite.ToString()));
                }
                recordsToProcess.AddRange(t.Records.Cast<DralaLix.SystemTableRecord>());
            }
            if (Table is DralaLix.Organization)
            {
                DralaLix.Organization t = Table as DralaLix.Organization;
                if (t.Records == null)
                {
                    throw new FaultException<Error>(new Error(ErrorCodes.NoDataToWrite), "Records cannot be null", new FaultCode(ErrorCodes.NoDataToWrite.ToString()));
                }
                if (t.Records.Count == 0)
                {
                    throw new FaultException<Error>(new Error(ErrorCodes.NoDataToWrite), "No Records to write", new FaultCode(ErrorCodes.NoDataToWrite.ToString()));
                }
                recordsToProcess.AddRange(t.Records.Cast<DralaLix.SystemTableRecord>());
            }

            // A record can't be both new and deleted. The number reported is the zero-based
            // position in recordsToProcess, so the third record is reported as Record #2.
            int iIndex = recordsToProcess.FindIndex(r => r.New && r.Deleted);
            if (iIndex > -1)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.RecordNewAndDeleted), String.Format("Record #{0} is both deleted and new - forbidden combination", iIndex), new FaultCode(ErrorCodes.RecordNewAndDeleted.ToString()));
            }
            // Every existing (not new) record must be identifiable by an internal ID or an
            // external ID; new records are exempt from this rule.
            iIndex = recordsToProcess.FindIndex(r => r.New == false && r.ID.HasValue == false && r.ExternalID == null);
            if (iIndex > -1)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.UpdatedRecordMustHaveIntIdOrExtId), String.Format("Record #{0} has neither Int ID Nor Ext ID", iIndex), new FaultCode(ErrorCodes.UpdatedRecordMustHaveIntIdOrExtId.ToString()));
            }

            // True when every existing record has an int ID, including the case with no existing
            // records (0 == 0). Example: three existing records with IDs 4, 9 and 12 give 3 == 3,
            // true; if the third carried only an ExternalID, 2 != 3 gives false and the
            // external-ID rule below is enforced.
            bool BEnforceAllIntIDs = recordsToProcess.Count(r => r.New == false && r.ID.HasValue) == recordsToProcess.Count(r => r.New == false);
            int i = 0;
            foreach (SystemTableRecord record in recordsToProcess)
            {
                // Int IDs must be all or nothing across existing records. Example: [existing with
                // ID 5, existing with only an ExternalID] faults at record #1, naming record #0 as
                // the one holding an int ID.
                if (record.New == false && record.ID.HasValue == false)
                {
                    if (recordsToProcess.Any(r => r.New == false && r.ID.HasValue))
                    {
                        throw new FaultException<Error>(new Error(ErrorCodes.IntIdMixNotSupported),
                            "Unsupported mix - some Int IDs are null, some are not null:" + Environment.NewLine +
                            String.Format("Record #{0} has a null int ID: ", i) + Environment.NewLine +
                            String.Format("Record #{0} has not-null int ID: ", recordsToProcess.FindIndex(r => r.New == false && r.ID.HasValue) )
                            , new FaultCode(ErrorCodes.IntIdMixNotSupported.ToString()));
                    }
                }

                // When int IDs are not present on all existing records, external IDs must be all
                // or nothing instead; a null ExternalID on one existing record next to a non-null
                // one on another faults with IntIdMixNotSupported.
                if (BEnforceAllIntIDs == false && record.New == false && record.ExternalID == null)
                {
                    if (recordsToProcess.Any(r => r.New == false && r.ExternalID != null))
                    {
                        throw new FaultException<Error>(new Error(ErrorCodes.IntIdMixNotSupported),
                            "Unsupported mix - some Int External IDs are null, some are not null:" + Environment.NewLine +
                             String.Format("Record #{0} has a null External ID: ", i) + Environment.NewLine +
                            String.Format("Record #{0} has not-null External ID: ", recordsToProcess.FindIndex(r => r.New == false && r.ExternalID != null))
                            , new FaultCode(ErrorCodes.IntIdMixNotSupported.ToString()));
                    }
                }

                // i follows the loop position so that fault texts use the same zero-based
                // numbering as FindIndex.
                i++;

            }

            // Impersonate user
            impersonatedAccessIdentifier(accessIdentifier);

            // Authentication comes after all shape checks, so the calling Write method finds an
            // authenticated infoPipe when this returns.
            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }            
        }

        /// <summary>
        /// Pre-check for catalogue sync. The definition and the sync data must exist, the sync data
        /// must hold at least one record, and a FieldType key must name at least one key field;
        /// after those checks the caller is impersonated and authenticated.
        /// </summary>
        private void getErrorsInSync(BelneVio.CatalogueDefinition catalogueDefinition, BelneVio.CatalogueSyncData catalogueSyncData, String accessIdentifier, String cultureID)
        {
            // Basic validations
            if (catalogueDefinition == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.NoDataToWrite), "Catalogue Definition cannot be null", new FaultCode(ErrorCodes.NoDataToWrite.ToString()));
            }

            if (catalogueSyncData == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.NoDataToWrite), "Catalogue Sync Data cannot be null", new FaultCode(ErrorCodes.NoDataToWrite.ToString()));
            }

            if (catalogueSyncData.Records == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.NoDataToWrite), "Records cannot be null", new FaultCode(ErrorCodes.NoDataToWrite.ToString()));
            }

            if (catalogueSyncData.Records.Count == 0)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.NoDataToWrite), "No Records to write", new FaultCode(ErrorCodes.NoDataToWrite.ToString()));
            }

            // When records are keyed by field type, the key field list can't be empty; other key
            // types skip this rule.
            if (catalogueDefinition.RecordKeyType == RecordKeyType.FieldType && catalogueDefinition.RecordKeyFieldIDs.Count == 0)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.RecordKeyFieldTypeMustHaveFieldIDs), "No Key Type field available to write", new FaultCode(ErrorCodes.RecordKeyFieldTypeMustHaveFieldIDs.ToString()));
            }

            // Impersonate user
            impersonatedAccessIdentifier(accessIdentifier);

            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }
        }
        #endregion

        #region Common sys table function
        /// <summary>
        /// Writes records of the common table named by Table.TableName. The name must parse into
        /// CommonTables, and any failure there becomes IncorrectTableName; the further mapping by
        /// name into SysTables happens inside the save try block, so a failure there surfaces as an
        /// Unknown fault. Returns the int DataManager's save reports.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public int WriteSysTable(DralaLix.SystemTable Table, String accessIdentifier)
        {
            CommonTables t;
            string cultureID = Table.CultureIdentifier;

            // Validates records and authenticates; infoPipe is used below only after this returns.
            getErrors(accessIdentifier, cultureID, Table);

            try
            {
                // Enum.Parse here matches names case-sensitively, so a name that differs only in
                // letter case faults as IncorrectTableName.
                t = (CommonTables)Enum.Parse(typeof(CommonTables), Table.TableName);
            }
            catch
            {
                throw new FaultException<Error>(new Error(ErrorCodes.IncorrectTableName), "Incorrect Table Name", new FaultCode(ErrorCodes.IncorrectTableName.ToString()));
            }

            DataManager dataManager = new DataManager();

            // GetDtoList turns the presentation records back into DTOs for the save.
            List<SysTableEntryBaseDto> recordsToProcess = Table.GetDtoList();

            int result = 0;
            try
            {
                // Logs counts before saving: with 2 records flagged Deleted and 1 flagged New the
                // text reads "2 records are being deleted, 1 records are being added"; records
                // that are neither new nor deleted are not counted.
                BelneVio.Diagnostics.Logger.WriteGeneralInformation("ObreVia.SystemTables - WriteSysTable", "Saving records of table {0}; {1} records are being deleted, {2} records are being added; by user {3}.", new String[] { Table.TableName, Table.Records.Count(tmp => tmp.Deleted == true).ToString(), Table.Records.Count(tmp => tmp.New == true).ToString(), infoPipe.User.ID.ToString() });
                // Uses the same CommonTables-to-SysTables mapping by name as the readers, so a
                // table read through ReadSysTable maps to the same SysTables value here.
                result = dataManager.SaveCommonSystemTable(recordsToProcess, infoPipe, (SysTables)Enum.Parse(typeof(SysTables), t.ToString()), true);
            }
            catch (Exception e)
            {
                // This is the only writer that logs the exception as critical before faulting; the
                // other writers only convert it.
                BelneVio.Diagnostics.Logger.WriteExceptionCritical("Failing to save system table records", e);
                // Any save exception becomes an Unknown fault whose reason is the text
                // Logger.GetErrorsText builds from it, so the details reach the client in the
                // fault.
                throw new FaultException<Error>(new Error(ErrorCodes.Unknown), BelneVio.Diagnostics.Logger.GetErrorsText(e), new FaultCode(ErrorCodes.Unknown.ToString()));
            }

            return result;
        }
        #endregion

        #region Currencies function
        /// <summary>
        /// Saves currency records through the common system-table save under SysTables.Currencies,
        /// after getErrors has validated and authenticated.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public int WriteCurrencies(DralaLix.Currencies Table, String accessIdentifier)
        {
            string cultureID = Table.CultureIdentifier;

            getErrors(accessIdentifier, cultureID, Table);

            DataManager dataManager = new DataManager();

            // The DTOs are copied into a list typed as the base DTO so the generic save accepts
            // them.
            List<SysTableEntryBaseDto> recordsToProcess = new List<SysTableEntryBaseDto>();
            recordsToProcess.AddRange(Table.GetDtoList());

            int result = 0;
            try
            {
                result = dataManager.SaveCommonSystemTable(recordsToProcess, infoPipe, SysTables.Currencies, true);
            }
            catch (Exception e)
            {
                // Unlike WriteSysTable, nothing is logged here; the exception text travels only in
                // the fault reason.
                throw new FaultException<Error>(new Error(ErrorCodes.Unknown), BelneVio.Diagnostics.Logger.GetErrorsText(e), new FaultCode(ErrorCodes.Unknown.ToString()));
            }

            return result;
        }
        #endregion

        #region Currency rates function
        /// <summary>
        /// Rates use their own save, SaveCurrenyRatesSystemTable, which takes CurrencyRateDto
        /// directly with no table selector and no trailing flag.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public int WriteCurrencyRates(DralaLix.CurrencyRates Table, String accessIdentifier)
        {
            string cultureID = Table.CultureIdentifier;

            getErrors(accessIdentifier, cultureID, Table);

            DataManager dataManager = new DataManager();

            List<CurrencyRateDto> recordsToProcess = new List<CurrencyRateDto>();
            recordsToProcess.AddRange(Table.GetDtoList());

            int result = 0;
            try
            {
                result = dataManager.SaveCurrenyRatesSystemTable(recordsToProcess, infoPipe);
            }
            catch (Exception e)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.Unknown), BelneVio.Diagnostics.Logger.GetErrorsText(e), new FaultCode(ErrorCodes.Unknown.ToString()));
            }

            return result;
        }
        #endregion

        #region Organization function        
        /// <summary>
        /// Organization units go through SaveOrganization, the only save here that also receives
        /// the table's culture identifier.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public int WriteOrganization(DralaLix.Organization Table, String accessIdentifier)
        {
            string cultureID = Table.CultureIdentifier;

            getErrors(accessIdentifier, cultureID, Table);

            DataManager dataManager = new DataManager();

            List<SysTableEntryBaseDto> recordsToProcess = new List<SysTableEntryBaseDto>();
            recordsToProcess.AddRange(Table.GetDtoList());

            int result = 0;
            try
            {
                result = dataManager.SaveOrganization(recordsToProcess, infoPipe, cultureID, true);
            }
            catch (Exception e)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.Unknown), BelneVio.Diagnostics.Logger.GetErrorsText(e), new FaultCode(ErrorCodes.Unknown.ToString()));
            }

            return result;
        }
        #endregion

        #region Roles function
        /// <summary>
        /// Roles save through the common system-table path under SysTables.Roles, the table
        /// ReadRoles reads.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public int WriteRoles(DralaLix.Roles Table, String accessIdentifier)
        {
            string cultureID = Table.CultureIdentifier;

            getErrors(accessIdentifier, cultureID, Table);

            DataManager dataManager = new DataManager();

            List<SysTableEntryBaseDto> recordsToProcess = new List<SysTableEntryBaseDto>();
            recordsToProcess.AddRange(Table.GetDtoList());

            int result = 0;
            try
            {
                result = dataManager.SaveCommonSystemTable(recordsToProcess, infoPipe, SysTables.Roles, true);
            }
            catch (Exception e)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.Unknown), BelneVio.Diagnostics.Logger.GetErrorsText(e), new FaultCode(ErrorCodes.Unknown.ToString()));
            }

            return result;
        }
        #endregion

        #region Message types function
        /// <summary>
        /// Message types save through the common system-table path under SysTables.MsgTypes.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public int WriteMsgTypes(DralaLix.MsgTypes Table, String accessIdentifier)
        {
            String cultureID = Table.CultureIdentifier;

            getErrors(accessIdentifier, cultureID, Table);

            DataManager dataManager = new DataManager();

            List<SysTableEntryBaseDto> recordsToProcess = new List<SysTableEntryBaseDto>();
            recordsToProcess.AddRange(Table.GetDtoList());

            int result = 0;
            try
            {
                result = dataManager.SaveCommonSystemTable(recordsToProcess, infoPipe, SysTables.MsgTypes, true);
            }
            catch (Exception e)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.Unknown), BelneVio.Diagnostics.Logger.GetErrorsText(e), new FaultCode(ErrorCodes.Unknown.ToString()));
            }

            return result;
        }
        #endregion

        #region Users function
        /// <summary>
        /// Users have a dedicated save taking UserDto, matching the dedicated query in ReadUsers.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public int WriteUsers(DralaLix.Users Table, String accessIdentifier)
        {
            String cultureID = Table.CultureIdentifier;

            getErrors(accessIdentifier, cultureID, Table);

            DataManager dataManager = new DataManager();

            List<UserDto> recordsToProcess = new List<UserDto>();
            recordsToProcess.AddRange(Table.GetDtoList());

            int result = 0;
            try
            {
                result = dataManager.SaveUserSystemTable(recordsToProcess, infoPipe, true);
            }
            catch (Exception e)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.Unknown), BelneVio.Diagnostics.Logger.GetErrorsText(e), new FaultCode(ErrorCodes.Unknown.ToString()));
            }
            return result;
			
			    }
        #endregion

        #region Field functions
        /// <summary>
        /// Field groups save under SysTables.Fields, the same table ReadFieldGroups reads.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public int WriteFieldGroups(DralaLix.FieldGroups Table, String accessIdentifier)
        {
            string cultureID = Table.CultureIdentifier;

            getErrors(accessIdentifier, cultureID, Table);

            DataManager dataManager = new DataManager();

            List<SysTableEntryBaseDto> recordsToProcess = new List<SysTableEntryBaseDto>();
            recordsToProcess.AddRange(Table.GetDtoList());

            int result = 0;
            try
            {
                result = dataManager.SaveCommonSystemTable(recordsToProcess, infoPipe, SysTables.Fields, true);
            }
            catch (Exception e)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.Unknown), BelneVio.Diagnostics.Logger.GetErrorsText(e), new FaultCode(ErrorCodes.Unknown.ToString()));
            }
            return result;
        }
        #endregion

        #region Catalogs function
        /// <summary>
        /// Catalogs save into the entity tables under Entities; null is passed for the entity-list
        /// argument that WriteCatalogFieldGroups fills.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public int WriteCatalogs(DralaLix.Catalogs Table, String accessIdentifier)
        {
            string cultureID = Table.CultureIdentifier;

            getErrors(accessIdentifier, cultureID, Table);

            DataManager dataManager = new DataManager();

            List<SysTableEntryBaseDto> recordsToProcess = new List<SysTableEntryBaseDto>();
            recordsToProcess.AddRange(Table.GetDtoList());

            int result = 0;
            try
            {
                result = dataManager.SaveCommonEntityTable(recordsToProcess, infoPipe, CommonEntityTables.Entities, null, true);
            }
            catch (Exception e)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.Unknown), BelneVio.Diagnostics.Logger.GetErrorsText(e), new FaultCode(ErrorCodes.Unknown.ToString()));
            }
            return result;
        }
        #endregion

        #region Catalog fields functions
        /// <summary>
        /// Saves catalog field groups into EntityFields and hands DataManager the DTOs of the given
        /// catalogs in the same call. getErrors checks only Table; catalogs is converted with
        /// GetDtoList as received.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public int WriteCatalogFieldGroups(DralaLix.FieldGroups Table, DralaLix.Catalogs catalogs, String accessIdentifier)
        {
            string cultureID = Table.CultureIdentifier;

            getErrors(accessIdentifier, cultureID, Table);

            DataManager dataManager = new DataManager();

            List<SysTableEntryBaseDto> recordsToProcess = new List<SysTableEntryBaseDto>();
            recordsToProcess.AddRange(Table.GetDtoList());

            List<EntitiesDto> catalogsToProcess = new List<EntitiesDto>();
            catalogsToProcess.AddRange(catalogs.GetDtoList());

            int result = 0;
            try
            {
                result = dataManager.SaveCommonEntityTable(recordsToProcess, infoPipe, CommonEntityTables.EntityFields, catalogsToProcess, true);
            }
            catch (Exception e)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.Unknown), BelneVio.Diagnostics.Logger.GetErrorsText(e), new FaultCode(ErrorCodes.Unknown.ToString()));
            }
            return result;
        }
        #endregion

        #region Catalog records function
        /// <summary>
        /// Synchronises catalogue records from two XML strings, one holding the catalogue
        /// definition and one holding the records. The strings are parsed before any validation or
        /// authentication, so malformed XML fails inside the converters instead of as a typed fault
        /// from this method. After getErrorsInSync authenticates, the catalogue's existing records
        /// are loaded and converted, and DataManager.SyncCatalogue gets the definition, the sync
        /// data and those records and returns a string.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public String SyncCataloguesRecords(String catalogueDef, String catalogueSync, String accessIdentifier, String cultureID)
        {
            DataManager dataManager = new DataManager();
            CatalogueDefinition catalogueDefinition = dataManager.ConvertXMLToCatalogueDefinition(catalogueDef);
            CatalogueSyncData catalogueSyncData = dataManager.ConvertXMLToCatalogueSyncData(catalogueSync);

            getErrorsInSync(catalogueDefinition, catalogueSyncData, accessIdentifier, cultureID);

            // Parsing the name of EntityRecordParentContractTypes back into the same enum yields
            // that value, so the entity table queried is always that one.
            BelneVio.EntityTables entityTable = (BelneVio.EntityTables)Enum.Parse(typeof(BelneVio.EntityTables), BelneVio.EntityTables.EntityRecordParentContractTypes.ToString());
            SysTableCommonManager sysTableCommonManager = new SysTableCommonManager();
            List<EntityRecordDtos> ExistingRecordDtos = new List<EntityRecordDtos>();
            // Existing records are read for the catalogue's ID in all languages and including
            // inactive entries. Catalog.id goes through Convert.ToInt64, so it must be numeric
            // text or another convertible value.
            List<BelneVio.SysTableEntryBaseOfBase> ExistingRecord = sysTableCommonManager.GetEntityTable(entityTable, CultureID: cultureID, IncludeAllLanguages: true, IncludeInactiveEntries: true, EntityID: Convert.ToInt64(catalogueDefinition.Catalog.id));
            // Each entry is cast to AlveNia.SystemTables.ContractType, so an entry of another type
            // throws InvalidCastException. The user ID goes through Convert.ToInt32, which throws
            // OverflowException for a wider value above 2147483647. Loading and conversion sit
            // outside the try, so their exceptions are not turned into Unknown faults.
            ExistingRecordDtos = EntityRecordDtos.CreateListFromSysTableEntryBase(ExistingRecord.Cast<AlveNia.SystemTables.ContractType>().ToList(), infoPipe.AppPrefs.OrganizationIdentifier, Convert.ToInt32(infoPipe.User.ID.Value));

            String result = String.Empty;
            try
            {
                // Only the sync call itself is wrapped; its failures become Unknown faults
                // carrying the logger's error text.
                result = dataManager.SyncCatalogue(catalogueDefinition, catalogueSyncData, ExistingRecordDtos, infoPipe);
            }
            catch (Exception e)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.Unknown), BelneVio.Diagnostics.Logger.GetErrorsText(e), new FaultCode(ErrorCodes.Unknown.ToString()));
            }
            return result;
        }
        #endregion
        
        #region ContractType for import/export
        /// <summary>
        /// Exports one contract type to the given file; there is no access identifier, and FileName
        /// is passed on without the .xml suffix rule the import paths apply.
        /// </summary>
        [OperationContract]
        public void ExportContractType(long ContractTypeId, string FileName)
        {
            DataExportManager DataExport = new DataExportManager();

            DataExport.ExportContractType(ContractTypeId, FileName);
        }

        /// <summary>
        /// Loads the file through GetContractTypeFromXML, which applies the .xml suffix rule, then
        /// validates the external IDs of the parsed data; nothing is returned, so problems surface
        /// only as whatever ValidateExternalIDsInXML throws.
        /// </summary>
        [OperationContract]
        public void ValidateContractTypeXml(string FileName)
        {
            DataImportManager DataImport = new DataImportManager();
            ContractTypesXML ContractXMLData = GetContractTypeFromXML(FileName);

            DataImport.ValidateExternalIDsInXML(ContractXMLData);
        }

        /// <summary>
        /// Two steps: GetStringFromImportedXML loads the file text, and DataImportManager parses
        /// that text into ContractTypesXML.
        /// </summary>
        [OperationContract]
        public ContractTypesXML GetContractTypeFromXML(string FileName)
        {
            DataImportManager DataImport = new DataImportManager();
            string StrContract = GetStringFromImportedXML(FileName);

            return DataImport.GetContractTypeFromXML(StrContract);
        }

        /// <summary>
        /// Imports a contract type from a file after authenticating the caller, returning the int
        /// that DataImportManager.ImportContractType gives back.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public int ImportContractType(string FileName, String accessIdentifier)
        {
            impersonatedAccessIdentifier(accessIdentifier);
            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }
            // Appends .xml when the name contains no ".xml" anywhere, ignoring case: "types"
            // becomes "types.xml", "types.XML" stays as is, and so does "types.xml.bak", since
            // only containment is tested.
            if (!FileName.ToLower().Contains(".xml"))
            {
                FileName += ".xml";
            }
            DataImportManager DataImport = new DataImportManager();
            // Calls DataImportManager's loader directly, since the suffix rule has already been
            // applied above.
            string StrContract = DataImport.GetStringFromImportedXML(FileName);

            int ContractTypeId = DataImport.ImportContractType(infoPipe, StrContract);

            return ContractTypeId;
        }

        /// <summary>
        /// Returns the last contract type ID as SysTableCommonManager reports it, without
        /// authentication.
        /// </summary>
        [OperationContract]
        public long GetLastContractTypeCreated()
        {
            SysTableCommonManager Manager = new SysTableCommonManager();
            return Manager.GetLastContractTypeCreated();
        }

        /// <summary>
        /// Serialises through XmlSerializer into a StringWriter; because a StringWriter reports
        /// UTF-16, the XML declaration in the returned text names utf-16.
        /// </summary>
        [OperationContract]
        public string GetStringFromContractTypeXML(ContractTypesXML ContractXMLData)
        {
            StringWriter stringwriter = new System.IO.StringWriter();
            var serializer = new XmlSerializer(typeof(ContractTypesXML));
            serializer.Serialize(stringwriter, ContractXMLData);
            string strData = stringwriter.ToString();

            return strData;
        }

        /// <summary>
        /// Writes the serialised contract type to FileName only when serialisation produced text;
        /// the name is passed on as given, without the .xml suffix rule.
        /// </summary>
        [OperationContract]
        public void SaveContractTypeBackToXML(ContractTypesXML ContractXMLData, string FileName)
        {
            string strData = GetStringFromContractTypeXML(ContractXMLData);
            if (!string.IsNullOrEmpty(strData))
            {
                DataExportManager DataExport = new DataExportManager();
                DataExport.CreateXMLFileFromString(strData, FileName);
            }
        }
        #endregion

        #region FieldGroup For import/export
        /// <summary>
        /// Field group export, the counterpart of ExportContractType; FileName is passed on as
        /// given.
        /// </summary>
        [OperationContract]
        public void ExportFieldGroup(long FieldGroupId, string FileName)
        {
            DataExportManager DataExport = new DataExportManager();

            DataExport.ExportFieldGroup(FieldGroupId, FileName);
        }
        /// <summary>
        /// Same steps as ImportContractType for field groups: authenticate, apply the .xml suffix
        /// rule, load the file text, then import it through DataImportManager.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public int ImportFieldGroup(string FileName, String accessIdentifier)
        {
            impersonatedAccessIdentifier(accessIdentifier);
            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }
            if (!FileName.ToLower().Contains(".xml"))
            {
                FileName += ".xml";
            }

            DataImportManager DataImport = new DataImportManager();
            string StrFieldGroup = DataImport.GetStringFromImportedXML(FileName);

            int fieldGroupId = DataImport.ImportFieldGroup(infoPipe, StrFieldGroup);

            return fieldGroupId;
        }
        /// <summary>
        /// Returns the last field group ID as SysTableCommonManager reports it.
        /// </summary>
        [OperationContract]
        public long GetLastFieldGroupCreated()
        {
            SysTableCommonManager Manager = new SysTableCommonManager();
            return Manager.GetLastFieldGroupCreated();
        }

        /// <summary>
        /// Loads and parses the file through GetFieldGroupFromXML, then validates the external IDs
        /// in the parsed field groups.
        /// </summary>
        [OperationContract]
        public void ValidateFieldGroupXml(string FileName)
        {
            DataImportManager DataImport = new DataImportManager();
            FieldGroupsXML FieldGroupXMLData = GetFieldGroupFromXML(FileName);

            DataImport.ValidateExternalIDsInXML(FieldGroupXMLData);
        }

        /// <summary>
        /// Loads the file text through GetStringFromImportedXML (suffix rule included), then parses
        /// it into FieldGroupsXML.
        /// </summary>
        [OperationContract]
        public FieldGroupsXML GetFieldGroupFromXML(string FileName)
        {
            DataImportManager DataImport = new DataImportManager();
            string StrFieldGroup = GetStringFromImportedXML(FileName);

            return DataImport.GetFieldGroupFromXML(StrFieldGroup);
        }

        /// <summary>
        /// Same XmlSerializer-into-StringWriter serialisation as GetStringFromContractTypeXML, here
        /// for FieldGroupsXML.
        /// </summary>
        [OperationContract]
        public string GetStringFromFieldGroupXML(FieldGroupsXML FieldGroupXMLData)
        {
            StringWriter stringwriter = new System.IO.StringWriter();
            var serializer = new XmlSerializer(typeof(FieldGroupsXML));
            serializer.Serialize(stringwriter, FieldGroupXMLData);
            string strData = stringwriter.ToString();

            return strData;
        }

        /// <summary>
        /// Writes the serialised field groups to FileName only when serialisation produced text;
        /// the name is used as given.
        /// </summary>
        [OperationContract]
        public void SaveFieldGroupBackToXML(FieldGroupsXML FieldGroupXMLData, string FileName)
        {
            string strData = GetStringFromFieldGroupXML(FieldGroupXMLData);
            if (!string.IsNullOrEmpty(strData))
            {
                DataExportManager DataExport = new DataExportManager();
                DataExport.CreateXMLFileFromString(strData, FileName);
            }
        }
        #endregion

        #region Catalogs For import/export
        /// <summary>
        /// The order of the arguments differs between the two calls: this operation takes
        /// (CatalogId, FileName, IncludeData, CultureId), while DataExportManager.ExportCatalog
        /// takes the flag before the file name.
        /// </summary>
        [OperationContract]
        public void ExportCatalog(long CatalogId, string FileName, bool IncludeData, string CultureId)
        {
            DataExportManager DataExport = new DataExportManager();

            DataExport.ExportCatalog(CatalogId, IncludeData, FileName, CultureId);
        }

        /// <summary>
        /// Returns the last catalog ID as SysTableCommonManager reports it.
        /// </summary>
        [OperationContract]
        public long GetLastCatalogCreated()
        {
            SysTableCommonManager Manager = new SysTableCommonManager();
            return Manager.GetLastCatalogCreated();
        }

        /// <summary>
        /// Catalog import follows the same steps of authentication, suffix rule and file loading;
        /// IncludeData goes to DataImportManager.ImportCatalog together with infoPipe and the file
        /// text.
        /// </summary>
        [OperationContract, FaultContract(typeof(Error))]
        public int ImportCatalog(string FileName, bool IncludeData, String accessIdentifier)
        {
            impersonatedAccessIdentifier(accessIdentifier);
            if (infoPipe.User == null)
            {
                throw new FaultException<Error>(new Error(ErrorCodes.AuthenticationFailed), "Authentication failed", new FaultCode(ErrorCodes.AuthenticationFailed.ToString()));
            }
            if (!FileName.ToLower().Contains(".xml"))
            {
                FileName += ".xml";
            }

            DataImportManager DataImport = new DataImportManager();
            String StrCatalog = DataImport.GetStringFromImportedXML(FileName);

            int Result = DataImport.ImportCatalog(infoPipe, StrCatalog, IncludeData);

            return Result;
        }

        /// <summary>
        /// Unlike the contract type and field group readers, FileName goes straight to
        /// TranformCatalogsXML, without the .xml suffix rule and without GetStringFromImportedXML.
        /// </summary>
        [OperationContract]
        public CatalogsXML GetCatalogFromXML(string FileName)
        {
            DataImportManager DataImport = new DataImportManager();
            return DataImport.TranformCatalogsXML(FileName);
        }

        /// <summary>
        /// Public loader shared by GetContractTypeFromXML and GetFieldGroupFromXML: it applies the
        /// .xml suffix rule, then returns the file text from DataImportManager. The Import
        /// operations repeat the same rule themselves and call DataImportManager directly.
        /// </summary>
        [OperationContract]
        public String GetStringFromImportedXML(string FileName)
        {
            if (!FileName.ToLower().Contains(".xml"))
            {
                FileName += ".xml";
            }

            DataImportManager DataImport = new DataImportManager();

            return DataImport.GetStringFromImportedXML(FileName);
        }


        #endregion
        #endregion

    }
}
