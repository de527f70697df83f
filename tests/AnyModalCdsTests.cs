/*
 * Exercises the AnyModalCds value types one at a time: object-id parsing and formatting, time
 * comparison, property serialization to XML and validation of document-model content. Each test
 * builds its inputs directly. The T and P helpers only fill public fields, so each assertion reads
 * as one comparison. The property test reaches the internal MMextension type through reflection
 * while a German culture is set, and restores the thread's culture in a finally block.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Xml;
using AnyModalCds;
using Xunit;

namespace Tests
{
    public class AnyModalCdsTests
    {
        [Fact]
        public void ObjectIdToolsSplitsAtFirstSlashAndValidatesRoot()
        {
            // Only the first slash splits the id, so "1.2/a/b" gives root "1.2" and keeps the
            // remaining slash in the extension "a/b".
            ObjectId id = ObjectIdTools.construct("1.2/a/b");
            Assert.Equal("1.2", id.root);
            Assert.Equal("a/b", id.extension);
            Assert.Null(ObjectIdTools.construct("1.2").extension);
            Assert.Null(ObjectIdTools.construct("/x").root);
            // With no extension, toString still writes the root and a trailing slash. Parsing
            // "1.2/" back gives an empty extension rather than null, so this round trip does not
            // restore the original value.
            Assert.Equal("1.2/", ObjectIdTools.toString(ObjectIdTools.construct("1.2")));
            Assert.Equal("", ObjectIdTools.construct(ObjectIdTools.toString(ObjectIdTools.construct("1.2"))).extension);
            Assert.Null(ObjectIdTools.construct((string)null));
            Assert.Null(ObjectIdTools.toString(null));
            // A non-numeric root component throws from the single-string overload, and a root
            // starting with an empty component throws from the two-argument overload.
            Assert.Throws<ArgumentException>(() => ObjectIdTools.construct("1.a/x"));
            Assert.Throws<ArgumentException>(() => ObjectIdTools.construct(".1", "x"));

            Assert.True(ObjectIdTools.isValidRoot("1.2.840"));
            Assert.False(ObjectIdTools.isValidRoot(""));
            Assert.False(ObjectIdTools.isValidRoot(null));
            // A trailing dot leaves an empty last component, so the root is invalid.
            Assert.False(ObjectIdTools.isValidRoot("1.2."));
            Assert.False(ObjectIdTools.isValidRoot("1.x"));
        }

        private static Time T(string s) { Time t = new Time(); t.time = s; return t; }

        [Fact]
        public void TimeOrdersAcrossLayouts()
        {
            Assert.True(T("200601021030+0100") < T("200601021031+0100"));
            // Missing seconds compare as zero, so the 14-digit form ending in 00 equals the
            // 12-digit form.
            Assert.True(T("20060102103000+0100") == T("200601021030+0100"));
            Assert.True(T("20060102103001+0100") > T("200601021030+0100"));
            Assert.True(T("20060102103000.123+0100") > T("20060102103000.122+0100"));
            // local clock fields first, the offset last
            Assert.True(T("200601021030-0500") < T("200601021030+0100"));
            // 10:29 at +0900 is earlier in UTC than 10:30 at -0500, yet it orders first only
            // because the clock fields are compared before the offset.
            Assert.True(T("200601021029+0900") < T("200601021030-0500"));
            Assert.True(T("200601021030+0100") != T("200601021030+0200"));
            Assert.True(T("200601021030+0100") <= T("200601021030+0100"));
            // a fraction of a second compares as a fraction
            Assert.True(T("20240101120000.9+0000") > T("20240101120000.10+0000"));
            Assert.True(T("20240101120000.5+0000") == T("20240101120000.50+0000"));
            Assert.True(T("20240101120000.05+0000") < T("20240101120000.5+0000"));
        }

        private static Property P(string name, object value) { Property p = new Property(); p.name = name; p.value = value; return p; }

        [Fact]
        public void PropertiesAreWrittenWithTheirTypeAndAnInvariantNumberAndReadBack()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // German formatting uses a comma as the decimal separator, so the later "72.5" check
            // shows the value is written with the invariant culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                XmlDocument dom = new XmlDocument();
                XmlElement group = dom.CreateElement("group");
                // setProperty is static, so the target is null. It appends one child element per
                // property to group, in array order, which the index checks below rely on.
                typeof(ObjectIdTools).Assembly.GetType("AnyModalCds.MMextension").GetMethod("setProperty")
                    .Invoke(null, new object[] { dom, group, new Property[] { P("weight", 72.5), P("count", 5000000000L) } });
                Assert.Equal("72.5", group.ChildNodes[0].Attributes["value"].Value);
                Assert.Equal(72.5, PropertyTools.fromXml((XmlElement)group.ChildNodes[0]).value);
                Assert.Equal("5000000000", group.ChildNodes[1].Attributes["value"].Value);
                // 5000000000 is outside the Int32 range, yet a long is still typed "Integer".
                Assert.Equal("Integer", group.ChildNodes[1].Attributes["type"].Value);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void DocumentModelContentAcceptsXmlAndRefusesGarbage()
        {
            DocumentModel dm = new DocumentModel();
            dm.content = "<documentModel><section name='A'/></documentModel>";
            Assert.StartsWith("<documentModel>", dm.content);
            // Content that is not XML throws, and the next assertion shows the previous content is
            // kept.
            Assert.Throws<ArgumentException>(() => dm.content = "not a model <");
            Assert.StartsWith("<documentModel>", dm.content);
            // Whitespace-only content is stored unchanged rather than rejected.
            dm.content = "  ";
            Assert.Equal("  ", dm.content);
        }
    }
}
