/*
 * Integration tests that drive an ImapSession against a local IMAP server and check what the
 * session reports back. The Server helper connects and logs in when it is built. It subscribes to
 * every session event and Process callback and records the results in its public lists and fields.
 * Each test clears the lists it checks, makes one or more session calls, then reads the recorded
 * responses in arrival order. Every test works in freshly created mailboxes, so UIDs and message
 * numbers start at 1.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Beldevia;
using Beldevia.Imap;
using Beldevia.Mime;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The local Dovecot that tests/imap-server.sh starts, and a recorder of a session's events.
    /// </summary>
    class Server
    {
        /// <summary>
        /// Connection target and credentials for the server; PlainPort and SslPort are the two
        /// listening ports the tests use.
        /// </summary>
        public const string Host = "127.0.0.1";
        public const short PlainPort = 10143, SslPort = 10993;
        public const string User = "tester", Password = "secret";

        /// <summary>
        /// Recorders filled by the event handlers below. Tests clear them between steps so that
        /// assertions see only the responses to the calls that follow.
        /// </summary>
        public readonly ImapSession Session;
        public readonly List<string> Log = new List<string>();
        public readonly List<ListResponse> Lists = new List<ListResponse>();
        public readonly List<FetchResponse> Fetches = new List<FetchResponse>();
        public readonly List<StatusResponse> Statuses = new List<StatusResponse>();
        public readonly List<ImapCommandData> Commands = new List<ImapCommandData>();
        public FlagsResponse Flags;
        /// <summary>
        /// Hold the TransferedSize of the latest send or receive event. Each event overwrites the
        /// value rather than adding to it.
        /// </summary>
        public uint Received, Sent;

        /// <summary>
        /// A port of 0 skips Connect and Authenticate and leaves a bare session, which lets a test
        /// call Connect itself and catch its failure.
        /// </summary>
        public Server(uint inOptions = 0, short inPort = PlainPort, uint inAuthMode = 0)
        {
            Session = new ImapSession(60, inOptions);
            // Operation events are logged as "op " plus their code, so tests can compare the exact
            // sequence of operations a call raised.
            Session.OnOperation += (s, e) => Log.Add("op " + e.OperationCode);
            Session.OnServerError += (s, e) => Log.Add("error " + e.ReplyCode + " " + e.ServerReply);
            // These handlers also assert that each transfer reports a nonzero total size.
            Session.OnDataSent += (s, e) => { Assert.True(e.TotalSize > 0); Sent = e.TransferedSize; };
            Session.OnDataReceived += (s, e) => { Assert.True(e.TotalSize > 0); Received = e.TransferedSize; };
            Session.ProcessList += (ref ListResponse r) => Lists.Add(r);
            Session.ProcessExists += (string m, ref NumberResponse r) => Log.Add("exists " + m + " " + r.Number);
            Session.ProcessRecent += (string m, ref NumberResponse r) => Log.Add("recent " + m + " " + r.Number);
            Session.ProcessExpunge += (string m, ref NumberResponse r) => Log.Add("expunge " + m + " " + r.Number);
            Session.ProcessFetch += (string m, ref FetchResponse r) => Fetches.Add(r);
            Session.ProcessFlags += (string m, ref FlagsResponse r) => Flags = r;
            // Commands and Statuses are appended together, so the same index in both lists refers
            // to the same status response and the command it belonged to.
            Session.ProcessStatus += (ref ImapCommandData c, ref StatusResponse r) => { Commands.Add(c); Statuses.Add(r); };
            if (inPort != 0)
            {
                Session.Connect(Host, inPort);
                Session.Authenticate(User, Password, inAuthMode);
            }
        }

        public string NewMailbox()
        {
            // "T" plus the first ten hex digits of a hyphen-free GUID gives an 11-character name,
            // so tests on a shared server do not collide.
            string name = "T" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Session.CreateMailbox(name);
            return name;
        }

        public void Append(string inMailbox, string inSubject)
        {
            // The body is "text of " followed by the subject, which
            // FetchesWhatMainFormAsksForThenTheText reads back.
            Message message = MimeTests.Compose(inSubject, "text of " + inSubject);
            // The null arguments pass no flags and no internal date;
            // AppendTellsTheNewUidAndTheSelectedMailboxNews passes both.
            Session.AppendMessage(inMailbox, null, null, ref message);
        }

        public StatusResponse Status(EnumImapStatusResponseCodes inCode)
        {
            // FindLast returns the most recent status with the given response code, or the default
            // value when none arrived.
            return Statuses.FindLast(r => r.StatusResponseText.Code == (uint)inCode);
        }

        public static ImapSequenceSet Set(params uint[] inNumbers)
        {
            ImapSequenceSet set = new ImapSequenceSet();
            foreach (uint number in inNumbers)
                set.AddNumber(number);
            return set;
        }

        public void Fetch(ImapSequenceSet inSet, params uint[] inAttributes)
        {
            // Turns each raw attribute number into a FetchMessageAttribute, so callers can list
            // attributes as plain uints.
            FetchMessageAttribute[] attributes = Array.ConvertAll(inAttributes, a => new FetchMessageAttribute(a));
            FetchMessageData data = new FetchMessageData(attributes);
            Session.Fetch(ref inSet, ref data);
        }
    }

    public class SessionTests
    {
        /// <summary>
        /// The same test runs with each authentication mode on the plain port, and with options 1
        /// on the SSL port.
        /// </summary>
        [Theory]
        [InlineData(0u, Server.PlainPort, EnumImapAuthModes.Automatic)]
        [InlineData(0u, Server.PlainPort, EnumImapAuthModes.Login)]
        [InlineData(0u, Server.PlainPort, EnumImapAuthModes.Plain)]
        [InlineData(0u, Server.PlainPort, EnumImapAuthModes.CramMD5)]
        [InlineData(0u, Server.PlainPort, EnumImapAuthModes.LoginCommand)]
        [InlineData(1u, Server.SslPort, EnumImapAuthModes.Automatic)]
        public void ConnectsAndLogsIn(uint inOptions, short inPort, EnumImapAuthModes inMode)
        {
            Server server = new Server(inOptions, inPort, (uint)inMode);
            server.Session.Noop();
            server.Session.Disconnect();
            // Eight operation events arrive in a fixed order for connect, login, noop and
            // disconnect, with nothing else logged in between.
            Assert.Equal(new[] { "op 0", "op 1", "op 2", "op 3", "op 38", "op 39", "op 40", "op 41" }, server.Log);
            // Once the session has disconnected, any further command throws.
            Assert.Throws<Beldevia.Exception>(() => server.Session.Noop());
        }

        [Fact]
        public void ConnectionFailuresCarryTheirCodes()
        {
            Server server = new Server(0, 0);
            // Nothing is expected to be listening on this port, so Connect fails with
            // ConnectFailed in the error code.
            Beldevia.Exception error = Assert.Throws<Beldevia.Exception>(() => server.Session.Connect(Server.Host, 10144));
            Assert.Equal((int)ResultCodes.ConnectFailed, error.ErrorCode);

            server.Session.Connect(Server.Host, Server.PlainPort);
            // A wrong password makes the server refuse the login. The refusal is logged as reply
            // code 1 before the exception is thrown.
            Assert.Throws<CommandFailedException>(() => server.Session.Authenticate(Server.User, "wrong", (uint)EnumImapAuthModes.Plain));
            Assert.StartsWith("error 1 ", server.Log[server.Log.Count - 1]);
            // The failed login leaves the session connected but not authenticated, so
            // ListMailboxes throws CallNotInContextException before sending anything.
            Assert.IsType<CallNotInContextException>(Record.Exception(() => server.Session.ListMailboxes("", "*")));

            Server ssl = new Server(1, 0);
            // A session built with options 1 fails its handshake against the plain port and
            // reports SslHandshakeFailed.
            error = Assert.Throws<Beldevia.Exception>(() => ssl.Session.Connect(Server.Host, Server.PlainPort));
            Assert.Equal((int)ResultCodes.SslHandshakeFailed, error.ErrorCode);
        }

        [Fact]
        public void ListsMailboxesByPatternAndByName()
        {
            Server server = new Server();
            string parent = server.NewMailbox();
            // Creating the nested name also creates the "child" level in between, and the
            // non-ASCII leaf must come back from LIST exactly as it was written.
            server.Session.CreateMailbox(parent + "/child/läf");
            server.Session.ListMailboxes("", "*", 0);
            ListResponse inbox = server.Lists.Find(r => r.MailboxName == "INBOX");
            Assert.Equal('/', inbox.Delimiter);
            Assert.Contains(server.Lists, r => r.MailboxName == parent + "/child/läf");
            ListResponse top = server.Lists.Find(r => r.MailboxName == parent);
            // Only the children bits are compared, because the parent may carry other attributes
            // as well.
            Assert.Equal((uint)EnumImapMailboxAttributes.HasChildren, top.Attributes & (uint)EnumImapMailboxAttributes.ChildrenAttibutesMask);

            server.Lists.Clear();
            // "%" matches a single hierarchy level, so listing under "parent/" returns the
            // intermediate "child" but not the leaf.
            server.Session.ListMailboxes(parent + "/", "%");
            Assert.Equal(new[] { parent + "/child" }, server.Lists.ConvertAll(r => r.MailboxName));

            server.Lists.Clear();
            server.Session.ListMailboxes("", parent + "/child/läf");
            // A name that does not exist adds no list response, so Single sees only the leaf.
            server.Session.ListMailboxes("", parent + "/absent");
            ListResponse leaf = Assert.Single(server.Lists);
            // The leaf's attributes are compared whole, so it must carry HasNoChildren and nothing
            // else.
            Assert.Equal((uint)EnumImapMailboxAttributes.HasNoChildren, leaf.Attributes);
        }

        [Fact]
        public void SelectReportsFlagsCountsAndResponseCodes()
        {
            Server server = new Server();
            string mailbox = server.NewMailbox();
            server.Append(mailbox, "one");
            server.Append(mailbox, "two");
            server.Log.Clear();
            server.Session.SelectMailbox(mailbox, 0);

            Assert.Contains("exists " + mailbox + " 2", server.Log);
            Assert.Contains("recent " + mailbox + " 2", server.Log);
            // Select raises exactly one pair of operation events, even though it delivers many
            // untagged responses.
            Assert.Equal(new[] { "op 20", "op 21" }, server.Log.FindAll(l => l.StartsWith("op")));
            uint all = (uint)(EnumImapStatusResponseFlags.Answered | EnumImapStatusResponseFlags.Flagged |
                EnumImapStatusResponseFlags.Deleted | EnumImapStatusResponseFlags.Seen | EnumImapStatusResponseFlags.Draft);
            Assert.Equal(all, server.Flags.StandardFlags & all);
            Assert.Equal(all, server.Status(EnumImapStatusResponseCodes.PermanentFlagsCode).StatusResponseText.PermanentFlags.StandardFlags & all);
            Assert.NotEqual(0u, server.Status(EnumImapStatusResponseCodes.UIDValidityCode).StatusResponseText.Number);
            // Two appends to a fresh mailbox take UIDs 1 and 2, so UIDNEXT is 3.
            Assert.Equal(3u, server.Status(EnumImapStatusResponseCodes.UIDNextCode).StatusResponseText.Number);
            // Neither appended message was stored with flags, so the first unseen message is
            // number 1.
            Assert.Equal(1u, server.Status(EnumImapStatusResponseCodes.UnseenCode).StatusResponseText.Number);
            Assert.NotNull(server.Status(EnumImapStatusResponseCodes.ReadWriteCode));
        }

        [Fact]
        public void AppendTellsTheNewUidAndTheSelectedMailboxNews()
        {
            Server server = new Server();
            string mailbox = server.NewMailbox();
            server.Session.SelectMailbox(mailbox, 0);
            // UIDVALIDITY is captured before the lists are cleared, so it can be compared later
            // with the value in APPENDUID.
            uint validity = server.Status(EnumImapStatusResponseCodes.UIDValidityCode).StatusResponseText.Number;
            server.Log.Clear();
            server.Statuses.Clear();
            server.Commands.Clear();
            Message message = MimeTests.Compose("appended", "body");
            StringList keywords = null;
            server.Session.AppendMessage(mailbox, new Flags((uint)EnumImapStatusResponseFlags.Flagged, keywords), "17-Jul-1996 02:44:25 -0700", ref message);

            // Because the target mailbox is selected, the append's EXISTS and RECENT updates
            // arrive between its two operation events.
            Assert.Equal(new[] { "op 26", "exists " + mailbox + " 1", "recent " + mailbox + " 1", "op 27" }, server.Log);
            Assert.True(server.Sent > 0);
            UidPlus uidPlus = server.Status(EnumImapStatusResponseCodes.AppendUIDCode).StatusResponseText.TextUidPlus;
            Assert.Equal(validity, uidPlus.UidValidity);
            Assert.True(uidPlus.DestSequenceSet.ContainsNumber(1));
            // APPENDUID names only the destination UIDs, so the source set stays null.
            Assert.Null(uidPlus.SourceSequenceSet);
            Assert.Equal(mailbox, server.Commands[0].DestMailboxName);
            // The command data recorded for the status holds the same Message object that was
            // passed to AppendMessage.
            Assert.Same(message, server.Commands[0].AppendedMessages[0]);

            server.Fetch(Server.Set(1), (uint)EnumImapFetchAttribute.Flags, (uint)EnumImapFetchAttribute.InternalDate);
            Assert.Equal((uint)EnumImapStatusResponseFlags.Flagged, server.Fetches[0].MessageFlags.StandardFlags & (uint)EnumImapStatusResponseFlags.Flagged);
            string date = server.Fetches[0].InternalDate;
            // The server writes the zone as "-0700". Inserting a colon two characters from the end
            // gives "-07:00", which the "zzz" format accepts. DateTimeOffset equality compares
            // instants, so the same moment written with another offset would also pass.
            Assert.Equal(new DateTimeOffset(1996, 7, 17, 2, 44, 25, TimeSpan.FromHours(-7)),
                DateTimeOffset.ParseExact(date.Insert(date.Length - 2, ":"), "dd-MMM-yyyy HH:mm:ss zzz", System.Globalization.CultureInfo.InvariantCulture));
        }

        [Fact]
        public void FetchesWhatMainFormAsksForThenTheText()
        {
            Server server = new Server();
            string mailbox = server.NewMailbox();
            server.Append(mailbox, "first");
            server.Append(mailbox, "second");
            server.Session.SelectMailbox(mailbox, 0);
            server.Log.Clear();

            // Message 9 does not exist, so the server returns responses only for messages 1 and 2.
            server.Fetch(Server.Set(1, 2, 9), 1, 4, 9);
            Assert.Equal(new[] { "op 30", "op 31" }, server.Log);
            Assert.Equal(2, server.Fetches.Count);
            for (uint i = 0; i < 2; i++)
            {
                FetchResponse response = server.Fetches[(int)i];
                // In a fresh mailbox, sequence number and UID are both i+1.
                Assert.Equal(i + 1, response.MessageNumber);
                Assert.Equal(i + 1, response.Uid);
                Assert.Equal((uint)EnumImapStatusResponseFlags.Recent, response.MessageFlags.StandardFlags & (uint)EnumImapStatusResponseFlags.Recent);
                Assert.Contains("Subject: " + (i == 0 ? "first" : "second"), Encoding.ASCII.GetString(response.Rfc822Header));
                // The body text was not requested, so it stays null while the header is filled.
                Assert.Null(response.Rfc822Text);
            }
            Assert.True(server.Received > 0);

            server.Fetches.Clear();
            server.Fetch(Server.Set(2), 6);
            // TrimEnd drops the line ending that follows the stored body text.
            Assert.Equal("text of second", Encoding.ASCII.GetString(server.Fetches[0].Rfc822Text).TrimEnd());
            Assert.Null(server.Fetches[0].Rfc822Header);
        }

        [Fact]
        public void FetchesEnvelopeDateSizeStructureAndSections()
        {
            Server server = new Server();
            string mailbox = server.NewMailbox();
            // The composed message is multipart: the text part holds "0123456789" and the second
            // part is a three-byte attachment named a.bin.
            Common.MessageComposer composer = new Common.MessageComposer();
            composer.UnicodeText = "0123456789";
            composer.AddAttachmentFromData(new byte[] { 1, 2, 3 }, "a.bin");
            Message message = composer.ComposeMessage(MimeTests.Contacts("Ann <ann@example.org>"), null, MimeTests.Contacts("bob@example.org"), null, null, "structure ü");
            server.Session.AppendMessage(mailbox, null, null, ref message);
            server.Session.SelectMailbox(mailbox, 0);

            FetchMessageAttribute section = new FetchMessageAttribute();
            // Requests part 1 from octet 2 for 5 octets without setting \Seen. For the text
            // "0123456789" this yields "23456", as checked below.
            section.SetFetchBodyPeek("1", "2.5");
            FetchMessageData data = new FetchMessageData(new[] { new FetchMessageAttribute(0), new FetchMessageAttribute(2), new FetchMessageAttribute(5), new FetchMessageAttribute(8), section });
            ImapSequenceSet set = Server.Set(1);
            server.Session.Fetch(ref set, ref data);
            FetchResponse response = server.Fetches[0];

            Assert.Equal("structure ü", response.Envelope.Subject);
            Assert.Equal("Ann", response.Envelope.From.GetName(0));
            Assert.Equal("bob@example.org", response.Envelope.To.GetAddress(0));
            Assert.Equal(0u, response.Envelope.CC.GetCount());
            Assert.NotNull(response.Envelope.MessageID);
            Assert.NotNull(response.InternalDate);
            // The server's size must equal the serialized message's byte count, which shows it
            // stored exactly the appended bytes.
            Assert.Equal((uint)MimeTests.Bytes(message).Length, response.Rfc822Size);
            BodyStructure body = response.FetchBodyStructure;
            Assert.Equal((uint)EnumBodyType.Multipart, body.BodyType);
            Assert.Equal("multipart/mixed", body.ContentType.GetValue());
            Assert.Equal((uint)EnumBodyType.Text, body.multipart.SubParts[0].BodyType);
            Assert.Equal("a.bin", body.multipart.SubParts[1].ContentDisposition.FindParameterValue("filename", 0));
            Assert.Equal("23456", Encoding.ASCII.GetString(response.sections[0].Data));
            Assert.Equal(2u, response.sections[0].DataOrigin);
            Assert.Equal("1", response.sections[0].Section);

            server.Fetches.Clear();
            // The same FetchMessageData is reused with a raw attribute string in place of the
            // attribute objects, and the same set is fetched again.
            data.SetFetchString("(UID RFC822.SIZE BODY.PEEK[1])");
            server.Session.Fetch(ref set, ref data);
            Assert.Equal(1u, server.Fetches[0].Uid);
            Assert.Equal(response.Rfc822Size, server.Fetches[0].Rfc822Size);
            Assert.Equal("0123456789", Encoding.ASCII.GetString(server.Fetches[0].sections[0].Data).TrimEnd());

            server.Fetches.Clear();
            // The FAST macro carries no envelope, so Subject is null, but it does include the
            // internal date.
            data.SetFetchMacro((uint)EnumImapDataFetchOptions.Fast);
            server.Session.Fetch(ref set, ref data);
            Assert.Null(server.Fetches[0].Envelope.Subject);
            Assert.NotNull(server.Fetches[0].InternalDate);

            data.SetFetchString("NONSENSE");
            Beldevia.Exception error = Assert.Throws<Beldevia.Exception>(() => server.Session.Fetch(ref set, ref data));
            Assert.Equal((int)ResultCodes.IncorrectParameter, error.ErrorCode);
        }

        [Fact]
        public void StoresFlagsByUidAndExpungesByUid()
        {
            Server server = new Server();
            string mailbox = server.NewMailbox();
            server.Append(mailbox, "a");
            server.Append(mailbox, "b");
            server.Append(mailbox, "c");
            server.Session.SelectMailbox(mailbox, 0);
            ImapSequenceSet uids = Server.Set(1, 3);
            uint deleted = (uint)EnumImapStatusResponseFlags.Deleted;

            // In a fresh mailbox UIDs equal sequence numbers, so storing to UIDs 1 and 3 reports
            // message numbers 1 and 3.
            server.Session.Store(ref uids, new StoreMessageData(new Flags(deleted), (uint)EnumImapStoreOptions.AddFlags), (uint)EnumImapUIDOptions.ImapUIDOption);
            Assert.Equal(new uint[] { 1, 3 }, server.Fetches.ConvertAll(f => f.MessageNumber));
            Assert.All(server.Fetches, f => Assert.Equal(deleted, f.MessageFlags.StandardFlags & deleted));
            Assert.Equal(3u, server.Fetches[1].Uid);

            server.Fetches.Clear();
            ImapSequenceSet third = Server.Set(3);
            // Clearing \Deleted on message 3 leaves messages 1 and 2 as the only ones marked for
            // deletion.
            server.Session.Store(ref third, new StoreMessageData(new Flags(deleted), (uint)EnumImapStoreOptions.RemoveFlags), 1);
            Assert.Equal(0u, Assert.Single(server.Fetches).MessageFlags.StandardFlags & deleted);

            server.Fetches.Clear();
            ImapSequenceSet second = Server.Set(2);
            // A raw store string adds the keyword $Work and \Deleted to message 2. Only $Work
            // lands in CustomFlags, because \Deleted is a standard flag.
            server.Session.Store(ref second, new StoreMessageData("+FLAGS ($Work \\Deleted)"), 0);
            StringList custom = Assert.Single(server.Fetches).MessageFlags.CustomFlags;
            Assert.Equal(1u, custom.GetCount());
            Assert.Equal("$Work", custom[0]);
            Assert.Equal("$Work", new StringList(custom).GetString(0, 0));

            server.Log.Clear();
            ImapSequenceSet first = Server.Set(1, 2);
            server.Session.Expunge(ref first);
            // The server reports the removals highest number first, so message 2 goes before
            // message 1 and the remaining numbers do not shift during the sequence.
            Assert.Equal(new[] { "op 36", "expunge " + mailbox + " 2", "expunge " + mailbox + " 1" }, server.Log.GetRange(0, 3));
            Assert.Equal(new[] { "exists " + mailbox + " 1", "op 37" }, server.Log.GetRange(server.Log.Count - 2, 2));

            server.Fetches.Clear();
            server.Fetch(Server.Set(1), 9);
            // The only message left is now number 1, and it carries UID 3, the one whose \Deleted
            // flag was cleared.
            Assert.Equal(3u, server.Fetches[0].Uid);
        }

        [Fact]
        public void CreatesRenamesAndDeletesMailboxes()
        {
            Server server = new Server();
            string name = server.NewMailbox();
            string parent = server.NewMailbox();
            server.Session.RenameMailbox(name, parent + "/renamed");
            server.Session.ListMailboxes("", name + "*");
            server.Session.ListMailboxes("", parent + "*");
            // After the rename, the pattern on the old name matches nothing and the pattern on the
            // parent matches the parent and its new child. Together they give exactly these two
            // names.
            Assert.Equal(new[] { parent, parent + "/renamed" }, server.Lists.ConvertAll(r => r.MailboxName));
            server.Session.DeleteMailbox(parent);
            server.Lists.Clear();
            server.Session.ListMailboxes("", parent);
            // Deleting a mailbox that still has a child keeps it in the hierarchy as \Noselect.
            Assert.Equal((uint)EnumImapMailboxAttributes.NoselectAttribute, server.Lists[0].Attributes & (uint)EnumImapMailboxAttributes.StandardAttibutesMask);
            name = parent;

            // The mailbox is selected before it is deleted, so the deletion covers a mailbox that
            // is currently selected.
            server.Session.SelectMailbox(name + "/renamed", 0);
            server.Session.DeleteMailbox(name + "/renamed");
            server.Lists.Clear();
            server.Log.Clear();
            server.Session.ListMailboxes("", name + "*");
            Assert.DoesNotContain(server.Lists, r => r.MailboxName == name + "/renamed");
            // Both new names are created before the call, so the rename targets a mailbox that
            // already exists and the server refuses it.
            Assert.Throws<CommandFailedException>(() => server.Session.RenameMailbox(server.NewMailbox(), server.NewMailbox()));
            Assert.StartsWith("error 1 ", server.Log.Find(l => l.StartsWith("error")));
        }

        [Fact]
        public void NoopBringsWhatAnotherConnectionAppended()
        {
            Server server = new Server();
            string mailbox = server.NewMailbox();
            server.Session.SelectMailbox(mailbox, 0);
            server.Log.Clear();
            // A second connection appends the message. The first session learns of it only when
            // the NOOP collects the server's untagged updates.
            new Server().Append(mailbox, "from elsewhere");
            server.Session.Noop();
            Assert.Contains("exists " + mailbox + " 1", server.Log);
        }

        [Fact]
        public void ServerRefusalIsReportedThenThrown()
        {
            Server server = new Server();
            server.Log.Clear();
            Assert.Throws<CommandFailedException>(() => server.Session.SelectMailbox("absent", 0));
            // The select's operation start is logged before the server's refusal, and the
            // exception follows.
            Assert.Equal("op 20", server.Log[0]);
            Assert.StartsWith("error 1 ", server.Log[1]);
            ImapSequenceSet set = Server.Set(1);
            // The failed select leaves no mailbox selected, so Expunge throws
            // CallNotInContextException.
            Assert.Throws<CallNotInContextException>(() => server.Session.Expunge(ref set));
        }
    }
}
