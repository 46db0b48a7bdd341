/*
 * Builds a small .docx whose hyperlinks carry tag text, then checks how AnalyzedWordDoc and Tag
 * turn link text into tags and replace them. The first test writes the file, reopens it for
 * editing, analyses it, replaces one tag type and checks what remains. The others call
 * Tag.CreateTag directly on text, with a null element.
 */
using System;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using OpenXMLManager;
using Tag = OpenXMLManager.Tag;
using Xunit;

namespace Tests
{
    public class OpenXmlTests
    {
        [Fact]
        public void AnalyzedWordDocReadsTheTagsOfADocumentAndReplacesThem()
        {
            // A Guid name keeps the temporary file unique; it is deleted at the end only if every
            // assertion passes.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".docx");
            using (var created = WordprocessingDocument.Create(path, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                var main = created.AddMainDocumentPart();
                // Each paragraph holds a plain "Dear " run and a hyperlink whose text is the tag;
                // RelativeOrAbsolute lets the group text, which is no absolute URI, become a
                // relationship target.
                Paragraph Link(string target) => new Paragraph(new Run(new Text("Dear ")),
                    new Hyperlink(new Run(new Text(target))) { Id = main.AddHyperlinkRelationship(new Uri(target, UriKind.RelativeOrAbsolute), true).Id });
                main.Document = new Document(new Body(Link("tc:title"), Link("http://example.com/terms"),
                    new Table(new TableRow(new TableCell(Link("group&id=4&fieldstart&fieldid=9&columnwidth=20&fieldend"))))));
            }

            // The using block above has already disposed the created package, so the file is
            // complete on disk before it is reopened.
            WordprocessingDocument doc = WordprocessingDocument.Open(path, true);
            var analyzed = new AnalyzedWordDoc(ref doc);

            var group = analyzed.Tags.Single(t => t.Type == TagType.ContractGroup);
            Assert.Equal("4", group.Attributes["ID"]);
            // AllFields reads "False" here because this text lists its fields between fieldstart
            // and fieldend.
            Assert.Equal("False", group.Attributes["AllFields"]);
            var field = Assert.Single(group.Tags);
            Assert.Equal(TagType.Field, field.Type);
            Assert.Equal("9", field.Attributes["FieldID"]);
            Assert.Equal("20", field.Attributes["ColumnWidth"]);
            Assert.NotNull(Tag.GetTableElement(group.ParentElement));
            // Two tags result, the title and the group; the web link yields none.
            Assert.Equal(2, analyzed.Tags.Count);

            // The return value counts the links replaced: one title link, and no status link.
            Assert.Equal(1, analyzed.ReplaceHyperLinks(TagType.ContractTitle, "Lease of the warehouse"));
            Assert.Equal(0, analyzed.ReplaceHyperLinks(TagType.ContractStatus, "Active"));
            var body = doc.MainDocumentPart.Document.Body;
            // The whole first paragraph now reads as the replacement, so the "Dear " run is gone
            // too.
            Assert.Equal("Lease of the warehouse", body.Elements<Paragraph>().First().InnerText);
            Assert.False(Tag.CheckExistanceInTable(analyzed.Tags.Single(t => t.Type == TagType.ContractTitle).ParentElement));
            // A link that is no tag keeps its hyperlink and relationship.
            Assert.Equal("http://example.com/terms", body.Descendants<Hyperlink>().Single().InnerText);
            // After analysis and replacement, only the terms link remains as a hyperlink with a
            // relationship.
            Assert.Single(doc.MainDocumentPart.HyperlinkRelationships);
            // The document holds the file open, so it is closed before the delete.
            doc.Close();
            File.Delete(path);
        }

        /// <summary>
        /// A group with fieldstart but no fieldend, and a bare word, both give no tag.
        /// </summary>
        [Theory]
        [InlineData("group&id=4&fieldstart&fieldid=9")]
        [InlineData("chapter")]
        public void TextThatIsNoTagGivesNoTag(string text)
        {
            Assert.Null(Tag.CreateTag(null, text));
        }

        [Fact]
        public void AFieldTagWithoutCatalogFieldTakesZero()
        {
            var tag = Tag.CreateTag(null, "field&groupid=4&fieldid=9");
            Assert.Equal(TagType.ContractField, tag.Type);
            Assert.Equal("4", tag.Attributes["GroupID"]);
            Assert.Equal("9", tag.Attributes["FieldID"]);
            // A field tag without catalogfieldid gets "0".
            Assert.Equal("0", tag.Attributes["CatalogFieldID"]);
        }
    }
}
