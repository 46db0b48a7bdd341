/*
 * Returns the entries of a named system or entity table as JSON. Each request parses the name into
 * an enum, takes a Preferences object (the session copy when one exists, otherwise a new one),
 * asks it to load that table, then converts its entries into the DTO list matching the table.
 * Common system tables are written by a JavaScriptSerializer with its length cap lifted; the
 * others go through Controller.Json. Failures inside the try blocks come back as an ErrorDTO in
 * JSON rather than as an HTTP error.
 */
namespace DaltaLor.Controllers
{
    #region Usings

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Script.Serialization;

   
    using AlveNia;
    using AlveNia.DasboardTables;
    using AlveNia.SystemTables;

    using BelneVio;
    using DaltaLor.Infrastructure;
    using DaltaLor.ViewModels;

   

    #endregion

    /// <summary>
    /// Base controller serving system and entity tables
    /// </summary>
    [RequireHTTP]
    public class ControllerWithSysTables : Controller
    {
        #region Methods

        /// <summary>
        /// ForCombo always builds a fresh Preferences from the HttpContext; otherwise the session
        /// copy is reused when present. Enum.Parse and InitSystemTable run before the try block, so
        /// an unknown table name or a load failure throws out of the action instead of returning an
        /// ErrorDTO.
        /// </summary>
        protected ActionResult sysTableGet(bool ForCombo, String SystemTableName, bool IncludeAllLanguages = false
            , bool IncludeInactiveEntries = true)
        {
            // Enum.Parse here is case-sensitive: "Users" parses, while "users" throws
            // ArgumentException.
            BelneVio.SysTables sysTable = (SysTables)Enum.Parse(typeof(SysTables), SystemTableName);
            Preferences p = null;
            if (ForCombo)
            {
                p =  new Preferences(HttpContext);
            }
            else if (PreferencesInSession != null)
            {
                p = PreferencesInSession;
            }
            else
            {
                p = new Preferences(HttpContext);
            }
            // Languages skips initialization; its case below reads AlveNia.Languages.Get() and
            // never touches p.TableEntries.
            if (sysTable!= BelneVio.SysTables.Languages)
            p.InitSystemTable(sysTable.ToString(), IncludeAllLanguages,IncludeInactiveEntries);

            try
            {
                JavaScriptSerializer js = new JavaScriptSerializer();
                // Lifts the serializer's default maximum length so a large table does not fail
                // during serialization.
                js.MaxJsonLength = int.MaxValue;

                ContentResult cr = null;
                // Every branch of this switch returns, default included, so control reaches the
                // second switch only when IsCommonSystemTable is false.
                if (BelneVio.Utilities.IsCommonSystemTable(sysTable))
                    switch (sysTable)
                    {
                        case SysTables.MsgTypes:
                            // Each case casts p.TableEntries to the table's entry type; an entry
                            // of another type makes Cast throw InvalidCastException, which the
                            // catch below reports as an ErrorDTO.
                            List<MsgTypeDto> Messages = MsgTypeDto.CreateListFromMsgTypes(p.TableEntries.Cast<MsgType>().ToList());

                            cr = new ContentResult { Content = js.Serialize(Messages), ContentType = @"application/json" };

                            return cr;
                        case SysTables.Currencies:
                            List<CurrencyDto> Currencys = CurrencyDto.CreateListFromCurrencys(p.TableEntries.Cast<Currency>().ToList());

                            cr = new ContentResult { Content = js.Serialize(Currencys), ContentType = @"application/json" };

                            return cr;

                        case SysTables.CurrencyRates:
                            List<CurrencyRateDto> Rates = CurrencyRateDto.CreateListFromCurrencys(p.TableEntries.Cast<CurrencyRate>().ToList());

                            cr = new ContentResult { Content = js.Serialize(Rates), ContentType = @"application/json" };

                            return cr;

                        case SysTables.Roles:
                            List<RoleDto> Roles = RoleDto.CreateListFromRole(p.TableEntries.Cast<Role>().ToList());

                            cr = new ContentResult { Content = js.Serialize(Roles), ContentType = @"application/json" };

                            return cr;

                        case SysTables.Fields:
                            List<FieldGroupDto> fg = FieldGroupDto.CreateListFromFieldGroups(p.TableEntries.Cast<FieldGroup>().ToList());

                            cr = new ContentResult { Content = js.Serialize(fg), ContentType = @"application/json" };

                            return cr;


                        case SysTables.Applications:
                            List<ApplicationDto> apps = ApplicationDto.CreateListFromApps(p.TableEntries.Cast<Application>().ToList());

                            cr = new ContentResult { Content = js.Serialize(apps), ContentType = @"application/json" };

                            return cr;


                        case SysTables.SavedSearches:
                            List<SaveSearchDtos> savedSearches = SaveSearchDtos.CreateListFromSearchResult(p.TableEntries.Cast<SaveSearch>().ToList());

                            cr = new ContentResult { Content = js.Serialize(savedSearches), ContentType = @"application/json" };

                            return cr;




                        case SysTables.ContractTypes:
                            List<ContractTypeDto> CTs = ContractTypeDto.CreateListFromContractTypes(p.TableEntries.Cast<ContractType>().ToList());

                            cr = new ContentResult { Content = js.Serialize(CTs), ContentType = @"application/json" };

                            return cr;

                        case SysTables.Statuses:
                            List<StatusDto> sts = StatusDto.CreateListFromStatus(p.TableEntries.Cast<Status>().ToList());

                            cr = new ContentResult { Content = js.Serialize(sts), ContentType = @"application/json" };

                            return cr;

                        // Common tables without a dedicated case fall back to the generic
                        // SysTableEntryBaseDto list, built from the uncast entries.
                        default:
                            List<SysTableEntryBaseDto > stes = SysTableEntryBaseDto.CreateListFromSysTableEntryBase(p.TableEntries);

                            cr = new ContentResult { Content = js.Serialize(stes), ContentType = @"application/json" };

                            return cr;

                    }

                // Tables handled here are returned through Json, which does not use the raised
                // length cap set on the serializer above.
                switch (sysTable)
                {
                    case SysTables.Users:
                        List<AlveNia.UserDto> Users
                            = AlveNia.UserDto.CreateListFromUsers(p.TableEntries.Cast<User>().ToList(), null);

                        return Json(Users);

                    case SysTables.UserPrefs:
                        List<AlveNia.UserDto> Self
                            = AlveNia.UserDto.CreateListFromUsers(p.TableEntries.Cast<User>().ToList(), null);

                        // Only the first user is returned; an empty entry list makes Self[0] throw
                        // ArgumentOutOfRangeException, which the catch reports as an ErrorDTO.
                        return Json(Self[0]);


                    case SysTables.AppPrefs:
                        // AppPrefs is read from p.sysTablesManager rather than from
                        // p.TableEntries.
                        return Json(new AppPrefsDto(p.sysTablesManager.AppPrefs));

                    case SysTables.Units:
                       List<AlveNia.UnitDto> Units
                          = AlveNia.UnitDto.CreateListFromUnits(p.TableEntries.Cast<Unit>().ToList());

                        return Json(Units);


                    case SysTables.Languages:
                        AlveNia.Languages langs = AlveNia.Languages.Get();
                        return Json(langs.Entries);


                    case SysTables.MSOfficeInfo:
                        List<MSOfficeTemplateDto> reports
                           = MSOfficeTemplateDto.CreateListFromReportsInfoes(p.TableEntries.Cast<MSOfficeTemplate>().ToList());

                        return Json(reports);



                    // A parsed table that is neither common nor listed here produces an ErrorDTO
                    // naming it, without any exception being thrown.
                    default:
                        return Json(new ErrorDTO(new ExceptionDataAdminReadData(
                            "No such system table: " + SystemTableName)));

                }


            }
            catch (Exception ex)
            {
                // Exceptions from casting, conversion or serialization are passed on together with
                // a message naming the requested table.
                return Json(new ErrorDTO(new ExceptionUnknownAdminRead(
                    "Failed getting system table " + SystemTableName, ex)));

            }
        }

        [HttpPost]
        public ActionResult SysTableGet(String SystemTableName)
        {
            // Regular fetch: the session Preferences may be reused, IncludeAllLanguages is false
            // and inactive entries are included.
            return sysTableGet(false, SystemTableName,false,true);
         }

        [HttpPost]
        public ActionResult SysTableComboGet(String SystemTableName)
        {
            // Combo fetch: always a fresh Preferences, with IncludeAllLanguages false and inactive
            // entries excluded.
            return sysTableGet(true, SystemTableName,false,false);
        }

        /// <summary>
        /// Preferences cached in session under the "PreferencesInSession" key; the getter yields
        /// null when nothing has been stored there.
        /// </summary>
        protected Preferences PreferencesInSession
        {
            get
            {
                return (Preferences)HttpContext.Session["PreferencesInSession"];
            }
            set
            {
                HttpContext.Session["PreferencesInSession"] = value;
            }
        }

        /// <summary>
        /// Unlike sysTableGet, parsing and loading run inside the try, so an unknown entity table
        /// name comes back as an ErrorDTO instead of throwing.
        /// </summary>
        protected ActionResult entityTableGet(String EntityTableName
            ,bool IncludeAllLanguages = true, bool IncludeInactiveEntries = true, long ID = -1)
        {
            BelneVio.EntityTables entityTable;
            try
            {
                // NotAssignedContractInstance is served as the Entities table: it is parsed as
                // Entities and handled by that case below.
                if (EntityTableName == EntityTables.NotAssignedContractInstance.ToString())
                {
                    entityTable =
                        (EntityTables)Enum.Parse(typeof(EntityTables), EntityTables.Entities.ToString());
                }
                else
                {
                    entityTable = (EntityTables)Enum.Parse(typeof(EntityTables), EntityTableName);
                }
                Preferences p = null;
                // The session copy is reused when present; a Preferences built here is not stored
                // back into session.
                if (PreferencesInSession != null)
                {
                    p = PreferencesInSession;
                }
                else
                {
                    p = new Preferences(HttpContext);
                }
                p.InitEntityTable(entityTable.ToString(), IncludeAllLanguages,IncludeInactiveEntries);

                switch (entityTable)
                {
                    case EntityTables.Entities:
                        List<EntitiesDto> Entities
                            = EntitiesDto.CreateListFromSysTableEntryBase(
                            p.TableEntries.Cast<ContractType>().ToList());

                        return Json(Entities);
                        
                    case EntityTables.EntityFields:
                        List<FieldGroupDto> fg = FieldGroupDto.CreateListFromFieldGroups(p.TableEntries.Cast<FieldGroup>().ToList());

                        return Json(fg);

                    // Any other parsed EntityTables value ends here with an ErrorDTO naming the
                    // requested table.
                    default:
                        return Json(new ErrorDTO(new ExceptionDataAdminReadData(
                            "No such contractTypes table: " + EntityTableName)));

                }


            }
            catch (Exception ex)
            {
                return Json(new ErrorDTO(new ExceptionUnknownAdminRead(
                    "Failed getting contractTypes table " + EntityTableName, ex)));

            }
        }

        [HttpPost]
        public ActionResult EntityTableGet(String EntityTableName)
        {
            // Passes false for IncludeAllLanguages, overriding the helper's default of true.
            return entityTableGet(EntityTableName, false, true, -1);
        }

        #endregion

       

       
    }
}
