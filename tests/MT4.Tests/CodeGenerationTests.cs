/*
 * Checks the MQL4 text that Mql4Branch and Mql4Variable build from logic, condition and variable
 * objects made in memory. It also covers how ItlData parses one ITL line, how cItlEngine turns a
 * drawing XML into ITL lines, and how dtoFunction reads a prototype. Most tests need nothing
 * stored. The function-cross test first saves two functions, and their parameter lists decide how
 * the previous-bar call is written. Generated text has its carriage returns removed before
 * comparing, so every expectation uses "\n" alone.
 */
using System.Collections.Generic;
using System.Linq;
using BLL;
using BLL.Engines;
using BLL.Engines.Mql4;
using Xunit;

namespace MT4.Tests
{
    /// <summary>
    /// The rules that turn elements into MQL4 code, on elements made here
    /// </summary>
    public class CodeGenerationTests : ProgramTest
    {
        /// <summary>
        /// Wraps the given conditions in a logic element named logic1. Called with no arguments,
        /// Conditions is an empty list, which BranchNotConfiguredNeverRuns relies on.
        /// </summary>
        private static dtoElement Logic(params dtoCondition[] conditions)
        {
            return new dtoElement { Name = "logic1", Type = "logic", Conditions = conditions.ToList() };
        }

        /// <summary>
        /// Each operator name maps to one MQL comparison. CROSS_UP maps to an empty string because
        /// a cross is written as two comparisons joined by &amp;&amp;, as the cross tests show.
        /// </summary>
        [Theory]
        [InlineData("EQUAL_TO", "==")]
        [InlineData("GREATER_THAN", ">")]
        [InlineData("GREATER_THAN_EQUAL", ">=")]
        [InlineData("LESS_THAN", "<")]
        [InlineData("LESS_THAN_EQUAL", "<=")]
        [InlineData("NOT_EQUAL_TO", "!=")]
        [InlineData("CROSS_UP", "")]
        public void BranchOperatorIsMql(string op, string mql)
        {
            Assert.Equal(mql, Mql4Branch.GetMqlOperator(op));
        }

        [Fact]
        public void BranchJoinsConditionsWithParenthesesAndNextOperation()
        {
            // Parentheses come from each condition's open and close counts. Joins come from
            // NextOperation: AND becomes && and OR becomes ||. The last condition's empty
            // NextOperation adds no join.
            var logic = Logic(
                new dtoCondition { LeftOperand = "a", Operator = "GREATER_THAN", RightOperand = "b", NextOperation = "AND", NumOpenParenthesis = 1 },
                new dtoCondition { LeftOperand = "c", Operator = "NOT_EQUAL_TO", RightOperand = "0", NextOperation = "OR", ConditionOrder = 1 },
                new dtoCondition { LeftOperand = "d", Operator = "LESS_THAN", RightOperand = "e", NextOperation = "", NumCloseParenthesis = 1, ConditionOrder = 2 });

            // Trace: after "if ( " the one open count gives "(" before "( a > b )". The one close
            // count gives ")" after "( d < e )", and the outer ")" of the if follows it. The body
            // brace then opens on its own line.
            Assert.Equal("if ( (( a > b ) && ( c != 0 ) || ( d < e )))\n{\n", new Mql4Branch(logic).Call.Replace("\r", ""));
        }

        [Fact]
        public void BranchCrossesCompareThisAndThePreviousBar()
        {
            // A cross up holds when the left operand is above the right on the given bar and was
            // below it one bar back. The bar before is reached by appending +1 to each index, so
            // Close[1] > High[2] is paired with Close[1+1] < High[2+1].
            var up = Logic(new dtoCondition { LeftOperand = "Close[1]", Operator = "CROSS_UP", RightOperand = "High[2]", NextOperation = "" });
            // The operator is given in lower case here and is still read as a cross down, with
            // both comparisons reversed.
            var down = Logic(new dtoCondition { LeftOperand = "Low[1]", Operator = "cross_down", RightOperand = "Open[1]", NextOperation = "" });

            Assert.Contains("(( ( Close[1] > High[2] ) && ( Close[1+1] < High[2+1]) ))", new Mql4Branch(up).Call);
            Assert.Contains("(( ( Low[1] < Open[1] ) && ( Low[1+1] > Open[1+1]) ))", new Mql4Branch(down).Call);

            // The same condition objects are changed and reused. One open count on the first and
            // one close count on the second wrap both crosses, joined by ||, in one more pair of
            // parentheses, while each cross keeps its own double parentheses.
            up.Conditions[0].NumOpenParenthesis = 1;
            up.Conditions[0].NextOperation = "OR";
            down.Conditions[0].NumCloseParenthesis = 1;
            var grouped = Logic(up.Conditions[0], down.Conditions[0]);
            Assert.Contains("if ( ((( ( Close[1] > High[2] ) && ( Close[1+1] < High[2+1]) )) || (( ( Low[1] < Open[1] ) && ( Low[1+1] > Open[1+1]) ))))", new Mql4Branch(grouped).Call);
        }

        [Fact]
        public void BranchCrossOfAFunctionCallsItOnThePreviousBar()
        {
            // fnLevel is saved with no parameters, and fnBand with one int parameter, shift,
            // valued 1.
            var system = NewSelectedSystem("CrossJob");
            foreach (var name in new[] { "fnLevel", "fnBand" })
                Assert.True(Platform.SaveToDatabase(new UxDto.uxDtoFunction { ElementGuid = Guid(), Name = name, Type = "function", FunctionTypeType = "function-mql",
                    ReturnType = "double", LibraryFunctionName = name, SystemGuid = system.ElementGuid, SystemName = system.Name,
                    Parameters = name == "fnLevel" ? new List<UxDto.uxDtoVariable>() : new List<UxDto.uxDtoVariable> { new UxDto.uxDtoVariable { ElementGuid = Guid(), Name = "shift", DataType = "int", VarType = "parameter", Value = "1" } } }));

            // The underscore-prefixed operands stay as written in the current-bar comparison. In
            // the previous-bar comparison each is called with its stored parameter values, one bar
            // later: fnBand's shift 1 becomes fnBand(1+1), and fnLevel keeps an empty argument
            // list.
            var call = new Mql4Branch(Logic(new dtoCondition { LeftOperand = "_fnBand", Operator = "CROSS_UP", RightOperand = "_fnLevel", NextOperation = "" })).Call;

            Assert.Contains("( ( _fnBand > _fnLevel ) && ( fnBand(1+1) < fnLevel()) )", call);
        }

        [Fact]
        public void BranchNotConfiguredNeverRuns()
        {
            // Both cases give if( 0 != 0 ), a test that is never true, so the branch body never
            // runs. The first has no conditions; the second's left operand is still the
            // placeholder text returned by Utils._T.
            var empty = Logic();
            var unset = Logic(new dtoCondition { LeftOperand = Utils._T("enter a value or choose", ""), Operator = "EQUAL_TO", RightOperand = "1", NextOperation = "" });

            Assert.Contains("if( 0 != 0 )\n{\n", new Mql4Branch(empty).Call);
            Assert.Contains("if( 0 != 0 )\n{\n", new Mql4Branch(unset).Call);
        }

        [Fact]
        public void BranchFalseRowIsTheElse()
        {
            // A false row opens the else block when it begins and closes it with a lone brace when
            // it terminates. A true row writes no text of its own.
            Assert.Equal("}\nelse\n{\n", Mql4Branch.GetMqlRow("false", "begin").Replace("\r", ""));
            Assert.Equal("}\n", Mql4Branch.GetMqlRow("false", "terminate").Replace("\r", ""));
            Assert.Equal("", Mql4Branch.GetMqlRow("true", "begin"));
        }

        [Fact]
        public void VariableValueAppliesItsOffsetInPoints()
        {
            // With no offset the call is a plain assignment of Value.
            var variable = new dtoVariable { Name = "stop", DataType = "double", Value = "Ask" };
            Assert.Equal("stop = Ask;", new Mql4Variable(variable).Call);

            // With an enabled offset, Value is followed by Action and the offset in parentheses.
            // Point "*" multiplies the offset by Point(), so 20 becomes "( 20* Point() )".
            variable.Offset = new dtoOffset { bOffsetEnabled = true, Action = "+", OffsetValue = "20", Point = "*" };
            Assert.Equal("Ask + ( 20* Point() )", new Mql4Variable(variable).Value);

            // An empty Point keeps the raw number, so half a price unit is written as "( 0.5 )"
            // with no Point() factor.
            variable.Offset = new dtoOffset { bOffsetEnabled = true, Action = "-", OffsetValue = "0.5", Point = "" };
            Assert.Equal("Ask - ( 0.5 )", new Mql4Variable(variable).Value);

            variable.Offset = new dtoOffset { bOffsetEnabled = true, Action = "*", OffsetValue = "2", Point = "" };
            Assert.Equal("Ask * ( 2 )", new Mql4Variable(variable).Value);

            // With Value empty, DefaultValue is written instead. A fresh dtoOffset replaces the
            // enabled one, and the result shows no offset.
            variable.Value = "";
            variable.DefaultValue = "1.5";
            variable.Offset = new dtoOffset();
            Assert.Equal("1.5", new Mql4Variable(variable).Value);
        }

        [Fact]
        public void VariableDeclarationHasItsScopeTypeAndDefault()
        {
            // "integer" is written as int and "boolean" as bool. The variable on the input list
            // gets the extern keyword and its default of 14.
            var input = new dtoVariable { Name = "period", DataType = "integer", VarType = "extern", bOnInputList = true, DefaultValue = "14", Value = "14" };
            var hidden = new dtoVariable { Name = "flag", DataType = "boolean", VarType = "extern", DefaultValue = "", Value = "" };

            Assert.Equal("extern int period = 14;", new Mql4Variable(input).GetDeclaration(new List<Mql4Base>()));
            // An extern not on the input list is declared without the keyword, and its empty
            // default becomes false for a bool.
            Assert.Equal("bool flag = false;", new Mql4Variable(hidden).GetDeclaration(new List<Mql4Base>()));

            // Both strings have an empty DefaultValue and both are declared as "", whether Value
            // holds a quoted literal or nothing.
            var quoted = new dtoVariable { Name = "label", DataType = "string", VarType = "system", DefaultValue = "", Value = "\"EA\"" };
            var unquoted = new dtoVariable { Name = "note", DataType = "string", VarType = "system", DefaultValue = "", Value = "" };
            Assert.Equal("string label = \"\";", new Mql4Variable(quoted).GetDeclaration(new List<Mql4Base>()));
            Assert.Equal("string note = \"\";", new Mql4Variable(unquoted).GetDeclaration(new List<Mql4Base>()));
        }

        [Fact]
        public void ItlLinesAreParsedIntoCommandTypeAndElement()
        {
            // ItlData splits on colons and lower-cases the command, type and row type, so "False"
            // becomes "false".
            var row = new ItlData("BEGIN:ROW:False:");
            var link = new ItlData("TERMINATE:LINK:1:");
            // A function line gets type "element", with its name and guid taken from the third and
            // fourth parts. The trailing "entry" sets Entry, and since no stored element has this
            // guid, Element stays null.
            var entry = new ItlData("BEGIN:function:main:no-such-guid:entry");

            Assert.Equal(new[] { "begin", "row", "false" }, new[] { row.Command, row.Type, row.RowType });
            Assert.Equal(new[] { "terminate", "link" }, new[] { link.Command, link.Type });
            Assert.Equal(new[] { "element", "main", "no-such-guid" }, new[] { entry.Type, entry.Name, entry.Guid });
            Assert.True(entry.Entry);
            Assert.Null(entry.Element);
        }

        [Fact]
        public void ItlOfADrawingXmlOpensAndClosesEachNode()
        {
            // The nodes nest function, start, ROW, LINK and end, and XML_ROOT itself produces no
            // line.
            var xml = "<XML_ROOT><FUNCTION NAME=\"main\" VERSION=\"1.0\" TYPE=\"function\" GUID=\"f1\" VALUE=\"\">" +
                      "<start NAME=\"Start\" VERSION=\"1.0\" TYPE=\"start\" GUID=\"s1\" VALUE=\"\"><ROW NAME=\"Next\" LOGICNAME=\"\"><LINK LINKNUMBER=\"1\">" +
                      "<end NAME=\"End\" VERSION=\"1.0\" TYPE=\"end\" GUID=\"e1\" VALUE=\"\" /></LINK></ROW></start></FUNCTION></XML_ROOT>";

            // Each node gives a BEGIN line on the way down and a TERMINATE line on the way back
            // up, so closings come in reverse order. Elements write TYPE:NAME:GUID, ROW writes its
            // NAME and LINK its LINKNUMBER, and only the outer function carries ":entry".
            var lines = new cItlEngine(new System.Progress<BuildProgress>(), 0, 10).GetItlList(xml);

            Assert.Equal(new[]
            {
                "BEGIN:function:main:f1:entry", "BEGIN:start:Start:s1", "BEGIN:ROW:Next:", "BEGIN:LINK:1:", "BEGIN:end:End:e1",
                "TERMINATE:end:End:e1", "TERMINATE:LINK:1:", "TERMINATE:ROW:Next:", "TERMINATE:start:Start:s1", "TERMINATE:function:main:f1:entry"
            }, lines);
        }

        [Fact]
        public void PrototypeEndingInSemicolonIsAPlatformFunction()
        {
            // The code ends in a semicolon. ParseFunctionPrototype marks it function-platform,
            // takes the name before the parenthesis as the library function name and makes one
            // parameter per argument name.
            var function = new dtoFunction(System.Guid.NewGuid().ToString(), "") { Code = "int iBars(string symbol, int timeframe);" };

            function.ParseFunctionPrototype();

            Assert.Equal("function-platform", function.FunctionTypeType);
            Assert.Equal("iBars", function.LibraryFunctionName);
            Assert.Equal(new[] { "symbol", "timeframe" }, function.Parameters.Select(p => p.Name));
        }
    }
}
