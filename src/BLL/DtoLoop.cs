/*
 * Models a loop as a function element whose settings live in the element's name-value pairs rather
 * than in fields. Each property reads or writes one pair by key, so the properties and the two
 * default setters share the same NVPs list. SetDefaultForLoop and SetDefaultWhileLoop each clear
 * that list and write a complete for-loop or while-loop setup.
 */
namespace BLL
{
    public class dtoLoop : dtoFunction
    {
        /// <summary>
        /// Uses dtoFunction's parameterless constructor, so the base guid is empty and Parameters
        /// stays null.
        /// </summary>
        public dtoLoop(string systemName, string name = "")
        {
            Name = name == "" ? Utils.GetNextName("loop") : name;
            SystemName = systemName;
            Type = "loop";
            HelpTopic = "loop";
            SetDisplayInfo(systemName, "treeview-loop", Interface.PlatformService.Instance.TreeviewLoopMenu,9);
        }
        /// <summary>
        /// The "type" pair holds "for" or "while" as written by the default setters.
        /// </summary>
        public string LoopType
        {
            get
            {
                return GetNvpValue("type");
            }
            set
            {
                AddNvp("type", value);
            }
        }
        public string CounterName
        {
            get
            {
                return GetNvpValue("name");
            }
            set
            {
                AddNvp("name", value);
            }
        }
        public string StartValue
        {
            get
            {
                return GetNvpValue("start");
            }
            set
            {
                AddNvp("start", value);
            }
        }
        public string IncrementValue
        {
            get
            {
                return GetNvpValue("increment");
            }
            set
            {
                AddNvp("increment", value);
            }
        }
        public string EndValue
        {
            get
            {
                return GetNvpValue("end");
            }
            set
            {
                AddNvp("end", value);
            }
        }

        public void SetDefaultForLoop()
        {
            // Clearing first makes each of the five keys appear once; the defaults describe
            // counter i starting at 0, stepping by 1, ending at 10.
            NVPs.Clear();
            NVPs.Add(new dtoNVP{ Name = "type", Value = "for" });
            NVPs.Add(new dtoNVP{ Name = "name", Value = "i" });
            NVPs.Add(new dtoNVP { Name = "start", Value = "0" });
            NVPs.Add(new dtoNVP { Name = "increment", Value = "1" });
            NVPs.Add(new dtoNVP { Name = "end", Value = "10" });
        }

        public void SetDefaultWhileLoop()
        {
            NVPs.Clear();
            // The while loop stores its test as a condition instead of counter pairs; the for-loop
            // defaults leave Conditions untouched.
            Conditions.Clear();
            NVPs.Add(new dtoNVP { Name = "type", Value = "while" });
            Conditions.Add(new dtoCondition { LeftOperand = "0", Operator = "!=",RightOperand="0", NextOperation = "return true" });
        }
    }
}
