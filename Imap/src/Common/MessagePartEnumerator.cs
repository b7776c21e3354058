/*
 * Walks a MIME message through the callbacks of the Beldevia.Mime.MessagePartEnumerator base class
 * and collects what they report: the subject, six contact lists, plain and Unicode text parts in
 * arrival order, the HTML body, and every data part as an attachment. Callers read the results
 * afterwards through the properties and GetAttachmentAtIndex. Data parts without a file name are
 * numbered through a counter kept as user data under mCounterKey, both on the message (the running
 * count) and on the part (its own number). PreProcessMessageParts zeroes that counter, and
 * GenerateFileName later turns a part's number into a name such as ATT2.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using Beldevia.Mime;

namespace Common
{
    /// <summary>
    /// Values are distinct single bits, so several can be combined with bitwise OR in one uint.
    /// </summary>
    enum Part : uint
    {
        kTextFlag       =   0x00000001,
        kHtmlFlag       =   0x00000002,
        kInlineFlag     =   0x00000004,
        kAttachmentFlag =   0x00000008       
    }

    enum PartType : uint
    {
        kHtmlPart           =   0,
        kAlternativePart    =   1
    }

    class MessagePartEnumerator : Beldevia.Mime.MessagePartEnumerator
    {

        #region Constructors

        /// <summary>
        /// Only allocates the collections and fixes the user-data key. The subject and contact
        /// lists stay null until the callbacks fill them, so until then Subject returns null and
        /// the address properties return empty strings.
        /// </summary>
        public MessagePartEnumerator(Beldevia.Mime.Message message) : 
            base(message)
        {
            // allocate storage
            mCounterKey = 777;
            mAttachments = new List<Beldevia.Mime.MessagePart>();
            mTextParts = new System.Collections.ArrayList();
            mHtmlPart = "";
        }

        #endregion

        #region Properties

        public String Subject
        {
            get
            {
                return mSubject;
            }
        }

        /// <summary>
        /// This and the five address properties below work the same way: an empty string when
        /// OnContacts never stored a list for the field, otherwise the list formatted by
        /// GetContactStorage, rebuilt on every read.
        /// </summary>
        public string From
        {
            get
            {
                if (mContactFrom != null)
                    return this.GetContactStorage(ref mContactFrom);
                else
                    return "";
            }
        }

        public string To
        {
            get
            {
                if (mContactTo != null)
                    return this.GetContactStorage(ref mContactTo);
                else
                    return "";
            }
        }

        public string Sender
        {
            get
            {
                if (mContactSender != null)
                    return this.GetContactStorage(ref mContactSender);
                else
                    return "";
            }
        }

        public string ReplyTo
        {
            get
            {
                if (mContactReplyTo != null)
                    return this.GetContactStorage(ref mContactReplyTo);
                else
                    return "";
            }
        }

        public string BCC
        {
            get
            {
                if (mContactBCC != null)
                    return this.GetContactStorage(ref mContactBCC);
                else
                    return "";
            }
        }

        public string CC
        {
            get
            {
                if (mContactCC != null)
                    return this.GetContactStorage(ref mContactCC);
                else
                    return "";
            }
        }

        /// <summary>
        /// Empty string until an HTML part is reported.
        /// </summary>
        public String Html
        {
            get
            {
                return mHtmlPart;
            }
        }

        /// <summary>
        /// Concatenates the text parts in the order the callbacks added them, with no separator.
        /// Parts whose Text is null are skipped, and because of the exact type comparison a part of
        /// any other type, including a derived one, adds nothing.
        /// </summary>
        public String Text
        {
            get
            {
                string part_text = "";

                foreach (PartData part in mTextParts)
                {
                    if (part.GetType() == typeof(PlainTextPartData))
                    {
                        PlainTextPartData text_data = (PlainTextPartData)part;
                        if (text_data.Text != null)
                            part_text += text_data.Text.ToString();
                    }

                    else if (part.GetType() == typeof(UnicodeTextPartData))
                    {
                        UnicodeTextPartData text_data = (UnicodeTextPartData)part;
                        if (text_data.Text != null)
                            part_text += text_data.Text;
                    }
                }

                return part_text;
            }
        }

        public int AttachmentsCount
        {
            get
            {
                return mAttachments.Count;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// inIndex must lie between 0 and AttachmentsCount - 1, or the list indexer throws.
        /// outFileName is always assigned, from the part's headers or, when they give none, from
        /// GenerateFileName. outData and outContentID keep the caller's values when the part has no
        /// data or no content ID.
        /// </summary>
        public void GetAttachmentAtIndex(int inIndex, ref byte[] outData, ref string outFileName, ref string outContentID)
        {
            Beldevia.Mime.PartData attachment_data = null;

            mAttachments[inIndex].GetData(ref attachment_data);
            // Parts in mAttachments come only from OnDataPart, so their data is expected to be
            // DataPartData.
            Beldevia.Mime.DataPartData attachment_part_data = (Beldevia.Mime.DataPartData)attachment_data;

            outFileName = GetFileName(ref attachment_part_data);

            if (outFileName.Length == 0)
                outFileName = this.GenerateFileName(mAttachments[inIndex]);

            if (attachment_part_data.Data != null)
                outData     = attachment_part_data.Data;

            if (attachment_part_data.ContentID != null)
                outContentID = attachment_part_data.ContentID;


            // Pairs with the GetData call at the start of the method.
            mAttachments[inIndex].ReleaseData(ref attachment_data);
        }

        #endregion

        #region Private and Protected methods

        /// <summary>
        /// Builds one line from the list: each entry becomes "name - address; ", "name; " or
        /// "address; ", depending on which is non-empty, and entries with both empty are dropped.
        /// For example, entries (N, A) and ("", B) give "N - A; B; ". The trailing "; " is kept,
        /// and an empty list gives an empty string.
        /// </summary>
        private string GetContactStorage(ref Beldevia.Mime.ContactList inContactList)
        {
            string contact_string = "";

            // process contacts
            uint count = inContactList.GetCount();
            if (count > 0)
            {
                for (uint i = 0; i < count; ++i)
                {
                    string contact_name = inContactList.GetName(i, 0);

                    string contact_address = inContactList.GetAddress(i, 0);

                    // add contact to the list passed
                    if (contact_name.Length > 0 && contact_address.Length > 0)
                    {
                        contact_string += contact_name + " - " + contact_address + "; ";
                    }

                    else if (contact_name.Length > 0 && contact_address.Length == 0)
                    {
                        contact_string += contact_name + "; ";
                    }

                    else if (contact_name.Length == 0 && contact_address.Length > 0)
                    {
                        contact_string += contact_address + "; ";
                    }
                }
            }

            return contact_string;
        }

        //
        // Overridden from PartEnumerator
        //
        protected override void OnContacts(
            ContactList inContactList,
            uint        inOptions)
        {
            // Only the six listed field types are stored. Any other inOptions value is ignored,
            // and a second list for the same field replaces the first.
            switch (inOptions)
            {
                case ((uint)EnumMessageFieldType.From):
                    mContactFrom = inContactList;
                    break;

                case ((uint)EnumMessageFieldType.To):
                    mContactTo = inContactList;
                    break;

                case ((uint)EnumMessageFieldType.Sender):
                    mContactSender = inContactList;
                    break;

                case ((uint)EnumMessageFieldType.ReplyTo):
                    mContactReplyTo = inContactList;
                    break;

                case ((uint)EnumMessageFieldType.CC):
                    mContactCC = inContactList;
                    break;

                case ((uint)EnumMessageFieldType.BCC):
                    mContactBCC = inContactList;
                    break;
            }
        }


        protected override void OnSubject(String inSubject)
        {
            // Just save the subject
            mSubject = inSubject;
        }


        protected override void OnPlainTextPart(
            MessagePart         inPart,
            PlainTextPartData   inPartData)
        {
            // Plain and Unicode text parts share mTextParts so that Text can keep their original
            // order.
            mTextParts.Add(inPartData);
        }


        protected override void OnHtmlTextPart(
            MessagePart         inPart,
            HtmlTextPartData    inPartData)
        {
            // The part data holds the HTML as UTF-8, whatever the part's charset was. Only the
            // last HTML part is kept.
            UTF8Encoding utf8_encoder = new UTF8Encoding();
            mHtmlPart = utf8_encoder.GetString(inPartData.Html);
        }


        protected override void OnUnicodePlainTextPart(
            MessagePart         inPart,
            UnicodeTextPartData inPartData)
        {
            mTextParts.Add(inPartData);
        }


        protected override void OnDataPart(
            MessagePart     inPart,
            DataPartData    inPartData)
        {
            // Every data part is kept as an attachment, named or not; only unnamed parts take a
            // counter number.
            mAttachments.Add(inPart);

            string filename = GetFileName(ref inPartData);
            if (filename.Length == 0)
            {
                uint part_counter = 0;
                byte[] part_counter_bytes = new Byte[sizeof(uint)];

                // set unique data to identify the part when necessary
                mMessage.GetUserData(mCounterKey, ref part_counter_bytes);
                part_counter = BitConverter.ToUInt32(part_counter_bytes, 0);
                ++part_counter;
                mMessage.SetUserData(mCounterKey, BitConverter.GetBytes(part_counter));
                inPart.SetUserData(mCounterKey, BitConverter.GetBytes(part_counter));
            }
        }


        private void OnPart(ref CompositePartData inPartData)
        {
        }


        protected override void OnCompositePartStart(
            MessagePart         inPart, 
            CompositePartData   inPartData)
        {
            OnPart(ref inPartData);
        }


        protected override void OnCompositePartEnd(
            MessagePart         inPart,
            CompositePartData   inPartData)
        {
            OnPart(ref inPartData);
        }



        /// <summary>
        /// Zeroing the message counter before parts are reported makes the first unnamed part get
        /// 1, whatever value the message held before.
        /// </summary>
        protected override void PreProcessMessageParts()
        {
            uint part_counter = 0;
            mMessage.SetUserData(mCounterKey, BitConverter.GetBytes(part_counter));
        }


        protected override void PostProcessMessageParts()
        {
            // Resets only the message counter. The numbers already stored on the parts stay in
            // place for GenerateFileName.
            mMessage.SetUserData(mCounterKey, BitConverter.GetBytes(0));
        }


        /// <summary>
        /// Prefers the filename parameter of Content-Disposition and falls back to the name
        /// parameter of Content-Type when that header is absent or lacks the parameter. Returns an
        /// empty string rather than null when neither has one, which callers test with Length == 0.
        /// </summary>
        string GetFileName(ref DataPartData inPartData)
        {
            // File name can be contained both in Content-Type
            // Content-Disposition headers.  First, look for Content-Disposition.

            string    filename   = null;

            if (null != inPartData.ContentDisposition)
            {
                filename = inPartData.ContentDisposition.FindParameterValue("filename", 0);
            }

            if (null == filename)
            {
                ContentField type     = inPartData.ContentType;
                filename = type.FindParameterValue("name", 0);
            }

            return filename ?? "";
        }


        /// <summary>
        /// Reads back the number OnDataPart stored on this part under mCounterKey and formats it in
        /// decimal, so number 12 gives ATT12.
        /// </summary>
        string GenerateFileName(MessagePart inPart)
        {
            byte[] part_counter_bytes = new Byte[sizeof(uint)];

            // get stored user data
            inPart.GetUserData(mCounterKey, ref part_counter_bytes);
            uint part_counter = BitConverter.ToUInt32(part_counter_bytes, 0);

            string filename = String.Format("ATT{0:D}", part_counter);

            return filename;
        }

        #endregion

        #region Data members

        /// <summary>
        /// Key under which the counter is kept both on the message and on each unnamed data part;
        /// OnDataPart and GenerateFileName must use the same key.
        /// </summary>
        private uint mCounterKey;

        private string          mSubject;

        private Beldevia.Mime.ContactList     mContactFrom;

        private Beldevia.Mime.ContactList     mContactTo;

        private Beldevia.Mime.ContactList     mContactSender;

        private Beldevia.Mime.ContactList     mContactReplyTo;

        private Beldevia.Mime.ContactList     mContactBCC;

        private Beldevia.Mime.ContactList     mContactCC;

        private String          mHtmlPart;

        /// <summary>
        /// Holds PlainTextPartData and UnicodeTextPartData objects mixed in arrival order; Text
        /// tells them apart by type.
        /// </summary>
        private System.Collections.ArrayList     mTextParts;

        private List<Beldevia.Mime.MessagePart> mAttachments;

        #endregion
    };
}
