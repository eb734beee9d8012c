/*
 * Stores SmartLink records and their detail rows in two SQLite tables, and creates both tables on
 * construction. Lookups go by device name. The detail row is found through the device's Id in
 * SLId.
 */
using System;
using System.Linq;

using DTCOTimer.Core.Data.Entities;

using SQLite;

namespace DTCOTimer.Core.Data
{
    public class SmartLinkRepository : IDisposable
    {
        SQLiteConnection _db;

        public SmartLinkRepository(SQLiteConnection connection)
        {
            _db = connection;

            _db.CreateTable<SmartLinkEntity>();
            _db.CreateTable<SmartLinkInfoEntity>();
        }

        /// <summary>
        /// Returns the first row with this exact name, or null. The name is not treated as unique.
        /// </summary>
        public SmartLinkEntity Find(string name)
        {
            return _db
                .Table<SmartLinkEntity>()
                .Where(sl => sl.Name == name)
                .FirstOrDefault();
        }

        public int AddOrUpdate(SmartLinkEntity item)
        {
            // Id 0 means the row has not been saved, so it is inserted. Any other Id updates that
            // row.
            if(item.Id == 0)
            {
               return _db.Insert(item);
            }
            else
            {
                return _db.Update(item);
            }
        }

        /// <summary>
        /// Returns null when either the device or its detail row is missing.
        /// </summary>
        public SmartLinkInfoEntity GetSmartLinkInfo(string smartlinkName)
        {
            SmartLinkEntity sl = Find(smartlinkName);

            if (sl == null)
            {
                return null;
            }

            return _db
                .Table<SmartLinkInfoEntity>()
                .Where(sli => sli.SLId == sl.Id)
                .FirstOrDefault();
        }

        public int AddOrUpdateSmartLinkInfo(SmartLinkInfoEntity item)
        {
            // Only a positive Id counts as an existing row. Zero or a negative Id is inserted.
            if(item.Id > 0)
            {
                return _db.Update(item);
            }
            else
            {
                return _db.Insert(item);
            }
        }

        public void Dispose()
        {
            // The reference is dropped here but the connection is not closed.
            _db = null;
            GC.SuppressFinalize(this);
        }
    }   
}
