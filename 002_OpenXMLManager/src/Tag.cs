/*
 * Parses hyperlink target strings into Tags, each with a type, named string attributes, nested
 * field tags for group tags, and the document element holding the link. CreateTag keeps only the
 * text after the last colon and maps plain keywords straight to a type. Anything else goes to
 * analyzeComplexTag, which splits the text on '&' into segments, mostly "key=value", and reads
 * group or field tags from them. A null type means the text was not recognised, and CreateTag then
 * returns null. Two static helpers walk up the element tree from a given element to find an
 * enclosing table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace OpenXMLManager
{
    public enum TagType
    {
        ContractID,                // returns ID of a contract
        ContractTitle,            // returns title of a contract
        ContractDescription,      //returns description of a contract

        ContractStatus,            // returns status of a contract
        ContractType,             //returns type of a contract

        ContractParent,          // returns parent of a contract document

        ContractEvents,

        ContractUsers,
        ContractGroup,

        Field,             // field tag for Group(parent) tag
        IfStart,
        IfEnd,
        ContractField,

    }
    public class Tag
    {
        /// <summary>
        /// Null means the text was not recognised; CreateTag never returns a tag whose type is
        /// still null.
        /// </summary>
        public TagType? Type { get; set; }
        public Dictionary<string, string> Attributes { get; set; }
        /// <summary>
        /// Holds the Field children of a group tag; empty for other types.
        /// </summary>
        public List<Tag> Tags { get; set; }
        public OpenXmlElement ParentElement { get; set; }


        /// <summary>
        /// Resets all four properties to empty or null; the constructor is internal, so code
        /// outside the assembly gets tags only through CreateTag.
        /// </summary>
        private void initLists()
        {
            Attributes = new Dictionary<string, string>();
            Tags = new List<Tag>();
            ParentElement = null;
            Type = null;
        }

        internal Tag()
        {
            initLists();            
        }

        private static TagType? analyzeComplexTag(ref Tag tag, string textFromHyperlink)
        {
            // Example: "group&id=5&fieldstart&fieldid=7&fieldend" splits into five segments, with
            // "group" first and the two bare markers at positions 2 and 4.
            var dataList = textFromHyperlink.Split('&').ToList();
            var fieldStartPositons = new List<int>();
            var fieldEndPositons = new List<int>();
            if (dataList[0].ToLower() == "group")
            {
                // Takes the value of the second segment whatever its key is, so "group" must be
                // followed by at least one key=value segment or indexing throws.
                var id = dataList[1].Split('=')[1];
                tag.Attributes.Add("ID", id);
                bool displayWB = true;
                if (dataList.Any(tp => tp.ToLower().StartsWith("displaywhenblank")))
                {
                    // The first displaywhenblank segment wins; Convert.ToBoolean accepts only true
                    // or false in any case and throws on other values.
                    displayWB = Convert.ToBoolean(dataList.First(tp => tp.ToLower().StartsWith("displaywhenblank")).Split('=')[1]);
                }
                tag.Attributes.Add("DisplayWhenBlank", displayWB.ToString());
                for (int i = 0; i < dataList.Count; i++)
                {
                    if (dataList[i].ToLower() == "fieldstart") { fieldStartPositons.Add(i); }
                    if (dataList[i].ToLower() == "fieldend") { fieldEndPositons.Add(i); }
                }
                // Start and end markers must be equal in number or the whole tag is rejected.
                if (fieldStartPositons.Count != fieldEndPositons.Count)
                {
                    return null;
                }
                else
                    if (fieldStartPositons.Count == 0)
                {
                    tag.Attributes.Add("AllFields", true.ToString());
                    return TagType.ContractGroup;
                }
                else
                {
                    tag.Attributes.Add("AllFields", false.ToString());
                    for (int i = 0; i < fieldStartPositons.Count; i++)
                    {
                        string fieldID = null;
                        string catalogFieldID = null;
                        string columnWidth = null;
                        string formatString = null;
                        // Pairs the i-th fieldstart with the i-th fieldend and reads only the
                        // segments strictly between them; a repeated key inside a pair overwrites
                        // the earlier value. In the example this reads "fieldid=7".
                        for (int j = fieldStartPositons[i] + 1; j <= fieldEndPositons[i] - 1; j++)
                        {
                            var dataString = dataList[j];
                            if (dataString.Split('=')[0].ToLower() == "fieldid") { fieldID = dataString.Split('=')[1]; }
                            if (dataString.Split('=')[0].ToLower() == "catalogfieldid") { catalogFieldID = dataString.Split('=')[1]; }
                            if (dataString.Split('=')[0].ToLower() == "columnwidth") { columnWidth = dataString.Split('=')[1]; }
                            if (dataString.Split('=')[0].ToLower() == "formatstring") { formatString = dataString.Split('=')[1]; }
                        }
                        var t = new Tag();
                        t.Type = TagType.Field;
                        t.Attributes.Add("GroupID", id);
                        // FieldID is added even when null, while the optional keys are added only
                        // when present.
                        t.Attributes.Add("FieldID", fieldID);
                        if (catalogFieldID != null) { t.Attributes.Add("CatalogFieldID", catalogFieldID); }
                        if (columnWidth != null) { t.Attributes.Add("ColumnWidth", columnWidth); }
                        if (formatString != null) { t.Attributes.Add("FormatString", formatString); }
                        tag.Tags.Add(t);
                    }

                }
                return TagType.ContractGroup;
            }
            else
            if (dataList[0].ToLower() == "field")
            {
                string groupID = string.Empty;
                string fieldID = string.Empty;
                string catFieldID = string.Empty;
                // Matches by prefix and takes the first hit; a missing group or field id stays as
                // an empty string.
                if (dataList.Any(tp => tp.ToLower().StartsWith("groupid")))
                {
                    groupID = dataList.First(tp => tp.ToLower().StartsWith("groupid")).Split('=')[1];
                }
                if (dataList.Any(tp => tp.ToLower().StartsWith("fieldid")))
                {
                    fieldID = dataList.First(tp => tp.ToLower().StartsWith("fieldid")).Split('=')[1];
                }
                if (dataList.Any(tp => tp.ToLower().StartsWith("catalogfieldid")))
                {
                    catFieldID = dataList.First(tp => tp.ToLower().StartsWith("catalogfieldid")).Split('=')[1];
                }
                tag.Attributes.Add("GroupID", groupID);
                tag.Attributes.Add("FieldID", fieldID);
                // A missing or empty catalog field id is stored as "0".
                tag.Attributes.Add("CatalogFieldID", !String.IsNullOrEmpty(catFieldID) ? catFieldID : "0");
                return TagType.ContractField;
            }
            return null;
        }

        public static Tag CreateTag(OpenXmlElement ParentElement, string textFromHyperlink)
        {
            var tag = new Tag();
            if (textFromHyperlink.Contains(":"))
                textFromHyperlink = textFromHyperlink.Remove(0, textFromHyperlink.LastIndexOf(":") + 1);
            switch (textFromHyperlink.ToLower())
            {
                case "contractid": tag.Type = TagType.ContractID; break;
                case "title": tag.Type = TagType.ContractTitle; break;
                case "description": tag.Type = TagType.ContractDescription; break;
                case "type": tag.Type = TagType.ContractType; break;
                case "status": tag.Type = TagType.ContractStatus; break;
                case "parent": tag.Type = TagType.ContractParent; break;
                case "events": tag.Type = TagType.ContractEvents; break;
                case "users": tag.Type = TagType.ContractUsers; break;
                // Passes the text in its original case; analyzeComplexTag lowers each segment
                // itself before comparing.
                default: tag.Type = analyzeComplexTag(ref tag, textFromHyperlink);
                    break;
            }
            if (tag.Type == null) return null;
            // The parent element is set only on success, and the caller uses it as the place for
            // replacement text.
            tag.ParentElement = ParentElement;
            return tag;
        }

        /// <summary>
        /// Starts at the given element itself and climbs through its parents, stopping at the first
        /// cell, row or table, so it is true for anything nested inside a table and false for null
        /// input.
        /// </summary>
        public static bool CheckExistanceInTable(OpenXmlElement ParentElement)
        {
            var doesExist = false;

            if (ParentElement != null)
            {
                do
                {
                    string localName = ParentElement.LocalName;

                    if (localName == "tc" || localName == "tr" || localName == "tbl")
                    {
                        doesExist = true;

                        ParentElement = null;
                    }
                    else ParentElement = ParentElement.Parent;
                }
                while (ParentElement != null);
            }

            return doesExist;
        }

        /// <summary>
        /// Climbs from the element itself through its parents to the nearest table; it returns null
        /// when there is none or the input is null.
        /// </summary>
        public static Table GetTableElement(OpenXmlElement ParentElement)
        {
            Table tableEl = null;

            if (ParentElement != null)
            {
                do
                {
                    string localName = ParentElement.LocalName;

                    if (localName == "tbl")
                    {
                        tableEl = (Table)ParentElement;

                        ParentElement = null;
                    }
                    else ParentElement = ParentElement.Parent;
                }
                while (ParentElement != null);
            }

            return tableEl;
        }

    }
}
