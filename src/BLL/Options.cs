/*
 * Reads and writes per-culture user option rows, opening a fresh ConfigDAL<UserOption> context for
 * each call, and maps them to and from dtoOption and uxDtoOption. Every lookup matches Name
 * together with ProgramMain.Program.Culture, so one option name can hold a separate row per
 * language. The listing methods also attach enum values from Enumeration rows.
 */
namespace BLL
{
    using MT4.Model;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UxDto;

    public class Options
    {
        public Options()
        {
        }

        public string GetValue(string name)
        {
            // An absent row yields an empty string, so callers cannot tell it from an empty value.
            string value = "";
            using (var repo = new ConfigDAL<UserOption>())
            {
                var opt = repo.Table.Where(o => o.Name == name && o.Lang == ProgramMain.Program.Culture).FirstOrDefault();
                if (opt != null)
                    value = opt.Value;
            }
            return value;
        }
        
        public void SetValue(string name, string value, bool setDefault = false)
        {
            using (var repo = new ConfigDAL<UserOption>())
            {
                var opt = repo.Table.Where(o => o.Name == name && o.Lang == ProgramMain.Program.Culture).FirstOrDefault();
                // With no matching row nothing is created, and SaveChanges runs with no pending
                // changes.
                if (opt != null)
                {
                    opt.Value = value;
                    // setDefault also copies the new value into DefaultValue.
                    if (setDefault)
                        opt.DefaultValue = value;
                }
                repo.SaveChanges();
            }
        }

        public void Save(dtoOption dto)
        {
            using (var repo = new ConfigDAL<UserOption>())
            {
                var opt = repo.Table.Where(o => o.Name == dto.Name && o.Lang == ProgramMain.Program.Culture).FirstOrDefault();
                // Upsert: an existing row is updated in place, otherwise one is built from the dto
                // and added.
                if (opt != null)
                {
                    opt.Set(dto);
                }
                else
                {
                    opt = new UserOption().Set(dto);
                    repo.Table.Add(opt);
                }
                repo.SaveChanges();
            }
        }

        public void Save(List<dtoOption> dtoList)
        {
            using (var repo = new ConfigDAL<UserOption>())
            {
                // Unlike the single-item Save, unknown names are skipped, and one SaveChanges
                // commits all updates together.
                foreach (var dto in dtoList)
                {
                    var opt = repo.Table.Where(o => o.Name == dto.Name && o.Lang == ProgramMain.Program.Culture).FirstOrDefault();
                    if (opt != null)
                        opt.Set(dto);
                }
                repo.SaveChanges();
            }
        }

        public dtoOption Get(string name)
        {
            dtoOption dto = null;
            UserOption opt;
            using (var repo = new ConfigDAL<UserOption>())
            {
                opt = repo.Table.Where(o => o.Name == name && o.Lang == ProgramMain.Program.Culture).FirstOrDefault();
                if (opt != null)
                {
                    dto = new dtoOption().Set(opt);
                }
            }
            return dto;
        }
        
        public List<dtoOption> GetAll()
        {
            var list = new List<dtoOption>();
            try
            {
                using (var repo = new ConfigDAL<UserOption>())
                {
                    // Only DisplayOrder above zero is listed, highest first: orders 3, 1 and 0
                    // give the 3 row, then the 1 row, and drop the 0 row.
                    list = repo.Table.Where(o => o.DisplayOrder > 0 && o.Lang == ProgramMain.Program.Culture)
                        .OrderByDescending(o => o.DisplayOrder).ToList()
                        .ConvertAll(x => new dtoOption().Set(x));
                }
                using (var repo = new ConfigDAL<Enumeration>())
                {
                    foreach (var dto in list)
                    {
                        // EnumList gets the Value of every Enumeration row whose Name equals the
                        // option's EnumType.
                        if (!string.IsNullOrEmpty(dto.EnumType))
                            dto.EnumList = repo.Table.Where(i => i.Name == dto.EnumType).Select(i => i.Value).ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown, so the result may be empty or have partly
                // filled enum lists.
                Utils.Log(ex);
            }
            return list;
        }
        /// <summary>
        /// Same filter, order and enum filling as GetAll, but each row is copied into a uxDtoOption
        /// by Utils.Set.
        /// </summary>
        public static List<uxDtoOption> GetAllUxDto()
        {
            var list = new List<uxDtoOption>();
            try
            {
                using (var repo = new ConfigDAL<UserOption>())
                {
                    foreach (var opt in repo.Table.Where(o => o.DisplayOrder > 0 && o.Lang == ProgramMain.Program.Culture).OrderByDescending(o => o.DisplayOrder).ToList())
                    {
                        var uxDto = new uxDtoOption();
                        Utils.Set(opt, ref uxDto);
                        list.Add(uxDto);
                    }
                }
                using (var repo = new ConfigDAL<Enumeration>())
                {
                    foreach (var dto in list)
                    {
                        if (!string.IsNullOrEmpty(dto.EnumType))
                            dto.EnumList = repo.Table.Where(i => i.Name == dto.EnumType).Select(i => i.Value).ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.Log(ex);
            }
            return list;
        }
    }
}
