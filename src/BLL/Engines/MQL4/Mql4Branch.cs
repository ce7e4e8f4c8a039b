/*
 * Generates MQL4 for a logic (branch) element. Call yields only the opening "if ( ... )" line and
 * its brace, built by joining every condition of the element, and the static GetMqlRow supplies
 * the text that closes that block or turns it into an else branch. Cross-up and cross-down
 * conditions are expanded into a comparison of the current and the previous bar. For a function
 * operand, this means looking the function up in the platform database and building a second call
 * with its shift parameter advanced by one. Declaration, Prototype and Code are empty because a
 * branch has no separate body.
 */
namespace BLL.Engines.Mql4
{
    using System.Collections.Generic;
    using ExtensionInterfaces;
    using System.Linq;
    using UxDto;

    public class Mql4Branch : Mql4Base, INativeCode
    {
        private dtoElement m_branch;

        /// <summary>
        /// Operand text that marks a condition as not configured. It passes through Utils._T, so an
        /// operand counts as unset only when it equals this translated string exactly.
        /// </summary>
        private string EnterOrChoose = Utils._T("enter a value or choose", "");

        public Mql4Branch(dtoElement element)
            : base(element)
        {
            m_branch = element;
        }

        /// <summary>
        /// Returns a new empty list on each read, so a branch reports no dependencies.
        /// </summary>
        public List<uxDtoElement> Dependencies
        {
            get { return new List<uxDtoElement>(); }
        }

        public string Declaration
        {
            get { return ""; }
        }

        public string Prototype
        {
            get { return ""; }
        }

        public string Code
        {
            get { return ""; }
        }

        public string Call
        {
            get { return GetMqlLogicCall(); }
        }


        #region MQL Logic

        private string GetMqlLogicCall()
        {
            string call = string.Empty;
            string preMql = string.Empty;
            string conditionMql = string.Empty;


            // A branch counts as configured only if it has at least one condition and no left or
            // right operand equals the placeholder. An element with zero conditions takes the
            // unconfigured path.
            bool bConfigured = false;
            // Check all conditions are configured.
            if (m_branch.Conditions.Count > 0) // Is at least one configured
            {
                bConfigured = true;
                foreach (dtoCondition condition in m_branch.Conditions)
                {
                    if (condition.LeftOperand == EnterOrChoose)
                    {
                        bConfigured = false;
                        break;
                    }
                    if (condition.RightOperand == EnterOrChoose)
                    {
                        bConfigured = false;
                        break;
                    }
                }

            }
            // If not configured correctly just return an if false -> blank result
            if (!bConfigured)
            {
                // The fallback still opens a block, using a condition that is never true. The
                // closing or else text from GetMqlRow then keeps the braces balanced, and the code
                // of the true row never runs.
                call = "// Logic " + m_branch.Name + " not configured correctly. Open and configure the element for mql code generation" + System.Environment.NewLine;
                call += "if( 0 != 0 )\n";
                call += "{\n";
                return call;
            }
            // Each condition carries its own trailing && or || from NextOperation, so the last one
            // must have neither. For example, "x GREATER_THAN 1" with one open parenthesis and
            // AND, then "y LESS_THAN 2" with one close parenthesis and no next operation, gives
            // "(( x > 1 ) && ( y < 2 ))".
            foreach (dtoCondition condition in m_branch.Conditions)
                conditionMql += GetMqlLogicCondition(condition);

            if (preMql != string.Empty)
                call += "if ( " + conditionMql + " )\n{\n" + preMql + "\n}\n";

            // The block is left open here; GetMqlRow produces the text that closes it.
            call += "if ( ";

            call += conditionMql;

            call += ")";

            call += System.Environment.NewLine + "{" + System.Environment.NewLine;

            return call;

        }

        /// <summary>
        /// Renders one condition as "(...)" followed by the joiner for NextOperation. The open and
        /// close parenthesis counts add user grouping inside that wrapper, so a group may span
        /// several conditions. An unset operand instead yields a bare "false" with no joiner and
        /// appends a warning line to Comment.
        /// </summary>
        private string GetMqlLogicCondition(dtoCondition condition)
        {

            string cond = string.Empty;
            string condMql = string.Empty;
            string leftOperand = condition.LeftOperand;
            string rightOperand = condition.RightOperand;
            bool bConfigured = true;
            if (leftOperand == EnterOrChoose)
                bConfigured = false;
            if (rightOperand == EnterOrChoose)
                bConfigured = false;

            if (!bConfigured)
            {
                Utils.Log(_T("Condition not configured correctly"));
                Comment += "\n// Warning: Condition below not configured correctly";                
                cond += "false";
                return cond;
            }

            condMql = string.Empty;
            string openParenthesis = GetMqlOpenParenthesis(condition.NumOpenParenthesis);
            string closeParenthesis = GetMqlCloseParenthesis(condition.NumCloseParenthesis);

            // The cross operators are compared case-insensitively here, while GetMqlOperator
            // matches exact upper-case names only.
            if (condition.Operator.ToUpper() == "CROSS_UP" || condition.Operator.ToUpper() == "CROSS_DOWN")
            {
                condMql += openParenthesis + GetMqlCrossOver(condition) + closeParenthesis;
            }
            else
            {
                condMql += openParenthesis + " " + leftOperand + " " + GetMqlOperator(condition.Operator) + " " + rightOperand + " " + closeParenthesis;
            }
            cond += "(" + condMql + ")";
            if (condition.NextOperation.ToUpper() == "AND")
                cond += " && ";
            else if (condition.NextOperation.ToUpper() == "OR")
                cond += " || ";

            return cond;
        }

        private string GetMqlOpenParenthesis(int count)
        {
            string openPar = string.Empty;

            for (int i = 0; i < count; i++)
                openPar += "(";

            return openPar;
        }

        private string GetMqlCloseParenthesis(int count)
        {
            string closePar = string.Empty;

            for (int i = 0; i < count; i++)
                closePar += ")";

            return closePar;
        }

        /// <summary>
        /// Maps an operator name to its MQL symbol by exact match. Any other name, including the
        /// two cross operators, yields an empty string, because crossings need the two-bar form
        /// built by GetMqlCrossOver.
        /// </summary>
        public static string GetMqlOperator(string _operator)
        {
            string _op = string.Empty;
            switch (_operator)
            {
                case "EQUAL_TO":
                    _op = "==";
                    break;
                case "GREATER_THAN":
                    _op = ">";
                    break;
                case "GREATER_THAN_EQUAL":
                    _op = ">=";
                    break;
                case "LESS_THAN":
                    _op = "<";
                    break;
                case "LESS_THAN_EQUAL":
                    _op = "<=";
                    break;
                case "NOT_EQUAL_TO":
                    _op = "!=";
                    break;
                case "CROSS_DOWN":
                    // cross down is a special operator taking the form ( LeftOperand[n] > RightOperand[n] && LeftOperand[n+1] < RightOperand[n+1] )
                    break;
                case "CROSS_UP":
                    // cross up is a special operator taking the form ( LeftOperand[n] < RightOperand[n] && LeftOperand[n+1] > RightOperand[n+1] )
                    break;
            }
            return _op;
        }

        private string GetMqlCrossOver(dtoCondition condition)
        {
            string mqlCross = string.Empty;

            string left_first = string.Empty;
            string left_second = string.Empty;
            string right_first = string.Empty;
            string right_second = string.Empty;
            //  Left
            GetMqlCrossOverOperand(condition.LeftOperand, out left_first, out left_second);
            //  Right
            GetMqlCrossOverOperand(condition.RightOperand, out right_first, out right_second);

            // In each pair, first is the operand at its own shift and second is the operand at
            // shift+1. CROSS_UP therefore needs left above right on the first pair and below it on
            // the second, and CROSS_DOWN needs the reverse. For example, Close[0] CROSS_UP Open[2]
            // gives "( ( Close[0] > Open[2] ) && ( Close[0+1] < Open[2+1]) )".
            if (condition.Operator.ToUpper() == "CROSS_UP")
                mqlCross += "( ( " + left_first + " > " + right_first + " ) && ( " + left_second + " < " + right_second + ") )";
            else if (condition.Operator.ToUpper() == "CROSS_DOWN")
                mqlCross += "( ( " + left_first + " < " + right_first + " ) && ( " + left_second + " > " + right_second + ") )";

            return mqlCross;
        }

        /// <summary>
        /// Splits an operand into its current-bar and previous-bar forms and reports whether that
        /// succeeded. On failure, both outs keep the trimmed operand, so a plain number or variable
        /// is compared against itself on both bars.
        /// </summary>
        private bool GetMqlCrossOverOperand(string operand, out string first, out string second)
        {
            bool cross = false;

            int start = 0;
            string shift = "1";

            string tOp = operand.Trim();
            string[] special = { "High", "Low", "Open", "Close", "Volume" };

            first = tOp;
            second = tOp;

            // If there is no '[' or it sits at index 0, the operand goes to the function lookup. A
            // '[' without a later ']' leaves the whole text as the name, which then fails the
            // series check.
            start = tOp.IndexOf('[');

            if (start > 0)
            {
                int end = tOp.IndexOf(']');
                if (end > 0 && end > start)
                {
                    shift = tOp.Substring(start + 1, end - (start + 1)).Trim();
                    tOp = tOp.Substring(0, start).Trim();
                }
                // Only these price series, matched case-sensitively, are shifted by text. For
                // example, " Low [ 2 ] " trims to name "Low" and shift "2", giving "Low[2]" and
                // "Low[2+1]".
                if (special.Contains(tOp))
                {
                    first = tOp + "[" + shift + "]";
                    second = tOp + "[" + shift + "+1]";
                    cross = true;
                }
                else
                    cross = false;
            }
            else // either a dll or and indicator
            {
                // Any other operand is treated as a function result. A leading underscore is
                // dropped, matching the "_" + Name return variable that Mql4Function assigns, and
                // the function is looked up by that name within the currently selected system. The
                // out value first stays as the operand text itself.
                string systemGuid = ProgramMain.Program.SelectedSystemGuid;
                string firstFunctionName = (first.StartsWith("_")) ? first.Remove(0, 1) : first;
                using (MT4.Model.PlatformDAL<MT4.Model.Function> dal = new MT4.Model.PlatformDAL<MT4.Model.Function>())
                {
                    MT4.Model.Function function = dal.Table.Where(el => el.SystemGuid == systemGuid && el.Name == firstFunctionName).FirstOrDefault();
                    if (function != null)
                    {
                        dtoFunction dtoFunc = new dtoFunction(function, "");
                        // Appends "+1" to the parameter named shift (any case), so the rebuilt
                        // call reads one bar further back; without such a parameter, second
                        // repeats the same call. The return type is forced to void so Call emits
                        // no assignment, and every ';' is removed so the call fits inside the
                        // condition.
                        var shiftParameter = dtoFunc.Parameters.Where(p => p.Name.ToLower() == "shift").FirstOrDefault();
                        if (shiftParameter != null)
                            shiftParameter.Value += "+1";
                        dtoFunc.ReturnType = "void";
                        Mql4Function mqlFunc = new Mql4Function(dtoFunc);
                        second = mqlFunc.Call.Replace(";", ""); // strip off terminating ;
                        cross = true;
                    }
                    else
                        cross = false;
                }
            }
            return cross;
        }
        #endregion

        /// <summary>
        /// Only the "false" row produces text. "begin" closes the if block and opens its else
        /// block, and "terminate" closes the open block. Every other row type or command yields an
        /// empty string.
        /// </summary>
        public static string GetMqlRow(string rowType, string command)
        {
            string mqlRow = string.Empty;

            if (rowType == "false")
            {
                if (command == "begin")
                {
                    mqlRow = "}" + System.Environment.NewLine + "else" + System.Environment.NewLine + "{" + System.Environment.NewLine;
                }
                else if (command == "terminate")
                {
                    mqlRow = "}" + System.Environment.NewLine;
                }
            }

            return mqlRow;
        }
    }
}
