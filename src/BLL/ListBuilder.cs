/*
 * Builds the pick lists, autocomplete values and designer menus that the UI shows by querying two
 * data layers: ConfigDAL for Enumeration and TreeView rows, and PlatformDAL for Variable and
 * Function rows. Each method opens its own DAL in a using block and pulls rows. It drops repeated
 * names or values, keeping the first one seen, and returns either plain string lists or
 * uxDtoChooseItem lists tagged with a list title and display order. Two results are cached in
 * static fields, so every instance shares them: the full enumeration list and the choose lists for
 * one system. Save writes one user list back, replacing its rows.
 */
using System;
using System.Collections.Generic;
using AutoMapper;
using MT4.Model;
using ProgramMain;
using ShellInterface;
using UxDto;
using System.Linq;

namespace BLL
{
    /// <summary>
    /// Holds no per-instance state; every instance reads and refreshes the same static caches
    /// below.
    /// </summary>
    public class ListBuilder : IListBuilder
    {
        /// <summary>
        /// Cache behind GetAllEnumerations. It is filled on the first call or on refresh and handed
        /// out as the same instance each time, so a caller that changes it changes it for every
        /// other caller.
        /// </summary>
        private static List<uxDtoChooseItem> _list = new List<uxDtoChooseItem>();
        /// <summary>
        /// Cache behind GetAllChooseLists, valid only for the system held in _chooseListsSystem. It
        /// is replaced with a new list object when a different system is requested.
        /// </summary>
        private static List<List<uxDtoChooseItem>> _chooseLists = new List<List<uxDtoChooseItem>>(); 
        /// <summary>
        /// Key that says which systemGuid the _chooseLists cache was built for.
        /// </summary>
        private static string _chooseListsSystem;

        /// <summary>
        /// A List that also carries a public DisplayOrder field, which starts at 0.
        /// </summary>
        public class OrderedList<T> : List<T>
        {
            public int DisplayOrder = 0; 
        }

        #region functions for designer
        /// <summary>
        /// Returns the "function" group of designer menu rows for Program.Culture, sorted by
        /// DisplayOrder. It returns an empty list when no rows match.
        /// </summary>
        public List<TreeView> GetTreeViewMenus()
        {
            List<TreeView> menuItems = null;

            using (var dal = new ConfigDAL<TreeView>())
            {
                // Only the culture filter runs in the query; the rows are materialized here, so
                // the group filter and the sort below run in memory.
                var items =
                    dal.Table.Where(i => i.Lang == Program.Culture)
                        .ToList();
                menuItems =
                    items.Where(t => t.GroupName.Equals("function"))
                        .OrderBy(t => t.DisplayOrder)
                        .ToList();

            }

            return menuItems;
        }

        /// <summary>
        /// Runs the same query as GetTreeViewMenus. Each row is then passed to Utils.Set together
        /// with a new uxDtoTreeView, and the results are returned in the same DisplayOrder
        /// sequence.
        /// </summary>
        public List<uxDtoTreeView> GetTreeViewMenusUxDto()
        {
            List<TreeView> menuItems = null;

            using (var dal = new ConfigDAL<TreeView>())
            {
                var items =
                   dal.Table.Where(i => i.Lang == Program.Culture)
                       .ToList();
                menuItems =
                    items.Where(t => t.GroupName.Equals("function"))
                        .OrderBy(t => t.DisplayOrder)
                        .ToList();
            }

            var ux = new List<uxDtoTreeView>();
            foreach (var item in menuItems)
            {
                var tree = new uxDtoTreeView();
                Utils.Set(item, ref tree);
                ux.Add(tree);
            }
            return ux;
        }

        #endregion functions for designer

        #region new
        /// <summary>
        /// Choose item
        /// </summary>
        public List<List<uxDtoChooseItem>> GetChooseLists(string guid, string drawingGuid)
        {
            // Builds the lists offered when choosing a value for the variable whose ElementGuid is
            // guid; an unknown guid gives an empty result. Later lists are inserted at the front,
            // so the final order is bar, prices, the variable's own enumeration, then "All".
            // Example with all four present: [All], then [enum, All], then [prices, enum, All],
            // then [bar, prices, enum, All].
            var chooseLists = new List < List < uxDtoChooseItem>>();
            

            using (var dal = new PlatformDAL<Variable>())
            {
                var variable = dal.Table.FirstOrDefault(el => el.ElementGuid == guid);
                if (variable != null)
                {
                    //1. all local
                    var vars = dal.Table.Where(el => el.DataType == variable.DataType && el.Category != "").ToList();
                    // "All" holds every variable of the same DataType whose Category is non-empty.
                    // Only the first row per Name is kept, and every item gets DisplayOrder 5.
                    if (vars.Count() > 0)
                    {
                        var names = new List<string>();
                        var items = new List<uxDtoChooseItem>();
                        foreach (var v in vars)
                        {
                            if (names.Contains(v.Name)) continue;
                            names.Add(v.Name);
                            items.Add(new uxDtoChooseItem { ListName = "All", Name = v.Name, Type = v.DataType, Source = v.Platform, Author = v.Author, Tooltip = v.ToolTip, DisplayOrder = 5 });
                        }
                        chooseLists.Add(items);
                    }

                    Function func = null;
                    if (variable != null && drawingGuid != "")
                    {
                        //local variable names
                        using (var dao = new PlatformDAL<Function>())
                        {
                            func = dao.Table.FirstOrDefault(el => el.ElementGuid == drawingGuid);

                            if (func != null)
                            {
                                var tree = new dtoFunction(func);
                                var uxFunc = Program.Mapper.Map<uxDtoFunction>(tree);
                            }
                        }
                    }

                    // The enumeration key defaults to the variable's Name; a non-blank EnumName in
                    // the variable row takes precedence.
                    var enumName = variable.Name;
                    if (!string.IsNullOrWhiteSpace(variable.EnumName)) enumName = variable.EnumName; //if enum name in var table, use it

                    using (var enumDal = new ConfigDAL<Enumeration>())
                    {
                        // This is a prefix match, so a key "ma" also picks up enumerations named
                        // "ma.period" or "mama". Rows are deduped by Value in DisplayOrder order,
                        // and each item keeps its row's DisplayOrder. ListName comes from
                        // variable.EnumName even when the key came from Name, so it can be blank.
                        var enums = enumDal.Table.Where(c => c.Name.StartsWith(enumName)).OrderBy(c => c.DisplayOrder);
                        if (enums.Count() > 0)
                        {
                            var values = new List<string>();
                            var items = new List<uxDtoChooseItem>();
                            foreach (var enumeration in enums)
                            {
                                if (values.Contains(enumeration.Value)) continue;
                                values.Add(enumeration.Value);
                                items.Add(new uxDtoChooseItem { ListName = variable.EnumName, Name = enumeration.Value, Type = variable.DataType, Source = variable.Platform, Author = variable.Author, Tooltip = variable.ToolTip, DisplayOrder = enumeration.DisplayOrder.Value });
                            }
                            chooseLists.Insert(0, items);

                            //fix price type
                            enums = enumDal.Table.Where(c => c.Name == "prices").OrderBy(c => c.DisplayOrder);
                            // The prices and bar lists are built only when the prefix match found
                            // rows. Their items take type, source, author and tooltip from the
                            // variable, not from the enumeration rows.
                            if (enums.Count() > 0)
                            {
                                values = new List<string>();
                                items = new List<uxDtoChooseItem>();
                                foreach (var enumeration in enums)
                                {
                                    if (values.Contains(enumeration.Value)) continue;
                                    values.Add(enumeration.Value);
                                    items.Add(new uxDtoChooseItem { ListName = variable.EnumName, Name = enumeration.Value, Type = variable.DataType, Source = variable.Platform, Author = variable.Author, Tooltip = variable.ToolTip, DisplayOrder = enumeration.DisplayOrder.Value });
                                }
                                chooseLists.Insert(0, items);
                            }

                            //Bar
                            enums = enumDal.Table.Where(c => c.Name == "bar").OrderBy(c => c.DisplayOrder);
                            if (enums.Count() > 0)
                            {
                                values = new List<string>();
                                items = new List<uxDtoChooseItem>();
                                foreach (var enumeration in enums)
                                {
                                    if (values.Contains(enumeration.Value)) continue;
                                    values.Add(enumeration.Value);
                                    items.Add(new uxDtoChooseItem { ListName = variable.EnumName, Name = enumeration.Value, Type = variable.DataType, Source = variable.Platform, Author = variable.Author, Tooltip = variable.ToolTip, DisplayOrder = enumeration.DisplayOrder.Value });
                                }
                                // Inserting at index 0 puts bar ahead of prices and of the
                                // variable's own list.
                                chooseLists.Insert(0, items);
                            }
                        }  
                    }
                }
            }

            return chooseLists;
        }
           

        /// <summary>
        /// Load all 
        /// </summary>
        public List<List<uxDtoChooseItem>> GetAllChooseLists(string systemGuid)
        {
            // The cache is used only when it is non-empty and was built for this systemGuid. A
            // system with no variables, functions or enumerations is therefore queried again on
            // every call.
            if (_chooseLists.Count > 0 && _chooseListsSystem == systemGuid) return _chooseLists;
            // A fresh list object is created rather than calling Clear, so a list already returned
            // to an earlier caller for another system is left as it was.
            _chooseLists = new List<List<uxDtoChooseItem>>();
            _chooseListsSystem = systemGuid;
           
            //Variables
            using (var dal = new PlatformDAL<Variable>())
            {
                // Variables of the system come first: titled through _T, deduped by Name,
                // DisplayOrder 10. Functions follow with DisplayOrder 20 and use their ReturnType
                // as Type.
                var vars = dal.Table.Where(el => el.SystemGuid == systemGuid).ToList();
                if (vars.Count() > 0)
                {
                    var list = new List<string>();
                    var items = new List<uxDtoChooseItem>();
                    foreach (var v in vars)
                    {
                        if (list.Contains(v.Name)) continue;
                        list.Add(v.Name);
                        items.Add(new uxDtoChooseItem { ListName = _T("Variables") , Name = v.Name, Type = v.DataType, Source = v.Platform, Author = v.Author, Tooltip = v.ToolTip, DisplayOrder = 10 });
                    }
                    _chooseLists.Add(items);
                }
            }

            //functions
            using (var dal = new PlatformDAL<Function>())
            {
                var functions = dal.Table.Where(el => el.SystemGuid == systemGuid).ToList();
                if (functions.Count() > 0)
                {
                    var names = new List<string>();
                    var items = new List<uxDtoChooseItem>();
                    foreach (var v in functions)
                    {
                        if (names.Contains(v.Name)) continue;
                        names.Add(v.Name);
                        items.Add(new uxDtoChooseItem { ListName = _T("Functions"), Name = v.Name, Type = v.ReturnType, Source = v.Platform, Author = v.Author, Tooltip = v.ToolTip, DisplayOrder = 20 });
                    }
                    _chooseLists.Add(items);
                }
            }

            //PickLists
            using (var dal = new ConfigDAL<Enumeration>())
            {
                // Every enumeration row, whatever its list name or platform, goes into one
                // "PickList" list deduped by Value. Two lists that share a value therefore show it
                // once, and Tooltip carries the enumeration's Name.
                var enumerations = dal.Table.OrderBy(c => c.DisplayOrder);
                if (enumerations.Count() > 0)
                {
                    var names = new List<string>();
                    var items = new List<uxDtoChooseItem>();
                    foreach (var v in enumerations)
                    {
                        if (names.Contains(v.Value)) continue;
                        names.Add(v.Value);
                        items.Add(new uxDtoChooseItem { ListName = "PickList", Name = v.Value, Type = v.EnumType, Source = "dalsafen", Author = "dalsafen", Tooltip = v.Name, DisplayOrder = 30 });
                    }
                    // PickList is inserted at 0, then prices and bar are also inserted at 0. With
                    // all five present the final indexes are 0 bar, 1 prices, 2 PickList, 3
                    // Variables, 4 Functions.
                    _chooseLists.Insert(0, items);

                    //fix price type
                    enumerations = dal.Table.Where(c => c.Name == "prices").OrderBy(c => c.DisplayOrder);
                    // The prices and bar lists are built only when the enumeration table has rows
                    // at all, and their items carry no Type.
                    if (enumerations.Count() > 0)
                    {
                        names = new List<string>();
                        items = new List<uxDtoChooseItem>();
                        foreach (var v in enumerations)
                        {
                            if (names.Contains(v.Value)) continue;
                            names.Add(v.Value);
                            items.Add(new uxDtoChooseItem { ListName = _T("Prices"), Name = v.Value, Source = "dalsafen", Author = "dalsafen", Tooltip = v.Name, DisplayOrder = 40 });
                        }
                        _chooseLists.Insert(0, items);
                    }

                    //Bar
                    enumerations = dal.Table.Where(c => c.Name == "bar").OrderBy(c => c.DisplayOrder);
                    if (enumerations.Count() > 0)
                    {
                        names = new List<string>();
                        items = new List<uxDtoChooseItem>();
                        foreach (var v in enumerations)
                        {
                            if (names.Contains(v.Value)) continue;
                            names.Add(v.Value);
                            items.Add(new uxDtoChooseItem { ListName = _T("Bar"), Name = v.Value, Source = "dalsafen", Author = "dalsafen", Tooltip = v.Name, DisplayOrder = 50 });
                        }
                        _chooseLists.Insert(0, items);
                    }
                }  
            }
            
            return _chooseLists;
        }

        /// <summary>
        /// Gives the same result as GetEnumeration for the variable with this ElementGuid.
        /// </summary>
        public List<string> GetAutoCompleteList(string guid)
        {
            return GetEnumeration(guid);
        }

        #endregion new

        /// <summary>
        /// Returns allowed values for a function parameter from the first enumeration source that
        /// has rows. The sources are tried in this order: enumName, "functionName.parameterName",
        /// functionName, then parameterName. Example: with enumName empty, functionName "iMA" and
        /// parameterName "period", rows named "iMA.period" win if any exist, and rows named "iMA"
        /// or "period" are then never read.
        /// </summary>
        public List<string> GetParameterEnumeration(string enumName, string functionName, string parameterName, string dataType)
        {
            var values = new List<string>();

            using (var dal = new ConfigDAL<Enumeration>())
            {
                var confs = new List<Enumeration>();
                
                //1.  the structure has parameter's enumeration field
                if ( !string.IsNullOrEmpty(enumName) )  confs = dal.Table.Where(c => c.Name == enumName).OrderBy(c => c.DisplayOrder).ToList();
                // A null or empty enumName skips the first query, which leaves confs empty so the
                // chain moves on to the next source.
                if (confs.Count() > 0)
                {
                    foreach (var conf in confs)
                    {
                        if (!values.Contains(conf.Value)) values.Add(conf.Value);
                    }
                }
                else
                {
                    //2.  name with function suffix
                    confs = dal.Table.Where(c => c.Name == functionName + "."+parameterName).OrderBy(c => c.DisplayOrder).ToList();
                    if (confs.Count() > 0)
                    {
                        foreach (var conf in confs)
                        {
                            if (!values.Contains(conf.Value)) values.Add(conf.Value);
                        }
                    }
                    else
                    {
                        //3.  function name
                        confs = dal.Table.Where(c => c.Name == functionName).OrderBy(c => c.DisplayOrder).ToList();
                        if (confs.Count() > 0)
                        {
                            foreach (var conf in confs)
                            {
                                if (!values.Contains(conf.Value)) values.Add(conf.Value);
                            }
                        }
                        else
                        {
                            //4.  parameter name
                            confs = dal.Table.Where(c => c.Name == parameterName).OrderBy(c => c.DisplayOrder).ToList();
                            if (confs.Count() > 0)
                            {
                                foreach (var conf in confs)
                                {
                                    if (!values.Contains(conf.Value)) values.Add(conf.Value);
                                }
                            }
                        }
                    }
                }

            }

            // Only when no enumeration source gave a value are variable names offered instead:
            // those with the given dataType in the currently selected system.
            if (values.Count == 0)
            {
                using (var dal = new PlatformDAL<Variable>())
                {
                    string sysname = Program.SelectedSystemName;
                    var vars = dal.Table.Where(el => el.DataType == dataType && el.SystemName == sysname).ToList();
                    if (vars.Count() > 0)
                    {
                        foreach (var v in vars)
                        {
                            if (!values.Contains(v.Name)) values.Add(v.Name);
                        }
                    }
                }
            }
            

            return values;
        }

        /// <summary>
        /// Unlike GetParameterEnumeration, this gathers from all four enumeration sources and the
        /// variables and merges them, keeping the first occurrence of each string. The order
        /// follows the sources, so enumName values come first and variable names last.
        /// </summary>
        public List<string> GetParameterAutoComplete(string enumName, string functionName, string parameterName, string dataType)
        {
            var values = new List<string>();

            using (var dal = new ConfigDAL<Enumeration>())
            {

                // This query runs even for a null or empty enumName and matches rows whose Name
                // equals that value.
                var confs = dal.Table.Where(c => c.Name == enumName).OrderBy(c => c.DisplayOrder).ToList();
                if (confs.Count() > 0)
                {
                    foreach (var conf in confs)
                    {
                        if (!values.Contains(conf.Value)) values.Add(conf.Value);
                    }
                }

                confs = dal.Table.Where(c => c.Name == functionName + "."+parameterName).OrderBy(c => c.DisplayOrder).ToList();
                if (confs.Count() > 0)
                {
                    foreach (var conf in confs)
                    {
                        if (!values.Contains(conf.Value)) values.Add(conf.Value);
                    }
                }

                confs = dal.Table.Where(c => c.Name == functionName).OrderBy(c => c.DisplayOrder).ToList();
                if (confs.Count() > 0)
                {
                    foreach (var conf in confs)
                    {
                        if (!values.Contains(conf.Value)) values.Add(conf.Value);
                    }
                }

                confs = dal.Table.Where(c => c.Name == parameterName).OrderBy(c => c.DisplayOrder).ToList();
                if (confs.Count() > 0)
                {
                    foreach (var conf in confs)
                    {
                        if (!values.Contains(conf.Value)) values.Add(conf.Value);
                    }
                }
            }

            using (var dal = new PlatformDAL<Variable>())
            {
                // A null or blank selected system name skips the variable names entirely.
                if (Program.SelectedSystemName != null && !string.IsNullOrWhiteSpace(Program.SelectedSystemName))
                {
                    string sysname = Program.SelectedSystemName;
                    var vars = dal.Table.Where(el => el.DataType == dataType && el.SystemName == sysname).ToList();
                    if (vars.Count() > 0)
                    {
                        foreach (var v in vars)
                        {
                            if (!values.Contains(v.Name)) values.Add(v.Name);
                        }
                    }
                }
            }

            return values;
        }

        /// <summary>
        /// Builds the autocomplete values for one variable. First come enumeration rows named
        /// exactly after the variable's Name; its EnumName is not consulted here. Then come names
        /// of variables of the same DataType whose Category is empty. If the guid matches no
        /// variable, the result is empty.
        /// </summary>
        public List<string> GetEnumeration(string guid)
        {
            var values = new List<string>();

            using (var dal = new PlatformDAL<Variable>())
            {
                var variable = dal.Table.FirstOrDefault(el => el.ElementGuid == guid);
                if (variable != null)
                {
                    string enumName = variable.Name;
                    using (var dal2 = new ConfigDAL<Enumeration>())
                    {
                        var confs = dal2.Table.Where(c => c.Name == enumName).OrderBy(c => c.DisplayOrder).ToList();
                        if (confs.Count() > 0)
                        {
                            foreach (var conf in confs)
                            {
                                if (!values.Contains(conf.Value)) values.Add(conf.Value);
                            }
                        }
                    }
                    // The empty-Category filter is the opposite of the "All" list in
                    // GetChooseLists, which takes only variables that have a Category.
                    var vars = dal.Table.Where(el => el.DataType == variable.DataType && el.Category == "").ToList();
                    if (vars.Count() > 0)
                    {
                        foreach (var v in vars)
                        {
                            if (!values.Contains(v.Name)) values.Add(v.Name);
                        }
                    }
                }
            }

            return values;
        }

        /// <summary>
        /// DEPRECATED
        /// </summary>
        public List<string> GetEnumerationByName(string name)
        {
            // Returns the values of the enumeration with exactly this name, in DisplayOrder,
            // without duplicates.
            var values = new List<string>();

            using (var dal = new PlatformDAL<Variable>())
            {
                using (var dal2 = new ConfigDAL<Enumeration>())
                {
                    var confs = dal2.Table.Where(c => c.Name == name).OrderBy(c => c.DisplayOrder).ToList();
                    if (confs.Count() > 0)
                    {
                        foreach (var conf in confs)
                        {
                            if (!values.Contains(conf.Value)) values.Add(conf.Value);
                        }
                    }
                }
            }

            return values;
        }

        /// <summary>
        /// DEPRECATED
        /// </summary>
        public string GetEnumerationType(string name)
        {
            // Returns "none" when no enumeration has this name; otherwise it returns the EnumType
            // of the row with the lowest DisplayOrder.
            string type = "none";

            using (var dal = new PlatformDAL<Variable>())
            {
                using (var dal2 = new ConfigDAL<Enumeration>())
                {
                    var confs = dal2.Table.Where(c => c.Name == name).OrderBy(c => c.DisplayOrder).ToList();
                    if (confs.Count() > 0)
                    {
                        type = confs.ElementAt(0).EnumType;
                    }
                }
            }

            return type;
        }

        /// <summary>
        /// add above "Choose Item"
        /// </summary>
        public List<uxDtoChooseItem> GetAllEnumerations(bool refresh = false)
        {
            // Reloads only when the cache is empty or refresh is true. An empty table leaves the
            // cache empty, so each call queries again.
            if (_list.Count == 0 || refresh)
            {
                // Clear keeps the same list object, so callers holding the earlier result see it
                // emptied and refilled.
                _list.Clear();

                using (var dal = new ConfigDAL<Enumeration>())
                {
                    // Rows are grouped by distinct Name and ordered by DisplayOrder within each
                    // name. Unlike the other readers, nothing is deduped here, and Source holds
                    // the EnumType.
                    var names = dal.Table.Select(e => e.Name).Distinct().ToList();
                    foreach (var enumName in names)
                    {
                        var confs = dal.Table.Where(e => e.Name == enumName).OrderBy(c => c.DisplayOrder).ToList();

                        foreach (var i in confs)
                        {
                            _list.Add(new uxDtoChooseItem { ListName = i.Name, Name = i.Value, UserValue = i.UserValue, Source = i.EnumType, DisplayOrder = i.DisplayOrder.Value });
                        }
                    }
                }
            }

            return _list;
        }

        public void Save(List<uxDtoChooseItem> list)
        {
            try
            {
                using (var dal = new ConfigDAL<Enumeration>())
                {
                    // The whole list is saved under the ListName of its first item; an empty list
                    // gives a null name.
                    string name = list.Select(i => i.ListName).FirstOrDefault();
                    var confs = dal.Table.Where(i => i.Name == name).ToList();
                    // Any existing row of that name whose EnumType is not "user"
                    // (case-insensitive) aborts the save with a log entry. The return comes before
                    // SaveChanges, so removals queued for earlier rows are never passed to
                    // SaveChanges.
                    foreach (var conf in confs)
                    {
                        if (conf.EnumType.ToLower() != "user")
                        {
                            Utils.Log("Can not save read-only list:" + name);
                            return;
                        }
                        dal.Table.Remove(conf);
                    }


                    // Every item is written as a "user" row for the lower-cased current platform
                    // and keeps its own ListName. Items whose ListName differs from the first
                    // item's are added under their own names, and the rows already stored under
                    // those names are not removed.
                    foreach (var i in list)
                    {
                        dal.Table.Add(new Enumeration
                        {
                            Platform = Program.Platform.ToLower(),
                            Name = i.ListName,
                            Value = i.Name,
                            UserValue = i.UserValue,
                            DisplayOrder = i.DisplayOrder,
                            EnumType = "user"
                        });
                    }

                    dal.SaveChanges();
                }
            }
            catch (Exception err)
            {
                // The error is logged and then rethrown, so the caller still sees the failure.
                Utils.Log(err);
                throw;
            }
        }
       
        /// <summary>
        /// Routes list titles through Utils._T; GetAllChooseLists uses it for the Variables,
        /// Functions, Prices and Bar titles.
        /// </summary>
        private string _T(string text)
        {
            return Utils._T(text);
        }
    }
}
