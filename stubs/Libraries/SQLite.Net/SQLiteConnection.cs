// Stands in for SQLite.Net-PCL (SQLite.Net, .Attributes, .Interop, .Platform.XamarinAndroid): a thin layer over sqlite-net-pcl.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace SQLite.Net.Interop
{
    public interface ISQLitePlatform
    {
    }
}

namespace SQLite.Net.Platform.XamarinAndroid
{
    public class SQLitePlatformAndroid : SQLite.Net.Interop.ISQLitePlatform
    {
    }
}

namespace SQLite.Net.Attributes
{
    // sqlite-net finds Table and Ignore through subclasses too. PrimaryKey, AutoIncrement and Column
    // it matches by exact type; ELSA.csproj binds those names to sqlite-net's own attributes.

    public class TableAttribute : SQLite.TableAttribute
    {
        public TableAttribute(string name) : base(name)
        {
        }
    }

    public class IgnoreAttribute : SQLite.IgnoreAttribute
    {
    }
}

namespace SQLite.Net
{
    using SQLite.Net.Interop;

    public class SQLiteException : Exception
    {
        public SQLiteException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>DateTime values are stored as ticks, the old library's default.</summary>
    public class SQLiteConnection
    {
        public SQLiteConnection(ISQLitePlatform sqlitePlatform, string databasePath)
        {
            Inner = Run(() => new SQLite.SQLiteConnection(databasePath, storeDateTimeAsTicks: true));
        }

        /// <summary>The sqlite-net connection underneath.</summary>
        public SQLite.SQLiteConnection Inner { get; }

        /// <summary>Runs a call into sqlite-net; its SQLiteException comes out as SQLite.Net's.</summary>
        internal static TResult Run<TResult>(Func<TResult> call)
        {
            try
            {
                return call();
            }
            catch (SQLite.SQLiteException e)
            {
                throw new SQLiteException(e.Message, e);
            }
        }

        public int CreateTable<T>()
        {
            return Run(() => Inner.CreateTable<T>() == SQLite.CreateTableResult.Created ? 1 : 0);
        }

        public TableQuery<T> Table<T>() where T : class
        {
            return new TableQuery<T>(Run(() => new SQLite.TableQuery<T>(Inner)));
        }

        public int Delete<T>(object primaryKey)
        {
            return Run(() => Inner.Delete<T>(primaryKey));
        }

        public void Close()
        {
            Run(() => { Inner.Close(); return 0; });
        }
    }

    public class TableQuery<T> : IEnumerable<T>
    {
        readonly SQLite.TableQuery<T> inner;

        internal TableQuery(SQLite.TableQuery<T> inner)
        {
            this.inner = inner;
        }

        public TableQuery<T> Where(Expression<Func<T, bool>> predExpr)
        {
            return new TableQuery<T>(SQLiteConnection.Run(() => inner.Where(predExpr)));
        }

        public int Count()
        {
            return SQLiteConnection.Run(() => inner.Count());
        }

        public T First()
        {
            return SQLiteConnection.Run(() => inner.First());
        }

        public IEnumerator<T> GetEnumerator()
        {
            return SQLiteConnection.Run(() => new List<T>(inner)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
