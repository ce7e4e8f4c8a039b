using System;
using System.Data;
using System.Data.Entity;
using System.Linq;



namespace MT4.Model 
{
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
            get { return _context.Set<DataType>(); }
        }

        public void AddAndSave(DataType row)
        {
            try
            {
                Table.Add(row);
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
                var a = _context.ChangeTracker.Entries().Where(t => t.State == EntityState.Added).ToList();
                var b = _context.ChangeTracker.Entries().Where(t => t.State == EntityState.Modified).ToList();
                var c = _context.ChangeTracker.Entries().Where(t => t.State == EntityState.Deleted).ToList();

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
                var a = _context.ChangeTracker.Entries().Where(t => t.State == EntityState.Added).ToList();
                var b = _context.ChangeTracker.Entries().Where(t => t.State == EntityState.Modified).ToList();
                var c = _context.ChangeTracker.Entries().Where(t => t.State == EntityState.Deleted).ToList();

                foreach (var x in b)
                {
                    if (x.Entity is Element)
                    {
                        (x.Entity as Element).TimeStamp = DateTime.Now.ToString();
                        if ( x.Entity is Variable )
                        {
                            var var = (x.Entity as Variable);
                            if (var.FunctionParameterGuid==null)
                                var.FunctionParameterGuid = "_666_"

;                        }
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
