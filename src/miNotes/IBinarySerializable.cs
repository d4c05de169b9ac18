using System.Linq;
using System.IO;

namespace miNotes
{
    /// <summary>
    /// Denotes a class that can be serialized to
    /// a binary stream
    /// </summary>
    public interface IBinarySerializable
    {
        /// <summary>
        /// Writes the object's data to the binary stream
        /// </summary>
        /// <param name="writer">A stream to write to</param>
        void Write(BinaryWriter writer);

        /// <summary>
        /// Reads the object's data from the binary stream
        /// </summary>
        /// <param name="reader">A stream to read from</param>
        void Read(BinaryReader reader);
    }
}
