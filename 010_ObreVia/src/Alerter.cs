/*
 * Builds and sends alert emails for the organizations listed by Utils.GetListedOrganizations. A
 * private SetOrganizationIdentifier overload first turns a Guid or an access identifier into a
 * connection string and an application URL, which are kept in instance fields. Each public method
 * then opens an entities context with that connection string and looks up units, users, contracts
 * and message types filtered by the cached organization. Unit sends expand into user IDs and go
 * through SendEmailToUsers, which puts every address on one MailMessage and passes it to
 * EmailSender.SendSynchronized. For digests, PrepareAlertMessageForDigest builds DigestAlert items
 * that SendDigestMessage merges into a localized template and sends, while CreateMessage returns a
 * single alert message without sending it. Several methods set the current thread's cultures to
 * the recipient's culture and leave them set when they return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using JalbeLioBackend.Utility;
using System.Text;
using System.Globalization;
using System.Threading;
using BelneVio.Configuration;
using CyleFen;
using System.Data;
using System.Diagnostics;
using System.Net.Mail;
using BelneVio.Diagnostics;
using JalbeLioBackend.Utility.Models;
using ValriBex;
using LandaTra;
using System.Configuration;
using BelneVio.Security;
using TopContractsBLBase;

namespace ObreVia
{
    public class Alerter
    {
        /// <summary>
        /// Organization whose connectionString and appURL were last resolved. The Guid-based
        /// methods compare the incoming identifier with this field, so the organization listing is
        /// re-read only when the organization changes between calls on the same instance.
        /// </summary>
        private Guid organizationIdentifier = Guid.Empty;
        /// <summary>
        /// Result of the last Utils.GetListedOrganizations call. It is replaced on every
        /// SetOrganizationIdentifier call and is read only inside those methods.
        /// </summary>
        private ListedOrganizationModel registeredOrganizations;
        /// <summary>
        /// Connection string that every lookup method passes to Utils.GetEntitiesContext. It holds
        /// whatever the last successful resolution set.
        /// </summary>
        private string connectionString;
        /// <summary>
        /// Base URL that is put in front of the contract, alerts, dismiss and search links in
        /// generated mail bodies.
        /// </summary>
        private string appURL;

        public Alerter()
        {

        }

        #region sending AlertEmails

        /// <summary>
        /// Wraps the single unit in a list and delegates to the list overload, so logging and error
        /// handling happen there.
        /// </summary>
        public void SendEmailToUnits(Guid OrganizationIdentifier, long UnitID, string Subject, string Body)
        {
            List<long> units = new List<long>() { UnitID };
            SendEmailToUnits(OrganizationIdentifier, units, Subject, Body);
        }

        /// <summary>
        /// Same single-unit wrapper for callers that hold an access identifier instead of an
        /// organization Guid.
        /// </summary>
        public void SendEmailToUnits(string AccessIdentifier, long UnitID, string Subject, string Body)
        {
            List<long> units = new List<long>() { UnitID };
            SendEmailToUnits(AccessIdentifier, units, Subject, Body);
        }

        /// <summary>
        /// Collects the user IDs of every matching unit and hands them to SendEmailToUsers as one
        /// batch. A user who belongs to several units is added once per unit. Exceptions are logged
        /// as warnings and are not rethrown, so the caller cannot tell that the send failed.
        /// </summary>
        public void SendEmailToUnits(Guid OrganizationIdentifier, List<long> UnitIDs, string Subject, string Body)
        {
            Logger.WriteGeneralInformation("Alerter - SendEmailToUnits", "Attempting to send an alert message to Units; OrganizationIdentifier:{0} UnitIDs:{1} Subject:{2}",
                    OrganizationIdentifier, string.Join(",", UnitIDs.ToArray()), Subject);
            try
            {
                // The cached field is compared rather than the argument alone. When the
                // access-identifier overload has just set the field, the organization is not
                // resolved again here.
                if (organizationIdentifier != OrganizationIdentifier)
                {
                    SetOrganizationIdentifier(OrganizationIdentifier);
                }

                var userIDs = new List<long>();

                // The context is created with the connection string of the organization resolved
                // above. A unit that belongs to another organization is therefore skipped by the
                // filter on the next lookup.
                TopContractsV01Entities context = Utils.GetEntitiesContext(this.connectionString);
                foreach (int UnitID in UnitIDs)
                {
                    // SingleOrDefault throws if more than one row matches. The catch below handles
                    // that throw, and no mail is sent for any unit in the batch.
                    var unit = context.Organizations.SingleOrDefault(un => un.UnitID == UnitID && un.OrganizationIdentifier == organizationIdentifier);
                    if (unit != null)
                    {
                        foreach (User user in unit.Users)
                            userIDs.Add(user.UserID);
                    }
                }

                // SendEmailToUsers is called only when at least one unit had users. Unknown units
                // are skipped without logging.
                if (userIDs.Count() > 0)
                {
                    SendEmailToUsers(OrganizationIdentifier, userIDs, Subject, Body);
                }

                // This success entry is written even when no user was found and nothing was sent.
                Logger.WriteGeneralInformation("Alerter - SendEmailToUnits", "Alert message email successfully sent to Units");
            }
            catch (Exception ex)
            {
                Logger.WriteGeneralWarning("Alerter - SendEmailToUnits", ex, "Send Alert Message to units function failed; OrganizationIdentifier:{0} UnitIDs:{1} Subject:{2}",
                    OrganizationIdentifier, string.Join(",", UnitIDs.ToArray()), Subject);
            }

        }

        /// <summary>
        /// Resolves the organization from the access identifier and forwards the cached Guid. If
        /// the access identifier does not list exactly one organization, the earlier field values
        /// are used unchanged.
        /// </summary>
        public void SendEmailToUnits(string AccessIdentifier, List<long> UnitIDs, string Subject, string Body)
        {
            SetOrganizationIdentifier(AccessIdentifier);

            SendEmailToUnits(organizationIdentifier, UnitIDs, Subject, Body);
        }
       
        /// <summary>
        /// Single-user wrapper that delegates to SendEmailToUsers with a one-element list.
        /// </summary>
        public void SendEmailToUser(Guid OrganizationIdentifier, long UserID, string Subject, string Body)
        {
            List<long> users = new List<long>() { UserID };
            SendEmailToUsers(OrganizationIdentifier, users, Subject, Body);
        }

        /// <summary>
        /// Single-user wrapper for the access-identifier path.
        /// </summary>
        public void SendEmailToUser(string AccessIdentifier, long UserID, string Subject, string Body)
        {
            List<long> users = new List<long>() { UserID };
            SendEmailToUsers(AccessIdentifier, users, Subject, Body);
        }

        /// <summary>
        /// Sends one message with every resolved address on its To list, so every recipient sees
        /// the others' addresses. Users that are not found, and users with an empty eMail1, are
        /// logged and skipped. The rest of the list is still processed.
        /// </summary>
        public void SendEmailToUsers(Guid OrganizationIdentifier, List<long> UserIDs, string Subject, string Body)
        {
            Logger.WriteGeneralInformation("Alerter - SendEmailToUsers",
                "Attempting to send an email to users; OrganizationIdentifier:{0} UserIDs:{1} Subject:{2}",
                    OrganizationIdentifier, string.Join(",", UserIDs.ToArray()), Subject);

            try
            {
                if(organizationIdentifier != OrganizationIdentifier)
                {
                    SetOrganizationIdentifier(OrganizationIdentifier);
                }

                // Passing a null culture to ResourceManager.GetString makes the lookup use the
                // thread's current UI culture.
                CultureInfo culture = null;
                String cultureIdentifier = Thread.CurrentThread.CurrentUICulture.Name;

                MailMessage message = new MailMessage();

                TopContractsV01Entities context = Utils.GetEntitiesContext(this.connectionString);
                foreach (int userID in UserIDs)
                {
                    // The user is looked up within the cached organization only. If more than one
                    // row matches, the exception ends the whole batch in the catch below.
                    User user = context.Users.SingleOrDefault(us => us.UserID == userID && us.OrganizationIdentifier == organizationIdentifier);
                    
                    if (user == null)
                    {
                        Logger.Write(LogCategory.General, "SendEmailToUsers function in Alerter class",
                            "function failed for user #" + userID + " (does not exist), but proceeded to next user in list", TraceEventType.Error);
                        continue;
                    }

                    if(cultureIdentifier != user.UICutlture.Trim())
                    {
                        cultureIdentifier = user.UICutlture.Trim();
                    }

                    if (string.IsNullOrEmpty(user.eMail1))
                    {
                        Logger.Write(LogCategory.Warning, "SendEmailToUsers function in Alerter class",
                            "function could not find email address for User #" + userID, TraceEventType.Warning);
                        continue;
                    }

                    // MailAddressCollection.Add parses the address and throws on a malformed one.
                    // That exception aborts the batch, including addresses that were already
                    // collected.
                    message.To.Add(user.eMail1);
                }

                // Nothing is sent when every user was skipped. In that case no success or failure
                // entry is logged.
                if (message.To.Count() > 0)
                {
                    message.Subject = Subject;
                    message.Body = Body;

                    // The second argument is the localized service name. A false result from
                    // EmailSender is not logged.
                    if (EmailSender.SendSynchronized(message, RscServiceMain.ResourceManager.GetString("AlertMsgServiceName", culture)))
                    {
                        Logger.WriteGeneralInformation("Alerter - SendEmailToUsers", "Email successfully sent to the users");
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged as errors and are not rethrown to the caller.
                Logger.WriteExceptionError("Alerter - SendEmailToUsers", ex,
                    "Email failed to be sent to the users; OrganizationIdentifier:{0} UserIDs:{1} Subject:{2}",
                        OrganizationIdentifier, string.Join(",", UserIDs.ToArray()), Subject);
            }
        }

        /// <summary>
        /// Resolves the organization by access identifier, then reuses the Guid overload with the
        /// cached identifier.
        /// </summary>
        public void SendEmailToUsers(string AccessIdentifier, List<long> UserIDs, string Subject, string Body)
        {
            SetOrganizationIdentifier(AccessIdentifier);

            SendEmailToUsers(organizationIdentifier, UserIDs, Subject, Body);
        }

        /// <summary>
        /// Fills the localized digest template with alert rows and dashboard rows, then sends it to
        /// one user. It returns the send result, or false when the user is not found. There is no
        /// try/catch here, so template, parsing, lookup and address errors propagate to the caller.
        /// </summary>
        public bool SendDigestMessage(bool cloudInstallation,
            Guid OrganizationIdentifier, long UserID, List<DigestAlert> DigestAlerts, List<DigestDashboardElement> DigestDashboardElements)
        {
            // Uses the overload that takes cloudInstallation. For non-cloud installs, the
            // connection string and URL come from configuration rather than from the organization
            // listing.
            if (organizationIdentifier != OrganizationIdentifier)
            {
                SetOrganizationIdentifier(OrganizationIdentifier, cloudInstallation);
            }

            TopContractsV01Entities context = Utils.GetEntitiesContext(this.connectionString);
            // The user lookup is scoped to the current organization. An unknown user is logged
            // and no digest is sent.
            User user = context.Users.SingleOrDefault(us => us.UserID == UserID && us.OrganizationIdentifier == organizationIdentifier);
            if (user == null)
            {
                Logger.WriteGeneralWarning("Alerter - SendDigestMessage", "Digest not sent because user {0} was not found", UserID);
                return false;
            }
     
            // The user's stored culture name is trimmed before use. The CultureInfo constructor
            // throws on an unknown name. Both thread cultures stay switched after the method
            // returns.
            string cutltureIdentifier = user.UICutlture.Trim();
            CultureInfo culture = new CultureInfo(cutltureIdentifier);
            Thread.CurrentThread.CurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;

            MailMessage message = new MailMessage();

            message.Subject = RscServiceMain.ResourceManager.GetString("AlertMsgServiceName", culture);

            // Fills the static placeholders first. For example, with three DigestAlerts,
            // {alerts_number} becomes "3", and with a null list it becomes "0".
            String message_body = RscServiceMain.ResourceManager.GetString("Template001", culture)
                    .Replace("{Open alerts page}", RscServiceMain.ResourceManager.GetString("OpenAlertsPage", culture))
                    .Replace("{Active Alerts}", RscServiceMain.ResourceManager.GetString("ActiveAlerts", culture))
                    .Replace("{Digest Header}", RscServiceMain.ResourceManager.GetString("DigestHeader", culture))
                    .Replace("{Dismiss Alert}", RscServiceMain.ResourceManager.GetString("DismissAlert", culture))
                    .Replace("{Your Dashboard}", RscServiceMain.ResourceManager.GetString("YourDashboard", culture))
                    .Replace("{Take Me There}", RscServiceMain.ResourceManager.GetString("TakeMeThere", culture))
                    .Replace("{TopContracts_MainPage_URL}", appURL)
                    .Replace("{alerts_page_URL}", this.appURL + "/Todo/Todo")
                    .Replace("{alerts_number}", DigestAlerts != null ? DigestAlerts.Count().ToString() : "0");

            //if there are custom alerts
            if (DigestAlerts != null && DigestAlerts.Count() > 0)
            {
                // The template must hold one AlertRow comment block. Splitting "A<!--AlertRow R
                // AlertRow-->B" gives ["A", " R ", "B"], so items[1] is the row template. Without
                // the markers, items has a single element and items[1] throws.
                String[] items = message_body.Split(new string[] { "<!--AlertRow", "AlertRow-->" }, StringSplitOptions.None);
                String before = "", after = "";

                foreach (DigestAlert digestAlert in DigestAlerts)
                {
                    // DigestAlert stores the contract ID as text, so Int64.Parse throws on a
                    // non-numeric value. The contract is found by ID alone. First throws if the
                    // contract, or a contract-type name for the user's culture, is missing.
                    long alertContractID = Int64.Parse(digestAlert.ContractID);
                    string contractType = context.Contracts.First(ct => ct.ContractID == alertContractID).ContractType.ContractTypesLNGs.First(ln => ln.CultureId.Trim() == cutltureIdentifier.Trim()).DescShort;

                    // The title and the contract label are HTML-encoded here. The URLs and
                    // AlertBody are inserted as given; PrepareAlertMessageForDigest already
                    // encodes the body text it builds.
                    before = items[1].Replace("{AlertSubject}", HttpUtility.HtmlEncode(digestAlert.AlertTitle))
                        .Replace("{AlertContractViewURL}", digestAlert.ShowContractURL)
                        .Replace("{AlertDismissURL}", digestAlert.DismissAlertURL)
                        .Replace("{Show contract}", HttpUtility.HtmlEncode(contractType + ": [" + digestAlert.ContractID + "] " + digestAlert.ContractName))
                        .Replace("{AlertBody}", digestAlert.AlertBody);

                    // Rows are appended in list order, so the mail shows alerts in the order the
                    // caller supplied them.
                    after += before;
                }

                // Rebuilding from items[0] and items[2] drops the comment markers and the raw row
                // template from the final body.
                message_body = items[0] + after + items[2];
            }


            if (DigestDashboardElements != null && DigestDashboardElements.Count() > 0)
            {
                // Uses the same split-and-repeat scheme as the alert rows, with DashboardElement
                // markers. The template must contain that block whenever elements are passed.
                String[] items = message_body.Split(new string[] { "<!--DashboardElement", "DashboardElement-->" }, StringSplitOptions.None);
                String before = "", after = "";

                foreach (DigestDashboardElement digestDashboardElement in DigestDashboardElements)
                {
                    // Each element links to the simple search page with its contract list appended
                    // to the query string as given.
                    before = items[1].Replace("{ElementCounter}", digestDashboardElement.ElementCounter.ToString())
                        .Replace("{DashboardElementTitle}", HttpUtility.HtmlEncode(digestDashboardElement.ElementTitle))
                        .Replace("{DashboardElementURL}", this.appURL + @"/Search/SearchSimple?"
                                                                      + "contractIds=" + digestDashboardElement.ContractsListForURL);
                    after += before;
                }

                message_body = items[0] + after + items[2];
            }


            message.Body = message_body;

            // The address is sent with a display name built from the first name, the last name and
            // the address in angle brackets. UTF-8 encoding lets non-ASCII names be encoded in the
            // header.
            message.To.Add(new MailAddress(
                                          user.eMail1,
                                          user.FirstName + " " + user.LastName + "<" + user.eMail1 + ">",
                                          Encoding.UTF8));

            return EmailSender.SendSynchronized(message, RscServiceMain.ResourceManager.GetString("AlertMsgServiceName", culture));

        }

        #region prepare Alert Message For Digest

        public DigestAlert PrepareAlertMessageForDigest(bool cloudInstallation, Guid OrganizationIdentifier, string EventName, string ActivityDescription, long ContractID, long UserID, long MessageTypeID, DateTime ActivityDate, long TodoID)
        {
            if (organizationIdentifier != OrganizationIdentifier)
            {
                SetOrganizationIdentifier(OrganizationIdentifier, cloudInstallation);
            }

            DigestAlert message = new DigestAlert();

            TopContractsV01Entities context = Utils.GetEntitiesContext(this.connectionString);

            var doneTodo = context.DoneTodos.FirstOrDefault(dn => dn.OriginalTodoID == TodoID);
            if (doneTodo == null)
            {
                Logger.WriteGeneralWarning("Alerter - PrepareMessageForDigest", "No done todo record found for todo {0}", TodoID);
                return null;
            }
            Int64 doneID = doneTodo.DoneTodoID;
            string dismissTodo = HttpUtility.UrlEncode(Cryptography.Encrypt(doneID.ToString()));

            message.DismissAlertURL = this.appURL + "/DismissAlert/Dismiss?todoID=" + dismissTodo;

            User recipient = context.Users.SingleOrDefault(us => us.UserID == UserID && us.OrganizationIdentifier == organizationIdentifier);
            MsgType msgType = context.MsgTypes.SingleOrDefault(ms => ms.MsgTypeID == MessageTypeID && ms.OrganizationIdentifier == organizationIdentifier);
            Contract contract = context.Contracts.SingleOrDefault(cn => cn.ContractID == ContractID && cn.OrganizationIdentifier == organizationIdentifier);

            // All three lookups are checked together. The logged message names each missing one,
            // for example "recipient is null; contract is null; ".
            if (recipient == null || msgType == null || contract == null)
            {
                Logger.WriteExceptionError("Alerter - PrepareMessageForDigest", new ArgumentException(((recipient == null) ? "recipient is null; " : "") + ((msgType == null) ? "msgType is null; " : "") + ((contract == null) ? "contract is null; " : "")),
                "Failed to send an alert message"); //log thrown exceptions and show run failed

                return null; //if either the recipient, the contract or the activity type do not exist in the DB
            }

            string cutltureIdentifier = recipient.UICutlture.Trim();
            CultureInfo culture = new CultureInfo(cutltureIdentifier);

            Logger.WriteGeneralInformation("Alerter - PrepareMessageForDigest", "Setting culture identifier; System culture is {0}, recipient's culture is {1}.",
                Thread.CurrentThread.CurrentCulture.ToString(), cutltureIdentifier);
            // The recipient's culture is applied to the thread. The name check below only logs if
            // the switch did not take effect, and processing continues either way.
            Thread.CurrentThread.CurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            if (Thread.CurrentThread.CurrentCulture.Name != culture.Name)
            {
                Logger.WriteGeneralInformation("Alerter - PrepareMessageForDigest", "Failed in setting culture identifier");
            }

            message.ShowContractURL = this.appURL + "/Contract/ViewMode?contractID=" + ContractID;

            message.ContractID = ContractID.ToString();
            message.ContractName = contract.Name;

            // The title is built in parts. For a prefix P, event E, date prefix D and date d, it
            // becomes "P E,  D d", with two spaces after the comma. Without a prefix, it starts
            // with a space.
            message.AlertTitle = "";

            if (msgType.MsgSubjectPrefix != null)
            {
                message.AlertTitle += msgType.MsgSubjectPrefix;
            }

            string aDate = "";
            // The date is formatted with the recipient culture's short date pattern, not the
            // server's.
            aDate = ActivityDate.ToString(culture.DateTimeFormat.ShortDatePattern);
            message.AlertTitle += " " + EventName + ", ";

            message.AlertTitle += " " + RscServiceMain.ResourceManager.GetString("AlertMsgEventDatePrefix", culture) + " " + aDate;

            // A non-empty description is HTML-encoded and its newlines become <BR/>. A null or
            // empty description is stored unchanged.
            if (!string.IsNullOrEmpty(ActivityDescription))
            {
                ActivityDescription = HttpUtility.HtmlEncode(ActivityDescription).Replace("\n", "<BR/>");
            }

            message.AlertBody = ActivityDescription;


            return message;

        }
        #endregion
 
        #region create Alert Message

        /// <summary>
        /// Builds, but does not send, the alert mail for one recipient, contract and message type.
        /// The flags on the message type decide which contract details go into the subject and the
        /// body. It returns null when a lookup fails, and the caller must send the returned
        /// message.
        /// </summary>
        public MailMessage CreateMessage(Guid OrganizationIdentifier, long UserID, long MessageTypeID, String ActivityName,
            string ActivityDescription, DateTime ActivityDate, long ContractID)
        {
            Logger.WriteGeneralVerbose("Alerter - CreateMessage", "Attempting to create an email alert message; OrganizationIdentifier:{0} ContractID:{1} UserID:{2} MessageTypeID:{3} ActivityName:{4} ActivityDate:{5}",
                OrganizationIdentifier, ContractID, UserID, MessageTypeID, ActivityName, ActivityDate);

            // Uses the Guid-only resolver, so the connection string and URL always come from the
            // organization listing, even on non-cloud installs.
            if (organizationIdentifier != OrganizationIdentifier)
            {
                SetOrganizationIdentifier(OrganizationIdentifier);
            }

            TopContractsV01Entities context = Utils.GetEntitiesContext(this.connectionString);

            User recipient = context.Users.SingleOrDefault(us => us.UserID == UserID && us.OrganizationIdentifier == organizationIdentifier);
            MsgType msgType = context.MsgTypes.SingleOrDefault(ms => ms.MsgTypeID == MessageTypeID && ms.OrganizationIdentifier == organizationIdentifier);
            Contract contract = context.Contracts.SingleOrDefault(cn => cn.ContractID == ContractID && cn.OrganizationIdentifier == organizationIdentifier);

            if (recipient == null || msgType == null || contract == null)
            {
                Logger.WriteExceptionError("Alerter - CreateMessage", new ArgumentException(((recipient == null) ? "recipient is null; " : "") + ((msgType == null) ? "msgType is null; " : "") + ((contract == null) ? "contract is null; " : "")),
                "Failed to send an alert message"); //log thrown exceptions and show run failed

                return null; //if either the recipient, the contract or the activity type do not exist in the DB
            }

            string cutltureIdentifier = recipient.UICutlture.Trim();
            CultureInfo culture = new CultureInfo(cutltureIdentifier);

            Logger.WriteGeneralInformation("Alerter - CreateMessage", "Setting culture identifier; System culture is {0}, recipient's culture is {1}.",
                Thread.CurrentThread.CurrentCulture.ToString(), cutltureIdentifier);
            Thread.CurrentThread.CurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            if (Thread.CurrentThread.CurrentCulture.Name != culture.Name)
            {
                Logger.WriteGeneralInformation("Alerter - CreateMessage", "Failed in setting culture identifier");
            }

            MailMessage message = new MailMessage();

            // This is a composite format string. string.Format later puts the contract ID into {0}
            // for the subject link and the body link.
            string openLinkTemplate = appURL + "/Contract/ViewMode?contractID={0}";
            string subject = "";
            string aDate = "";
            string body = RscServiceMain.ResourceManager.GetString("EmailTemplate001", culture)
                    .Replace("{open_topcontracts_link}", openLinkTemplate);
            Logger.WriteGeneralInformation("Alerter - CreateMessage", "Language-based Open Contract Link title: {0}", RscServiceMain.ResourceManager.GetString("OpenContractLink", culture));

            // A message type without a subject prefix falls back to the localized default prefix.
            if (msgType.MsgSubjectPrefix != null)
            {
                subject += msgType.MsgSubjectPrefix;
            }
            else
            {
                subject += RscServiceMain.ResourceManager.GetString("AlertMsgDefaultSubjectPrefix", culture);
            }

            Logger.WriteGeneralVerbose("Alerter - CreateMessage", "culture info: {0}; subject: {1}", culture.Name, subject);

            aDate = ActivityDate.ToString(culture.DateTimeFormat.ShortDatePattern);
            
            // The subject now reads "prefix name,  dateprefix date, ". The contract label, name,
            // code and link that follow are each added only when the matching flag is set.
            subject += " " + ActivityName + ", ";
            subject += " " + RscServiceMain.ResourceManager.GetString("AlertMsgEventDatePrefix", culture) + " " + aDate + ", ";

            if (!string.IsNullOrEmpty(ActivityDescription))
            {
                ActivityDescription = HttpUtility.HtmlEncode(ActivityDescription).Replace("\n", "<BR/>");
            }

            body = body.Replace("{alert_prefix}", RscServiceMain.ResourceManager.GetString("AlertMsgForEventPrefix", culture));
            body = body.Replace("{date_prefix}", RscServiceMain.ResourceManager.GetString("AlertMsgEventDatePrefix", culture));
            // The event name is HTML-encoded here. The description was already encoded above, and
            // its <BR/> tags must stay as markup.
            body = body.Replace("{event_name}", HttpUtility.HtmlEncode(ActivityName ?? ""));
            body = body.Replace("{event_description}", ActivityDescription ?? "");
            body = body.Replace("{event_date}", aDate ?? "");

            if (!string.IsNullOrEmpty(msgType.MsgBodyPrefix))
            {
                // Only the exact comment marker is replaced, so a template without it keeps no
                // preface section.
                body = body.Replace("<!-- {body_preface_section} -->", msgType.MsgBodyPrefix);
            }

            // The contract prefix is added when any of the four subject flags is true. A null flag
            // counts as false through GetValueOrDefault.
            if (msgType.IncludeNameSubject.GetValueOrDefault() || msgType.IncludeSysCodeSubject.GetValueOrDefault() || msgType.IncludeID1Subject.GetValueOrDefault() || msgType.IncludeID2Subject.GetValueOrDefault())
            {
                subject += RscServiceMain.ResourceManager.GetString("AlertMsgContractPrefix", culture) + " ";
            }

            if (msgType.IncludeNameSubject.GetValueOrDefault())
            {
                subject += contract.Name + " ";
            }

            if (msgType.IncludeSysCodeSubject.GetValueOrDefault())
            {
                subject += "[" + contract.ContractID + "] ";
            }

            if (msgType.LinkInSubject.GetValueOrDefault())
            {
                subject += string.Format(openLinkTemplate, contract.ContractID.ToString());
            }

            if (msgType.IncludeNameBody.GetValueOrDefault())
            {
                // The data table is inserted in front of the marker and the marker is kept, so
                // later fields can insert more rows in the same place.
                body = body.Replace("<!-- {data_section} -->", RscServiceMain.ResourceManager.GetString("Template001_data_table_1", culture) + "<!-- {data_section} -->");
                body = body.Replace("<!-- {header} -->", RscServiceMain.ResourceManager.GetString("Contract_Name", culture)).Replace("<!-- {value} -->", HttpUtility.HtmlEncode(contract.Name));
            }

            // Counts the body fields added so far, and maps them alternately to slot 1 (odd) and
            // slot 2 (even). Here the system code is the first counted field: fieldIndex becomes
            // 1, 1 % 2 is 1, and slot 1 starts a new two-column row.
            int fieldIndex = 0, newFieldIndex = 0;

            if (msgType.IncludeSysCodeBody.GetValueOrDefault())
            {
                fieldIndex += 1;
                newFieldIndex = (fieldIndex % 2 == 0) ? 2 : 1;

                addDataTable(
                        ref body,
                        newFieldIndex,
                        RscServiceMain.ResourceManager.GetString("Contract_ID", culture),
                        contract.ContractID.ToString()
                        );
            }

            if (msgType.LinkInBody.GetValueOrDefault())
            {
                // The link section is inserted first, then its own placeholders are filled with
                // the formatted contract URL and the localized link text.
                body = body.Replace("<!-- {contract_link_section} -->", RscServiceMain.ResourceManager.GetString("Template001_contract_link", culture))
                    .Replace("{open_contract_link}", string.Format(openLinkTemplate, contract.ContractID.ToString())).Replace("{open_contract_message}", RscServiceMain.ResourceManager.GetString("OpenContractLink", culture));
            }


            message.Subject = subject;
            message.Body = body;

            // The MailAddress constructor throws on a null or malformed eMail1. Nothing in this
            // method catches that exception.
            message.To.Add(new MailAddress(recipient.eMail1));

            return message;
        }
        #endregion

        /// <summary>
        /// Stores the Guid, reloads the full listing with a null access identifier, and copies that
        /// organization's connection string and URL. If the Guid is not listed, the field still
        /// changes, but the connection string and URL keep the previous values.
        /// </summary>
        private void SetOrganizationIdentifier(Guid OrganizationIdentifier)
        {
            organizationIdentifier = OrganizationIdentifier;

            registeredOrganizations = Utils.GetListedOrganizations(null);

            if (registeredOrganizations.Any(ro=>ro.OrganizationIdentifier == OrganizationIdentifier))
            {
                // SingleOrDefault throws when the listing holds duplicate entries for the
                // organization.
                this.connectionString = registeredOrganizations.SingleOrDefault(ro=>ro.OrganizationIdentifier == OrganizationIdentifier).ConnectionString;
                this.appURL = registeredOrganizations.SingleOrDefault(ro=>ro.OrganizationIdentifier == OrganizationIdentifier).AppURL;
            }

        }

        /// <summary>
        /// For a cloud installation it behaves like the Guid-only overload. Otherwise it reads the
        /// named connection string and the configured contract view URL, whatever the identifier.
        /// If that connection string entry is missing, calling ToString on it throws.
        /// </summary>
        private void SetOrganizationIdentifier(Guid OrganizationIdentifier, bool cloudInstallation)
        {
            organizationIdentifier = OrganizationIdentifier;

            registeredOrganizations = Utils.GetListedOrganizations(null);

            if (cloudInstallation)
            { 
                if (registeredOrganizations.Any(ro=>ro.OrganizationIdentifier == OrganizationIdentifier))
                {
                    this.connectionString = registeredOrganizations.SingleOrDefault(ro=>ro.OrganizationIdentifier == OrganizationIdentifier).ConnectionString;
                    this.appURL = registeredOrganizations.SingleOrDefault(ro=>ro.OrganizationIdentifier == OrganizationIdentifier).AppURL;
                }
            }
            else
            {
                this.connectionString = System.Configuration.ConfigurationManager.ConnectionStrings["TopContractsV01Entities"].ToString();
                this.appURL = ConfigurationProvider.Default.AlertsService.ContractViewURL;
            }


        }

        private void SetOrganizationIdentifier(string AccessIdentifier)
        {
            // The organizations are listed for the access identifier. The organization is resolved
            // only when exactly one organization is listed; otherwise all fields keep their earlier
            // values. appURL is not updated on this path.
            registeredOrganizations = Utils.GetListedOrganizations(AccessIdentifier);

            if (registeredOrganizations.Count != 1)
            {
                return;
            }

            organizationIdentifier = registeredOrganizations[0].OrganizationIdentifier;
            connectionString = registeredOrganizations[0].ConnectionString;

        }

        private ContractTodo AddAlertToContract(ref TopContractsV01Entities context, Guid AlertGUID, long ContractID, List<long> UserIDs, long MessageTypeID, DateTime TodoDate, long UpdateUserID)
        {
            try
            {
                DateTime now = DateTime.Now;

                ContractTodo contractTodo = new ContractTodo();

                contractTodo.ActivityID = null;
                contractTodo.ContractID = ContractID;
                contractTodo.CustomAlertGUID = AlertGUID;
                contractTodo.Done = false;
                contractTodo.MsgTypeID = MessageTypeID;
                contractTodo.TodoDate = TodoDate;
                contractTodo.TodoTypeID = null;
                contractTodo.UpdateUserID = UpdateUserID;
                contractTodo.UpdateDate = now;

                foreach (int userID in UserIDs)
                {
                    User user = context.Users.SingleOrDefault(us => us.UserID == userID && us.OrganizationIdentifier == organizationIdentifier);
                    
                    if (user == null)
                    {
                        Logger.WriteGeneralWarning("Alerter - AddAlertToContract", "Failed to add the alert to the contract because user {0} was not found ",
                            userID);
                        continue;
                    }

                    ContractTodoRecipient contractTodoRecipient = new ContractTodoRecipient();
                    contractTodoRecipient.UserID = user.UserID;
                    contractTodoRecipient.UpdateDate = now;
                    contractTodoRecipient.UpdateUserID = UpdateUserID;

                    contractTodo.ContractTodoRecipients.Add(contractTodoRecipient);
                }

                // Returns the entity that was passed to Add, now tracked by the context.
                return context.ContractTodos.Add(contractTodo);

            }
            catch (Exception ex)
            {
                Logger.WriteExceptionError("Alerter - AddAlertToContract", ex, "Failed to add the alert AlertGUID:{0} to contract #{1} ", AlertGUID, ContractID);
            }

            return null;

        }

        /// <summary>
        /// Fills one cell pair of the two-column data table. Slot 1 first inserts a fresh table row
        /// before the marker, then replaces "&lt;!-- {header1} --&gt;" and "&lt;!-- {value1}
        /// --&gt;". Slot 2 fills the second pair of the row that slot 1 last inserted.
        /// </summary>
        private void addDataTable(ref string body, int fieldIndex, string header, string value)
        {
            if (fieldIndex == 1)
            {
                body = body.Replace("<!-- {data_section} -->", RscServiceMain.Template001_data_table_2 + "<!-- {data_section} -->");
            }

            body = body.Replace("<!-- {header" + fieldIndex + "} -->", header).Replace("<!-- {value" + fieldIndex + "} -->", value);
        }

        #endregion

        /// <summary>
        /// Sends the reset-password mail to a single address, using resources from RscService in
        /// the thread's current culture. Failures are logged and are not rethrown.
        /// </summary>
        public void SendResetPasswordEmail(string RecipientEmailID, string NewPassword)
        {
            Logger.WriteGeneralInformation("Alerter - SendResetPasswordEmail", "Attempting to send an reset password email to user: {0}", RecipientEmailID);

            try
            {
                CultureInfo culture = null;
                String cultureIdentifier = Thread.CurrentThread.CurrentUICulture.Name;
                // The formatting culture, not the UI culture, is passed to the resource lookups
                // below.
                culture = Thread.CurrentThread.CurrentCulture;


                String subject = string.Empty;
                String msg = string.Empty;

                //Creat String from resource file.
                subject += RscService.ResourceManager.GetString("ResetPasswordSubjectMsg", culture);
                msg += RscService.ResourceManager.GetString("ResetPasswordCreatedMsg", culture);
                // The new password is put in place of the template's placeholder in the body text.
                msg = msg.Replace("{newpassword_prefix}", NewPassword);

                MailMessage message = new MailMessage();
                message.To.Add(RecipientEmailID);

                // After a successful Add, the list holds exactly one address. A malformed address
                // throws in Add and goes to the catch instead.
                if (message.To.Count() > 0)
                {
                    message.Subject = subject;
                    message.Body = msg;

                    if (EmailSender.SendSynchronized(message, RscServiceMain.ResourceManager.GetString("AlertMsgServiceName", culture)))
                    {
                        Logger.WriteGeneralInformation("Alerter - SendResetPasswordEmail", "Email successfully sent to the user");
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.WriteExceptionError("Alerter - SendResetPasswordEmail", ex, "Email failed to be sent to the users: {0}", RecipientEmailID);
            }
        }

    }

}
