/*
 * Scans a Word document's hyperlink relationships and turns each hyperlink whose target
 * Tag.CreateTag recognises into a Tag tied to the hyperlink's parent element. It then strips that
 * hyperlink element and its relationship from the document. ReplaceHyperLinks later writes
 * replacement text into the parent elements of the tags of one type, so it only finds anything
 * after the document constructor has filled Tags.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System.Collections.Generic;
using System.Linq;

namespace OpenXMLManager
{
    public class AnalyzedWordDoc
    {
        public List<Tag> Tags { get; set; }

        /// <summary>
        /// Gives an empty tag list, so ReplaceHyperLinks returns 0 until tags are added.
        /// </summary>
        public AnalyzedWordDoc()
        {
            Tags = new List<Tag>();
        }

        public AnalyzedWordDoc(ref WordprocessingDocument doc)
        {
            Tags = new List<Tag>();
            if (doc.MainDocumentPart.HyperlinkRelationships != null)
            {
                var hyLinks = doc.MainDocumentPart.HyperlinkRelationships.ToList();
                // Walks from the last relationship down to the first over a copied list, so Tags
                // ends up in reverse relationship order.
                for (int i = (hyLinks.Count() - 1); i >= 0; i--)
                {
                    var hRel = hyLinks.ElementAt(i);
                    Hyperlink hl = doc.MainDocumentPart.RootElement.Descendants<Hyperlink>()
                                                    .SingleOrDefault(h => h.Id == hRel.Id);//Hyperlink
                    // Relationships with no matching hyperlink element in the main body are
                    // skipped.
                    if (hl == null)
                        continue;
                    OpenXmlElement parent = hl.Parent;
                    Tag t = Tag.CreateTag(parent, hRel.Uri.OriginalString);
                    if (t != null)
                    {
                        Tags.Add(t);
                        // The relationship and hyperlink are removed only for recognised tags, so
                        // unrecognised links stay in the document as they were.
                        doc.MainDocumentPart.DeleteReferenceRelationship(hRel.Id);
                        hl.Remove();
                    }
                }
            }
        }

        public int ReplaceHyperLinks(TagType tagType, string replacementValue)
        {
            if (!Tags.Any(t => t.Type == tagType))
                return 0;
            int count = 0;
            // Counts one per matching tag, so two tags sharing a parent are counted and rewritten
            // twice.
            foreach (var parent in Tags.Where(t => t.Type == tagType).Select(t => t.ParentElement))
            {
                ReplaceDocElement(parent, replacementValue);
                count++;
            }
            return count;
        }
        public void ReplaceDocElement(OpenXmlElement parent, string replacementValue)
        {
            // Drops every direct Run child of the parent and leaves a single run holding the new
            // text.
            parent.RemoveAllChildren<Run>();
            parent.AppendChild<Run>(new Run(new[] { new Text(replacementValue) }));
        }
    }
}
