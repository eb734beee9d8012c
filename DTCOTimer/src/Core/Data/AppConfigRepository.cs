/*
 * Stores app settings as a single row in the AppConfig table. The table is created when the
 * repository is constructed. Get falls back to a default object, and Save inserts the first row or
 * overwrites that existing row.
 */
using System;
using System.Linq;

using DTCOTimer.Core.Data.Entities;

using SQLite;

namespace DTCOTimer.Core.Data
{
    public class AppConfigRepository : IDisposable
    {
        private SQLiteConnection _db;

        public AppConfigRepository(SQLiteConnection dbConnection)
        {
            _db = dbConnection;

            _db.CreateTable<AppConfigEntity>();
        }

        public AppConfigEntity Get()
        {
            AppConfigEntity result = _db
                .Table<AppConfigEntity>()
                .FirstOrDefault();

            // With no row stored, an unsaved default object is returned, so callers never get
            // null.
            if(result == null)
            {
                result = new AppConfigEntity();
            }

            return result;
        }

        public int Save(AppConfigEntity config)
        {
            AppConfigEntity entity = _db
                .Table<AppConfigEntity>()
                .FirstOrDefault();

            if(entity == null)
            {
                return _db.Insert(config);
            }

            // The existing row's Id is copied into config, so the update replaces that row and no
            // second row is added.
            config.Id = entity.Id;

            return _db.Update(config);
        }

        public void Dispose()
        {
            // This only drops the reference, and the connection stays open.
            _db = null;
            GC.SuppressFinalize(this);
        }
    }
}
