using System;
using System.Collections.Generic;
using System.IO;
using miNotes;

/// <summary>
/// Provides some extension methods on top of standard
/// .net BinaryWriter class
/// </summary>
public static class BinarySerializerExtensions
{
    /// <summary>
    /// Saves list to binary stream
    /// </summary>
    /// <typeparam name="T">Type for new list</typeparam>
    /// <param name="writer">A stream to save to</param>
    /// <param name="list">A list of <see cref="IBinarySerializable"/> to save</param>
    public static void WriteList<T>(this BinaryWriter writer, List<T> list) where T : IBinarySerializable
    {
        // Layout: an Int32 count followed by each item's own Write output. ReadList expects
        // exactly this order.
        writer.Write(list.Count);
        foreach (T serializable in list)
        {
            serializable.Write(writer);
        }
    }
}
