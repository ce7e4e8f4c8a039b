/*
 * Function element that adds code, a return type, an entry-point flag and a collection of
 * parameter variables to the base element. Both Set overloads copy the function fields and delete
 * the stored parameter rows matching the incoming parameter GUIDs through a separate PlatformDAL
 * context. They then rebuild the parameters with fresh GUIDs linked back to this function, and
 * only after that copy the base element fields. Functions sort by name through CompareTo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MT4.Model
{
    public class Function : Element, IComparable
    {
        /// <summary>
        /// Defaults to an int-returning function that is not an entry point, listed under the
        /// function tree with icon 3.
        /// </summary>
        public Function(string name, string guid, string systemName, string systemGuid) : base(name, guid, systemName, systemGuid)
        {
            Type = "function";
            ReturnType = "int";
            bEntryPoint = 0;

            InitDisplayInfo(systemName, "treeview-function", Interface.PlatformService.Instance.TreeviewFunctionMenu, 3);


            Parameters = new List< Variable>();
        }

        public Function Set(BLL.dtoFunction function)
        {
            FunctionTypeType = function.FunctionTypeType;
            CodeType = function.CodeType;
            Code = function.Code;
            ReturnType = function.ReturnType;
            DrawingXml = function.DrawingXml;
            LibraryFunctionName = function.LibraryFunctionName;
            bEntryPoint = BLL.Utils.Convert(function.bEntryPoint);
            Category = function.Category;

            BuildNumber = function.BuildNumber;
            Configured = BLL.Utils.Convert(function.Configured);
            // The lookups and removals run in their own context and are saved before the new
            // parameters are built.
            using (var dal = new PlatformDAL<Variable>())
            {
                foreach (var p in function.Parameters)
                {
                    var x = dal.Table.Where(i => i.ElementGuid == p.ElementGuid).FirstOrDefault();
                    // Stored rows whose Author equals the literal in this test are left in place,
                    // and GUIDs with no stored row are skipped.
                    if (x != null && x.Author != "MetaQuotes")
                        dal.Table.Remove(x);
                }
                dal.SaveChanges();
            }


            Parameters.Clear();
            // Passing true gives every parameter a new GUID, so the rebuilt rows do not reuse the
            // GUIDs of the rows just deleted.
            Parameters = function.Parameters.ToList().ConvertAll(x => new Variable().Set(x,true));
            
            foreach (var p in Parameters)
            {
                // Each parameter is tied to its function through FunctionParameterGuid and
                // inherits the function's author and system.
                p.FunctionParameterGuid = function.ElementGuid;
                p.Author = function.Author;
                p.SystemGuid = function.SystemGuid;
                p.SystemName = function.SystemName;

            }
            function.Parameters.Clear();
            // Writes the rebuilt parameters back into the caller's DTO, so it now carries the new
            // parameter GUIDs.
            function.Parameters = Parameters.ToList().ConvertAll(x => new BLL.dtoVariable(x,""));

            // The base Set runs last with newGuid false, so the function keeps the DTO's GUID that
            // the parameters were just linked to.
            this.Set((BLL.dtoElement) function);
            return this;
        }



        public Function Set(UxDto.uxDtoFunction function)
        {
            FunctionTypeType = function.FunctionTypeType;
            CodeType = function.CodeType;
            Code = function.Code;
            ReturnType = function.ReturnType;
            DrawingXml = function.DrawingXml;
            LibraryFunctionName = function.LibraryFunctionName;
            bEntryPoint = BLL.Utils.Convert(function.bEntryPoint);
            Category = function.Category;

            BuildNumber = function.BuildNumber;
            Configured = BLL.Utils.Convert(function.Configured);

            // A null parameter list skips the deletion and keeps the current Parameters, though
            // the loop below still relinks them to the DTO's function GUID, author and system.
            if (function.Parameters != null)
            {
                using (var dal = new PlatformDAL<Variable>())
                {
                    foreach (var p in function.Parameters)
                    {
                        var x = dal.Table.Where(i => i.ElementGuid == p.ElementGuid).FirstOrDefault();
                        if (x != null && x.Author != "MetaQuotes")
                            dal.Table.Remove(x);
                    }
                    dal.SaveChanges();
                }


                Parameters.Clear();
                Parameters = function.Parameters.ToList().ConvertAll(x => new Variable().Set(x, true));
            }
            foreach (var p in Parameters)
            {
                p.FunctionParameterGuid = function.ElementGuid;
                p.Author = function.Author;
                p.SystemGuid = function.SystemGuid;
                p.SystemName = function.SystemName;

            }


            this.Set((UxDto.uxDtoElement)function);
            return this;
        }


        /// <summary>
        /// Orders by Name using string.Compare. Any object that is not a Function, including null,
        /// gives 1, so this function sorts after it.
        /// </summary>
        public int CompareTo(object obj)
        {
            if ( obj is Function )
            {
                return string.Compare(this.Name, (obj as Function).Name);
            }
            return 1;
        }

        /// <summary>
        /// Same bool mapping as ReadOnly but over a nullable decimal: a value above zero is true,
        /// and setting writes 1 or 0.
        /// </summary>
        public bool EntryPoint
        {
            get
            {
                if (bEntryPoint > 0)
                    return true;
                else
                    return false;
            }
            set
            {
                bEntryPoint = (value == true ? 1 

                    : 0);
            }
        }

        public Function()
        {
            Parameters = new HashSet<Variable>();
        }

        public string FunctionTypeType { get; set; }
        public string CodeType { get; set; }
        public string ReturnType { get; set; }
        public byte[] DrawingXml { get; set; }
        public string LibraryFunctionName { get; set; }
        public decimal? bEntryPoint { get; set; }
        public string Category { get; set; }
        public decimal? Configured { get; set; }
        public int? BuildNumber { get; set; }
        public string Code { get; set; }

        public virtual ICollection<Variable> Parameters { get; set; }
    }
}
