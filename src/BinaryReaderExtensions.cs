using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using miNotes;

/// <summary>
/// Provides some extension methods on top of standard
/// .net BinaryReader class
/// </summary>
public static class BinaryReaderExtensions
{
    /// <summary>
    /// Gets read as list of specified type
    /// </summary>
    /// <typeparam name="T">Type for new list</typeparam>
    /// <param name="reader">A stream to read from</param>
    /// <returns>A newly created list</returns>
    public static List<T> ReadList<T>(this BinaryReader reader) where T : IBinarySerializable, new()
    {
        // The count read from the stream sizes the list. Each item is created with its
        // parameterless constructor and then filled by Read, which must consume what Write
        // produced.
        int count = reader.ReadInt32();
        List<T> list = new List<T>(count);
        for (int i = 0; i < count; ++i)
        {
            T newItem = new T();
            newItem.Read(reader);
            list.Add(newItem);
        }
        return list;
    }
}
