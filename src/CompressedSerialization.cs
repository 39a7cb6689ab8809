/*
 * Extension methods write an object to a gzip-compressed file and read it back, using
 * XmlSerializer by default or BinaryFormatter when binary is true. Both formats use the same
 * stream chain: a FileStream wrapped in a GZipStream, with the serializer on the uncompressed
 * side. Binary loading goes through TypeBinder, which admits only types reachable from T. Load and
 * Save catch every exception and report failure as default(T) or false; SaveWithOutExceptions has
 * no catch.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO; 
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Serialization; 
using System.Runtime.Serialization.Formatters.Binary;
using System.IO.Compression;


namespace MathUtil
{
	public static class CompressedSerialization
	{
        /// <summary>
        /// Binary loading resolves only the root type and the types of its serializable fields,
        /// taken recursively; any other type in the file throws a SerializationException.
        /// </summary>
        private sealed class TypeBinder : SerializationBinder
        {
            /// <summary>
            /// Filled from the root type by Allow; BindToType searches it for each type name read
            /// from the stream.
            /// </summary>
            private readonly HashSet<Type> allowedTypes = new HashSet<Type>();

            public TypeBinder(Type root)
            {
                Allow(root);
            }

            private void Allow(Type t)
            {
                // Add returning false means the type was already seen, which also ends the
                // recursion on types that refer to themselves.
                if (t == null || !allowedTypes.Add(t))
                    return;
                Allow(t.GetElementType());
                foreach (Type g in t.GetGenericArguments())
                    Allow(g);
                // Walks the base chain with DeclaredOnly, so private fields of base classes are
                // each reached once, and skips fields marked NonSerialized. Only declared field
                // types are listed, so a field typed as a base class or interface that holds a
                // derived type makes loading fail.
                for (Type b = t; b != null; b = b.BaseType)
                    foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsNotSerialized)
                            Allow(f.FieldType);
            }

            public override Type BindToType(string assemblyName, string typeName)
            {
                // Only the simple assembly name is compared, so a different version or culture in
                // the stored name still matches.
                string simpleName = new AssemblyName(assemblyName).Name;
                foreach (Type t in allowedTypes)
                {
                    if (t.FullName == typeName && t.Assembly.GetName().Name == simpleName)
                        return t;
                }
                throw new SerializationException("unexpected type in file: " + typeName);
            }
        }

        /// <summary>
        /// Load object T from path in file system with a gzip compression. 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path"></param>
        /// <param name="binary"></param>
        /// <returns></returns>
        public static T Load<T>(this string path, Boolean binary = false)
        {

            // A null path, a missing file, bad data or a type rejected by the binder all end as
            // default(T), so callers cannot tell these cases apart.
            try
            {
                if (path != null && File.Exists(path))
                {
                    using (var stream = new FileStream(path, FileMode.Open))
                    using (var compress = new GZipStream(stream, CompressionMode.Decompress))
                    {
                        // The binder applies to the binary branch only.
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
                            binaryFormatter.Binder = new TypeBinder(typeof(T));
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
                // A null or malformed path throws here and is caught, giving false.
                var info = new FileInfo(path);

                var directoryInfo = info.Directory;

                // The target directory must already exist, since it is not created;
                // FileMode.Create overwrites an existing file.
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
                    // Reached only after both using blocks have closed the streams, so the gzip
                    // data has been written before true is returned.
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
        /// <summary>
        /// Same steps as Save but with no try/catch, so a null path, an IO error or a serialization
        /// error reaches the caller instead of becoming false.
        /// </summary>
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
