/*
 * Makes copies of object graphs in two ways. DeepClone round-trips the object through a
 * DataContractSerializer in memory. CopyFields walks fields and array elements by reflection, and
 * a per-call table of originals to copies keeps shared references and cycles pointing at a single
 * copy.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Resources2;

namespace Cloning
{
    internal class ObjectCloner
    {
        public static T DeepClone<T>(T source)
        {
            // The check uses the static type T, not the runtime type, and runs before the null
            // check, so even a null source throws when T is not marked serializable.
            if (!typeof(T).IsSerializable)
            {
                throw new ArgumentException(ResourceTable.GetText(32), ResourceTable.GetText(96));
            }

            if (ReferenceEquals(source, null))
            {
                return default(T);
            }

            // The serializer is built for the runtime type, so a derived instance passed as a
            // base-typed T is written and read back as its own type.
            XmlObjectSerializer serializer = new DataContractSerializer(source.GetType());
            Stream stream = new MemoryStream();
            using (stream)
            {
                serializer.WriteObject(stream, source);
                // WriteObject leaves the position at the end of the stream, so without rewinding,
                // ReadObject would find nothing to read.
                stream.Seek(0, SeekOrigin.Begin);
                return (T)serializer.ReadObject(stream);
            }
        }

        /// <summary>
        /// Recursive field-by-field copy. Null, strings and value types are returned as they are,
        /// one-dimensional arrays element by element. Other types need a public parameterless constructor.
        /// </summary>
        public static T CopyFields<T>(T original)
        {
            // A new table for each top-level call means copies are never shared between separate
            // CopyFields calls.
            return CopyFields(original, new ConditionalWeakTable<object, object>());
        }

        private static T CopyFields<T>(T original, ConditionalWeakTable<object, object> copies)
        {
            // Value types are returned without walking their fields, so reference-type fields
            // inside a struct still point at the original objects.
            if (original == null || original is string || original.GetType().IsValueType)
            {
                return original;
            }

            object existing;
            // The table matches keys by reference identity, so an object reached twice, for
            // example as two array elements, yields one copy reached twice.
            if (copies.TryGetValue(original, out existing))
            {
                return (T)existing;
            }

            var array = original as Array;
            if (array != null)
            {
                var arrayCopy = (Array)array.Clone();
                // The copy is registered before its elements are visited, so an element that
                // refers back to this array gets the copy instead of starting endless recursion.
                copies.Add(original, arrayCopy);
                for (int index = 0; index < array.Length; index++)
                {
                    arrayCopy.SetValue(CopyFields(array.GetValue(index), copies), index);
                }
                return (T)(object)arrayCopy;
            }

            var copy = Activator.CreateInstance(original.GetType());
            // Registering before the field loop is what ends cycles: if A.b is B and B.a is A,
            // copying B.a finds A's unfinished copy in the table.
            copies.Add(original, copy);
            var type = original.GetType();
            // Private fields declared in base classes are not returned here, so those fields keep
            // whatever the constructor set.
            var fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var field in fields)
            {
                try
                {
                    // Any failure is swallowed and that field keeps its constructor value.
                    field.SetValue(copy, CopyFields(field.GetValue(original), copies));
                }
                catch
                {
                }
            }

            return (T)copy;
        }
    }
}
