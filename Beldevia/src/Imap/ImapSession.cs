/*
 * Runs an IMAP conversation through MailKit's ImapClient kept behind a session handle, and passes
 * the results to event handlers as native structs. Every public command goes through Run, which
 * brackets it with operation codes and turns each failure into a Beldevia exception. SelectMailbox
 * stores the opened folder in mSelected and subscribes to its events, and these events feed
 * EXISTS, RECENT, EXPUNGE and flag FETCH responses. Fetch, Store and Expunge need that selection,
 * and listing or creating mailboxes needs an authenticated session. Native strings are collected
 * in a list for each call and freed after the handler returns.
 */
namespace Beldevia.Imap
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.IO;
  using System.Net;
  using System.Net.Sockets;
  using System.Runtime.InteropServices;
  using System.Text.RegularExpressions;
  using Beldevia;
  using Beldevia.Mime;
  using MailKit;
  using MailKit.Net.Imap;
  using MailKit.Security;
  using MimeKit;
  using MimeKit.Utils;
  using Exception = Beldevia.Exception;

  /// <summary>
  ///   <para> An IMAP session over MailKit's ImapClient, the object behind the session handle.</para>
  /// </summary>
  /// <remarks>
  ///   Each command raises OnOperation with its start code, and with the next code when it is
  ///   done. While a mailbox is selected, the server's news raise the response events.
  /// </remarks>
  public class ImapSession: NativeObject
  {
    /// <summary>
    /// The constructor's option bits. Only the SSL bit is read, by Connect.
    /// </summary>
    private UInt32 mOptions;
    /// <summary>
    /// The folder that SelectMailbox opened and whose events are followed. It is null before any
    /// select, and it is set back to null by Disconnect and by deleting that mailbox.
    /// </summary>
    private IMailFolder mSelected;

    public event Event_OnOperationEventHandler OnOperation;
    public event Event_OnDataEventHandler OnDataSent;
    public event Event_OnDataEventHandler OnDataReceived;
    public event Event_OnServerErrorEventHandler OnServerError;
    public event Response_ProcessListHandler ProcessList;
    public event Response_ProcessExistsHandler ProcessExists;
    public event Response_ProcessRecentHandler ProcessRecent;
    public event Response_ProcessExpungeHandler ProcessExpunge;
    public event Response_ProcessFetchHandler ProcessFetch;
    public event Response_ProcessFlagsHandler ProcessFlags;
    public event Response_ProcessStatusHandler ProcessStatus;

    // EnumImapStatusResponseFlags bits, lowest first.
    private static readonly MessageFlags[] sFlagBits = {
      MessageFlags.Answered, MessageFlags.Flagged, MessageFlags.Deleted,
      MessageFlags.Seen, MessageFlags.Draft, MessageFlags.Recent };

    /// <summary>
    ///   <para> A session whose commands time out after inTimeout seconds; inOptions takes
    ///   EnumImapUseSSLOption.</para>
    /// </summary>
    public unsafe ImapSession(UInt32 inTimeout, UInt32 inOptions)
    {
      // The client is configured before it goes into the native table, so every later lookup sees
      // the timeout.
      ImapClient client = new ImapClient();
      // Converts seconds to milliseconds in long arithmetic so the product cannot wrap: 30 becomes
      // 30000, and 3,000,000 seconds would be 3e9 ms, so it is capped at Int32.MaxValue.
      client.Timeout = (int)Math.Min(inTimeout * 1000L, Int32.MaxValue);
      // Certificates are still validated during TLS, but no revocation lists are consulted.
      client.CheckCertificateRevocation = false;
      // The handle is the pointer returned by the native table for the client object.
      mObject = (BeldeviaOpaqueImapSession *)NativeMethods.Add(client);
      mOptions = inOptions;
    }

    private unsafe ImapClient Client
    {
      // The client is looked up through the handle on every access, not cached in a field.
      get { return NativeMethods.Get<ImapClient>(mObject); }
    }

    /// <summary>
    /// Closes the connection, without a LOGOUT, before the handle is released.
    /// </summary>
    protected override unsafe void Dispose(Boolean disposing)
    {
      // Only an explicit Dispose touches the client. The finalizer path, or a second dispose after
      // the handle has been cleared, goes straight to releasing the handle.
      if (disposing && mObject != null)
      {
        Client.Dispose();
      }
      // The base class releases the handle and clears mObject, which stops any later Client
      // access.
      base.Dispose(disposing);
    }

    /// <summary>
    /// Raises the start code, runs the command and raises the end code. Every failure leaves as a
    /// Beldevia.Exception; a NO or BAD is first told through OnServerError.
    /// </summary>
    private void Run(EnumImapOperationCode inStart, Action inCommand)
    {
      // The start code is raised before the command runs. The end code, start + 1, is raised only
      // when the command returns without throwing.
      Operation((UInt32)inStart);
      try
      {
        inCommand();
      }
      catch (Exception)
      {
        // Beldevia exceptions raised inside the command, such as CallNotInContext from Selected or
        // IncorrectParameter from FetchItems, pass through unchanged. This catch comes first so
        // the general catch at the end does not turn them into Unknown.
        throw;
      }
      catch (ImapCommandException e)
      {
        // A BAD reply is reported as BadResponse and any other tagged failure as NoResponse. The
        // caller then sees CommandFailed.
        ServerError(e.ResponseText, e.Response == ImapCommandResponse.Bad ? EnumImapStatusResponseTypes.BadResponse : EnumImapStatusResponseTypes.NoResponse);
        throw new CommandFailedException();
      }
      catch (AuthenticationException e)
      {
        // A rejected login is reported to OnServerError as a NO with MailKit's message.
        ServerError(e.Message, EnumImapStatusResponseTypes.NoResponse);
        throw new CommandFailedException();
      }
      catch (FolderNotFoundException e)
      {
        // An unknown mailbox name is treated like the server's NO.
        ServerError(e.Message, EnumImapStatusResponseTypes.NoResponse);
        throw new CommandFailedException();
      }
      catch (ServiceNotConnectedException)
      {
        throw new Exception((int)ResultCodes.NotConnected);
      }
      catch (InvalidOperationException)
      {
        // Other InvalidOperationExceptions, raised when MailKit refuses a call in the current
        // state, are reported as CallNotInContext.
        throw new CallNotInContextException();
      }
      catch (SslHandshakeException)
      {
        throw new Exception((int)ResultCodes.SslHandshakeFailed);
      }
      catch (SocketException e)
      {
        // A socket timeout becomes Timeout, and every other socket error becomes ConnectFailed.
        throw new Exception((int)(e.SocketErrorCode == SocketError.TimedOut ? ResultCodes.Timeout : ResultCodes.ConnectFailed));
      }
      catch (TimeoutException)
      {
        throw new Exception((int)ResultCodes.Timeout);
      }
      catch (OperationCanceledException)
      {
        // A cancellation is reported the same way as a timeout.
        throw new Exception((int)ResultCodes.Timeout);
      }
      catch (IOException e)
      {
        // A stream failure counts as a timeout only when it wraps a socket timeout. Otherwise the
        // connection is taken as reset.
        SocketException socket = e.InnerException as SocketException;
        bool timedOut = socket != null && socket.SocketErrorCode == SocketError.TimedOut;
        throw new Exception((int)(timedOut ? ResultCodes.Timeout : ResultCodes.ConnectionReset));
      }
      catch (ProtocolException)
      {
        // A reply MailKit cannot parse, or a stream closed mid-reply, is reported as
        // ConnectionReset.
        throw new Exception((int)ResultCodes.ConnectionReset);
      }
      catch (System.Exception e) when (e is ArgumentException || e is FormatException)
      {
        // Bad arguments surface here, for example a partial range that int.Parse rejects, or an
        // internal date that ParseExact cannot read.
        throw new Exception((int)ResultCodes.IncorrectParameter);
      }
      catch (System.Exception)
      {
        // Anything not matched above becomes Unknown, so no MailKit or system exception reaches
        // the caller.
        throw new Exception((int)ResultCodes.Unknown);
      }
      Operation((UInt32)inStart + 1);
    }

    private void Operation(UInt32 inCode)
    {
      // The delegate is copied first, so a handler removed between the check and the call cannot
      // cause a null reference.
      Event_OnOperationEventHandler handler = OnOperation;
      if (handler != null)
      {
        handler(this, new OperationEventArgs(inCode));
      }
    }

    private void ServerError(String inText, EnumImapStatusResponseTypes inType)
    {
      Event_OnServerErrorEventHandler handler = OnServerError;
      if (handler != null)
      {
        handler(this, new ServerErrorEventArgs(inText, (UInt32)inType));
      }
    }

    /// <summary>
    /// Tells the bytes moved so far; the total is never 0.
    /// </summary>
    private sealed class Progress: ITransferProgress
    {
      private readonly ImapSession mSession;
      private readonly Boolean mSent;

      public Progress(ImapSession inSession, Boolean inSent)
      {
        mSession = inSession;
        mSent = inSent;
      }

      public void Report(Int64 inTransferred, Int64 inTotal)
      {
        // One Progress serves one direction. Appends report as sent data and downloads as received
        // data.
        Event_OnDataEventHandler handler = mSent ? mSession.OnDataSent : mSession.OnDataReceived;
        if (handler != null)
        {
          // The total is raised to at least the transferred count and at least 1. Report(500)
          // gives 500 of 500, Report(0,0) gives 0 of 1, and Report(700,500) gives 700 of 700.
          handler(mSession, new DataEventArgs((UInt32)inTransferred, (UInt32)Math.Max(Math.Max(inTotal, inTransferred), 1)));
        }
      }

      public void Report(Int64 inTransferred)
      {
        // With no known total, the bytes moved so far stand in as the total.
        Report(inTransferred, inTransferred);
      }
    }

    internal static unsafe sbyte * Ansi(String inString, List<IntPtr> ioBuffers)
    {
      // The pointer is recorded so the caller's NativeMethods.Free(buffers) releases it after the
      // native struct has been used.
      sbyte * text = NativeMethods.Ansi(inString);
      ioBuffers.Add((IntPtr)text);
      return text;
    }

    private static UInt32 StandardFlags(MessageFlags inFlags)
    {
      UInt32 flags = 0;
      // Bit i stands for sFlagBits[i]: Answered 1, Flagged 2, Deleted 4, Seen 8, Draft 16, Recent
      // 32. Flagged with Seen gives 2|8 = 10.
      for (int i = 0; i < sFlagBits.Length; i++)
      {
        if ((inFlags & sFlagBits[i]) != 0)
        {
          flags |= 1u << i;
        }
      }
      return flags;
    }

    private static MessageFlags MailKitFlags(UInt32 inFlags)
    {
      MessageFlags flags = MessageFlags.None;
      for (int i = 0; i < sFlagBits.Length; i++)
      {
        // The inverse mapping. 10 gives Flagged|Seen, and bits from 64 up are ignored.
        if ((inFlags & (1u << i)) != 0)
        {
          flags |= sFlagBits[i];
        }
      }
      return flags;
    }

    /// <summary>
    /// The custom flags go into a new string list whose handle the Flags wrapper takes over.
    /// </summary>
    private static unsafe BeldeviaFlags NativeFlags(MessageFlags inFlags, IEnumerable<String> inKeywords)
    {
      BeldeviaFlags flags = new BeldeviaFlags();
      flags.flags = (int)StandardFlags(inFlags);
      // Null keywords are treated the same as an empty collection.
      List<String> keywords = inKeywords == null ? new List<String>() : new List<String>(inKeywords);
      // Without keywords, customFlags stays 0 and no list handle is allocated.
      if (keywords.Count > 0)
      {
        // The handle of the new keyword list is stored in the int field through a UInt32 cast.
        flags.customFlags = (int)(UInt32)NativeMethods.Add(keywords);
      }
      return flags;
    }

    private static unsafe BeldeviaOpaqueContactList * Contacts(InternetAddressList inList)
    {
      // A null address list still yields a handle, to an empty list, so every envelope field
      // points to a list. Each call allocates a new handle.
      List<InternetAddress> list = new List<InternetAddress>();
      if (inList != null)
      {
        list.AddRange(inList);
      }
      return (BeldeviaOpaqueContactList *)NativeMethods.Add(list);
    }

    internal static unsafe void FillEnvelope(Envelope inEnvelope, BeldeviaFetchEnvelopeData * outData, List<IntPtr> ioBuffers)
    {
      // The date is written in RFC 2822 form by MimeKit's DateUtils. A missing date becomes a null
      // pointer.
      outData->date = inEnvelope.Date.HasValue ? Ansi(DateUtils.FormatDate(inEnvelope.Date.Value), ioBuffers) : null;
      outData->subject = Ansi(inEnvelope.Subject, ioBuffers);
      outData->from = Contacts(inEnvelope.From);
      outData->sender = Contacts(inEnvelope.Sender);
      outData->replyTo = Contacts(inEnvelope.ReplyTo);
      outData->to = Contacts(inEnvelope.To);
      outData->cc = Contacts(inEnvelope.Cc);
      outData->bcc = Contacts(inEnvelope.Bcc);
      outData->inReplyTo = Ansi(inEnvelope.InReplyTo, ioBuffers);
      outData->messageID = Ansi(inEnvelope.MessageId, ioBuffers);
    }

    private IMailFolder Selected()
    {
      // The folder must have been selected and still be open, so a folder closed since then also
      // fails with CallNotInContext.
      if (mSelected == null || !mSelected.IsOpen)
      {
        throw new CallNotInContextException();
      }
      return mSelected;
    }

    private static List<UniqueId> Uids(ImapSequenceSet inSet)
    {
      List<UniqueId> uids = new List<UniqueId>();
      // Numbers are taken in ascending order, each as a UID with no UIDVALIDITY attached.
      foreach (UInt32 number in inSet.Numbers)
      {
        uids.Add(new UniqueId(number));
      }
      return uids;
    }

    /// <summary>
    /// 0-based indexes of the sequence numbers that name a message of the folder.
    /// </summary>
    private static List<int> Indexes(ImapSequenceSet inSet, IMailFolder inFolder)
    {
      List<int> indexes = new List<int>();
      foreach (UInt32 number in inSet.Numbers)
      {
        // Numbers outside 1..Count are dropped silently. In a folder of 5 messages, the set {0, 2,
        // 6} yields only index 1.
        if (number >= 1 && number <= inFolder.Count)
        {
          indexes.Add((int)number - 1);
        }
      }
      return indexes;
    }

    /// <summary>
    /// Follows the selected folder's news: new messages, expunges and flag changes.
    /// </summary>
    private void Watch(IMailFolder inFolder)
    {
      // The old folder is detached first, so selecting again never leaves two sets of handlers
      // raising the same news.
      if (mSelected != null)
      {
        mSelected.CountChanged -= OnCountChanged;
        mSelected.RecentChanged -= OnRecentChanged;
        mSelected.MessageExpunged -= OnMessageExpunged;
        mSelected.MessageFlagsChanged -= OnMessageFlagsChanged;
      }
      mSelected = inFolder;
      if (inFolder != null)
      {
        inFolder.CountChanged += OnCountChanged;
        inFolder.RecentChanged += OnRecentChanged;
        inFolder.MessageExpunged += OnMessageExpunged;
        inFolder.MessageFlagsChanged += OnMessageFlagsChanged;
      }
    }

    /// <summary>
    /// Builds the native number struct on the stack and wraps it for the response handler.
    /// </summary>
    private static unsafe NumberResponse Number(UInt32 inNumber)
    {
      BeldeviaNumberResponse data = new BeldeviaNumberResponse();
      data.number = inNumber;
      return new NumberResponse(&data);
    }

    private void OnCountChanged(Object sender, EventArgs e)
    {
      Response_ProcessExistsHandler handler = ProcessExists;
      if (handler != null)
      {
        // EXISTS reports the folder's message count at the moment of the change, under the
        // selected mailbox's full name.
        NumberResponse response = Number((UInt32)mSelected.Count);
        handler(mSelected.FullName, ref response);
      }
    }

    private void OnRecentChanged(Object sender, EventArgs e)
    {
      Response_ProcessRecentHandler handler = ProcessRecent;
      if (handler != null)
      {
        NumberResponse response = Number((UInt32)mSelected.Recent);
        handler(mSelected.FullName, ref response);
      }
    }

    private void OnMessageExpunged(Object sender, MessageEventArgs e)
    {
      Response_ProcessExpungeHandler handler = ProcessExpunge;
      if (handler != null)
      {
        // MailKit's 0-based index becomes a 1-based sequence number, so index 0 is reported as
        // message 1.
        NumberResponse response = Number((UInt32)e.Index + 1);
        handler(mSelected.FullName, ref response);
      }
    }

    private unsafe void OnMessageFlagsChanged(Object sender, MessageFlagsChangedEventArgs e)
    {
      // Without a handler no native flags are built, which avoids allocating a keyword-list handle
      // for nobody.
      if (ProcessFetch != null)
      {
        BeldeviaFetchResponse data = new BeldeviaFetchResponse();
        data.messageNumber = (UInt32)e.Index + 1;
        data.messageFlags = NativeFlags(e.Flags, e.Keywords);
        // 0 stands for a UID that MailKit did not report with the change.
        data.uid = e.UniqueId.HasValue ? e.UniqueId.Value.Id : 0;
        RaiseFetch(&data);
      }
    }

    private unsafe void RaiseFetch(BeldeviaFetchResponse * inData)
    {
      Response_ProcessFetchHandler handler = ProcessFetch;
      if (handler != null)
      {
        FetchResponse response = new FetchResponse(inData);
        handler(mSelected.FullName, ref response);
      }
    }

    /// <summary>
    /// Raises ProcessStatus for an untagged OK with a response code. The flags and the appended
    /// UID are read only for the codes that carry them.
    /// </summary>
    private unsafe void RaiseStatus(ImapCommandData inCommand, EnumImapStatusResponseCodes inCode, UInt32 inNumber, BeldeviaFlags inFlags, UniqueId inAppended)
    {
      // Without a handler, no native buffers or UID set are allocated.
      Response_ProcessStatusHandler handler = ProcessStatus;
      if (handler == null)
      {
        return;
      }
      List<IntPtr> buffers = new List<IntPtr>();
      try
      {
        BeldeviaStatusResponse data = new BeldeviaStatusResponse();
        data.responseType = (UInt32)EnumImapStatusResponseTypes.OkResponse;
        data.responseText.code = (UInt32)inCode;
        // The code text and readable text are always empty strings, never null pointers.
        data.responseText.codeText = Ansi("", buffers);
        data.responseText.readableText = Ansi("", buffers);
        data.responseText.number = inNumber;
        data.responseText.flags = inFlags;
        // Only APPENDUID reads inAppended. Every other code passes UniqueId.Invalid.
        if (inCode == EnumImapStatusResponseCodes.AppendUIDCode)
        {
          // The destination set is a new SortedSet handle holding just the new UID, the same kind
          // of object that ImapSequenceSet wraps.
          SortedSet<UInt32> uids = new SortedSet<UInt32>();
          uids.Add(inAppended.Id);
          data.responseText.uidPlus.uidValidity = (int)inAppended.Validity;
          data.responseText.uidPlus.destSet = (int)(UInt32)NativeMethods.Add(uids);
        }
        StatusResponse response = new StatusResponse(&data);
        handler(ref inCommand, ref response);
      }
      finally
      {
        NativeMethods.Free(buffers);
      }
    }

    private void RaiseCode(EnumImapStatusResponseCodes inCode, UInt32 inNumber)
    {
      // A code with no command data, empty flags and no appended UID. Used for UIDVALIDITY,
      // UIDNEXT, UNSEEN and READ-WRITE/READ-ONLY.
      RaiseStatus(new ImapCommandData(null, null, null), inCode, inNumber, new BeldeviaFlags(), UniqueId.Invalid);
    }

    /// <summary>
    ///   <para> Connects to the server, with TLS from the first byte when the session has the SSL
    ///   option; the server's certificate is checked the platform's way.</para>
    /// </summary>
    public void Connect(String inHost, Int16 inPort)
    {
      Run(EnumImapOperationCode.ConnectingToServer, delegate
      {
        // With the SSL bit the session uses TLS from connect. Without it, SecureSocketOptions.None
        // keeps the connection unencrypted.
        SecureSocketOptions security = (mOptions & (UInt32)EnumImapUseSSLOption.UseSSLOption) != 0 ?
          SecureSocketOptions.SslOnConnect : SecureSocketOptions.None;
        // The signed port is reinterpreted as unsigned, so 993 stays 993 and -1 arrives as 65535.
        Client.Connect(inHost, (UInt16)inPort, security);
      });
    }

    /// <summary>
    ///   <para> Logs in with an EnumImapAuthModes mode: Automatic takes the best mechanism the
    ///   server offers, else the LOGIN command.</para>
    /// </summary>
    public void Authenticate(String inUser, String inPassword, UInt32 inMode)
    {
      Run(EnumImapOperationCode.Authenticating, delegate
      {
        ImapClient client = Client;
        NetworkCredential credential = new NetworkCredential(inUser, inPassword);
        // The named modes force one SASL mechanism, and a server that refuses it fails the login.
        switch ((EnumImapAuthModes)inMode)
        {
          case EnumImapAuthModes.Login:
            client.Authenticate(new SaslMechanismLogin(credential));
            break;
          case EnumImapAuthModes.Plain:
            client.Authenticate(new SaslMechanismPlain(credential));
            break;
          case EnumImapAuthModes.CramMD5:
            client.Authenticate(new SaslMechanismCramMd5(credential));
            break;
          case EnumImapAuthModes.NTLM:
            client.Authenticate(new SaslMechanismNtlm(credential));
            break;
          case EnumImapAuthModes.LoginCommand:
            // With no SASL mechanism left to try, the client logs in with the LOGIN command.
            client.AuthenticationMechanisms.Clear();
            client.Authenticate(credential);
            break;
          default:
            // Automatic mode, and any value not listed, let MailKit choose among the mechanisms
            // the server advertises.
            client.Authenticate(credential);
            break;
        }
      });
    }

    public void ListMailboxes(String inReference, String inPattern)
    {
      // Lists with no options.
      ListMailboxes(inReference, inPattern, 0);
    }

    /// <summary>
    ///   <para> Raises ProcessList for each mailbox whose name matches the reference and the
    ///   pattern (* for any text, % for any text without the delimiter).</para>
    /// </summary>
    public void ListMailboxes(String inReference, String inPattern, UInt32 inOptions)
    {
      Run(EnumImapOperationCode.RetrievingMailboxList, delegate
      {
        ImapClient client = Client;
        // A null reference counts as empty, so "INBOX." with "%" becomes "INBOX.%".
        String pattern = (inReference ?? "") + inPattern;
        List<IMailFolder> folders = new List<IMailFolder>();
        // With no wildcard, the name is looked up directly. A missing mailbox yields no
        // ProcessList call and no error.
        if (pattern.IndexOfAny(new Char[] { '*', '%' }) < 0)
        {
          try
          {
            folders.Add(client.GetFolder(pattern));
          }
          catch (FolderNotFoundException)
          {
          }
        }
        else
        {
          // Lists every folder of the personal namespace, subscribed or not. Personal() fails
          // before authentication.
          foreach (IMailFolder folder in client.GetFolders(Personal(), false))
          {
            String any = Regex.Escape(folder.DirectorySeparator.ToString());
            String expression = "^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace("%", "[^" + any + "]*") + "$";
            if (Regex.IsMatch(folder.FullName, expression))
            {
              folders.Add(folder);
            }
          }
        }
        // Handlers are raised only after every folder has been matched.
        foreach (IMailFolder folder in folders)
        {
          RaiseList(folder);
        }
      });
    }

    private unsafe void RaiseList(IMailFolder inFolder)
    {
      Response_ProcessListHandler handler = ProcessList;
      if (handler == null)
      {
        return;
      }
      FolderAttributes attributes = inFolder.Attributes;
      BeldeviaListResponse data = new BeldeviaListResponse();
      // NoSelect, or a folder that does not exist, takes priority over Marked and Unmarked, so at
      // most one of the three is set. The later bits are OR'ed on top.
      if ((attributes & (FolderAttributes.NoSelect | FolderAttributes.NonExistent)) != 0)
        data.attributes = (UInt32)EnumImapMailboxAttributes.NoselectAttribute;
      else if ((attributes & FolderAttributes.Marked) != 0)
        data.attributes = (UInt32)EnumImapMailboxAttributes.MarkedAttribute;
      else if ((attributes & FolderAttributes.Unmarked) != 0)
        data.attributes = (UInt32)EnumImapMailboxAttributes.UnmarkedAttribute;
      if ((attributes & FolderAttributes.NoInferiors) != 0)
        data.attributes |= (UInt32)EnumImapMailboxAttributes.NoinferiorsAttribute;
      if ((attributes & FolderAttributes.HasChildren) != 0)
        data.attributes |= (UInt32)EnumImapMailboxAttributes.HasChildren;
      if ((attributes & FolderAttributes.HasNoChildren) != 0)
        data.attributes |= (UInt32)EnumImapMailboxAttributes.HasNoChildren;
      // The delimiter character is passed as a single byte.
      data.delimiter = (Byte)inFolder.DirectorySeparator;
      List<IntPtr> buffers = new List<IntPtr>();
      try
      {
        data.mailboxName = Ansi(inFolder.FullName, buffers);
        ListResponse response = new ListResponse(&data);
        handler(ref response);
      }
      finally
      {
        NativeMethods.Free(buffers);
      }
    }

    /// <summary>
    ///   <para> Selects a mailbox, read-write when inOptions is 0, and raises what the server's
    ///   reply tells: FLAGS, EXISTS, RECENT and the response codes.</para>
    /// </summary>
    public void SelectMailbox(String inName, UInt32 inOptions)
    {
      Run(EnumImapOperationCode.SelectingMailbox, delegate
      {
        // The lookup comes first, so an unknown name fails while the previous selection is still
        // watched.
        IMailFolder folder = Client.GetFolder(inName);
        // Detached during Open, so the count changes that Open causes raise no events. They are
        // reported once, below.
        Watch(null);
        // 0 opens read-write. Any other value opens the folder read-only.
        folder.Open(inOptions == 0 ? FolderAccess.ReadWrite : FolderAccess.ReadOnly);
        Watch(folder);
        Response_ProcessFlagsHandler flagsHandler = ProcessFlags;
        if (flagsHandler != null)
        {
          unsafe
          {
            // FLAGS reports the standard flags and keywords the folder accepts.
            BeldeviaFlags flags = NativeFlags(folder.AcceptedFlags, folder.AcceptedKeywords);
            FlagsResponse response = new FlagsResponse(&flags);
            flagsHandler(folder.FullName, ref response);
          }
        }
        // EXISTS and RECENT are raised by hand because the folder's events were not yet subscribed
        // while it opened.
        OnCountChanged(folder, EventArgs.Empty);
        OnRecentChanged(folder, EventArgs.Empty);
        // Checked here because NativeFlags would otherwise allocate a keyword handle even when no
        // handler exists.
        if (ProcessStatus != null)
        {
          RaiseStatus(new ImapCommandData(null, null, null), EnumImapStatusResponseCodes.PermanentFlagsCode, 0,
            NativeFlags(folder.PermanentFlags, folder.PermanentKeywords), UniqueId.Invalid);
        }
        RaiseCode(EnumImapStatusResponseCodes.UIDValidityCode, folder.UidValidity);
        if (folder.UidNext.HasValue)
        {
          RaiseCode(EnumImapStatusResponseCodes.UIDNextCode, folder.UidNext.Value.Id);
        }
        // FirstUnread is 0-based and -1 when there is none, so a first unseen message at index 4
        // is reported as UNSEEN 5.
        if (folder.FirstUnread >= 0)
        {
          RaiseCode(EnumImapStatusResponseCodes.UnseenCode, (UInt32)folder.FirstUnread + 1);
        }
        // READ-ONLY or READ-WRITE follows the access the server granted, which can differ from the
        // access asked for.
        RaiseCode(folder.Access == FolderAccess.ReadOnly ? EnumImapStatusResponseCodes.ReadOnlyCode :
          EnumImapStatusResponseCodes.ReadWriteCode, 0);
      });
    }

    /// <summary>
    /// One requested fetch item. Selectors 0-9 index sFetchNames, 10 is BODY[section] and 11 is
    /// BODY.PEEK[section]. Section and Partial apply only to 10 and 11, and Partial has the form
    /// "origin.length".
    /// </summary>
    private sealed class FetchItem
    {
      public UInt32 Selector;
      public String Section;
      public String Partial;
    }

    /// <summary>
    /// Each name sits at its selector's position. FetchOne casts the same selectors to
    /// EnumImapFetchAttribute, and Fetch's summaryNames uses the same order.
    /// </summary>
    private static readonly String[] sFetchNames = {
      "ENVELOPE", "FLAGS", "INTERNALDATE", "RFC822", "RFC822.HEADER", "RFC822.SIZE",
      "RFC822.TEXT", "BODY", "BODYSTRUCTURE", "UID" };

    /// <summary>
    /// The items of a fetch macro (EnumImapDataFetchOptions) or of a fetch string.
    /// </summary>
    private static List<FetchItem> FetchItems(UInt32 inMacro, String inString)
    {
      List<FetchItem> items = new List<FetchItem>();
      if (inString == null)
      {
        // With no string, Fast and Full pick their macros and every other value means ALL.
        inString = inMacro == (UInt32)EnumImapDataFetchOptions.Fast ? "FAST" : inMacro == (UInt32)EnumImapDataFetchOptions.Full ? "FULL" : "ALL";
      }
      // The macros expand to plain items before parsing, so "FAST" becomes "FLAGS INTERNALDATE
      // RFC822.SIZE".
      String text = inString.ToUpperInvariant().Replace("FAST", "FLAGS INTERNALDATE RFC822.SIZE")
        .Replace("ALL", "FLAGS INTERNALDATE RFC822.SIZE ENVELOPE").Replace("FULL", "FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODY");
      // A bracketed BODY section is matched before plain tokens, and parentheses and spaces are
      // skipped. "(UID BODY.PEEK[HEADER]<0.100>)" gives UID, then selector 11 with section
      // "HEADER" and partial "0.100".
      foreach (Match match in Regex.Matches(text, @"BODY(\.PEEK)?\[([^\]]*)\](<(\d+\.\d+)>)?|[A-Z0-9.]+"))
      {
        FetchItem item = new FetchItem();
        if (match.Value.Contains("["))
        {
          // Group 1 is ".PEEK", which separates selector 11 from 10.
          item.Selector = match.Groups[1].Success ? 11u : 10u;
          item.Section = match.Groups[2].Value;
          // A missing range is stored as an empty string, which Download treats as the whole
          // section.
          item.Partial = match.Groups[4].Success ? match.Groups[4].Value : "";
        }
        else
        {
          // "BODY" alone is a plain token with selector 7, while an unknown word fails the whole
          // fetch.
          int selector = Array.IndexOf(sFetchNames, match.Value);
          if (selector < 0)
          {
            throw new Exception((int)ResultCodes.IncorrectParameter);
          }
          item.Selector = (UInt32)selector;
        }
        items.Add(item);
      }
      return items;
    }

    /// <summary>
    ///   <para> Fetches the messages of a sequence set and raises one ProcessFetch per message
    ///   with what was asked. Its StandardFlags are UndefinedStatus when FLAGS was not asked, since
    ///   zero means a message without flags.</para>
    /// </summary>
    public void Fetch(ref ImapSequenceSet inSet, ref FetchMessageData inData)
    {
      // Anonymous methods cannot capture ref parameters, so the values are copied to locals first.
      ImapSequenceSet set = inSet;
      FetchMessageData fetchData = inData;
      Run(EnumImapOperationCode.FetchingMessages, delegate
      {
        // The selection is checked before the request is read, so fetching without a selected
        // mailbox always fails with CallNotInContext.
        IMailFolder folder = Selected();
        List<FetchItem> items = new List<FetchItem>();
        unsafe
        {
          BeldeviaFetchMessageAttribute * attributes;
          int count;
          sbyte * fetchString;
          // Selector 3 means an array of attributes and 4 means a fetch string. Any other value is
          // taken as a macro.
          UInt32 selector = fetchData.GetCData(out attributes, out count, out fetchString);
          if (selector == 3)
          {
            for (int i = 0; i < count; i++)
            {
              FetchItem item = new FetchItem();
              item.Selector = attributes[i].selector;
              // A null section or partial stays null. Download reads them as the whole message and
              // no range.
              item.Section = attributes[i].section == null ? null : new String(attributes[i].section);
              item.Partial = attributes[i].partial == null ? null : new String(attributes[i].partial);
              items.Add(item);
            }
          }
          else
          {
            items = FetchItems(selector, selector == 4 ? new String(fetchString) : null);
          }
        }
        MessageSummaryItems summaryItems = MessageSummaryItems.None;
        // Parallel to sFetchNames. The RFC822, RFC822.HEADER and RFC822.TEXT slots are None
        // because those items are downloaded separately, and selectors 10 and up fall outside the
        // array.
        MessageSummaryItems[] summaryNames = {
          MessageSummaryItems.Envelope, MessageSummaryItems.Flags, MessageSummaryItems.InternalDate,
          MessageSummaryItems.None, MessageSummaryItems.None, MessageSummaryItems.Size,
          MessageSummaryItems.None, MessageSummaryItems.Body, MessageSummaryItems.BodyStructure,
          MessageSummaryItems.UniqueId };
        foreach (FetchItem item in items)
        {
          if (item.Selector < summaryNames.Length)
          {
            summaryItems |= summaryNames[item.Selector];
          }
        }
        // Fetch reads the set as sequence numbers, never UIDs. Numbers not in the folder are
        // dropped.
        List<int> indexes = Indexes(set, folder);
        Dictionary<int, IMessageSummary> summaries = new Dictionary<int, IMessageSummary>();
        // The server is asked for summaries only when a summary item was requested and at least
        // one number is valid.
        if (summaryItems != MessageSummaryItems.None && indexes.Count > 0)
        {
          foreach (IMessageSummary summary in folder.Fetch(indexes, new FetchRequest(summaryItems)))
          {
            // Keyed by index, so a message the server returned nothing for gets a null summary
            // below.
            summaries[summary.Index] = summary;
          }
        }
        // Every valid index gets a ProcessFetch in ascending order, even without a summary.
        foreach (int index in indexes)
        {
          IMessageSummary summary;
          summaries.TryGetValue(index, out summary);
          FetchOne(folder, index, items, summary);
        }
      });
    }

    /// <summary>
    /// Indexed by selector - 3: RFC822 gives "", RFC822.HEADER gives "HEADER" and RFC822.TEXT gives
    /// "TEXT". The null slot belongs to RFC822.SIZE, which never reaches Download.
    /// </summary>
    private static readonly String[] sRfc822Sections = { "", "HEADER", null, "TEXT" };

    private byte[] Download(IMailFolder inFolder, int inIndex, String inSection, String inPartial)
    {
      Progress progress = new Progress(this, false);
      Stream stream;
      // "512.1024" asks for 1024 bytes starting at byte 512 of the section.
      String[] partial = String.IsNullOrEmpty(inPartial) ? null : inPartial.Split('.');
      if (partial != null)
      {
        stream = inFolder.GetStream(inIndex, inSection ?? "", int.Parse(partial[0]), int.Parse(partial[1]), default(System.Threading.CancellationToken), progress);
      }
      else
      {
        stream = inFolder.GetStream(inIndex, inSection ?? "", default(System.Threading.CancellationToken), progress);
      }
      // The whole section is read into memory before it is returned, and the server stream is
      // disposed afterwards.
      using (stream)
      using (MemoryStream memory = new MemoryStream())
      {
        stream.CopyTo(memory);
        return memory.ToArray();
      }
    }

    private unsafe void FetchOne(IMailFolder inFolder, int inIndex, List<FetchItem> inItems, IMessageSummary inSummary)
    {
      // Without a handler nothing is downloaded, so FetchOne costs no server round trips.
      if (ProcessFetch == null)
      {
        return;
      }
      List<IntPtr> buffers = new List<IntPtr>();
      try
      {
        BeldeviaFetchResponse data = new BeldeviaFetchResponse();
        data.messageNumber = (UInt32)inIndex + 1;
        // UndefinedStatus stays unless FLAGS was requested and returned, because 0 would mean a
        // message with no flags.
        data.messageFlags.flags = unchecked((int)EnumImapUndefinedStatus.UndefinedStatus);
        List<FetchItem> sections = new List<FetchItem>();
        foreach (FetchItem item in inItems)
        {
          EnumImapFetchAttribute attribute = (EnumImapFetchAttribute)item.Selector;
          // BODY sections are collected and downloaded after the other items, into one array.
          if (item.Selector >= 10)
          {
            sections.Add(item);
          }
          else if (attribute == EnumImapFetchAttribute.RFC822 || attribute == EnumImapFetchAttribute.RFC822Header || attribute == EnumImapFetchAttribute.RFC822Text)
          {
            // RFC822 items are downloaded from the server even when no summary came back.
            byte[] bytes = Download(inFolder, inIndex, sRfc822Sections[item.Selector - 3], null);
            BeldeviaRFC822Data * target = attribute == EnumImapFetchAttribute.RFC822 ? &data.rfc822 :
              attribute == EnumImapFetchAttribute.RFC822Header ? &data.rfc822Header : &data.rfc822Text;
            // The bytes are copied into a native buffer that is listed in buffers and freed after
            // the handler returns.
            target->data = (byte *)NativeMethods.Copy(bytes, buffers);
            target->length = bytes.Length;
          }
          else if (inSummary == null)
          {
            // The remaining items all come from the summary, so without one their fields stay
            // empty.
            continue;
          }
          else if (attribute == EnumImapFetchAttribute.Envelope && inSummary.Envelope != null)
          {
            FillEnvelope(inSummary.Envelope, &data.envelope, buffers);
          }
          else if (attribute == EnumImapFetchAttribute.Flags && inSummary.Flags.HasValue)
          {
            data.messageFlags = NativeFlags(inSummary.Flags.Value, inSummary.Keywords);
          }
          else if (attribute == EnumImapFetchAttribute.InternalDate && inSummary.InternalDate.HasValue)
          {
            DateTimeOffset date = inSummary.InternalDate.Value;
            // IMAP date-time form, for example "17-Jul-1996 02:44:25 -0700". The TimeSpan format
            // drops the sign, so it is added by hand.
            data.internalDate = Ansi(date.ToString("dd-MMM-yyyy HH:mm:ss ", CultureInfo.InvariantCulture) +
              (date.Offset < TimeSpan.Zero ? "-" : "+") + date.Offset.ToString("hhmm"), buffers);
          }
          else if (attribute == EnumImapFetchAttribute.RFC822Size && inSummary.Size.HasValue)
          {
            data.rfc822Size = inSummary.Size.Value;
          }
          else if (attribute == EnumImapFetchAttribute.Body && inSummary.Body != null && data.body == null)
          {
            // BODY and BODYSTRUCTURE both use the summary's Body. The null check keeps only the
            // first handle when an item repeats.
            data.body = NativeMethods.Add(inSummary.Body);
          }
          else if (attribute == EnumImapFetchAttribute.BodyStructure && inSummary.Body != null && data.bodyStructure == null)
          {
            data.bodyStructure = NativeMethods.Add(inSummary.Body);
          }
          else if (attribute == EnumImapFetchAttribute.Uid)
          {
            data.uid = inSummary.UniqueId.Id;
          }
        }
        if (sections.Count > 0)
        {
          data.sectionCount = sections.Count;
          // One native array holds all sections. It is listed in buffers so it is freed together
          // with the strings it points to.
          data.sections = (BeldeviaBodySectionData *)NativeMethods.BeldeviaMalloc((UInt32)(sections.Count * sizeof(BeldeviaBodySectionData)));
          buffers.Add((IntPtr)data.sections);
          for (int i = 0; i < sections.Count; i++)
          {
            byte[] bytes = Download(inFolder, inIndex, sections[i].Section, sections[i].Partial);
            data.sections[i].section = Ansi(sections[i].Section ?? "", buffers);
            // The origin is the first number of the range, 512 for "512.1024". Without a range,
            // UndefinedOriginValue is used.
            data.sections[i].dataOrigin = String.IsNullOrEmpty(sections[i].Partial) ?
              (UInt32)EnumImapUndefinedOriginValue.UndefinedOriginValue : UInt32.Parse(sections[i].Partial.Split('.')[0]);
            data.sections[i].data = (byte *)NativeMethods.Copy(bytes, buffers);
            data.sections[i].dataLength = bytes.Length;
          }
        }
        // The struct lives on the stack, and the handler runs before the finally block frees its
        // buffers.
        RaiseFetch(&data);
      }
      finally
      {
        NativeMethods.Free(buffers);
      }
    }

    /// <summary>
    ///   <para> Stores flags on the messages of a set, which holds UIDs when inOptions has
    ///   EnumImapUIDOptions.ImapUIDOption.</para>
    /// </summary>
    public void Store(ref ImapSequenceSet inSet, StoreMessageData inData, UInt32 inOptions)
    {
      // Copied because the anonymous method cannot capture a ref parameter.
      ImapSequenceSet set = inSet;
      Run(EnumImapOperationCode.StoringMessagesData, delegate
      {
        IMailFolder folder = Selected();
        Flags flags = null;
        UInt32 options = 0;
        IntPtr text = IntPtr.Zero;
        List<String> keywords = new List<String>();
        MessageFlags standard;
        if (inData.GetCData(ref flags, ref options, ref text) == 1)
        {
          // A store string such as "+FLAGS.SILENT (\Deleted \Seen)".
          Match match = Regex.Match(Marshal.PtrToStringAnsi(text), @"^\s*([+-]?)FLAGS(\.SILENT)?\s*\(?([^)]*)\)?\s*$", RegexOptions.IgnoreCase);
          // Text that is not a FLAGS store, such as "X-GM-LABELS (a)", fails before anything is
          // sent.
          if (!match.Success)
          {
            throw new Exception((int)ResultCodes.IncorrectParameter);
          }
          // The sign selects the same slot of actions below: "+" gives 1 (Add), "-" gives 2
          // (Remove), and no sign gives 0 (Set).
          options = match.Groups[1].Value == "+" ? 1u : match.Groups[1].Value == "-" ? 2u : 0u;
          options |= match.Groups[2].Success ? (UInt32)EnumImapStoreOptions.Silent : 0u;
          standard = MessageFlags.None;
          foreach (String name in match.Groups[3].Value.Split(new Char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
          {
            // Each name is compared case-insensitively with a backslash plus the flag name, so
            // "\seen" maps to Seen. Any other name, such as "$Junk", is stored as a keyword.
            int bit = Array.FindIndex(sFlagBits, f => String.Equals("\\" + f, name, StringComparison.OrdinalIgnoreCase));
            if (bit >= 0)
              standard |= sFlagBits[bit];
            else
              keywords.Add(name);
          }
        }
        else
        {
          // The Flags object's standard bits use the same layout as sFlagBits.
          standard = MailKitFlags(flags.StandardFlags);
          for (UInt32 i = 0; flags.CustomFlags != null && i < flags.CustomFlags.GetCount(); i++)
          {
            keywords.Add(flags.CustomFlags.GetString(i));
          }
        }
        // The low two option bits choose the action, and 3 falls back to Set.
        StoreAction[] actions = { StoreAction.Set, StoreAction.Add, StoreAction.Remove, StoreAction.Set };
        // Recent is stripped because it cannot be stored.
        StoreFlagsRequest request = new StoreFlagsRequest(actions[options & 3], standard & ~MessageFlags.Recent);
        request.Silent = (options & (UInt32)EnumImapStoreOptions.Silent) != 0;
        foreach (String keyword in keywords)
        {
          request.Keywords.Add(keyword);
        }
        // With the UID option the numbers go to the server as UIDs. Otherwise they are sequence
        // numbers filtered by Indexes.
        if ((inOptions & (UInt32)EnumImapUIDOptions.ImapUIDOption) != 0)
          folder.Store(Uids(set), request);
        else
          folder.Store(Indexes(set, folder), request);
      });
    }

    /// <summary>
    ///   <para> Expunges the deleted messages of a UID set (UID EXPUNGE), or all deleted messages
    ///   when the set is null.</para>
    /// </summary>
    public void Expunge(ref ImapSequenceSet inSet)
    {
      ImapSequenceSet set = inSet;
      Run(EnumImapOperationCode.ExpungingMessages, delegate
      {
        // A null set expunges every \Deleted message. Otherwise only deleted messages whose UIDs
        // are in the set are removed.
        if (set == null)
          Selected().Expunge();
        else
          Selected().Expunge(Uids(set));
      });
    }

    /// <summary>
    /// The personal namespace, which the server names once the session is authenticated.
    /// </summary>
    private FolderNamespace Personal()
    {
      if (!Client.IsAuthenticated)
      {
        throw new CallNotInContextException();
      }
      // Mailboxes are created and listed under the first personal namespace the server reported.
      return Client.PersonalNamespaces[0];
    }

    private IMailFolder Root()
    {
      return Client.GetFolder(Personal());
    }

    /// <summary>
    ///   <para> Creates a mailbox; a name that holds the delimiter creates the mailboxes above it
    ///   that are missing.</para>
    /// </summary>
    public void CreateMailbox(String inName)
    {
      Run(EnumImapOperationCode.CreatingMailbox, delegate
      {
        IMailFolder parent = Root();
        // "A/B/C" with delimiter '/' makes sure A and A/B exist, then creates C under them. Each
        // is created as a folder that holds messages.
        String[] names = inName.Split(parent.DirectorySeparator);
        for (int i = 0; i < names.Length - 1; i++)
        {
          try
          {
            parent = parent.GetSubfolder(names[i]);
          }
          catch (FolderNotFoundException)
          {
            // Only a missing level is created, and an existing one is reused.
            parent = parent.Create(names[i], true);
          }
        }
        // The last name is always created, so a mailbox that already exists makes the server fail
        // the command.
        parent.Create(names[names.Length - 1], true);
      });
    }

    public void DeleteMailbox(String inName)
    {
      Run(EnumImapOperationCode.DeletingMailbox, delegate
      {
        IMailFolder folder = Client.GetFolder(inName);
        if (folder == mSelected)
        {
          // Closed first: a server may drop the connection when its selected mailbox goes.
          Watch(null);
          folder.Close(false);
        }
        // Deleted through the folder object, so a mailbox missing at lookup has already failed
        // with a NO.
        folder.Delete();
      });
    }

    public void RenameMailbox(String inOldName, String inNewName)
    {
      Run(EnumImapOperationCode.RenamingMailbox, delegate
      {
        IMailFolder folder = Client.GetFolder(inOldName);
        // "Archive/Old" with '/' moves the folder under "Archive" as "Old". A name without the
        // delimiter lands under the personal root.
        int last = inNewName.LastIndexOf(folder.DirectorySeparator);
        IMailFolder parent = last < 0 ? Root() : Client.GetFolder(inNewName.Substring(0, last));
        folder.Rename(parent, inNewName.Substring(last + 1));
      });
    }

    /// <summary>
    ///   <para> Appends a message to a mailbox; inFlags and inInternalDate ("17-Jul-1996 02:44:25
    ///   -0700") may be null. With the server's APPENDUID, ProcessStatus tells the new UID.</para>
    /// </summary>
    public void AppendMessage(String inMailbox, Flags inFlags, String inInternalDate, ref Message inMessage)
    {
      // Copied because the anonymous method cannot capture a ref parameter.
      Message message = inMessage;
      Run(EnumImapOperationCode.AppendingMessage, delegate
      {
        IMailFolder folder = Client.GetFolder(inMailbox);
        // The message's MIME content is appended, with the standard flags converted from the
        // native bit layout.
        AppendRequest request = new AppendRequest(message.Mime, inFlags == null ? MessageFlags.None : MailKitFlags(inFlags.StandardFlags));
        for (UInt32 i = 0; inFlags != null && inFlags.CustomFlags != null && i < inFlags.CustomFlags.GetCount(); i++)
        {
          request.Keywords.Add(inFlags.CustomFlags.GetString(i));
        }
        if (inInternalDate != null)
        {
          String date = inInternalDate.Trim();
          // Trims the date and puts a colon into the zone so "zzz" can read it, so a trailing
          // "+0200" becomes "+02:00".
          request.InternalDate = DateTimeOffset.ParseExact(date.Insert(date.Length - 2, ":"), "d-MMM-yyyy HH:mm:ss zzz", CultureInfo.InvariantCulture);
        }
        // Upload progress is reported through OnDataSent.
        request.TransferProgress = new Progress(this, true);
        // The UID is present only when the server returns APPENDUID, so ProcessStatus is raised
        // only then.
        UniqueId? uid = folder.Append(request);
        if (uid.HasValue)
        {
          // The command data names the target mailbox and the appended message for the handler.
          RaiseStatus(new ImapCommandData(null, inMailbox, new Message[] { message }), EnumImapStatusResponseCodes.AppendUIDCode, 0, new BeldeviaFlags(), uid.Value);
        }
      });
    }

    public void Noop()
    {
      Run(EnumImapOperationCode.SendingNOOP, delegate
      {
        Client.NoOp();
      });
    }

    /// <summary>
    ///   <para> Logs out and closes the connection.</para>
    /// </summary>
    public void Disconnect()
    {
      Run(EnumImapOperationCode.ClosingConnection, delegate
      {
        // Detached first, so no folder events are raised while the session logs out.
        Watch(null);
        // Sends LOGOUT before closing the connection.
        Client.Disconnect(true);
      });
    }
  }
}
