/*
 * Builds Expert Advisors from drawn systems through Platform.StartBuild and checks the generated
 * MQL text and the side effects of a build. Each test saves a system's elements with InSystem,
 * then stores a drawing on the system or a loop. Node and Link write that drawing as diagram XML
 * and Draw puts it in DrawingXml. Build then runs the build. Checks cover the exact .mq4 text, its
 * copies in the output and terminal folders, the .ex4 beside it, the system's build number and the
 * build log. The last test checks that vProcess.Compile reads a compiler's large error stream in
 * full.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UxDto;
using Xunit;

namespace MT4.Tests
{
    /// <summary>
    /// An Expert Advisor built from a system's drawings, as the IDE's Build command builds it
    /// </summary>
    public class BuildTests : ProgramTest
    {
        /// <summary>
        /// Keeps a guid the caller already set, otherwise assigns a new one, and ties the element
        /// to the system by the system's guid and name. The test fails at once if saving fails. The
        /// same instance is returned, so its guid can go into a Node tag.
        /// </summary>
        private static T InSystem<T>(T element, uxDtoFunction system) where T : uxDtoElement
        {
            element.ElementGuid = element.ElementGuid ?? Guid();
            element.SystemGuid = system.ElementGuid;
            element.SystemName = system.Name;
            element.Author = "user";
            element.Version = "1.0";
            Assert.True(Platform.SaveToDatabase(element));
            return element;
        }

        /// <summary>
        /// The node's Tag carries the element guid, which links the drawing to the saved element.
        /// Each row string becomes the third cell of its own Row, in order. For example,
        /// Node("logic", logic, "True", "False") gives True as row 0 and False as row 1, the
        /// numbers Link uses.
        /// </summary>
        private static string Node(string id, uxDtoElement element, params string[] rows)
        {
            return "<Node Id=\"" + id + "\" Caption=\"" + element.Name + "\" Tag=\"" + element.ElementGuid + "\">" +
                   string.Concat(rows.Select(r => "<Row><Cell /><Cell /><Cell>" + r + "</Cell></Row>")) + "</Node>";
        }

        /// <summary>
        /// The row is the zero-based row of the From node whose outlet the link leaves, so
        /// Link("logic", 1, "signal") follows the False row.
        /// </summary>
        private static string Link(string from, int row, string to)
        {
            return "<Link From=\"" + from + "\" Row=\"" + row + "\" To=\"" + to + "\" Text=\"1\" />";
        }

        /// <summary>
        /// The drawing is stored on the function itself and saved again, so call this only after
        /// every element it draws has been saved with InSystem.
        /// </summary>
        private static void Draw(uxDtoFunction function, params string[] parts)
        {
            function.DrawingXml = Encoding.ASCII.GetBytes("<Diagram Tag=\"" + function.Name + "\">" + string.Concat(parts) + "</Diagram>");
            Assert.True(Platform.SaveToDatabase(function));
        }

        private static uxDtoElement Start(uxDtoFunction system)
        {
            return InSystem(new uxDtoElement { Name = "Start", Type = "start" }, system);
        }

        private static uxDtoVariable End(uxDtoFunction system)
        {
            // The end element is a void variable with an empty Value.
            return InSystem(new uxDtoVariable { Name = "End", Type = "end", DataType = "void", VarType = "end", Value = "" }, system);
        }

        /// <summary>
        /// The build fills in mqlFileName with the path of the .mq4 it wrote. The tests read a
        /// return of 0 as success and any value above 0 as failure.
        /// </summary>
        private static int Build(out string mqlFileName)
        {
            mqlFileName = "";
            return Platform.StartBuild(Ide, ref mqlFileName, true);
        }

        [Fact]
        public void BuildWritesCompilesAndCopiesTheMqlOfTheDrawings()
        {
            // EAOutput names a folder that receives a copy of the .mq4. With AllPlatforms on, the
            // test also expects a copy in the terminal's MQL4/Experts folder created under Home.
            var output = Directory.CreateDirectory(Path.Combine(Home, "eaoutput")).FullName;
            Platform.SetOptionValue("EAOutput", output);
            var terminal = Directory.CreateDirectory(Path.Combine(Home, "config", "MetaQuotes", "Terminal", "ABC123", "MQL4", "Experts")).FullName;
            Platform.SetOptionValue("AllPlatforms", "true");
            var system = NewSelectedSystem("TrendBuild");
            var start = Start(system);
            // GREATER_THAN between the two operands comes out as "( Close[1] > Open[1] )" in the
            // expected OnTick code.
            var logic = InSystem(new uxDtoLogic
            {
                Name = "isUp", Type = "logic",
                Conditions = new List<uxDtoCondition> { new uxDtoCondition { LeftOperand = "Close[1]", Operator = "GREATER_THAN", RightOperand = "Open[1]", NextOperation = "" } }
            }, system);
            // The parameter Values, taken in DisplayOrder, become the call's arguments, giving
            // fnBuy(Lots,DIRECTION_BUY). The result goes into a global _fnBuy, which the expected
            // text declares as double.
            var buy = InSystem(new uxDtoFunction
            {
                Name = "fnBuy", Type = "function", FunctionTypeType = "function-mql", LibraryFunctionName = "fnBuy", ReturnType = "int",
                Code = "int fnBuy(double lots, int dir)\n{\n   return(OrderSend(Symbol(), OP_BUY, lots, Ask, 3, 0, 0));\n}",
                Parameters = new List<uxDtoVariable>
                {
                    new uxDtoVariable { ElementGuid = Guid(), Name = "lots", DataType = "double", VarType = "parameter", Value = "Lots", DisplayOrder = 1 },
                    new uxDtoVariable { ElementGuid = Guid(), Name = "dir", DataType = "int", VarType = "parameter", Value = "DIRECTION_BUY", EnumName = "direction", DisplayOrder = 2 }
                }
            }, system);
            // DataType "integer" is declared as int. DefaultValue 0 gives "int signal = 0;", and
            // Value -1 gives the assignment "signal = -1;" in the else branch.
            var signal = InSystem(new uxDtoVariable { Name = "signal", Type = "variable", DataType = "integer", VarType = "system", Value = "-1", DefaultValue = "0" }, system);
            // Lots is never drawn, yet as an extern on the input list it is still declared as
            // "extern double Lots = 0.1;".
            InSystem(new uxDtoVariable { Name = "Lots", Type = "variable", DataType = "double", VarType = "extern", bOnInputList = true, Value = "0.1", DefaultValue = "0.1" }, system);
            var end = End(system);
            // The True row leads to buy and then end, so that branch closes with "return ;". The
            // False row leads only to signal, with no link onward, so no return follows the
            // assignment.
            Draw(system, Node("start", start, "Next"), Node("logic", logic, "True", "False"), Node("buy", buy, "Next"), Node("signal", signal, "Next"), Node("end", end),
                Link("start", 0, "logic"), Link("logic", 0, "buy"), Link("logic", 1, "signal"), Link("buy", 0, "end"));

            string mqlFileName;
            Assert.Equal(0, Build(out mqlFileName));

            // The .mq4 lies in the base folder's experts folder and is named after the system.
            Assert.Equal(Path.Combine(Platform.GetBaseFolder(), "experts", "TrendBuild.mq4"), mqlFileName);
            // Carriage returns are removed so the comparison does not depend on the line endings
            // the build writes.
            var mql = File.ReadAllText(mqlFileName).Replace("\r", "");
            // Expected order: the defines, then externs and globals, then a double result variable
            // per function including _OnInit, then OnInit and OnDeinit, then the function code,
            // then OnTick between the start and end markers, and last fnWriteComment.
            Assert.Equal(string.Join("\n",
                "#define CHART NULL", "#define DIRECTION_BUY 1", "#define DIRECTION_SELL 2",
                "extern double Lots = 0.1;", "int signal = 0;", "double _OnInit = 0;", "double _fnBuy = 0;",
                "int OnInit()", "{", "   fnWriteComment ( \"AI EA Builder for MT4\" );", "", "   return(INIT_SUCCEEDED);", "}",
                "void OnDeinit(const int reason)", "{", "   Comment(\"\");", "}",
                "int fnBuy(double lots, int dir)", "{", "   return(OrderSend(Symbol(), OP_BUY, lots, Ask, 3, 0, 0));", "}",
                "void OnTick()", "{", "//__DALSAFEN_ONTICK_START__", "",
                "if ( ( Close[1] > Open[1] ))", "{", "_fnBuy =fnBuy(Lots,DIRECTION_BUY);", "return ;", "}",
                "else", "{", "", "signal = -1;", "//__DALSAFEN_ONTICK_END__", "", "}", "", "}", "",
                "void fnWriteComment(string text)", "{", "   Comment(text);", "}", ""), mql);
            Assert.Equal(mql, File.ReadAllText(Path.Combine(output, "TrendBuild.mq4")).Replace("\r", ""));
            Assert.Equal(mql, File.ReadAllText(Path.Combine(terminal, "TrendBuild.mq4")).Replace("\r", ""));
            // The compiler run by the build leaves the .ex4 beside the .mq4 only when it found no
            // error.
            Assert.True(File.Exists(Path.ChangeExtension(mqlFileName, ".ex4")));
            // The first successful build gives the system build number 1.
            Assert.Equal(1, Platform.GetSystem(system.ElementGuid).BuildNumber);
            Assert.Contains("Build Success", File.ReadAllText(Platform.GetLogFile("build")));
        }

        [Fact]
        public void BuildFailsOnACompilerError()
        {
            var system = NewSelectedSystem("BrokenBuild");
            var start = Start(system);
            var call = InSystem(new uxDtoFunction
            {
                Name = "fnOpen", Type = "function", FunctionTypeType = "function-mql", ReturnType = "void", Code = "void fnOpen(double lots)\n{\n}",
                Parameters = new List<uxDtoVariable> { new uxDtoVariable { ElementGuid = Guid(), Name = "lots", DataType = "double", VarType = "parameter", Value = "MathMax(0.1", DisplayOrder = 1 } }
            }, system);
            Draw(system, Node("start", start, "Next"), Node("call", call, "Next"), Link("start", 0, "call"));

            string mqlFileName;
            // The .mq4 is still written on failure, and the log holds the compiler's own error
            // lines but no .ex4 is made.
            Assert.True(Build(out mqlFileName) > 0);

            Assert.Contains("fnOpen(MathMax(0.1);", File.ReadAllText(mqlFileName));
            var log = File.ReadAllText(Platform.GetLogFile("build"));
            Assert.Contains("Build Failed", log);
            Assert.Contains("BrokenBuild.mq4(", log);
            Assert.Contains(" : error 2: '(' - bracket is not closed", log);
            Assert.False(File.Exists(Path.ChangeExtension(mqlFileName, ".ex4")));
        }

        [Fact]
        public void BuildGivesTheForLoopOfALoopDrawing()
        {
            var system = NewSelectedSystem("LoopBuild");
            // The NVPs give the loop header: type for, name i, start 0, increment 1, end Bars.
            // Together they yield "for( int i = 0; i < Bars; i+=1 )", and the loop's own drawing
            // supplies the body.
            var loop = InSystem(new uxDtoLoop
            {
                Name = "countBars", Type = "loop", FunctionTypeType = "function-drawing", ReturnType = "void",
                NVPs = new List<uxDtoNVP> { new uxDtoNVP { Name = "type", Value = "for" }, new uxDtoNVP { Name = "name", Value = "i" },
                    new uxDtoNVP { Name = "start", Value = "0" }, new uxDtoNVP { Name = "increment", Value = "1" }, new uxDtoNVP { Name = "end", Value = "Bars" } }
            }, system);
            var count = InSystem(new uxDtoVariable { Name = "count", Type = "variable", DataType = "integer", VarType = "system", Value = "count + 1", DefaultValue = "0" }, system);
            var loopStart = Start(system);
            Draw(loop, Node("start", loopStart, "Next"), Node("count", count, "Next"), Link("start", 0, "count"));
            var start = Start(system);
            var end = End(system);
            Draw(system, Node("start", start, "Next"), Node("loop", loop, "Next"), Node("end", end), Link("start", 0, "loop"), Link("loop", 0, "end"));

            string mqlFileName;
            Assert.Equal(0, Build(out mqlFileName));

            var mql = File.ReadAllText(mqlFileName).Replace("\r", "");
            Assert.Contains("void OnTick()\n{\n//__DALSAFEN_ONTICK_START__\n\nfor( int i = 0; i < Bars; i+=1 )\n{\n", mql);
            Assert.Contains("count = count + 1;\n}\n\n//__DALSAFEN_ONTICK_END__\n\nreturn ;\n}", mql);
            // No placeholder text starting LOOP__ may be left in the built source.
            Assert.DoesNotContain("LOOP__", mql);
        }
    
        [Fact]
        public void BuildTakesTheCodeOfAnElementTypeFromItsExtension()
        {
            // The engine factory gives the Mql4Engine for the MT4 platform.
            Assert.IsType<BLL.Engines.Mql4Engine>(MT4.Engines.EngineFactory.GetNativeCodeEngine("MT4"));
            // Writes Trailing.dll into the extension directory, holding a class whose name matches
            // the element Type "trailingstop" and whose Call returns the MQL text.
            // ExtensionService.Load runs after the compile so the new assembly is there when
            // extensions are read.
            var options = new System.CodeDom.Compiler.CompilerParameters(new[] { "System.dll", Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Stubs.dll") },
                Path.Combine(Platform.GetExtensionDirectory(), "Trailing.dll"));
            var compiled = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(options,
                "using System.Collections.Generic; public class trailingstop : ExtensionInterfaces.INativeCode { " +
                "public List<UxDto.uxDtoElement> Dependencies { get { return new List<UxDto.uxDtoElement>(); } } public string Declaration { get { return \"\"; } } " +
                "public string Prototype { get { return \"\"; } } public string Code { get { return \"\"; } } public string Call { get { return \"TrailStops(20);\"; } } }");
            Assert.Empty(compiled.Errors);
            MT4.Engines.ExtensionService.Load();

            var system = NewSelectedSystem("ExtensionBuild");
            var start = Start(system);
            var trailing = InSystem(new uxDtoElement { Name = "trail", Type = "trailingstop" }, system);
            // The trail node has no rows and no outgoing link, so its Call is the last step drawn.
            Draw(system, Node("start", start, "Next"), Node("trail", trailing), Link("start", 0, "trail"));

            string mqlFileName;
            Assert.Equal(0, Build(out mqlFileName));
            Assert.Contains("TrailStops(20);", File.ReadAllLines(mqlFileName));
        }

        [Fact]
        public void BuildDeclaresTheMessageCounterAndConcatenatesTheValueAndLastError()
        {
            var system = NewSelectedSystem("MessageBuild");
            var start = Start(system);
            // The four enabled checkboxes switch on sending, the value, the last error and
            // notification. SendCountNotification with MessageData "3" adds a counter declared as
            // level_si_notify_count1 = 0 and checked against 3.
            var level = InSystem(new uxDtoVariable { Name = "level", Type = "variable", DataType = "integer", VarType = "system", Value = "Bars", DefaultValue = "0",
                Messages = new[] { "this.m_cmData.CheckBoxSendMessage", "this.m_cmData.CheckBoxThisValue", "this.m_cmData.CheckBoxLastError", "this.m_cmOutput.CheckBoxNotify" }
                    .Select(t => new uxDtoMessage { Type = t, bEnabled = true }).Concat(new[] { new uxDtoMessage { Type = "this.m_cmOutput.SendCountNotification", MessageData = "3" } }).ToList() }, system);
            Draw(system, Node("start", start, "Next"), Node("level", level, "Next"), Link("start", 0, "level"));

            string mqlFileName;
            Assert.Equal(0, Build(out mqlFileName));

            var mql = File.ReadAllLines(mqlFileName);
            Assert.Contains("int level_si_notify_count1 = 0;", mql);
            Assert.Contains("level_msg1 = StringConcatenate(level_msg1,\"Value of level:\",level);", mql);
            Assert.Contains("level_msg1 = StringConcatenate(level_msg1,\"LastError: \",ErrorDescription(GetLastError()));", mql);
            Assert.Contains("if( level_si_notify_count1 < 3)", mql);
        }

        [Fact]
        public void CompilerThatWritesMuchToItsErrorStreamIsReadToTheEnd()
        {
            var compiler = Path.Combine(Home, "noisy.sh");
            // The script writes 200000 'e' characters to its error stream and only then prints
            // "compiled" to its output.
            File.WriteAllText(compiler, "head -c 200000 /dev/zero | tr '\\0' e >&2\necho compiled\n");
            string stdout = "", stderr = "", log = "";

            // Compile runs on a task so the 30-second Wait can fail the test if the call never
            // returns, rather than block the test run.
            var compile = System.Threading.Tasks.Task.Run(() => BLL.vProcess.Compile("/bin/sh", "", compiler, ref stdout, ref stderr, false, ref log));

            Assert.True(compile.Wait(30000) && compile.Result);
            // All 200000 characters must come back, not just part of the stream.
            Assert.Equal(200000, stderr.Length);
            Assert.StartsWith("compiled", stdout);
        }
    }
}
