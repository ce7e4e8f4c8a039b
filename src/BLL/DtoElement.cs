/*
 * Holds an element of a system with all its parts, each part carrying the element's guid. Set
 * loads the whole tree from a stored element, and ToModel writes it back into a model, so a model
 * can be read, changed here and rebuilt. UpdateGuid and the constructor keep every part's guid
 * equal to ElementGuid. Parts added by hand must be given that guid too, as AddNvp and
 * SetDisplayInfo do.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace BLL
{
    public class dtoElement : IModel<MT4.Model.Element, dtoElement>
    {
        public string ElementGuid;
        public bool bReadOnly;
        public string Comment;
        public string TimeStamp;
        public bool bAllowClone;
        public string Type;
        public string ToolTip;
        public string Author;
        public string Name;
        public string SystemName;
        public string SystemGuid;
        public string Version;
        public string Platform;
        public string HelpTopic;
        /// <summary>
        /// The lists start empty rather than null, so a new element can be converted to a model or
        /// have parts added without checks.
        /// </summary>
        public List<dtoDependency> Dependencies = new List<dtoDependency>();
        public List<dtoDisplayInfo> DisplayInfoes = new List<dtoDisplayInfo>();
        public List<dtoMessage> Messages = new List<dtoMessage>();
        public List<dtoNVP> NVPs = new List<dtoNVP>();
        public List<dtoManager> Managers = new List<dtoManager>();
        public List<dtoCondition> Conditions = new List<dtoCondition>();
        public dtoOffset Offset = new dtoOffset();
        public dtoTag Tag = new dtoTag();

        /// <summary>
        /// A new element of the user, under the guid given or a new one
        /// </summary>
        public dtoElement(string guid = "")
        {
            // A null or empty guid gets a fresh one; the offset and tag created with the fields
            // take the same guid.
            ElementGuid = string.IsNullOrEmpty(guid) ? Guid.NewGuid().ToString() : guid;
            Offset.ElementGuid = ElementGuid;
            Tag.ElementGuid = ElementGuid;
            bAllowClone = true;
            Author = "user";
            Version = Utils.ElementVersion;
            TimeStamp = DateTime.Now.ToString();
            // Platform is read from the running program and lowercased, so
            // ProgramMain.Program.Platform must be set before any element is built.
            Platform = ProgramMain.Program.Platform.ToLower();
        }

        /// <summary>
        /// Moves the element and all its parts to the guid
        /// </summary>
        public void UpdateGuid(string guid)
        {
            // Every list and both single parts are rewritten, so no part is left pointing at the
            // old guid; Utils.Clone calls this to move a copy onto its new guid.
            ElementGuid = guid;
            Dependencies.ForEach(x => x.ElementGuid = guid);
            DisplayInfoes.ForEach(x => x.ElementGuid = guid);
            Messages.ForEach(x => x.ElementGuid = guid);
            NVPs.ForEach(x => x.ElementGuid = guid);
            Managers.ForEach(x => x.ElementGuid = guid);
            Conditions.ForEach(x => x.ElementGuid = guid);
            Offset.ElementGuid = guid;
            Tag.ElementGuid = guid;
        }

        /// <summary>
        /// Shows the element in its tree under the menu, and under its system
        /// </summary>
        public void SetDisplayInfo(string systemName, string treeName, string menuPath, int iconIndex)
        {
            // Earlier display rows are dropped, so the element ends with exactly two: row 1 places
            // it under menuPath with the icon given, row 2 under the system's name with icon 0,
            // both in the same tree.
            DisplayInfoes.Clear();
            DisplayInfoes.Add(new dtoDisplayInfo { ElementGuid = ElementGuid, TreeviewName = treeName, TreeviewMenuPath = menuPath, IconIndexMedium = iconIndex, DisplayOrder = 1 });
            DisplayInfoes.Add(new dtoDisplayInfo { ElementGuid = ElementGuid, TreeviewName = treeName, TreeviewMenuPath = systemName, IconIndexMedium = 0, DisplayOrder = 2 });
        }

        public string GetNvpValue(string name)
        {
            // The first NVP with exactly this name wins; a missing name gives an empty string, not
            // null.
            var nvp = NVPs.FirstOrDefault(n => n.Name == name);
            return nvp == null ? "" : nvp.Value;
        }

        public void AddNvp(string name, string value)
        {
            // Names stay unique because an existing entry is updated in place rather than a second
            // one added.
            var nvp = NVPs.FirstOrDefault(n => n.Name == name);
            if (nvp == null) NVPs.Add(new dtoNVP { ElementGuid = ElementGuid, Name = name, Value = value });
            else nvp.Value = value;
        }

        public MT4.Model.Element Model
        {
            // Each read builds a fresh model, a snapshot of the dto at that moment.
            get { return ToModel(new MT4.Model.Element()); }
        }

        /// <summary>
        /// Fills the element part of a model from this dto
        /// </summary>
        protected T ToModel<T>(T inst) where T : MT4.Model.Element
        {
            // Being generic lets a subclass such as dtoVariable fill its own model type with these
            // shared fields first and then add its own.
            inst.ElementGuid = ElementGuid;
            // Flags are stored as numbers: true goes in as 1, false as 0.
            inst.bReadOnly = Utils.Convert(bReadOnly);
            inst.Comment = Comment;
            inst.TimeStamp = TimeStamp;
            inst.bAllowClone = Utils.Convert(bAllowClone);
            inst.Type = Type;
            inst.ToolTip = ToolTip;
            inst.Author = Author;
            inst.Name = Name;
            inst.SystemName = SystemName;
            inst.SystemGuid = SystemGuid;
            inst.Version = Version;
            inst.Platform = Platform;
            inst.HelpTopic = HelpTopic;
            inst.Dependencies = Dependencies.ConvertAll(x => x.Model);
            inst.DisplayInfoes = DisplayInfoes.ConvertAll(x => x.Model);
            inst.Messages = Messages.ConvertAll(x => x.Model);
            inst.NVPs = NVPs.ConvertAll(x => x.Model);
            inst.Managers = Managers.ConvertAll(x => x.Model);
            // Conditions have no Model property, so each goes through the model's own Set with the
            // flag false.
            inst.Conditions = Conditions.ConvertAll(x => new MT4.Model.Condition().Set(x, false));
            inst.Offset = Offset.Model;
            inst.Tag = Tag.Model;
            return inst;
        }

        public dtoElement Set(MT4.Model.Element element)
        {
            ElementGuid = element.ElementGuid;
            bReadOnly = Utils.Convert(element.bReadOnly);
            Comment = element.Comment;
            TimeStamp = element.TimeStamp;
            bAllowClone = Utils.Convert(element.bAllowClone);
            Type = element.Type;
            ToolTip = element.ToolTip;
            Author = element.Author;
            Name = element.Name;
            SystemName = element.SystemName;
            SystemGuid = element.SystemGuid;
            Version = element.Version;
            Platform = element.Platform;
            HelpTopic = element.HelpTopic;
            Dependencies = element.Dependencies.Select(x => new dtoDependency().Set(x)).ToList();
            // Display rows and conditions are sorted by their order fields here; the other lists
            // keep the order the model gives.
            DisplayInfoes = element.DisplayInfoes.OrderBy(x => x.DisplayOrder).Select(x => new dtoDisplayInfo().Set(x)).ToList();
            Messages = element.Messages.Select(x => new dtoMessage().Set(x)).ToList();
            NVPs = element.NVPs.Select(x => new dtoNVP().Set(x)).ToList();
            Managers = element.Managers.Select(x => new dtoManager().Set(x)).ToList();
            Conditions = element.Conditions.OrderBy(x => x.ConditionOrder).Select(x => new dtoCondition().Set(x)).ToList();
            // A model with no offset or tag still yields one, keyed by this guid, so Offset and
            // Tag are never null after Set.
            Offset = element.Offset == null ? new dtoOffset { ElementGuid = ElementGuid } : new dtoOffset().Set(element.Offset);
            Tag = element.Tag == null ? new dtoTag { ElementGuid = ElementGuid } : new dtoTag().Set(element.Tag);
            return this;
        }
    }
}
