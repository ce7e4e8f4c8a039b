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
    public class ListBuilder : IListBuilder
    {
        private static List<uxDtoChooseItem> _list = new List<uxDtoChooseItem>();
        private static List<List<uxDtoChooseItem>> _choose_lists = new List<List<uxDtoChooseItem>>(); 
        private static string _choose_lists_system;

        public class OrderedList<T> : List<T>
        {
            public int DisplayOrder = 0; 
        }

        #region functions for designer
        public List<TreeView> GetTreeViewMenus()
        {
            List<TreeView> _menuItems = null;

            using (var dal = new ConfigDAL<TreeView>())
            {
                var items =
                    dal.Table.Where(i => i.Lang == Program.Culture)
                        .ToList();
                _menuItems =
                    items.Where(t => t.GroupName.Equals("function"))
                        .OrderBy(t => t.DisplayOrder)
                        .ToList();

            }

            return _menuItems;
        }

        public List<uxDtoTreeView> GetTreeViewMenusUxDto()
        {
            List<TreeView> _menuItems = null;

            using (var dal = new ConfigDAL<TreeView>())
            {
                var items =
                   dal.Table.Where(i => i.Lang == Program.Culture)
                       .ToList();
                _menuItems =
                    items.Where(t => t.GroupName.Equals("function"))
                        .OrderBy(t => t.DisplayOrder)
                        .ToList();
            }

            var ux = new List<uxDtoTreeView>();
            foreach (var item in _menuItems)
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
            var rs = new List < List < uxDtoChooseItem>>();
            

            using (var dal = new PlatformDAL<Variable>())
            {
                var var = dal.Table.FirstOrDefault(el => el.ElementGuid == guid);
                if (var != null)
                {
                    //1. all local
                    var vars = dal.Table.Where(el => el.DataType == var.DataType && el.Category != "").ToList();
                    if (vars.Count() > 0)
                    {
                        var list1 = new List<string>();
                        var tt1 = new List<uxDtoChooseItem>();
                        foreach (var v in vars)
                        {
                            if (list1.Contains(v.Name)) continue;
                            list1.Add(v.Name);
                            tt1.Add(new uxDtoChooseItem { ListName = "All", Name = v.Name, Type = v.DataType, Source = v.Platform, Author = v.Author, Tooltip = v.ToolTip, DisplayOrder = 5 });
                        }
                        rs.Add(tt1);
                    }

                    Function func = null;
                    if (var != null && drawingGuid != "")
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

                    var ename = var.Name;
                    if (!string.IsNullOrWhiteSpace(var.EnumName)) ename = var.EnumName; //if enum name in var table, use it

                    using (var dal8 = new ConfigDAL<Enumeration>())
                    {
                        var ems = dal8.Table.Where(c => c.Name.StartsWith(ename)).OrderBy(c => c.DisplayOrder);
                        if (ems.Count() > 0)
                        {
                            var list8 = new List<string>();
                            var rr = new List<uxDtoChooseItem>();
                            foreach (var em in ems)
                            {
                                if (list8.Contains(em.Value)) continue;
                                list8.Add(em.Value);
                                rr.Add(new uxDtoChooseItem { ListName = var.EnumName, Name = em.Value, Type = var.DataType, Source = var.Platform, Author = var.Author, Tooltip = var.ToolTip, DisplayOrder = em.DisplayOrder.Value });
                            }
                            rs.Insert(0, rr);

                            //fix price type
                            ems = dal8.Table.Where(c => c.Name == "prices").OrderBy(c => c.DisplayOrder);
                            if (ems.Count() > 0)
                            {
                                list8 = new List<string>();
                                rr = new List<uxDtoChooseItem>();
                                foreach (var em in ems)
                                {
                                    if (list8.Contains(em.Value)) continue;
                                    list8.Add(em.Value);
                                    rr.Add(new uxDtoChooseItem { ListName = var.EnumName, Name = em.Value, Type = var.DataType, Source = var.Platform, Author = var.Author, Tooltip = var.ToolTip, DisplayOrder = em.DisplayOrder.Value });
                                }
                                rs.Insert(0, rr);
                            }

                            //Bar
                            ems = dal8.Table.Where(c => c.Name == "bar").OrderBy(c => c.DisplayOrder);
                            if (ems.Count() > 0)
                            {
                                list8 = new List<string>();
                                rr = new List<uxDtoChooseItem>();
                                foreach (var em in ems)
                                {
                                    if (list8.Contains(em.Value)) continue;
                                    list8.Add(em.Value);
                                    rr.Add(new uxDtoChooseItem { ListName = var.EnumName, Name = em.Value, Type = var.DataType, Source = var.Platform, Author = var.Author, Tooltip = var.ToolTip, DisplayOrder = em.DisplayOrder.Value });
                                }
                                rs.Insert(0, rr);
                            }
                        }  
                    }
                }
            }

            return rs;
        }
           

        /// <summary>
        /// Load all 
        /// </summary>
        public List<List<uxDtoChooseItem>> GetAllChooseLists(string systemGuid)
        {
            if (_choose_lists.Count > 0 && _choose_lists_system == systemGuid) return _choose_lists;
            _choose_lists = new List<List<uxDtoChooseItem>>();
            _choose_lists_system = systemGuid;
           
            //Variables
            using (var dal = new PlatformDAL<Variable>())
            {
                var vars = dal.Table.Where(el => el.SystemGuid == systemGuid).ToList();
                if (vars.Count() > 0)
                {
                    var list = new List<string>();
                    var itms = new List<uxDtoChooseItem>();
                    foreach (var v in vars)
                    {
                        if (list.Contains(v.Name)) continue;
                        list.Add(v.Name);
                        itms.Add(new uxDtoChooseItem { ListName = _T("Variables") , Name = v.Name, Type = v.DataType, Source = v.Platform, Author = v.Author, Tooltip = v.ToolTip, DisplayOrder = 10 });
                    }
                    _choose_lists.Add(itms);
                }
            }

            //functions
            using (var dal = new PlatformDAL<Function>())
            {
                var functions = dal.Table.Where(el => el.SystemGuid == systemGuid).ToList();
                if (functions.Count() > 0)
                {
                    var list2 = new List<string>();
                    var list3 = new List<uxDtoChooseItem>();
                    foreach (var v in functions)
                    {
                        if (list2.Contains(v.Name)) continue;
                        list2.Add("_"+v.Name);
                        list3.Add(new uxDtoChooseItem { ListName = _T("Functions"), Name = v.Name, Type = v.ReturnType, Source = v.Platform, Author = v.Author, Tooltip = v.ToolTip, DisplayOrder = 20 });
                    }
                    _choose_lists.Add(list3);
                }
            }

            //PickLists
            using (var dal = new ConfigDAL<Enumeration>())
            {
                var confs2 = dal.Table.OrderBy(c => c.DisplayOrder);
                if (confs2.Count() > 0)
                {
                    var list2 = new List<string>();
                    var list3 = new List<uxDtoChooseItem>();
                    foreach (var v in confs2)
                    {
                        if (list2.Contains(v.Value)) continue;
                        list2.Add(v.Value);
                        list3.Add(new uxDtoChooseItem { ListName = "PickList", Name = v.Value, Type = v.EnumType, Source = "dalsafen", Author = "dalsafen", Tooltip = v.Name, DisplayOrder = 30 });
                    }
                    _choose_lists.Insert(0, list3);

                    //fix price type
                    confs2 = dal.Table.Where(c => c.Name == "prices").OrderBy(c => c.DisplayOrder);
                    if (confs2.Count() > 0)
                    {
                        list2 = new List<string>();
                        list3 = new List<uxDtoChooseItem>();
                        foreach (var v in confs2)
                        {
                            if (list2.Contains(v.Value)) continue;
                            list2.Add(v.Value);
                            list3.Add(new uxDtoChooseItem { ListName = _T("Prices"), Name = v.Value, Source = "dalsafen", Author = "dalsafen", Tooltip = v.Name, DisplayOrder = 40 });
                        }
                        _choose_lists.Insert(0, list3);
                    }

                    //Bar
                    confs2 = dal.Table.Where(c => c.Name == "bar").OrderBy(c => c.DisplayOrder);
                    if (confs2.Count() > 0)
                    {
                        list2 = new List<string>();
                        list3 = new List<uxDtoChooseItem>();
                        foreach (var v in confs2)
                        {
                            if (list2.Contains(v.Value)) continue;
                            list2.Add(v.Value);
                            list3.Add(new uxDtoChooseItem { ListName = _T("Bar"), Name = v.Value, Source = "dalsafen", Author = "dalsafen", Tooltip = v.Name, DisplayOrder = 50 });
                        }
                        _choose_lists.Insert(0, list3);
                    }
                }  
            }
            
            return _choose_lists;
        }

        public List<string> GetAutoCompleteList(string guid)
        {
            return GetEnumeration(guid);
        }

        #endregion new

        public List<string> GetParameterEnumeration(string enumName, string functionName, string parameterName, string dataType)
        {
            var rs = new List<string>();

            using (var dal = new ConfigDAL<Enumeration>())
            {
                var confs = new List<Enumeration>();
                
                //1.  the structure has parameter's enumeration field
                if ( !string.IsNullOrEmpty(enumName) )  confs = dal.Table.Where(c => c.Name == enumName).OrderBy(c => c.DisplayOrder).ToList();
                if (confs.Count() > 0)
                {
                    foreach (var conf in confs)
                    {
                        if (!rs.Contains(conf.Value)) rs.Add(conf.Value);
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
                            if (!rs.Contains(conf.Value)) rs.Add(conf.Value);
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
                                if (!rs.Contains(conf.Value)) rs.Add(conf.Value);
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
                                    if (!rs.Contains(conf.Value)) rs.Add(conf.Value);
                                }
                            }
                        }
                    }
                }

            }

            if (rs.Count == 0)
            {
                using (var dal = new PlatformDAL<Variable>())
                {
                    string sysname = Program.SelectedSystemName;
                    var vars = dal.Table.Where(el => el.DataType == dataType && el.SystemName == sysname).ToList();
                    if (vars.Count() > 0)
                    {
                        foreach (var v in vars)
                        {
                            if (!rs.Contains(v.Name)) rs.Add(v.Name);
                        }
                    }
                }
            }
            

            return rs;
        }

        public List<string> GetParameterAutoComplete(string enumName, string functionName, string parameterName, string dataType)
        {
            var rs = new List<string>();

            using (var dal = new ConfigDAL<Enumeration>())
            {

                var confs = dal.Table.Where(c => c.Name == enumName).OrderBy(c => c.DisplayOrder).ToList();
                if (confs.Count() > 0)
                {
                    foreach (var conf in confs)
                    {
                        if (!rs.Contains(conf.Value)) rs.Add(conf.Value);
                    }
                }

                confs = dal.Table.Where(c => c.Name == functionName + "."+parameterName).OrderBy(c => c.DisplayOrder).ToList();
                if (confs.Count() > 0)
                {
                    foreach (var conf in confs)
                    {
                        if (!rs.Contains(conf.Value)) rs.Add(conf.Value);
                    }
                }

                confs = dal.Table.Where(c => c.Name == functionName).OrderBy(c => c.DisplayOrder).ToList();
                if (confs.Count() > 0)
                {
                    foreach (var conf in confs)
                    {
                        if (!rs.Contains(conf.Value)) rs.Add(conf.Value);
                    }
                }

                confs = dal.Table.Where(c => c.Name == parameterName).OrderBy(c => c.DisplayOrder).ToList();
                if (confs.Count() > 0)
                {
                    foreach (var conf in confs)
                    {
                        if (!rs.Contains(conf.Value)) rs.Add(conf.Value);
                    }
                }
            }

            using (var dal = new PlatformDAL<Variable>())
            {
                if (Program.SelectedSystemName != null && !string.IsNullOrWhiteSpace(Program.SelectedSystemName))
                {
                    string sysname = Program.SelectedSystemName;
                    var vars = dal.Table.Where(el => el.DataType == dataType && el.SystemName == sysname).ToList();
                    if (vars.Count() > 0)
                    {
                        foreach (var v in vars)
                        {
                            if (!rs.Contains(v.Name)) rs.Add(v.Name);
                        }
                    }
                }
            }

            return rs;
        }

        public List<string> GetEnumeration(string guid)
        {
            var rs = new List<string>();

            using (var dal = new PlatformDAL<Variable>())
            {
                var var = dal.Table.FirstOrDefault(el => el.ElementGuid == guid);
                if (var != null)
                {
                    string ename = var.Name;
                    using (var dal2 = new ConfigDAL<Enumeration>())
                    {
                        var confs8 = dal2.Table.Where(c => c.Name == ename).OrderBy(c => c.DisplayOrder).ToList();
                        if (confs8.Count() > 0)
                        {
                            foreach (var conf in confs8)
                            {
                                if (!rs.Contains(conf.Value)) rs.Add(conf.Value);
                            }
                        }
                    }
                    var vars = dal.Table.Where(el => el.DataType == var.DataType && el.Category == "").ToList();
                    if (vars.Count() > 0)
                    {
                        foreach (var v in vars)
                        {
                            if (!rs.Contains(v.Name)) rs.Add(v.Name);
                        }
                    }
                }
            }

            return rs;
        }

        /// <summary>
        /// DEPRECATED
        /// </summary>
        public List<string> GetEnumerationByName(string name)
        {
            var rs = new List<string>();

            using (var dal = new PlatformDAL<Variable>())
            {
                using (var dal2 = new ConfigDAL<Enumeration>())
                {
                    var confs8 = dal2.Table.Where(c => c.Name == name).OrderBy(c => c.DisplayOrder).ToList();
                    if (confs8.Count() > 0)
                    {
                        foreach (var conf in confs8)
                        {
                            if (!rs.Contains(conf.Value)) rs.Add(conf.Value);
                        }
                    }
                }
            }

            return rs;
        }

        /// <summary>
        /// DEPRECATED
        /// </summary>
        public string GetEnumerationType(string name)
        {
            string rs = "none";

            var _list = new List<string>();

            using (var dal = new PlatformDAL<Variable>())
            {
                using (var dal2 = new ConfigDAL<Enumeration>())
                {
                    var confs8 = dal2.Table.Where(c => c.Name == name).OrderBy(c => c.DisplayOrder).ToList();
                    if (confs8.Count() > 0)
                    {
                        rs = confs8.ElementAt(0).EnumType;
                    }
                }
            }

            return rs;
        }

        /// <summary>
        /// add above "Choose Item"
        /// </summary>
        public List<uxDtoChooseItem> GetAllEnumerations(bool refresh = false)
        {
            if (_list.Count == 0 || refresh == true)
            {
                _list.Clear();

                using (var dal = new ConfigDAL<Enumeration>())
                {
                    var names = dal.Table.Select(e => e.Name).Distinct().ToList();
                    foreach (var enumName in names)
                    {
                        var confs8 = dal.Table.Where(e => e.Name == enumName).OrderBy(c => c.DisplayOrder).ToList();

                        foreach (var i in confs8)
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
                    string name = list.Select(i => i.ListName).FirstOrDefault();
                    var confs8 = dal.Table.Where(i => i.Name == name).ToList();
                    foreach (var conf in confs8)
                    {
                        if (conf.EnumType.ToLower() != "user")
                        {
                            Utils.Log("Can not save read-only list:" + name);
                            return;
                        }
                        dal.Table.Remove(conf);
                    }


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
                Utils.Log(err);
            }
        }
       
        private string _T(string text)
        {
            return Utils._T(text);
        }
    }
}
