/*
 * Provides XML load and save helpers built on XmlSerializer, plus TCObject, a base type holding a
 * name and an index for hardware items. Each helper creates a serializer for the requested or
 * runtime type and opens the file only for the length of one call.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace ZaltaDex
{
    public class Storage
    {
        /// <summary>
        /// The using block disposes the stream once deserialization ends, whether or not it throws;
        /// the caller casts the result.
        /// </summary>
        public static object LoadXml(Type objType, string path)
        {
            XmlSerializer serializer = new XmlSerializer(objType);
            using (FileStream fileStream = File.OpenRead(path))
            {
                return serializer.Deserialize(fileStream);
            }
        }

        public static T LoadXml<T>(string path)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (FileStream fileStream = File.OpenRead(path))
            {
                return (T)serializer.Deserialize(fileStream);
            }
        }

        /// <summary>
        /// FileMode.Create overwrites an existing file. The serializer uses the object's runtime
        /// type, not the declared one.
        /// </summary>
        public static void SaveXml(object o, string path)
        {
            XmlSerializer serializer = new XmlSerializer(o.GetType());
            using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                serializer.Serialize(fileStream, o);
            }
        }
    }

    [Serializable]
    public class TCObject
    {
        protected string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        protected int index;

        public int Index
        {
            get { return index; }
            set { index = value; }
        }
    }

}
