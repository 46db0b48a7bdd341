/*
 * Static helpers that turn ErrorCodes values into readable text, open the entity context, load the
 * list of organizations and convert objects to and from Base64 binary strings.
 * GetListedOrganizations first asks the remote service through CommunicationChannel and returns
 * its result if it has data. Otherwise it builds a list from the AppSettings rows of the main
 * database, filling in missing schedule values from configuration.
 */
namespace ObreVia
{
    using JalbeLioBackend.Utility;
    using JalbeLioBackend.Utility.Models;
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.Entity.Core.EntityClient;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Text.RegularExpressions;
    using BelneVio.Configuration;
    using BelneVio.Configuration.Sections;
    using BelneVio.Diagnostics;
    using BelneVio.Instrumentation;
    using CyleFen;

    public class Utils
    {
        /// <summary>
        /// The pattern splits at the empty position before each capital letter except at the start,
        /// so "NoDataToWrite" gives ["No", "Data", "To", "Write"].
        /// </summary>
        static string[] SplitCamelCase(string source)
        {
            return Regex.Split(source, @"(?<!^)(?=[A-Z])");
        }
        /// <summary>
        /// Joins the camel-case parts of the enum name with single spaces. For example,
        /// UpdatedRecordMustHaveIntIdOrExtId becomes "Updated Record Must Have Int Id Or Ext Id". A
        /// value with no named member gives its number as one part.
        /// </summary>
        public static string ErrorNameFromEnum(ErrorCodes Code)
        {
            var arr = SplitCamelCase(Code.ToString());
            string sErr = "";
            if (arr.Length == 0)
                return sErr;

            if (arr.Length > 0)
                for (int idx = 0; idx < arr.Length; idx++)
                    sErr += (sErr.Length > 0 ? " " : "") + arr[idx];

            return sErr;
        }

        /// <summary>
        /// A null string selects the parameterless context constructor. Any other value is passed
        /// to the constructor as the connection string.
        /// </summary>
        public static TopContractsV01Entities GetEntitiesContext(string ConnectionString)
        {
            if (ConnectionString == null)
                return new TopContractsV01Entities();
            else
                return new TopContractsV01Entities(ConnectionString);
        }

        /// <summary>
        /// The null or non-empty result has the CloudInstallation flag set to true when it comes
        /// from the remote service and false when it is built from the main database. Null is
        /// returned when the database step throws, or when the table has no rows.
        /// </summary>
        public static ListedOrganizationModel GetListedOrganizations(string AccessIdentifier = null)
        {
            Logger.WriteGeneralInformation("ObreVia - ListedOrganizationModel CTOR", "Loading organization(s), AccessIdentifier={0}", AccessIdentifier);

            ListedOrganizationModel orgModel = null;
            // Get from AuthDB
            try
            {
                var parameters = new List<KeyValuePair<string, string>>();
                parameters.Add(new KeyValuePair<string, string>("accessIdentifier", AccessIdentifier));

                Logger.WriteGeneralVerbose("ObreVia - ListedOrganizationModel CTOR", "Requesting authentication from URL {0}", "Organization/GetListedOrganization");
                // An exception here or in the checks below is logged as a warning by the catch at
                // the end of this block, and control moves on to the database fallback.
                ResponseModel<ListedOrganizationModel> resOrgModel = CommunicationChannel.GetResponse<ResponseModel<ListedOrganizationModel>>("Organization/GetListedOrganization", parameters);

                if (resOrgModel.IsSuccess)
                {
                    orgModel = resOrgModel.Data;
                    // A successful response with null Data is treated like a failure, so the
                    // fallback below still runs.
                    if (orgModel != null)
                    {
                        Logger.WriteGeneralInformation("ObreVia - ListedOrganizationModel CTOR", "Loading {0} organizations from AuthDB", orgModel.Count());
                        orgModel.CloudInstallation = true;
                        return orgModel;
                    }
                    else
                        Logger.WriteGeneralInformation("ObreVia - ListedOrganizationModel CTOR", "No organizations found in AuthDB for loading");
                }
                else
                {
                    Logger.WriteGeneralWarning("ObreVia - ListedOrganizationModel CTOR", "GetListedOrganizations failed in CloadAppsBackEnd service with message={0}", resOrgModel.Message);
                }
            }
            catch (Exception d)
            {
                Logger.WriteGeneralWarning("ObreVia - ListedOrganizationModel CTOR", d, "GetListedOrganizations failed interrogating AuthDB");
            }

            // Main DB Fallback
            try
            {
                // orgModel is always null when this point is reached, because the only non-null
                // assignment above returns right away. The list is therefore created when the
                // first row is read.
                var appContext = new TopContractsV01Entities();

                foreach (var appSetting in appContext.AppSettings)
                {
                    // K12 takes the cron expression of the "alerterJobs.default" job. If that
                    // lookup or read throws, for example because the job is not configured, a
                    // fixed expression is used instead. The new value is set only on the row
                    // object in memory.
                    if (string.IsNullOrEmpty(appSetting.K12))
                    {
                        try
                        {
                            QuartzJob jobCfg = ConfigurationProvider.Default.QuartzJobs["alerterJobs.default"];
                            appSetting.K12 = jobCfg.CronExpression;
                        }
                        catch { appSetting.K12 = "0 00 08 * * ?"; }
                    }

                    // This is the same fallback as for K12, but using the "alerterJobs.dbPinger"
                    // job.
                    if (string.IsNullOrEmpty(appSetting.K11))
                    {
                        try
                        {
                            QuartzJob jobCfg = ConfigurationProvider.Default.QuartzJobs["alerterJobs.dbPinger"];
                            appSetting.K11 = jobCfg.CronExpression;
                        }
                        catch { appSetting.K11 = "0/30 * * * * ?"; }
                    }

                    if (orgModel == null)
                    {
                        orgModel = new ListedOrganizationModel();
                        orgModel.CloudInstallation = false;
                    }

                    // Each row becomes one organization with a null ConnectionString and Status 1.
                    // AppURL is left unset if the alerts service configuration cannot be read.
                    OrganizationModel orgInfo = new OrganizationModel()
                    {
                        OrganizationIdentifier = appSetting.OrganizationIdentifier,
                        ConnectionString = null,
                        Status = 1,
                        K11 = appSetting.K11,
                        K12 = appSetting.K12
                    };

                    try
                    {
                        AlertsServiceConfig alertsService = ConfigurationProvider.Default.AlertsService;
                        orgInfo.AppURL = alertsService.ContractViewURL;
                    }
                    catch { }

                    Logger.WriteGeneralInformation("ObreVia - ListedOrganizationModel CTOR", "Organization loaded from MainDB AppSettings table - OrganizationIdentifier=[{0}] K11=[{1}] K12=[{2}] AppURL=[{3}]", orgInfo.OrganizationIdentifier, orgInfo.K11, orgInfo.K12, orgInfo.AppURL);
                    orgModel.Add(orgInfo);
                }
            }
            catch (Exception e)
            {
                // This logs the error and returns null rather than the partial list, dropping any
                // organizations added before the failure.
                Logger.WriteExceptionError("ObreVia - ListedOrganizationModel CTOR", e, "GetListedOrganizations failed interrogating AMain-DB");
                return null;
            }
            return orgModel;
        }

        /// <summary>
        /// Serializes an object into a Base64 binary serialized string
        /// </summary>
        public static string GetBinarySerializedString(object objectToSerialize)
        {
            string serializedObject = null;

            // ToArray copies the whole stream buffer whatever the position is, so the result holds
            // every serialized byte.
            using (MemoryStream memoryStream = new MemoryStream())
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(memoryStream, objectToSerialize);

                memoryStream.Flush();
                memoryStream.Position = 0;

                // Get bag of binary data and convert it to base64 string
                serializedObject = Convert.ToBase64String(memoryStream.ToArray());
            }

            return serializedObject;
        }

        /// <summary>
        /// Deserializes a Base64 Binary serializied string into a usable object
        /// </summary>
        public static object DeserizlizeBinarySerializedString(string BinarySerializedString)
        {
            // A null argument throws ArgumentNullException, and text that is not valid Base64
            // throws FormatException, before any stream is opened.
            byte[] memBuffer = Convert.FromBase64String(BinarySerializedString);

            using (MemoryStream memoryStream = new MemoryStream(memBuffer))
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                // Set access position to first byte
                memoryStream.Seek(0, System.IO.SeekOrigin.Begin);

                // The caller must cast the returned object to the type that was serialized by
                // GetBinarySerializedString.
                return binaryFormatter.Deserialize(memoryStream);
            }
        }
    }
}
