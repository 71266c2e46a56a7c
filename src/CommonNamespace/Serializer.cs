/*
 * Static XML persistence helpers built on XmlSerializer that report failure through return values
 * instead of exceptions: Save returns false and Load returns null.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace CommonNamespace
{
    public static class Serializer
    {
        public static bool Save(object obj, string filename)
        {
            StreamWriter sw = null;

            try
            {
                XmlSerializer serializer = new XmlSerializer(obj.GetType());
                // StreamWriter creates or overwrites the file; serializing into its BaseStream
                // lets XmlSerializer write the bytes and the encoding declaration itself.
                sw = new StreamWriter(filename);

                serializer.Serialize(sw.BaseStream, obj);
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                    sw = null;
                }
            }
            return true;
        }

        public static object Load(Type t, string filename)
        {
            StreamReader sr = null;

            try
            {
                XmlSerializer serializer = new XmlSerializer(t);
                sr = new StreamReader(filename);

                object obj = serializer.Deserialize(sr.BaseStream);
                sr.Close();
                // Clearing the reader after closing it stops the finally block from closing it a
                // second time.
                sr = null;

                return obj;
            }
            catch (Exception)
            {
                // A missing file, malformed XML or a type mismatch all end here and return null.
                return null;
            }
            finally
            {
                if (sr != null)
                    sr.Close();
            }
        }
    }
}
