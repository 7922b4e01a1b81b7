/*
 * Declares storage operations over SQLite.Net: saving entities that carry an ID, fetching or
 * deleting one item by ID, listing all items of a type, a few type-specific calls, reloading and
 * raw connection access.
 */
using System.Collections.Generic;
using ELSA.Entities;
using SQLite.Net;

namespace ELSA.Services
{
    public interface IDatabaseService
    {
        int SaveItem<T>(T item) where T : IEntity;
        int DeleteItem<T>(int id) where T : class;
        void DeleteBuchung(ActionBuchung buchung);
        T GetItem<T>(int id) where T : class;
        IEnumerable<T> GetItems<T>() where T : class;
        int GetNewRangForSchlag(ResourceSchlag schlag);
        void Reload();
        SQLiteConnection GetConnection();
    }
}
