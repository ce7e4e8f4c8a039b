/*
 * Base entity for stored program elements, holding identity, descriptive text, flags and child
 * collections of dependencies, name-value pairs, managers, conditions, display entries and
 * messages. The named constructor builds a fresh element with defaults from BLL.Utils and the
 * running program's platform. The two Set overloads overwrite every field and rebuild each child
 * collection from either a business DTO or a UI DTO. When newGuid is true, this element and most
 * of its children receive newly generated GUIDs instead of the DTO's. Subclasses call
 * InitDisplayInfo to place the element in a tree view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MT4.Model
{
    public class Element
    {
        /// <summary>
        /// Builds a new element ready for saving: it is not read-only and can be cloned, and
        /// Comment and ToolTip both read as name, system name and GUID separated by spaces. For
        /// name "Ma", system "Sys" and guid "g1" that gives "Ma Sys g1".
        /// </summary>
        public Element(string name, string guid, string systemName, string systemGuid)
        {
            ElementGuid = guid;
            bReadOnly = 0;
            Comment = name + " " + systemName + " " + guid;
            TimeStamp = DateTime.Now.ToString();
            bAllowClone = 1;
            ToolTip = Comment;
            Author = "user";
            Name = name;
            SystemName = systemName;
            SystemGuid = systemGuid;
            Version = BLL.Utils.ElementVersion;
            Platform = ProgramMain.Program.Platform.ToLower();
            // The tag shares the element's GUID.
            Tag = new Tag() { ElementGuid = guid };
            
            // Lists are used here while the parameterless constructor uses HashSets; both satisfy
            // ICollection.
            DisplayInfoes = new List<DisplayInfo>();

            Dependencies = new List<Dependency>();
            NVPs = new List<NVP>();
            Managers = new List<Manager>();
            Conditions = new List<Condition>();
            Messages = new List<Message>();

        }

        /// <summary>
        /// Replaces the display entries with exactly two: order 1 places the element under menuPath
        /// with the given icon, and order 2 places it under the system name with icon 0. Clearing
        /// first keeps repeated calls from piling up entries.
        /// </summary>
        protected void InitDisplayInfo(string systemName, string treeName, string menuPath, int iconIndex)
        {
            DisplayInfoes.Clear();
            DisplayInfoes.Add(new DisplayInfo()
            {
                TreeviewName = treeName,
                TreeviewMenuPath = menuPath,
                IconIndexMedium = iconIndex,
                ElementGuid = ElementGuid,
                DisplayOrder = 1
            });
            DisplayInfoes.Add(new DisplayInfo()
            {
                TreeviewName = treeName,
                TreeviewMenuPath = systemName,
                IconIndexMedium = 0,
                ElementGuid = ElementGuid, 
                DisplayOrder = 2
            });

        }


        /// <summary>
        /// Copies every scalar field from the DTO, then replaces each child collection with new
        /// model objects built from the DTO's children, and returns the same instance for chaining.
        /// </summary>
        public Element Set(BLL.dtoElement element,bool newGuid=false)
        {
            // With newGuid false the DTO's GUID is kept, so the model mirrors that record; true
            // gives a copy its own identity.
            ElementGuid = newGuid == false ? element.ElementGuid : Guid.NewGuid().ToString() ;
            bReadOnly = BLL.Utils.Convert(element.bReadOnly);
            Comment = element.Comment;
            // A null TimeStamp in the DTO falls back to the current local time as text.
            TimeStamp = element.TimeStamp == null ? DateTime.Now.ToString() : element.TimeStamp;
            bAllowClone = BLL.Utils.Convert(element.bAllowClone);
            Type = element.Type;
            ToolTip = element.ToolTip;
            Author = element.Author;
            Name = element.Name;
            SystemName = element.SystemName;
            SystemGuid = element.SystemGuid;
            Version = element.Version;
            Platform = element.Platform;
            // Offset and Tag are only filled in when this element already has them; Set never
            // creates either one.
            if (this.Offset != null)
                this.Offset.Set(element.Offset,newGuid);
            if (this.Tag != null)
                this.Tag.Set(element.Tag,newGuid);

            // The old collection is emptied first, then the property is pointed at a new list
            // built by ConvertAll.
            Dependencies.Clear();
            // Dependencies receive each DTO child's own ElementGuid rather than the newGuid flag,
            // so they keep their identity even when the element is copied.
            Dependencies = element.Dependencies.ToList().ConvertAll(x => new Dependency().Set(x, x.ElementGuid));

            NVPs.Clear();
            NVPs = element.NVPs.ToList().ConvertAll(x => new NVP().Set(x, newGuid));

            Managers.Clear();
            Managers = element.Managers.ToList().ConvertAll(x => new Manager().Set(x, newGuid));

            Conditions.Clear();
            Conditions = element.Conditions.ToList().ConvertAll(x => new Condition().Set(x,newGuid));

            DisplayInfoes.Clear();
            DisplayInfoes = element.DisplayInfoes.ToList().ConvertAll(x => new DisplayInfo().Set(x, newGuid));

            Messages.Clear();
            Messages = element.Messages.ToList().ConvertAll(x=> new Message().Set(x,newGuid));
            
            return this;
        }

        public Element Set(UxDto.uxDtoElement element, bool newGuid = false)
        {

            ElementGuid = newGuid == false ? element.ElementGuid : Guid.NewGuid().ToString();
            bReadOnly = BLL.Utils.Convert(element.bReadOnly);
            Comment = element.Comment;
            TimeStamp = element.TimeStamp == null ? DateTime.Now.ToString() : element.TimeStamp;
            bAllowClone = BLL.Utils.Convert(element.bAllowClone);
            Type = element.Type;
            ToolTip = element.ToolTip;
            Author = element.Author;
            Name = element.Name;
            SystemName = element.SystemName;
            SystemGuid = element.SystemGuid;
            Version = element.Version;
            Platform = element.Platform;

            // A missing Offset on the UI DTO is replaced with an empty one. This changes the
            // caller's DTO, and an existing Offset is then reset from that empty object.
            if (element.Offset == null)
                element.Offset = new UxDto.uxDtoOffset();
            if (this.Offset != null && element.Offset!=null)
                this.Offset.Set(element.Offset, newGuid);

            // Unlike the business overload, Tag is skipped when the DTO has none.
            if (this.Tag != null && element.Tag != null)
                this.Tag.Set(element.Tag, newGuid);

            Dependencies.Clear();
            Dependencies = element.Dependencies.ToList().ConvertAll(x => new Dependency().Set(x, x.ElementGuid));

            NVPs.Clear();
            NVPs = element.NVPs.ToList().ConvertAll(x => new NVP().Set(x, newGuid));

            Managers.Clear();
            Managers = element.Managers.ToList().ConvertAll(x => new Manager().Set(x, newGuid));

            Conditions.Clear();
            Conditions = element.Conditions.ToList().ConvertAll(x => new Condition().Set(x, newGuid));

            DisplayInfoes.Clear();
            DisplayInfoes = element.DisplayInfoes.ToList().ConvertAll(x => new DisplayInfo().Set(x, newGuid));

            Messages.Clear();
            Messages = element.Messages.ToList().ConvertAll(x => new Message().Set(x, newGuid));

            return this;
        }


        /// <summary>
        /// Maps the nullable int flag to bool: any value above zero reads as true, while zero,
        /// negatives and null read as false. Setting writes 1 or 0.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                if (bReadOnly > 0)
                    return true;
                else
                    return false;
            }
            set
            {
                bReadOnly = value == true ? 1 : 0;
            }
        }
        public bool AllowClone
        {
            get
            {
                if (bAllowClone > 0)
                    return true;
                else
                    return false;
            }
            set
            {
                bAllowClone = value == true ? 1 : 0;
            }
        }

        /// <summary>
        /// Produces "name  :  guid" with two spaces on each side of the colon.
        /// </summary>
        public override string ToString()
        {
            return this.Name + "  :  " + this.ElementGuid;
        }

        /// <summary>
        /// Creates only the child collections and leaves Offset and Tag null, so a later Set call
        /// leaves both of them unset.
        /// </summary>
        public Element()
        {
            Dependencies = new HashSet<Dependency>();
            DisplayInfoes = new HashSet<DisplayInfo>();
            Messages = new HashSet<Message>();
            NVPs = new HashSet<NVP>();
            Managers = new HashSet<Manager>();
            Conditions = new HashSet<Condition>();
        }

        public string ElementGuid { get; set; }
        /// <summary>
        /// Stored as a nullable int; use ReadOnly for the bool view.
        /// </summary>
        public int? bReadOnly { get; set; }
        public string Comment { get; set; }
        public string TimeStamp { get; set; }
        public int? bAllowClone { get; set; }
        public string Type { get; set; }
        public string ToolTip { get; set; }
        public string Author { get; set; }
        public string Name { get; set; }
        public string SystemName { get; set; }
        public string SystemGuid { get; set; }
        public string Version { get; set; }
        public string Platform { get; set; }
        public string HelpTopic { get; set; }

        public virtual ICollection<Dependency> Dependencies { get; set; }
        public virtual ICollection<DisplayInfo> DisplayInfoes { get; set; }
        public virtual ICollection<Message> Messages { get; set; }
        public virtual ICollection<NVP> NVPs { get; set; }
        public virtual Offset Offset { get; set; }
        public virtual Tag Tag { get; set; }
        public virtual ICollection<Manager> Managers { get; set; }
        public virtual ICollection<Condition> Conditions { get; set; }
    }
}
