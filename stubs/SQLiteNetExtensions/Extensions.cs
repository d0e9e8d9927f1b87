// Stand-in for SQLiteNetExtensions over sqlite-net-pcl: [TextBlob] properties kept as JSON text, and the "with children" calls.
using System.Collections;
using System.Linq.Expressions;
using System.Reflection;
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Attributes
{
    /// <summary>sqlite-net skips the property; its value is kept as JSON in the string property named here.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class TextBlobAttribute : IgnoreAttribute
    {
        public TextBlobAttribute(string textProperty) => TextProperty = textProperty;
        public string TextProperty { get; }
    }
}

namespace SQLiteNetExtensions.Extensions
{
    public static class WriteOperations
    {
        /// <summary>
        /// Only [TextBlob] properties are written here, and recursive is ignored. The library also
        /// saves related objects marked with relationship attributes; this stub inserts none.
        /// </summary>
        public static void InsertOrReplaceWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
        {
            TextBlobs.Write(element);
            conn.InsertOrReplace(element);
        }

        public static void InsertOrReplaceAllWithChildren(this SQLiteConnection conn, IEnumerable elements, bool recursive = false)
            => conn.RunInTransaction(() =>
            {
                foreach (var element in elements)
                    conn.InsertOrReplaceWithChildren(element, recursive);
            });

        /// <summary>
        /// Here recursive is ignored and only the element itself is deleted. With the library,
        /// recursive deletion also removes cascade-marked children.
        /// </summary>
        public static void Delete(this SQLiteConnection conn, object element, bool recursive) => conn.Delete(element);

        public static void DeleteAll(this SQLiteConnection conn, IEnumerable objects, bool recursive = false)
            => conn.RunInTransaction(() =>
            {
                foreach (var element in objects)
                    conn.Delete(element);
            });

        public static void DeleteAllIds<T>(this SQLiteConnection conn, IEnumerable<object> primaryKeyValues)
        {
            var ids = primaryKeyValues.ToArray();
            if (ids.Length == 0)
                return;
            var map = conn.GetMapping<T>();
            conn.Execute($"delete from \"{map.TableName}\" where \"{map.PK.Name}\" in ({string.Join(",", ids.Select(_ => "?"))})", ids);
        }
    }

    public static class ReadOperations
    {
        /// <summary>
        /// Here only [TextBlob] properties are filled from their JSON text. Relationship properties
        /// stay as they are, while the library loads them from their tables.
        /// </summary>
        public static void GetChildren<T>(this SQLiteConnection conn, T element, bool recursive = false) => TextBlobs.Read(element);

        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn, Expression<Func<T, bool>> filter = null, bool recursive = false)
            where T : new()
        {
            var query = conn.Table<T>();
            var elements = (filter == null ? query : query.Where(filter)).ToList();
            foreach (var element in elements)
                TextBlobs.Read(element);
            return elements;
        }
    }

    internal static class TextBlobs
    {
        private static IEnumerable<(PropertyInfo Property, PropertyInfo Text)> Of(Type type)
            => type.GetProperties()
                .Select(p => (Property: p, Attribute: p.GetCustomAttribute<TextBlobAttribute>(true)))
                .Where(p => p.Attribute != null)
                .Select(p => (p.Property, type.GetProperty(p.Attribute.TextProperty)));

        public static void Write(object element)
        {
            foreach (var (property, text) in Of(element.GetType()))
            {
                var value = property.GetValue(element);
                text.SetValue(element, value == null ? null : JsonConvert.SerializeObject(value));
            }
        }

        public static void Read(object element)
        {
            foreach (var (property, text) in Of(element.GetType()))
            {
                var json = (string)text.GetValue(element);
                property.SetValue(element, json == null ? null : JsonConvert.DeserializeObject(json, property.PropertyType));
            }
        }
    }
}
