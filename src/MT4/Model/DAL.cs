/*
 * Wraps an Entity Framework DbContext of type DalType and exposes the entity set for DataType
 * through Table. AddAndSave and Update both end in this class's SaveChanges, which restamps
 * modified Element rows before committing. Every failure is logged through BLL.Utils.Log and
 * rethrown unchanged.
 */
using System;
using System.Data;
using System.Data.Entity;
using System.Linq;



namespace MT4.Model 
{
    /// <summary>
    /// DataType must be a class because DbSet requires a reference type, and DalType must have a
    /// parameterless constructor.
    /// </summary>
    public class BaseDAL<DalType, DataType> : IDisposable
        where DataType : class
        where DalType : DbContext, new()
    {
        protected DalType _context;


        public BaseDAL()
        {
        }



        public DalType Context
        {
            get { return _context; }
        }


        /// <summary>
        /// 數據表
        /// </summary>
        public DbSet<DataType> Table
        {
            // Fetches the set from the context on every access, so it reflects whatever context
            // _context holds at that moment.
            get { return _context.Set<DataType>(); }
        }

        public void AddAndSave(DataType row)
        {
            try
            {
                Table.Add(row);
                // Goes through this class's SaveChanges, not the context's, so modified Element
                // rows get their stamp. A failure there is logged once inside SaveChanges and
                // again here before it is rethrown.
                SaveChanges();
            }
            catch (Exception ex)
            {
                BLL.Utils.Log(ex);
                throw;
            }
        }

        public void Update(DataType row)
        {
            try
            {
                // The row argument is never attached or touched; only changes the context already
                // tracks are written.
                SaveChanges();
            }
            catch (Exception ex)
            {
                BLL.Utils.Log(ex);
                throw;
            }

        }


        public void SaveChanges()
        {
            try
            {
                // Only entries in the Modified state are restamped; Added rows keep the TimeStamp
                // they were given when they were built.
                var modified = _context.ChangeTracker.Entries().Where(t => t.State == EntityState.Modified).ToList();

                foreach (var entry in modified)
                {
                    if (entry.Entity is Element)
                    {
                        (entry.Entity as Element).TimeStamp = DateTime.Now.ToString();
                        // For a Variable, a null FunctionParameterGuid is replaced with the fixed
                        // marker string below before the save.
                        if ( entry.Entity is Variable )
                        {
                            var variable = (entry.Entity as Variable);
                            if (variable.FunctionParameterGuid==null)
                                variable.FunctionParameterGuid = "_666_";
                        }
                    }

                }
                _context.SaveChanges();
            }
            catch (Exception ex)
            {
                BLL.Utils.Log(ex);
                throw;
            }


        }
        #region IDisposable Members

        /// <summary>
        /// 實現IDisposable
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    };
}
