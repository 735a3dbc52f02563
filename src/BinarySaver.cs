/*
 * Writes any serializable object graph to a file with BinaryFormatter and reads it back as an
 * object the caller must cast. Serialization failures are logged and rethrown, and the file stream
 * is closed in either case.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine;

public static class BinarySaver
{

    public static void Save(object obj, string fileName)
    {
        // FileMode.Create makes a new file or truncates an existing one.
        var stream = new FileStream(fileName, FileMode.Create);

        var formatter = new BinaryFormatter();

        try
        {
            formatter.Serialize(stream, obj);
        }
        catch (SerializationException e)
        {
            Debug.Log("Failed to serialize. Reason: " + e.Message);
            throw;
        }
        finally
        {
            stream.Close();
        }
    }

    public static object Load(string fileName)
    {
        if (!File.Exists(fileName))
        {
            // A missing file yields null rather than an exception.
            return null;
        }

        var stream = new FileStream(fileName, FileMode.Open);

        object data = null;
        try
        {
            var formatter = new BinaryFormatter();
            data = formatter.Deserialize(stream);
        }
        catch (SerializationException e)
        {
            Debug.Log("Failed to deserialize. Reason: " + e.Message);
            throw;
        }
        finally
        {
            stream.Close();
        }
        return data;
    }
}
