/*
 * Checks two GarmeVio.Core data helpers: the XML reader fills a class's fields from the matching
 * elements, and RemoveSheets drops dictionary keys by regular expression.
 */
using System.IO;
using GarmeVio.Core;
using JsonFx.Xml;
using Xunit;

namespace Tests
{
    public class DataTest
    {
        public class Note
        {
            public string Title;
            public int Page;
        }

        [Fact]
        public void XmlDataReaderReadsADocumentIntoAType()
        {
            // The document holds a declaration and two comments, which the reader passes over to
            // fill Title and Page.
            string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<!-- a note -->\n<Note>\n  <Title>Key</Title>\n  <!-- p. -->\n  <Page>3</Page>\n</Note>";
            XmlDataReader reader = new XmlDataReader(XmlDataReader.CreateSettings(), null);
            Note note = (Note)reader.Deserialize(new StringReader(xml), typeof(Note));
            Assert.Equal("Key", note.Title);
            Assert.Equal(3, note.Page);
        }

        [Fact]
        public void RemoveSheetsRemovesTheKeysItsPatternMatches()
        {
            StringGridDictionary sheets = new StringGridDictionary();
            foreach (string name in new[] { "Item", "ItemDrop", "Chara" })
            {
                sheets.Add(name, new StringGrid(name, CsvType.Csv, "Label,Text\nA,a", 0));
            }
            // "^Item$" matches only the exact key Item, so ItemDrop survives until the unanchored
            // "Item" matches it as well; Chara stays, and the remaining keys keep their insertion
            // order.
            sheets.RemoveSheets("^Item$");
            Assert.Equal(new[] { "ItemDrop", "Chara" }, sheets.Keys);
            sheets.RemoveSheets("Item");
            Assert.Equal(new[] { "Chara" }, sheets.Keys);
        }
    }
}
