/*
 * Holds one note, writes and reads it field by field in binary, saves it into the shared list and
 * the notes file, and hands it to the phone's e-mail and SMS composers. Read must take the fields
 * in the order Write puts them, since the stream holds no field names.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using Microsoft.Phone.Tasks;

namespace miNotes
{
    public class Note : IBinarySerializable
    {
        public string NoteTitle { get; set; }
        public string NoteText { get; set; }
        public DateTime DateModified { get; set; }
        public DateTime DateCreated { get; set; }
        public Guid NoteID { get; set; }

        public void Write(BinaryWriter writer)
        {
            // BinaryWriter puts each string's length in front of it, which ReadString relies on,
            // and throws on a null string, so title and text must be set.
            writer.Write(NoteTitle);
            writer.Write(NoteText);
            writer.Write(DateModified.ToBinary());
            writer.Write(DateCreated.ToBinary());
            writer.Write(NoteID.ToByteArray());
        }

        public void Read(BinaryReader reader)
        {
            NoteTitle = reader.ReadString();
            NoteText = reader.ReadString();
            DateModified = DateTime.FromBinary(reader.ReadInt64());
            DateCreated = DateTime.FromBinary(reader.ReadInt64());
            // ToByteArray gives 16 bytes; if the stream ends early, ReadBytes returns fewer and
            // the Guid constructor throws.
            NoteID = new Guid(reader.ReadBytes(16));
        }

        /// <summary>
        /// The title becomes the first line of the trimmed text. The note goes first in the list, which
        /// the pages treat as index 0, and the whole list is written again.
        /// </summary>
        public void Save()
        {
            // Trimmed text "  Shop\r\nmilk" splits into "Shop", "", "milk", so the title is
            // "Shop"; empty text gives an empty title.
            NoteTitle = NoteText.Trim().Split('\r', '\n')[0];
            App.ViewModel.Notes.Insert(0, this);

            IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication();
            using (IsolatedStorageFileStream stream = isf.OpenFile(App.Filename_Notes1, FileMode.Create, FileAccess.Write))
            {
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    writer.WriteList(App.ViewModel.Notes.ToList<Note>());
                    stream.Close();
                }
            }
        }

        public void sendEmail()
        {
            var email = new EmailComposeTask();
            email.Subject = NoteTitle;
            email.Body = NoteText;
            email.Show();
        }

        public void sendSMS()
        {
            var sms = new SmsComposeTask();
            sms.Body = NoteText;
            sms.Show();
        }
    }
}
