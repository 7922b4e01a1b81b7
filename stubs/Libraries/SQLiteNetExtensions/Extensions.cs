// Stands in for SQLiteNetExtensions (.Attributes, .Extensions): one-to-one children over the SQLite.Net stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SQLite.Net;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Attributes
{
    /// <summary>The property holds the primary key of an entity of ForeignType; it is indexed.</summary>
    public class ForeignKeyAttribute : SQLite.IndexedAttribute
    {
        public ForeignKeyAttribute(Type foreignType)
        {
            ForeignType = foreignType;
        }

        public Type ForeignType { get; }
    }

    /// <summary>A navigation property: not a column; loaded through the ForeignKey property of the same entity.</summary>
    public class OneToOneAttribute : SQLite.IgnoreAttribute
    {
    }
}

namespace SQLiteNetExtensions.Extensions
{
    public static class ReadOperations
    {
        public static T GetWithChildren<T>(this SQLiteConnection conn, object pk, bool recursive = false) where T : class
        {
            var element = SQLiteConnection.Run(() => conn.Inner.Get(pk, conn.Inner.GetMapping(typeof(T))));
            conn.GetChildren(element);
            return (T)element;
        }

        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn, Expression<Func<T, bool>> filter = null, bool recursive = false) where T : class
        {
            var query = conn.Table<T>();
            if (filter != null)
                query = query.Where(filter);
            var elements = query.ToList();
            foreach (var element in elements)
                conn.GetChildren(element);
            return elements;
        }

        /// <summary>
        /// Fills every [OneToOne] property with the entity whose primary key is the value of the
        /// entity's [ForeignKey(typeof(that type))] property; null when there is none.
        /// </summary>
        static void GetChildren(this SQLiteConnection conn, object element)
        {
            foreach (var (navigation, foreignKey) in Relationships.OneToOne(element.GetType()))
            {
                object child = null;
                var key = foreignKey?.GetValue(element);
                if (key != null)
                    child = SQLiteConnection.Run(() => conn.Inner.Find(key, conn.Inner.GetMapping(navigation.PropertyType)));
                navigation.SetValue(element, child);
            }
        }
    }

    /// <summary>Writes the element only, not its children (non-recursive).</summary>
    public static class WriteOperations
    {
        public static void UpdateWithChildren(this SQLiteConnection conn, object element)
        {
            conn.RefreshForeignKeys(element);
            SQLiteConnection.Run(() => conn.Inner.Update(element));
        }

        public static void InsertWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
        {
            conn.RefreshForeignKeys(element);
            SQLiteConnection.Run(() => conn.Inner.Insert(element));
        }

        /// <summary>A set [OneToOne] child puts its primary key into the entity's [ForeignKey] property.</summary>
        static void RefreshForeignKeys(this SQLiteConnection conn, object element)
        {
            foreach (var (navigation, foreignKey) in Relationships.OneToOne(element.GetType()))
            {
                var child = navigation.GetValue(element);
                if (child == null || foreignKey == null || !foreignKey.CanWrite)
                    continue;
                var pk = conn.Inner.GetMapping(navigation.PropertyType).PK;
                if (pk == null)
                    continue;
                var keyType = Nullable.GetUnderlyingType(foreignKey.PropertyType) ?? foreignKey.PropertyType;
                var value = pk.GetValue(child);
                foreignKey.SetValue(element, value == null ? null : Convert.ChangeType(value, keyType));
            }
        }
    }

    static class Relationships
    {
        /// <summary>Each [OneToOne] property of the type with its [ForeignKey] property (null if none).</summary>
        internal static IEnumerable<(PropertyInfo navigation, PropertyInfo foreignKey)> OneToOne(Type type)
        {
            var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (var navigation in properties)
            {
                if (!navigation.IsDefined(typeof(OneToOneAttribute), true) || !navigation.CanWrite)
                    continue;
                var foreignKey = properties.FirstOrDefault(p =>
                {
                    var fk = p.GetCustomAttribute<ForeignKeyAttribute>(true);
                    return fk != null && fk.ForeignType == navigation.PropertyType;
                });
                yield return (navigation, foreignKey);
            }
        }
    }
}
