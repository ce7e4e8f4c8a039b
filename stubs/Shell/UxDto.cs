// Stand-in for the DALSAFEN IDE shell's data contracts (UxDto), which the shell shares with its
// platform modules. Only the members this module reads and writes, and those its AutoMapper maps
// carry to and from MT4.Model and the BLL dto classes (flags as bool, nullable ints as int).
using System.Collections.Generic;

namespace UxDto
{
    public class uxDtoElement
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
        public List<uxDtoDependency> Dependencies = new List<uxDtoDependency>();
        public List<uxDtoDisplayInfo> DisplayInfoes = new List<uxDtoDisplayInfo>();
        public List<uxDtoMessage> Messages = new List<uxDtoMessage>();
        public List<uxDtoNVP> NVPs = new List<uxDtoNVP>();
        public List<uxDtoManager> Managers = new List<uxDtoManager>();
        public List<uxDtoCondition> Conditions = new List<uxDtoCondition>();
        public uxDtoOffset Offset = new uxDtoOffset();
        public uxDtoTag Tag = new uxDtoTag();
    }

    public class uxDtoFunction : uxDtoElement
    {
        public string FunctionTypeType;
        public string CodeType;
        public string Code;
        public string ReturnType;
        public byte[] DrawingXml;
        public string LibraryFunctionName;
        public bool bEntryPoint;
        public string Category;
        public bool Configured;
        public int BuildNumber;
        public List<uxDtoVariable> Parameters = new List<uxDtoVariable>();
    }

    public class uxDtoLoop : uxDtoFunction { }

    public class uxDtoLogic : uxDtoElement { }

    public class uxDtoVariable : uxDtoElement
    {
        public string DataType;
        public string VarType;
        public string DefaultValue;
        public string Value;
        public bool bOnOpenTradeList;
        public bool bOnInputList;
        public string EnumName;
        public int DisplayOrder;
        public string FunctionParameterGuid;
        public string ParmCategory;
        public string UserControl;
    }

    public class uxDtoCondition
    {
        public string ElementGuid;
        public string LeftOperand;
        public string RightOperand;
        public string Operator;
        public string NextOperation;
        public int NumOpenParenthesis;
        public int NumCloseParenthesis;
        public int ConditionOrder;
    }

    public class uxDtoDependency
    {
        public string ElementGuid;
        public string DependencyGuid;
        public string Type;
        public string Name;
        public string Data;
    }

    public class uxDtoDisplayInfo
    {
        public string ElementGuid;
        public string ToolBoxPaneName;
        public string TreeviewName;
        public string TreeviewMenuPath;
        public int DisplayOrder;
        public int IconIndexSmall;
        public int IconIndexMedium;
        public int IconIndexLarge;
    }

    public class uxDtoMessage
    {
        public string ElementGuid;
        public string MessageString;
        public string MessageData;
        public string SoundFile;
        public bool bEnabled;
        public string Type;
        public bool bLastError;
        public bool bThisValue;
        public int MessageId;
    }

    public class uxDtoNVP
    {
        public string ElementGuid;
        public string Name;
        public string Value;
    }

    public class uxDtoManager
    {
        public string ElementGuid;
        public string ManagerTypeType;
        [System.Web.Script.Serialization.ScriptIgnore]
        public uxDtoElement Element;
    }

    public class uxDtoOffset
    {
        public string ElementGuid;
        public string Action;
        public string OffsetValue;
        public string Point;
        public bool bOffsetEnabled;
    }

    public class uxDtoTag
    {
        public string ElementGuid;
        public string Name;
        public string Value;
    }

    /// <summary>
    /// What the drawing pad puts in a node's Tag: the element the node stands for.
    /// </summary>
    public class uxDtoTagType
    {
        public string ElementGuid;
        public override string ToString() { return ElementGuid; }
    }

    public class uxDtoOption
    {
        public string Category;
        public string Name;
        public string DisplayName;
        public string DataType;
        public string Value;
        public string EnumType;
        public string Icon;
        public int DisplayOrder;
        public string Lang;
        public string ToolTip;
        public string DefaultValue;
        public List<string> EnumList;
    }

    public class uxDtoLanguage
    {
        public string Name;
        public string Icon;
        public int DisplayOrder;
        public string Lang;
    }

    public class uxDtoChooseItem
    {
        public string ListName;
        public int DisplayOrder;
        public string Name;
        public string UserValue;
        public string Type;
        public string Source;
        public string Author;
        public string Tooltip;
        public string Guid;
    }

    public class uxDtoContext
    {
        public string GroupName;
        public string Name;
        public string Image;
        public int RangeId;
        public int BeginGroup;
        public string Lang;
        public int Id;
        public int DisplayOrder;
        public string Tag;
    }

    public class uxDtoCommand
    {
        public string Type;
        public string Name;
        public string Image;
        public string Lang;
        public int Id;
        public int DisplayOrder;
        public string Items;
        public string Tag;
        public string ToolTip;
    }

    public class uxDtoDrawingPadNode
    {
        public int NodeId;
        public int RowId;
        public string Color;
        public float Width;
        public int Rounded;
        public string ElementType;
        public float HeightOverride;
        public string ImageName;
    }

    public class uxDtoDrawingPadNodeRow
    {
        public int RowId;
        public int RowNumber;
        public string InText;
        public string OutText;
        public string Lang;
        public string InternalName;
    }

    public class uxDtoTreeView
    {
        public string GroupName;
        public string MenuNames;
        public string ImageName;
        public int DisplayOrder;
        public string ToolTip;
        public string Lang;
        public string NonDisplayName;
    }

    public class uxDtoToolBox
    {
        public string Name;
        public string Tooltip;
        public string Tag;
        public string Image;
        public string Type;
        public int DisplayOrder;
        public string Lang;
    }

    public class uxDtoPanel
    {
        public string ToolboxTag;
        public string Name;
        public string Image;
        public int DisplayOrder;
        public string ToolTip;
        public string Tag;
        public string RichText;
        public string PanelType;
        public string Lang;
    }

    public class uxDtoWelcomeIcon
    {
        public string IconType;
        public string Name;
        public string DisplayName;
        public string Image;
        public string IconText;
        public string ToolTipCaption;
        public string ToolTipText;
        public string Position;
        public string SystemType;
        public string ElementGuid;
        public string Lang;
    }

    public class uxDtoHowTo
    {
        public string Title;
        public string Tag;
        public string ToolTip;
        public string Type;
        public string Link;
        public string HelpLink;
        public int DisplayOrder;
        public string Image;
        public string Lang;
    }
}
