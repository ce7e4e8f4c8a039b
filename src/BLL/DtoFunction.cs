/*
 * Represents a function element and converts it to and from the MT4.Model.Function entity. New
 * functions get fixed defaults and the platform's tree-view menu. The entity-based constructor
 * copies fields through Set and then calls UpdateGuid, so every parameter points back to this
 * function's guid and gets a fresh guid of its own. The Model property builds a new entity from
 * the current fields and the base element's collections. ParseFunctionPrototype hands this whole
 * object to the MQL4 code engine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BLL.Engines.Mql4;
namespace BLL
{
    [Serializable]
    public class dtoFunction:dtoElement,IModel<MT4.Model.Function,dtoFunction>
    {
        public bool Configured;
        public int  BuildNumber;
        public string FunctionTypeType;
        public string CodeType;
        public string Code;
        public string ReturnType;
        public byte [] DrawingXml;
        public string LibraryFunctionName;
        public bool bEntryPoint;
        public string Category;
        public List<dtoVariable> Parameters;
        /// <summary>
        /// Passes an empty guid to the base and leaves Parameters null; Set creates the list when
        /// it is needed.
        /// </summary>
        public dtoFunction() : base("")
        {

        }

        /// <summary>
        /// New functions default to an int return type and the drawing function type, with ToolTip
        /// built as Name + ":" + FunctionTypeType.
        /// </summary>
        public dtoFunction(string guid,string systemName):base(guid)
        {
            Name = Utils.GetNextName("function");
            SystemName =systemName;
            Parameters = new List<dtoVariable>();
            ReturnType = "int";
            Type = "function";
            FunctionTypeType = "function-drawing";
            ToolTip = Name + ":" + FunctionTypeType;
            Platform = ProgramMain.Program.Platform.ToLower();
            HelpTopic = "function";
            SetDisplayInfo(systemName, "treeview-function", Interface.PlatformService.Instance.TreeviewFunctionMenu,3);
        }
        /// <summary>
        /// An empty guid argument makes the base receive a newly generated guid.
        /// </summary>
        public dtoFunction(MT4.Model.Function function,string guid="") : base(guid == "" ? Guid.NewGuid().ToString() : guid)
        {
            // Read after the base constructor and before Set, so UpdateGuid then applies the guid
            // this constructor chose.
            guid = ElementGuid;
            Set(function);
            UpdateGuid(guid);
        }

        public void UpdateGuid(string guid)
        {
            if (Parameters != null)
            {
                // All is used only as a loop here: the lambda always returns true, so every
                // parameter is visited and linked to the owning function.
                Parameters.All(e => { e.FunctionParameterGuid = guid; return true; });
                // Each parameter gets a new ElementGuid, so copied functions do not share
                // parameter identities.
                foreach (var par in Parameters)
                    par.ElementGuid = Guid.NewGuid().ToString();
            }
            base.UpdateGuid(guid);
        }

        /// <summary>
        /// ScriptIgnore keeps this derived entity out of JavaScriptSerializer output.
        /// </summary>
        [System.Web.Script.Serialization.ScriptIgnore]
        public MT4.Model.Function Model
        {
            get
            {
                var inst = new MT4.Model.Function{ Tag = new MT4.Model.Tag() };
            inst.Configured =  Utils.Convert(Configured);
            inst.BuildNumber =  BuildNumber;
            inst.FunctionTypeType =  FunctionTypeType;
            inst.CodeType =  CodeType;
            inst.Code =  Code;
            inst.ReturnType =  ReturnType;
            inst.DrawingXml =  DrawingXml;
            inst.LibraryFunctionName =  LibraryFunctionName;
            inst.bEntryPoint =  Utils.Convert(bEntryPoint);
            inst.Category =  Category;
            // With null Parameters the entity is returned without any parameters added.
            if (Parameters != null)
                foreach (var p in Parameters)
                    inst.Parameters.Add(p.Model);
            inst.ElementGuid =  ElementGuid;
            inst.bReadOnly =  Utils.Convert(bReadOnly);
            inst.Comment =  Comment;
            inst.TimeStamp =  TimeStamp;
            inst.bAllowClone =  Utils.Convert(bAllowClone);
            inst.Type =  Type;
            inst.ToolTip =  ToolTip;
            inst.Author =  Author;
            inst.Name =  Name;
            inst.SystemName =  SystemName;
            inst.SystemGuid =  SystemGuid;
            inst.Version =  Version;
            inst.Platform =  Platform;
            // Base-element collections are converted element by element into new lists of their
            // entity forms.
            inst.Dependencies = Dependencies.ToList().ConvertAll(x => x.Model);
            inst.DisplayInfoes = DisplayInfoes.ToList().ConvertAll(x => x.Model);
            inst.Messages = Messages.ToList().ConvertAll(x => x.Model);
            inst.NVPs = NVPs.ToList().ConvertAll(x => x.Model);
            inst.Offset = Offset.Model;
            inst.Tag = Tag.Model;
            inst.Managers = Managers.ToList().ConvertAll(x => x.Model);
                return inst;
            }
        }

        public dtoFunction Set(MT4.Model.Function function)
        {
            // A null BuildNumber on the entity becomes 0.
            BuildNumber =  function.BuildNumber.GetValueOrDefault();
            Configured =  Utils.Convert(function .Configured);
            FunctionTypeType =  function.FunctionTypeType;
            CodeType =  function.CodeType;
            Code =  function.Code;
            ReturnType =  function.ReturnType;
            DrawingXml =  function.DrawingXml;
            LibraryFunctionName =  function.LibraryFunctionName;
            bEntryPoint =  Utils.Convert(function.bEntryPoint);
            Category =  function.Category;
            // Existing parameters are kept and the entity's parameters are appended, so calling
            // Set twice on one object adds them twice.
            if (Parameters == null)
                Parameters = new List<dtoVariable>();
            foreach (var p in function.Parameters)
                Parameters.Add(new dtoVariable(p));

            // Base fields are copied last, and returning this lets callers construct and fill in
            // one expression.
            base.Set(function);

            return this;

        }

        public void ParseFunctionPrototype()
        {
            Mql4FunctionCode.ParseFunctionPrototype(this);
        }
    }
}
