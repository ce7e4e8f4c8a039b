/*
 * Builds MQL4 debug-message code for one element from its message settings. It fills a string
 * variable with the configured text plus optional value or last-error parts, then emits any chosen
 * journal print, alert, sound, chart comment or capped push notification. Element type decides
 * which property yields the code: end, logic and branch use MqlPre; start, variable, system and
 * the function types use MqlPost; all others get an empty string. Each helper variable the code
 * uses is recorded as a global Mql4Variable in Dependencies so the caller can declare it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BLL.Engines.Mql4
{
    using UxDto;

    public class Mql4Message
    {
        private dtoElement m_element = null;
        /// <summary>
        /// Filled as a side effect of generating code. Each read of MqlPre or MqlPost runs
        /// generation again and appends more declarations, with fresh local names.
        /// </summary>
        private List<Mql4Base> m_dependencies = new List<Mql4Base>();   

        public Mql4Message( dtoElement element )
        {
            m_element = element;            
        }

        public string MqlPre
        {
            get { return GetMqlPre(); }
        }

        public string MqlPost
        {
            get { return GetMqlPost(); }
        }

        public List<Mql4Base> Dependencies
        {
            get { return m_dependencies; }
        }

        private string GetMqlPre()
        {
            string mql = "";

            switch (m_element.Type)
            {
                case "end":
                case "logic":
                case "branch":
                    mql = GetMql();
                    break;
            }

            return mql;

        }

        private string GetMqlPost()
        {            
            string mql = "";
            switch (m_element.Type)
            {
                case "start":
                case "variable":
                case "system":
                case "function":
                case "function-drawing":
                case "function-icustom":
                case "function-mql":
                case "function-platform":
                    mql = GetMql();
                    break;
            }

            return mql;
        }

        private string GetMql()
        {
            /// generate debug chart messages mq4 code
            string mql = "";

            if (m_element.Messages == null || m_element.Messages.Count == 0)
                return mql;

            // Nothing is emitted unless the send-message entry is present and enabled; a missing
            // entry reads as false.
            bool bSendMessage = m_element.Messages.Where(m => m.Type == "this.m_cmData.CheckBoxSendMessage")
                                                  .Select(m => m.bEnabled)
                                                  .FirstOrDefault();

            if (!bSendMessage)
                return mql;

            // The output name is numbered, e.g. "MyVar_msg1" on first use. chartComment goes
            // through the global map, so every element gets the same name for it.
            string outputString = GetVariableName(m_element.Name + "_msg", false);
            string chartComment = GetVariableName("chartComment", true);

            /// concatenate all selected message types into message string 

            /// gather string, build string
            mql += "string " + outputString + " = " + GetMessageData() + ";\n";

            // Options are handled in their stored order, so a value or last-error part reaches a
            // print or alert only if its entry comes before that output's entry.
            List<dtoMessage> activeMessages = m_element.Messages.Where(m => m.bEnabled).ToList();
            foreach (var message in activeMessages)
            {
                switch (message.Type)
                {
                    case "this.m_cmData.CheckBoxThisValue":
                        // Appends the element's own value, as a label and a formatted value, and
                        // also prints it on its own.
                        string messageValue = GetMessageElementValue();
                        mql += outputString + " = StringConcatenate(" + outputString + "," + messageValue + ");\n";
                        mql += "Print(" + messageValue + ");\n";
                        break;
                    case "this.m_cmData.CheckBoxLastError":
                        string lastError = "\"LastError: \",ErrorDescription(GetLastError())";
                        mql += outputString + " = StringConcatenate(" + outputString + "," + lastError + ");\n";
                        mql += "Print(" + lastError + ");\n";
                        break;
                    case "this.m_cmOutput.CheckBoxJournal":
                        mql += "Print(" + outputString + ");\n";
                        break;
                    case "this.m_cmOutput.CheckBoxAlert":
                        /// alert window
                        mql += "Alert(" + outputString + ");\n";
                        break;
                    case "this.m_cmOutput.CheckBoxSound":
                        string soundFile = m_element.Messages.Where(m => m.Type == "this.m_cmOutput.m_cbSoundFile")
                                                         .Select(m => m.MessageData)
                                                         .FirstOrDefault()
                                                         .Trim();
                        // A blank sound file name produces no PlaySound call.
                        if( soundFile != string.Empty )
                            mql += "PlaySound(\"" + soundFile + "\");\n";
                        break;
                    case "this.m_cmOutput.CheckBoxEmail":
                        // The email option produces no code.
                        break;
                    case "this.m_cmOutput.RadioAdd":
                        // The two radio options differ only in the flag passed to AddComment:
                        // false for add, true for clear.
                        mql += "AddComment(" + outputString + ", false);\n";
                        break;
                    case "this.m_cmOutput.RadioClear":
                        mql += "AddComment(" + outputString + ", true);\n";
                        break;
                    case "this.m_cmOutput.CheckBoxNotify":
                        string count = m_element.Messages.Where(m => m.Type == "this.m_cmOutput.SendCountNotification")
                                                     .Select(m => m.MessageData)
                                                     .FirstOrDefault().Trim();

                        // The counter is declared as "integer", which Mql4Variable renders as "int
                        // MyVar_si_notify_count1 = 0;" by default. The emitted check then sends
                        // one notification per pass until the counter reaches the configured
                        // count.
                        string quantityVar = GetVariableName(m_element.Name + "_si_notify_count", false, "integer");

                        mql += "if( " + quantityVar + " < " + count + ")\n{\n";
                        /// notify
                        mql += "SendNotification(" + outputString + ");\n";
                        mql += quantityVar + "++;\n}\n";
                        break;
                } /// switch
            } /// end for message

            return mql;
        }

        /// <summary>
        /// Local names come from GetNextName and differ on each call; global names come from
        /// GetGlobalName and stay the same for a base name. Each call also records a global
        /// declaration of the given type with empty value and default, which Mql4Variable fills
        /// with a type default.
        /// </summary>
        private string GetVariableName( string basename, bool global = false, string dataType = "string" )
        {
            string name = "";

            /// get a new name from utilities
            if (global)
                name = Mql4Utils.GetGlobalName( basename );
            else
                name = Mql4Utils.GetNextName( basename );


            this.m_dependencies.Add(new Mql4Variable(new dtoVariable() { Name = name, DataType = dataType, Value = "", DefaultValue = "", Type = "variable", ElementGuid = Guid.NewGuid().ToString(), VarType = "global" }));

            return name;
        }

        private string GetMessageData()
        {
            string mql = "";

            // Data text and message text are joined with one space when both are present;
            // otherwise whichever is nonblank is used. For example, "Bid" and "crossed" give
            // "\"Bid crossed\"".
            dtoMessage data = m_element.Messages.Where(m => m.Type == "this.m_cmData.TextBoxData")
                                                .FirstOrDefault();

            string messageData = "";
            if (data != null && !string.IsNullOrWhiteSpace(data.MessageData))
                messageData = data.MessageData.Trim();

            data = m_element.Messages.Where(m => m.Type == "this.m_cmData.TextBoxMessage")
                                     .FirstOrDefault();

            string messageString = "";
            if (data != null && !string.IsNullOrWhiteSpace(data.MessageString))
                messageString = data.MessageString.Trim();

            if (messageData.Length > 0 && messageString.Length > 0)
                mql = messageData + " " + messageString;
            else
            {
                if (messageData.Length > 0)
                    mql = messageData;

                if (messageString.Length > 0)
                    mql = messageString;
            }

            // The result is wrapped in double quotes so it reads as an MQL string literal; with
            // neither part set it is "\"\"".
            return "\"" + mql + "\"";
        }

        private string GetMessageElementValue()
        {
            string type = "";
            string name = "";
            // A variable contributes its name and data type; a function contributes its return
            // type and its name with a leading underscore.
            dtoVariable variable = this.m_element as dtoVariable;
            if (variable != null)
            {
                type = variable.DataType;
                name = variable.Name;
            }

            dtoFunction func = this.m_element as dtoFunction;
            if (func != null)
            {
                type = func.ReturnType;
                name = "_" + func.Name;
            }

            string value = name;

            // A double named "ma" yields "\"Value of ma:\",DoubleToStr(ma, 6)", two arguments
            // ready for StringConcatenate or Print; datetimes go through TimeToStr.
            if (type == "double")
                value = "DoubleToStr(" + name + ", 6)";
            else if (type == "datetime")
                value = "TimeToStr(" + name + ")";

            return "\"Value of " + name + ":\"," + value;
        }
    }
}
