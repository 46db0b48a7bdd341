/*
 * Holds message-type system-table entries, each carrying nullable subject and body flags, two
 * prefix strings and a ContractTypesVisibility byte on top of the base entry fields. Entries come
 * either from MsgTypeDto objects, through the DTO constructor and GetListFromDto, or from the
 * database in MsgTypes.Get. Get copies every column and per-culture text, then hands the caller's
 * options to FilterData. GetMsgTypeExternalID reads a single row's ExternalID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneVio;
using CyleFen;
using ValriBex;


namespace AlveNia.SystemTables
{    
    public class MsgType : SysTableEntryBase
    {
        public byte ContractTypesVisibility { get; set; }
        public bool? IncludeSysCodeSubject { get; set; }
        public bool? IncludeSysCodeBody { get; set; }
        public bool? IncludeID1Subject { get; set; }
        public bool? IncludeID1Body { get; set; }
        public bool? IncludeID2Subject { get; set; }
        public bool? IncludeID2Body { get; set; }
        public bool? IncludeNameSubject { get; set; }
        public bool? IncludeNameBody { get; set; }
        public bool? LinkInSubject { get; set; }
        public bool? LinkInBody { get; set; }
        public string MsgSubjectPrefix { get; set; }
        public string MsgBodyPrefix { get; set; }

        public MsgType() : base() { }
        /// <summary>
        /// The base constructor takes the common fields; the MsgType-specific ones are copied only
        /// when the DTO is a MsgTypeDto, and otherwise they keep their defaults of 0 and null.
        /// </summary>
        public MsgType(SysTableEntryBaseDto sysTableEntryDto) : base(sysTableEntryDto)
        {
            if (sysTableEntryDto is MsgTypeDto)
            {
                ContractTypesVisibility = ((MsgTypeDto)sysTableEntryDto).ContractTypesVisibility;
                IncludeSysCodeSubject = ((MsgTypeDto)sysTableEntryDto).IncludeSysCodeSubject;
                IncludeSysCodeBody = ((MsgTypeDto)sysTableEntryDto).IncludeSysCodeBody;
                IncludeID1Subject = ((MsgTypeDto)sysTableEntryDto).IncludeID1Subject;
                IncludeID1Body = ((MsgTypeDto)sysTableEntryDto).IncludeID1Body;
                IncludeID2Subject = ((MsgTypeDto)sysTableEntryDto).IncludeID2Subject;
                IncludeID2Body = ((MsgTypeDto)sysTableEntryDto).IncludeID2Body;
                IncludeNameSubject = ((MsgTypeDto)sysTableEntryDto).IncludeNameSubject;
                IncludeNameBody = ((MsgTypeDto)sysTableEntryDto).IncludeNameBody;
                LinkInSubject = ((MsgTypeDto)sysTableEntryDto).LinkInSubject;
                LinkInBody = ((MsgTypeDto)sysTableEntryDto).LinkInBody;
                MsgSubjectPrefix = ((MsgTypeDto)sysTableEntryDto).MsgSubjectPrefix;
                MsgBodyPrefix = ((MsgTypeDto)sysTableEntryDto).MsgBodyPrefix;
            }
        }

        /// <summary>
        /// A null list yields an empty result. A DTO whose Languages is null gets the CultureId of
        /// every entry from Languages.Get, written back into the caller's object; Languages.Get is
        /// called again for each such DTO.
        /// </summary>
        public static List<SysTableEntryBaseOfBase> GetListFromDto(List<MsgTypeDto> list, string cultureIdentifier = null, object contextOrConnectionString = null)
        {
            var msgType = new List<SysTableEntryBaseOfBase>();

            if (list != null)
                foreach (var item in list)
                {
                    if (item.Languages == null)
                    {
                        Languages Languages = Languages.Get(cultureIdentifier, contextOrConnectionString);
                        item.Languages = new List<string>();
                        item.Languages.AddRange(Languages.Entries.Select(entry => entry.CultureId));
                    }
                    var ctp = new MsgType(item);
                    msgType.Add(ctp);
                }

            return msgType;
        }

        public static string GetMsgTypeExternalID(long MsgTypeID, object contextOrConnectionString = null)
        {
            // Reuses a passed TopContractsV01Entities or builds one from Utilities.getTestEnvName;
            // returns string.Empty when no row has the ID.
            TopContractsV01Entities context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            if (context.MsgTypes.Any(et => et.MsgTypeID == MsgTypeID))
            {
                // Any and Single are two separate queries; Single throws if more than one row
                // carries this MsgTypeID.
                return context.MsgTypes.Single(et => et.MsgTypeID == MsgTypeID).ExternalID;
            }
            return string.Empty;
        }
    }

    public class MsgTypes : SysTableFull<MsgType>
    {
        /// <summary>
        /// Returns a new MsgTypes on each call; nothing is cached between calls.
        /// </summary>
        public static MsgTypes Get(bool IncludeInactiveEntries
            , bool UseDisplayOrder = true
            , bool IncludeAllLanguages = true
            , string CultureIdentifier = null
            , object contextOrConnectionString = null
            )
        {
            var ctypes = new MsgTypes();
            ctypes.Entries = new List<MsgType>();

            // The context is chosen the same way as in GetMsgTypeExternalID.
            TopContractsV01Entities context = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
            // Every row is read with ToList before projecting, whatever the parameters. EntryTexts
            // is keyed by trimmed CultureId, with rows of locked languages inserted first. Two
            // rows that trim to the same id, such as "en " and "en", make ToDictionary throw out
            // of Get.
            ctypes.Entries.AddRange(context.MsgTypes.ToList().Select(ctp => new MsgType
            {
                DisplayOrder = ctp.DisplayOrder,
                ExternalID = ctp.ExternalID,
                ID = ctp.MsgTypeID,
                Inactive = ctp.Inactive,
                Locked = ctp.Locked,
                EntryTexts = ctp.MsgTypesLNGs.OrderByDescending(lngent => lngent.Language.Locked).ToDictionary(k => k.CultureId.Trim()
                                                                                                , e => new SysTableEntryText()
                                                                                                {
                                                                                                    DescLong = e.DescLong
                                                                                                    ,
                                                                                                    DescShort = e.DescShort
                                                                                                }),
                ContractTypesVisibility = ctp.ContractTypesVisibility,
                IncludeID1Body = ctp.IncludeID1Body,
                IncludeID1Subject = ctp.IncludeID1Subject,
                IncludeID2Body = ctp.IncludeID2Body,
                IncludeID2Subject = ctp.IncludeID2Subject,
                IncludeNameBody = ctp.IncludeNameBody,
                IncludeNameSubject = ctp.IncludeNameSubject,
                IncludeSysCodeBody = ctp.IncludeSysCodeBody,
                IncludeSysCodeSubject = ctp.IncludeSysCodeSubject,
                LinkInBody = ctp.LinkInBody,
                LinkInSubject = ctp.LinkInSubject,
                MsgBodyPrefix = ctp.MsgBodyPrefix,
                MsgSubjectPrefix = ctp.MsgSubjectPrefix,
                OrganizationIdentifier = ctp.OrganizationIdentifier
            }
            )
            
            );

            // The caller's IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages and
            // CultureIdentifier take effect only here, in the base FilterData, after all rows are
            // loaded.
            ctypes.FilterData(IncludeInactiveEntries, UseDisplayOrder, IncludeAllLanguages, CultureIdentifier);
            return ctypes;
        }
        public MsgTypes() : base() { }
    }
}
