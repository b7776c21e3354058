/*
 * xUnit tests for the MIME wrappers. Most tests compose a message with Common.MessageComposer,
 * serialise it with Message.GetData, parse the bytes back with the Message constructor, and read
 * the result through Common.MessagePartEnumerator. A change to composing or parsing then shows up
 * as a mismatch between what was set and what is read back. The last tests exercise ContactList,
 * ContentField, message user data and ImapSequenceSet on their own, and no test uses a server.
 */
using System;
using System.IO;
using System.Text;
using Beldevia.Imap;
using Beldevia.Mime;
using Xunit;

namespace Tests
{
    public class MimeTests
    {
        /// <summary>
        /// AddContact with a null second argument parses the whole text as an address list. The
        /// contact-list test shows that two comma-separated addresses yield two contacts.
        /// </summary>
        internal static ContactList Contacts(string inText)
        {
            ContactList list = new ContactList();
            list.AddContact(inText, null, 0);
            return list;
        }

        internal static Message Compose(string inSubject, string inText)
        {
            Common.MessageComposer composer = new Common.MessageComposer();
            composer.UnicodeText = inText;
            // Only the first and third contact lists are given; the null arguments leave the
            // others unset, which is why CC reads back empty.
            return composer.ComposeMessage(Contacts("Ann <ann@example.org>"), null, Contacts("bob@example.org"), null, null, inSubject);
        }

        /// <summary>
        /// GetData fills data with the serialised message and discards the header length and offset
        /// it also returns. HeaderLengthJoinsAHeaderBlockToItsText checks those two values.
        /// </summary>
        internal static byte[] Bytes(Message inMessage)
        {
            byte[] data = null;
            uint headerLength = 0, headerOffset = 0;
            inMessage.GetData(ref data, ref headerLength, ref headerOffset, 0);
            return data;
        }

        [Fact]
        public void ComposedMessageSerializesAndParsesBack()
        {
            // The non-ASCII subject has to survive header encoding on output and decoding on
            // parse.
            Message parsed = new Message(Bytes(Compose("Grüße", "Hello, Bob.\r\nSee you.")));

            Common.MessagePartEnumerator enumerator = new Common.MessagePartEnumerator(parsed);
            enumerator.Enumerate();
            Assert.Equal("Grüße", enumerator.Subject);
            // A named contact is formatted as name, " - ", address and a trailing "; ". A bare
            // address is formatted as the address plus "; ".
            Assert.Equal("Ann - ann@example.org; ", enumerator.From);
            Assert.Equal("bob@example.org; ", enumerator.To);
            Assert.Equal("", enumerator.CC);
            // Line ends are normalised and trailing whitespace is dropped before comparing, so
            // only the text itself is checked.
            Assert.Equal("Hello, Bob.\nSee you.", enumerator.Text.Replace("\r\n", "\n").TrimEnd());
            Assert.Equal("1.0", parsed.GetField(null, (uint)EnumMessageFieldType.MimeVersion));
            // A field absent from the message reads as null, not as an empty string.
            Assert.Null(parsed.GetField("X-Absent", 0));
        }

        [Fact]
        public void PlainTextKeepsItsCharset()
        {
            Common.MessageComposer composer = new Common.MessageComposer();
            // The bytes are given as ISO-8859-1, and the assertions expect the last byte to decode
            // to é. The serialised header is expected to name that charset.
            composer.SetText(new byte[] { 0x63, 0x61, 0x66, 0xE9 }, (uint)EnumMessageCharset.ISO8859_1);
            Message message = composer.ComposeMessage(Contacts("ann@example.org"), null, null, null, null, "charset");
            Common.MessagePartEnumerator enumerator = new Common.MessagePartEnumerator(new Message(Bytes(message)));
            enumerator.Enumerate();
            Assert.Equal("caf\u00e9", enumerator.Text.TrimEnd());
            Assert.Contains("charset=iso-8859-1", Encoding.ASCII.GetString(Bytes(message)));
        }

        [Fact]
        public void PartsOfEveryKindParseBackIntoTheSameTree()
        {
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, new byte[] { 1, 2, 3, 4 });
            Common.MessageComposer composer = new Common.MessageComposer();
            composer.UnicodeText = "plain text";
            composer.Html = "<p>html café <img src=\"cid:logo@x\"></p>";
            // The inline part's content ID "logo@x" matches the cid: reference in the HTML.
            composer.AddInlineFromData(new byte[] { 9, 8, 7 }, "logo.png", "logo@x");
            composer.AddAttachmentFromData(Encoding.ASCII.GetBytes("report"), "report.txt");
            composer.AddAttachmentFromFile("data.bin", file);
            Message parsed = new Message(Bytes(composer.ComposeMessage(Contacts("ann@example.org"), null, Contacts("bob@example.org"), null, null, "Parts")));

            Common.MessagePartEnumerator enumerator = new Common.MessagePartEnumerator(parsed);
            enumerator.Enumerate();
            Assert.Equal("plain text", enumerator.Text);
            Assert.Equal("<p>html café <img src=\"cid:logo@x\"></p>", enumerator.Html);
            // Inline parts count as attachments. The inline image comes first, then the two
            // attachments in the order they were added.
            Assert.Equal(3, enumerator.AttachmentsCount);
            string[] names = { "logo.png", "report.txt", "data.bin" };
            byte[][] contents = { new byte[] { 9, 8, 7 }, Encoding.ASCII.GetBytes("report"), new byte[] { 1, 2, 3, 4 } };
            for (int i = 0; i < 3; i++)
            {
                byte[] data = null;
                string name = null, contentID = null;
                enumerator.GetAttachmentAtIndex(i, ref data, ref name, ref contentID);
                Assert.Equal(names[i], name);
                Assert.Equal(contents[i], data);
                // Only the inline part carries a content ID; ordinary attachments report null.
                Assert.Equal(i == 0 ? "logo@x" : null, contentID);
            }

            PartData root = null;
            parsed.GetRootPart(0).GetData(ref root, 0);
            Assert.Equal("multipart/mixed", root.ContentType.GetValue());
            // The root's first child is itself a composite part. Its Content-Type carries a type
            // parameter of multipart/alternative rather than being that type.
            MessagePart related = ((CompositePartData)root).SubParts[0];
            PartData relatedData = null;
            related.GetData(ref relatedData);
            Assert.Equal("multipart/alternative", relatedData.ContentType.FindParameterValue("type", 0));
        }

        [Fact]
        public void UnnamedDataPartsGetNumberedNames()
        {
            // A hand-written message with one text part and two data parts, neither of which has a
            // file name; the first data part is base64.
            string raw = "From: ann@example.org\r\nSubject: raw\r\nMIME-Version: 1.0\r\n" +
                "Content-Type: multipart/mixed; boundary=\"b\"\r\n\r\n" +
                "--b\r\nContent-Type: text/plain\r\n\r\nbody\r\n" +
                "--b\r\nContent-Type: application/octet-stream\r\nContent-Transfer-Encoding: base64\r\n\r\nAQID\r\n" +
                "--b\r\nContent-Type: application/pdf\r\n\r\npdf\r\n--b--\r\n";
            Common.MessagePartEnumerator enumerator = new Common.MessagePartEnumerator(new Message(Encoding.ASCII.GetBytes(raw)));
            enumerator.Enumerate();
            string[] names = new string[2];
            byte[] data = null;
            for (int i = 0; i < 2; i++)
            {
                string contentID = null;
                enumerator.GetAttachmentAtIndex(i, ref data, ref names[i], ref contentID);
            }
            // Unnamed data parts are named ATT plus a counter starting at 1, in order of
            // appearance. The text/plain part is the body and is not counted.
            Assert.Equal(new[] { "ATT1", "ATT2" }, names);
            // data is reused across the loop, so it ends holding the second part's bytes. That
            // part has no transfer encoding, so its body comes back as written.
            Assert.Equal(Encoding.ASCII.GetBytes("pdf"), data);
        }

        [Fact]
        public void HeaderLengthJoinsAHeaderBlockToItsText()
        {
            byte[] full = Bytes(Compose("Joined", "the text"));
            string whole = Encoding.UTF8.GetString(full);
            // split is the index just past the blank line that ends the header block.
            int split = whole.IndexOf("\r\n\r\n") + 4;

            Message header = new Message(Encoding.UTF8.GetBytes(whole.Substring(0, split)));
            byte[] data = null;
            // headerOffset starts at 7 so the assertion below proves that GetData overwrites it.
            uint headerLength = 0, headerOffset = 7;
            header.GetData(ref data, ref headerLength, ref headerOffset, 0);
            // For a message made only of a header block, the reported header length is its whole
            // size.
            Assert.Equal((uint)split, headerLength);
            Assert.Equal(0u, headerOffset);

            byte[] joined = new byte[headerLength + full.Length - split];
            Array.Copy(data, joined, headerLength);
            Array.Copy(full, split, joined, headerLength, full.Length - split);
            // The header bytes from GetData followed by the original body form a message that
            // parses to the same subject and text.
            Common.MessagePartEnumerator enumerator = new Common.MessagePartEnumerator(new Message(joined, 0));
            enumerator.Enumerate();
            Assert.Equal("Joined", enumerator.Subject);
            Assert.Equal("the text", enumerator.Text.TrimEnd());
        }

        [Fact]
        public void ContactListsReadTypedAddressesAndRefuseBadIndexes()
        {
            ContactList list = Contacts("Ann Lee <ann@example.org>, bob@example.org");
            list.AddContact("Carl", "carl@example.org");
            Assert.Equal(3u, list.GetCount());
            Assert.Equal("Ann Lee", list.GetName(0));
            Assert.Equal("ann@example.org", list.GetAddress(0, 0));
            // The second contact has no display name, so its name reads as an empty string, not
            // null.
            Assert.Equal("", list.GetName(1, 0));
            Assert.Equal("carl@example.org", list.GetAddress(2));
            Beldevia.Exception error = Assert.Throws<Beldevia.Exception>(() => list.GetName(3));
            // An index past the end throws Beldevia.Exception, and the test pins its error code to
            // OUT_OF_MEMORY.
            Assert.Equal((int)Beldevia.ERRORCODE.OUT_OF_MEMORY, error.ErrorCode);
            Assert.Throws<Beldevia.Exception>(() => list.GetAddress(3));
            // A malformed address is refused with AddrInvalid instead of being added as a contact.
            error = Assert.Throws<Beldevia.Exception>(() => list.AddContact("not an address <", null, 0));
            Assert.Equal((int)Beldevia.ResultCodes.AddrInvalid, error.ErrorCode);

            Message message = Compose("Contacts", "text");
            message.SetContactList(list, (uint)EnumMessageFieldType.CC);
            message.SetContactList(Contacts("Sam <sam@example.org>"), (uint)EnumMessageFieldType.Sender);
            Message parsed = new Message(Bytes(message));
            Assert.Equal("Ann Lee", parsed.CopyContactList((uint)EnumMessageFieldType.CC).GetName(0));
            Assert.Equal("sam@example.org", parsed.CopyContactList((uint)EnumMessageFieldType.Sender).GetAddress(0));
            // A contact field that was never set copies out as an empty list rather than null.
            Assert.Equal(0u, parsed.CopyContactList((uint)EnumMessageFieldType.BCC).GetCount());
        }

        [Fact]
        public void ContentFieldsKeepValueAndParameters()
        {
            ContentField field = new ContentField("attachment", 0);
            field.AddParameter("filename", "a.txt");
            // The two- and three-argument forms of AddParameter both append, so size ends up at
            // index 1.
            field.AddParameter("size", "10", 0);
            Assert.Equal("attachment", field.GetValue());
            Assert.Equal(2u, field.GetParameterCount());
            Assert.Equal("size", field.GetParameterName(1));
            Assert.Equal("10", field.GetParameterValue(1, 0));
            Assert.Equal("a.txt", field.FindParameterValue("filename", 0));
            Assert.Null(field.FindParameterValue("name", 0));
            Assert.Throws<Beldevia.Exception>(() => field.GetParameterName(2));
            // A content field created with a null value reads back as an empty string.
            Assert.Equal("", new ContentField(null, 0).GetValue());
        }

        [Fact]
        public void UserDataIsSharedByCopiesAndLeavesUnknownKeysAlone()
        {
            Message message = Compose("User data", "text");
            // The copy is made before SetUserData is called, yet it sees the data. After the
            // original is disposed, the copy still reads its own subject.
            Message copy = new Message(message);
            message.SetUserData(7, new byte[] { 1, 2 });
            byte[] data = new byte[] { 9 };
            copy.GetUserData(7, ref data);
            Assert.Equal(new byte[] { 1, 2 }, data);
            // An unknown key leaves data as it was, still the bytes stored under key 7, rather
            // than clearing it.
            copy.GetUserData(8, ref data);
            Assert.Equal(new byte[] { 1, 2 }, data);
            message.Dispose();
            Assert.Equal("User data", copy.GetField(null, (uint)EnumMessageFieldType.Subject));
        }

        [Fact]
        public void SequenceSetsAddJoinAndSubtract()
        {
            ImapSequenceSet set = new ImapSequenceSet();
            // Duplicates collapse: adding 3, 1, 3 and then the set {5, 1} gives three numbers, {1,
            // 3, 5}.
            set.AddNumber(3);
            set.AddNumber(1, 0);
            set.AddNumber(3);
            ImapSequenceSet other = new ImapSequenceSet();
            other.AddNumber(5);
            other.AddNumber(1);
            set.AddSequenceSet(ref other);
            Assert.Equal(3u, set.GetCount());
            // Subtracting a superset empties other. Subtracting the now-empty other leaves set at
            // {1, 3, 5}, so 5 is present and 2 never was.
            other.RemoveSequenceSet(ref set);
            Assert.Equal(0u, other.GetCount());
            set.RemoveSequenceSet(ref other);
            Assert.True(set.ContainsNumber(5));
            Assert.False(set.ContainsNumber(2));
        }
    }
}
