using System;
using System.Linq;
using System.IO; 
using System.Xml.Serialization; 
using System.Runtime.Serialization.Formatters.Binary;
using System.IO.Compression;


namespace MathUtil
{
	public static class CompressedSerialization
	{
        /// <summary>
        /// Load object T from path in file system with a gzip compression. 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path"></param>
        /// <param name="binary"></param>
        /// <returns></returns>
        public static T Load<T>(this string path, Boolean binary = false)
        {

            try
            {
                if (path != null && File.Exists(path))
                {
                    using (var stream = new FileStream(path, FileMode.Open))
                    using (var compress = new GZipStream(stream, CompressionMode.Decompress))
                    {
                        if (!binary)
                        {
                            // xml serialization

                            var ser = new XmlSerializer(typeof(T));
                            return (T)ser.Deserialize(compress);
                        }
                        else
                        {
                            // binary serialization

                            var binaryFormatter = new BinaryFormatter();
                            return (T)binaryFormatter.Deserialize(compress);
                        }

                    }
                }
                else
                {
                    return default(T);
                }
            }
            catch
            {
                return default(T);
            }
        }


        /// <summary>
        /// Save object T into the given file in an existing directory with a gzip compression
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <param name="path"></param>
        /// <param name="binary"></param>
        /// <returns></returns>
        public static Boolean Save<T>(this T obj, string path, Boolean binary = false)
        {

            try
            {
                var info = new FileInfo(path);

                var directoryInfo = info.Directory;

                if (obj != null && directoryInfo != null && directoryInfo.Exists)
                {
                    using (var stream = new FileStream(path, FileMode.Create))
                    using (var compress = new GZipStream(stream, CompressionMode.Compress))
                    {
                        if (!binary)
                        {
                            // xml serialization

                            var ser = new XmlSerializer(typeof(T));

                            ser.Serialize(compress, obj);
                        }
                        else
                        {
                            // binary serialization

                            var binaryFormatter = new BinaryFormatter();
                            binaryFormatter.Serialize(compress, obj);
                        }
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }

        }
        public static Boolean SaveWithOutExceptions<T>(this T obj, string path, Boolean binary = false)
        {

            var info = new FileInfo(path);

            var directoryInfo = info.Directory;

            if (obj != null && directoryInfo != null && directoryInfo.Exists)
            {
                using (var stream = new FileStream(path, FileMode.Create))
                using (var compress = new GZipStream(stream, CompressionMode.Compress))
                {
                    if (!binary)
                    {
                        // xml serialization

                        var ser = new XmlSerializer(typeof(T));

                        ser.Serialize(compress, obj);
                    }
                    else
                    {
                        // binary serialization

                        var binaryFormatter = new BinaryFormatter();
                        binaryFormatter.Serialize(compress, obj);
                    }
                }
                return true;
            }
            else
            {
                return false;
            }

        }
	}
}
