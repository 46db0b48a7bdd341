/*
 * Models lookup tables whose entries carry ids, flags, a display order and texts per language,
 * along with the transfer objects these entries are built from. A table subclass sets its filter
 * flags through InitFilters or FilterData(...). FilterData() then trims each entry's texts to one
 * culture, drops inactive entries and sorts the list. SysTableFull and SysTableCommonFields differ
 * in when they trim languages and how they sort when display order can't be used.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelneVio {
	public class SysTableBaseOfBase<T> {
		/// <summary>
		/// Must be set before GetEntryById or FilterData runs; sorting replaces this list with a
		/// new one, while removing inactive entries changes it in place.
		/// </summary>
		public List<T> Entries;
		/// <summary>
		/// Static, so one value is shared by all tables of the same constructed type T.
		/// </summary>
		public static string SingleLanguageIdentifier;

		/// <summary>
		/// Returns the first entry whose ID equals Id, or default(T) when none does. Each entry
		/// must be a SysTableEntryBaseWithID, because the as cast gives null otherwise and reading
		/// ID then throws; an entry with a null ID never matches.
		/// </summary>
		public T GetEntryById(int Id) {
			foreach (var Entry in Entries) {
				SysTableEntryBaseWithID EntryCasted = Entry as SysTableEntryBaseWithID;
				if (EntryCasted.ID == Id && EntryCasted.ID != null)
					return Entry;
			}
			return default(T);
		}
	}

	public class SysTableCommon<T> : SysTableBaseOfBase<T> {
		public bool IncludeInactiveEntries { get; set; }
		public bool UseDisplayOrder { get; set; }
	}

	public class SysTableBase<T> : SysTableCommon<T> {
		public bool IncludeAllLanguages { get; set; }
		public string CultureIdentifier { get; set; }
	}

	public class SysTableEntryText {
		public string DescShort { get; set; }
		public string NameInPlural { get; set; }
		public string DescLong { get; set; }
	}

	public class SysTableEntryBaseOfBase {
		public bool Deleted { get; set; }
		public bool New { get; set; }
		public Guid OrganizationIdentifier { get; set; }

		public SysTableEntryBaseOfBase() { }

		/// <summary>
		/// Copies only Deleted and New; OrganizationIdentifier is not taken from the DTO.
		/// </summary>
		public SysTableEntryBaseOfBase(SysTableEntryBaseOfBaseDto sysTableDto) {
			Deleted = sysTableDto.Deleted;
			New = sysTableDto.New;
		}
	}

	public class SysTableEntryBaseWithID : SysTableEntryBaseOfBase {
		public long? ID { get; set; }

		public SysTableEntryBaseWithID() { }

		public SysTableEntryBaseWithID(SysTableEntryBaseWithIDDto sysTableDto) : base(sysTableDto) {
			ID = sysTableDto.ID != null ? (long?)sysTableDto.ID : null;
		}
	}

	public class SysTableEntryBaseWithCommonFields : SysTableEntryBaseWithID {
		public bool Inactive { get; set; }
		public bool Locked { get; set; }
		public string ExternalID { get; set; }
		public int? DisplayOrder { get; set; }

		public SysTableEntryBaseWithCommonFields() { }

		public SysTableEntryBaseWithCommonFields(SysTableEntryBaseWithCommonFieldsDto sysTableDto) : base(sysTableDto) {
			Inactive = sysTableDto.Inactive;
			Locked = sysTableDto.Locked;
			ExternalID = sysTableDto.ExternalID;
			DisplayOrder = sysTableDto.DisplayOrder;
		}
	}

	public class SysTableEntryBase : SysTableEntryBaseWithCommonFields {
		public Dictionary<string, SysTableEntryText> EntryTexts { get; set; }

		public SysTableEntryBase() {
            this.EntryTexts = new Dictionary<string, SysTableEntryText>();
		}

		public SysTableEntryBase(SysTableEntryBaseDto sysTableDto) : base(sysTableDto) {
			EntryTexts = new Dictionary<string, SysTableEntryText>();
			
			SysTableEntryText EmptyEntryText = null;
			// Pairs Languages[i] with EntryTexts[i], and languages past the end of EntryTexts
			// reuse its first text: Languages [a, b, c] with EntryTexts [X] gives a:X, b:X, c:X.
			// In this case EntryTexts needs at least one item. A repeated language makes Add
			// throw.
			if (sysTableDto.EntryTexts.Count < sysTableDto.Languages.Count)
				EmptyEntryText = sysTableDto.EntryTexts[0];	
		
			for (int i = 0; i < sysTableDto.Languages.Count; i++)
				if (i < sysTableDto.EntryTexts.Count)
					EntryTexts.Add(sysTableDto.Languages[i], sysTableDto.EntryTexts[i]);
				else
					EntryTexts.Add(sysTableDto.Languages[i], EmptyEntryText);
		}

		/// <summary>
		/// Keeps only the text whose key equals CultureIdentifier under a case-sensitive ordinal
		/// match, leaving zero or one entry; a null identifier leaves the dictionary empty.
		/// </summary>
		protected void FilterData(string CultureIdentifier) {
			this.EntryTexts = this.EntryTexts
				.Where(e => e.Key.Equals(CultureIdentifier))
				.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
		}
	}

	public class SysTableFull<T> : SysTableBase<T> where T : SysTableEntryBase {


		/// <summary>
		/// Only records the flags; nothing is filtered until FilterData runs, and a null culture
		/// means all languages are kept.
		/// </summary>
		protected void InitFilters(bool IncludeInactiveEntries, bool UseDisplayOrder = true, string CultureIdentifier = null) {
			this.IncludeInactiveEntries = IncludeInactiveEntries;
			this.UseDisplayOrder = UseDisplayOrder;
			this.IncludeAllLanguages = CultureIdentifier == null;
			this.CultureIdentifier = CultureIdentifier;
		}

		protected void FilterData(bool IncludeInactiveEntries, bool UseDisplayOrder = true, bool IncludeAllLanguages = true, string CultureIdentifier = null) {
			this.IncludeInactiveEntries = IncludeInactiveEntries;
			this.UseDisplayOrder = UseDisplayOrder;
			this.IncludeAllLanguages = IncludeAllLanguages;
			this.CultureIdentifier = CultureIdentifier;

			FilterData();
		}

		protected void FilterData() {
            // Trims texts only when IncludeAllLanguages is false and a culture is given; an entry
            // with no text for that culture ends up with no texts.
            if (!this.IncludeAllLanguages && this.CultureIdentifier != null)
                foreach (T entry in this.Entries)
                {
                    SysTableEntryBase SysTableEntryBase = entry as SysTableEntryBase;

                    SysTableEntryBase.EntryTexts = SysTableEntryBase.EntryTexts
                            .Where(e => e.Key.Equals(this.CultureIdentifier))
                            .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                }
			if (!this.IncludeInactiveEntries)
				this.Entries.RemoveAll(entry => entry.Inactive == true);

			// Display order is used only when every remaining entry has one: with DisplayOrder
			// values 3, null, 1 the code falls through to sorting by text. OrderBy is stable, so
			// entries with equal orders keep their positions.
			if (this.UseDisplayOrder && !this.Entries.Any(entry => entry.DisplayOrder == null)) {
				this.Entries = this.Entries.OrderBy(e => e.DisplayOrder).ToList();
				return;
			}
			// Sorts by the DescShort of the chosen culture using the default culture-sensitive
			// string comparer, so entries without that text sort first; with no culture the
			// current order is kept.
			if (this.CultureIdentifier != null)
				this.Entries = this.Entries.OrderBy(e => e.EntryTexts.SingleOrDefault(o => o.Key == this.CultureIdentifier).Value?.DescShort).ToList();
		}
	}

	public class SysTableCommonFields<T> : SysTableBase<T> where T : SysTableEntryBase {

        protected void InitFilters(bool IncludeInactiveEntries, bool UseDisplayOrder = true, string CultureIdentifier = null) {
			this.IncludeInactiveEntries = IncludeInactiveEntries;
			this.UseDisplayOrder = UseDisplayOrder;
			this.IncludeAllLanguages = CultureIdentifier == null;
			this.CultureIdentifier = CultureIdentifier;
		}

        /// <summary>
        /// Unlike in SysTableFull, IncludeAllLanguages is derived here from whether a culture is
        /// given instead of being passed in.
        /// </summary>
        protected void FilterData(bool IncludeInactiveEntries, bool UseDisplayOrder = true, string CultureIdentifier = null) {
			this.IncludeInactiveEntries = IncludeInactiveEntries;
			this.UseDisplayOrder = UseDisplayOrder;
            this.IncludeAllLanguages = CultureIdentifier == null;
            this.CultureIdentifier = CultureIdentifier;

			FilterData();
		}

		protected void FilterData () {
			// Trims texts whenever a culture is set, without looking at IncludeAllLanguages.
			if (this.CultureIdentifier != null)
                foreach (T entry in this.Entries)
                {
                    SysTableEntryBase SysTableEntryBase = entry as SysTableEntryBase;

                    SysTableEntryBase.EntryTexts = SysTableEntryBase.EntryTexts
                            .Where(e => e.Key.Equals(this.CultureIdentifier))
                            .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                }
			if (!this.IncludeInactiveEntries)
				this.Entries.RemoveAll(entry => entry.Inactive == true);

			if (this.UseDisplayOrder && !this.Entries.Any(entry => entry.DisplayOrder == null)) {
				this.Entries = this.Entries.OrderBy(e => e.DisplayOrder).ToList();
			} else
            if (this.CultureIdentifier != null)
				this.Entries = this.Entries.OrderBy(e => e.EntryTexts.FirstOrDefault().Value?.DescShort).ToList();
			else
				this.Entries = this.Entries.OrderBy(e => e.ID).ToList();
		}
	}

	public class SysTableUnique<T> : SysTableBaseOfBase<T> {
	}

	public class SysTableEntryBaseOfBaseDto {
		public bool Deleted { get; set; }
		public bool New { get; set; }

		public SysTableEntryBaseOfBaseDto() {
		}

		public SysTableEntryBaseOfBaseDto(SysTableEntryBaseOfBase baseEntry) {
			Deleted = baseEntry.Deleted;
			New = baseEntry.New;
		}

        /// <summary>
        /// Maps each entry to a new DTO in list order, carrying only Deleted and New; a null list
        /// throws when it is enumerated.
        /// </summary>
        public static List<SysTableEntryBaseOfBaseDto> CreateListFromSysTableEntryBase(List<SysTableEntryBaseOfBase> list)
        {
            List<SysTableEntryBaseOfBaseDto> baseEntryList = new List<SysTableEntryBaseOfBaseDto>();
            foreach (SysTableEntryBaseOfBase base_entry in list)
            {
                 SysTableEntryBaseOfBaseDto newBaseEntry = new SysTableEntryBaseOfBaseDto(base_entry);
                 baseEntryList.Add(newBaseEntry);
            }
            return baseEntryList;
        }
	}
}
