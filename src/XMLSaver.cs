/*
 * Saves an object to an XML file and loads it back as ObjectType with XmlSerializer. Any
 * SerializationException is logged and rethrown, and the file stream is closed either way.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

using UnityEngine;

public static class XMLSaver<ObjectType>
{
    public static void Save(object obj, string fileName)
    {
        // StreamWriter creates the file or overwrites an existing one. obj must be an ObjectType
        // for the serializer built below.
        var stream = new StreamWriter(fileName);
        try
        {
            var xmlSerializer = new XmlSerializer(typeof(ObjectType));
            xmlSerializer.Serialize(stream, obj);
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

    public static ObjectType Load(string fileName)
    {
        ObjectType obj = default(ObjectType);
        if (!File.Exists(fileName))
        {
            // A missing file yields default, which is null for reference types.
            return obj;
        }

        var stream = new StreamReader(fileName);

        try
        {
            var xmlSerializer = new XmlSerializer(typeof(ObjectType));
            obj = (ObjectType)xmlSerializer.Deserialize(XmlReader.Create(stream));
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
        return obj;
    }

}
