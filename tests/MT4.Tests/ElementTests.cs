/*
 * Drives systems and their elements through the platform service: storing, finding and deleting a
 * system, and reading back each element kind. It also covers updating in place, cloning and
 * copying into another system, references and naming rules, and the extern inputs that end up in a
 * built MQL4 file. The Function and Variable helpers build complete elements tied to the system
 * that NewSelectedSystem returns. Later lookups then go by that system's guid or name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UxDto;
using Xunit;

namespace MT4.Tests
{
    /// <summary>
    /// Systems, their elements and their EA inputs, through the platform service
    /// </summary>
    public class ElementTests : ProgramTest
    {
        /// <summary>
        /// The function has one int parameter, period, valued 14, one NVP color=red and a display
        /// row under System Functions. The update and copy tests check these exact values.
        /// </summary>
        private static uxDtoFunction Function(uxDtoFunction system, string name)
        {
            return new uxDtoFunction
            {
                ElementGuid = Guid(), Name = name, Type = "function", FunctionTypeType = "function-mql", ReturnType = "double", Author = "user", Version = "1.0",
                SystemGuid = system.ElementGuid, SystemName = system.Name, Code = "double " + name + "(int period) { return(period); }",
                DisplayInfoes = new List<uxDtoDisplayInfo> { new uxDtoDisplayInfo { TreeviewName = "treeview-function", TreeviewMenuPath = "System Functions", DisplayOrder = 1 } },
                NVPs = new List<uxDtoNVP> { new uxDtoNVP { Name = "color", Value = "red" } },
                Parameters = new List<uxDtoVariable> { new uxDtoVariable { ElementGuid = Guid(), Name = "period", DataType = "int", VarType = "parameter", Value = "14", DisplayOrder = 1 } }
            };
        }

        /// <summary>
        /// Variables are doubles valued 1.5. The input flag puts a variable on the EA input list,
        /// which decides whether CreateExterns picks it up.
        /// </summary>
        private static uxDtoVariable Variable(uxDtoFunction system, string name, string varType = "system", bool input = false)
        {
            return new uxDtoVariable
            {
                ElementGuid = Guid(), Name = name, Type = "variable", DataType = "double", VarType = varType, Value = "1.5", DefaultValue = "1.5",
                bOnInputList = input, Author = "user", Version = "1.0", SystemGuid = system.ElementGuid, SystemName = system.Name
            };
        }

        [Fact]
        public void SystemIsStoredFoundAndDeletedWithItsElements()
        {
            System.Threading.Thread.Sleep(1100); // the latest by its time stamp, which counts seconds
            var system = NewSelectedSystem("SystemsJob");
            var variable = Variable(system, "sysVar");
            Assert.True(Platform.SaveToDatabase(variable));

            Assert.Equal("SystemsJob", Platform.GetSystem(system.ElementGuid).Name);
            // GetLatestSystem(1) returns one system, the newest, and the entry function here has
            // the system's own guid.
            Assert.Equal("SystemsJob", Platform.GetLatestSystem(1).Single().Name);
            Assert.Equal(system.ElementGuid, Platform.GetEntryFunction().ElementGuid);
            Assert.Equal(new[] { "sysVar" }, Platform.GetSystemElements(system.ElementGuid, "variable").Select(e => e.Name));

            // Deleting returns 2 here, and afterwards both the system and its one variable are
            // gone.
            Assert.Equal(2, Platform.DeleteSystem(system.ElementGuid));
            Assert.Null(Platform.GetSystem(system.ElementGuid));
            Assert.Null(Platform.GetVariable(variable.ElementGuid));
            Assert.Empty(Platform.GetSystemElements(system.ElementGuid, ""));
        }

        [Fact]
        public void ElementsSavedAreReadBackByEveryCall()
        {
            var system = NewSelectedSystem("ElementsJob");
            var function = Function(system, "fnRead");
            // DrawingXml is stored as bytes, so the XML text is encoded first.
            function.DrawingXml = System.Text.Encoding.ASCII.GetBytes("<Diagram />");
            var variable = Variable(system, "readVar");
            var logic = new uxDtoLogic { ElementGuid = Guid(), Name = "readLogic", Type = "logic", SystemGuid = system.ElementGuid, SystemName = system.Name,
                Conditions = new List<uxDtoCondition> { new uxDtoCondition { LeftOperand = "readVar", Operator = "GREATER_THAN", RightOperand = "1", NextOperation = "" } } };
            var loop = new uxDtoLoop { ElementGuid = Guid(), Name = "readLoop", Type = "loop", SystemGuid = system.ElementGuid, SystemName = system.Name, ReturnType = "void" };
            // The manager is saved on its own under the logic's guid and is then read back as part
            // of that logic.
            var manager = new uxDtoManager { ElementGuid = logic.ElementGuid, ManagerTypeType = "money" };

            Assert.True(Platform.SaveToDatabase(function) && Platform.SaveToDatabase(variable) && Platform.SaveToDatabase(logic));
            // The loop is cast to uxDtoElement so that this call binds to the element overload of
            // SaveToDatabase.
            Assert.True(Platform.SaveToDatabase((uxDtoElement)loop) && Platform.SaveToDatabase(manager));

            Assert.Equal("fnRead", Platform.GetUxElement(function.ElementGuid).Name);
            Assert.Equal("money", Platform.GetUxLogic(logic.ElementGuid).Managers.Single().ManagerTypeType);
            Assert.Equal("readLoop", Platform.GetUxLoop(loop.ElementGuid).Name);
            Assert.Equal("1.5", Platform.GetVariable(variable.ElementGuid).Value);
            Assert.Equal(logic.ElementGuid, Platform.GetElementByName("readLogic", "ElementsJob").ElementGuid);
            Assert.Equal(logic.ElementGuid, Platform.GetLogicByName("readLogic").ElementGuid);
            Assert.Equal(variable.ElementGuid, Platform.GetVariableByName("readVar", "ElementsJob").ElementGuid);
            Assert.Equal("red", Platform.GetFunctionByName("fnRead", "ElementsJob").NVPs.Single().Value);
            // A name lookup with a system name matches only in that system.
            Assert.Null(Platform.GetFunctionByName("fnRead", "OtherSystem"));
            Assert.Equal("double", Platform.GetFunctionReturnType(function.ElementGuid));
            Assert.Equal("readVar", Platform.GetConditionsByGuid(logic.ElementGuid).Single().LeftOperand);
            Assert.Equal("period", Platform.GetVariablesByFunctionParameterGuid(function.ElementGuid).Single().Name);
            // Functions of type system are filtered out, leaving only the saved function.
            Assert.Equal(new[] { "fnRead" }, Platform.GetDrawingFunctions(system.ElementGuid).Where(f => f.Type != "system").Select(f => f.Name));
            Assert.Contains(Platform.GetTreeviewFunctions(), f => f.Name == "fnRead");
            Assert.Contains("OnTick", Platform.GetAllPlatformFunctions());
        }

        [Fact]
        public void SavingAgainUpdatesInsteadOfDuplicating()
        {
            var system = NewSelectedSystem("UpdateJob");
            var function = Function(system, "fnUpdate");
            Assert.True(Platform.SaveToDatabase(function));

            // The function read back by name is changed and saved again with its own guid.
            var back = Platform.GetFunctionByName("fnUpdate");
            back.ReturnType = "int";
            back.Parameters.Single().Value = "21";
            back.NVPs.Single().Value = "blue";
            Assert.True(Platform.SaveToDatabase(back));

            // The system still holds a single function, now with the new return type, NVP value
            // and parameter value, so the second save updated the rows instead of adding new ones.
            var again = Platform.GetSystemElements(system.ElementGuid, "function").Single();
            Assert.Equal("int", Platform.GetFunctionReturnType(again.ElementGuid));
            Assert.Equal("blue", again.NVPs.Single().Value);
            Assert.Equal("21", Platform.GetVariablesByFunctionParameterGuid(function.ElementGuid).Single().Value);
        }

        [Fact]
        public void ElementsAreClonedCopiedIntoAnotherSystemAndDeleted()
        {
            var system = NewSelectedSystem("CopyFrom");
            var other = Platform.NewSystem("CopyTo");
            var function = Function(system, "fnCopy");
            Assert.True(Platform.SaveToDatabase(function));
            var variable = Variable(system, "copyVar");
            Assert.True(Platform.SaveToDatabase(variable));

            // Clone gives a new guid and points every NVP and parameter at it, so none of them
            // still refers to the original.
            var clone = Platform.Clone(function);
            Assert.NotEqual(function.ElementGuid, clone.ElementGuid);
            Assert.All(clone.NVPs, n => Assert.Equal(clone.ElementGuid, n.ElementGuid));
            Assert.All(clone.Parameters, p => Assert.Equal(clone.ElementGuid, p.FunctionParameterGuid));

            // After SaveAsToSystem, the copy found by name in CopyTo keeps the original guid, and
            // the same name is still found in CopyFrom. Its display rows are the given menu path
            // with icon 7 plus a row named after the target system with icon 0.
            Platform.SaveAsToSystem(ref function, other, "treeview-function", "Copied", 7);
            Platform.SaveAsToSystem(ref variable, other, "treeview-variable", "Copied", 4);
            var copy = Platform.GetFunctionByName("fnCopy", "CopyTo");
            Assert.Equal(function.ElementGuid, copy.ElementGuid);
            Assert.Equal(new[] { "Copied:7", "CopyTo:0" }, copy.DisplayInfoes.OrderBy(d => d.DisplayOrder).Select(d => d.TreeviewMenuPath + ":" + d.IconIndexMedium));
            Assert.Equal("14", copy.Parameters.Single().Value);
            Assert.Equal(other.ElementGuid, Platform.GetVariableByName("copyVar", "CopyTo").SystemGuid);
            Assert.NotNull(Platform.GetFunctionByName("fnCopy", "CopyFrom"));

            // SetDisplayInfo takes a uxDtoElement by ref, so the function is passed through a
            // variable of that type.
            uxDtoElement element = copy;
            Platform.SetDisplayInfo(ref element, "CopyTo", "treeview-favorite", "Favorites", 2);
            Assert.True(Platform.SaveToDatabase(copy));
            Assert.Contains(Platform.GetTreeviewFavorites(), e => e.ElementGuid == copy.ElementGuid);

            // Deleting the element also removes its parameters.
            Platform.DeleteElement(copy);
            Assert.Null(Platform.GetUxElement(copy.ElementGuid));
            Assert.Empty(Platform.GetVariablesByFunctionParameterGuid(copy.ElementGuid));
        }

        [Fact]
        public void ReferencesNamesAndFunctionRulesComeFromTheData()
        {
            var system = NewSelectedSystem("RulesJob");
            var variable = Variable(system, "refVar1");
            Assert.True(Platform.SaveToDatabase(variable));
            var user = Function(system, "fnUses");
            user.Dependencies.Add(new uxDtoDependency { DependencyGuid = variable.ElementGuid, Name = "refVar1", Type = "variable:double" });
            Assert.True(Platform.SaveToDatabase(user));
            // The system's drawing has a node whose Tag is the variable's guid.
            system.DrawingXml = System.Text.Encoding.ASCII.GetBytes("<Diagram><Node Id=\"v\" Caption=\"refVar1\" Tag=\"" + variable.ElementGuid + "\" /></Diagram>");
            Assert.True(Platform.SaveToDatabase(system));

            // The variable is referenced by the function's dependency and by that drawing node, so
            // the result names both. Nothing refers to the function, so its result is empty.
            Assert.Equal("fnUses, RulesJob", Platform.GetReferences(variable.ElementGuid));
            Assert.Equal("", Platform.GetReferences(user.ElementGuid));

            // GetNextName moves past the stored refVar1 to refVar2.
            Assert.Equal("refVar2", Platform.GetNextName("refVar"));
            Assert.True(Platform.IsNativeUser(user));
            // OnTick's MQL may be edited only when the second argument is true.
            Assert.False(Platform.AllowMqlEdit(Platform.GetFunctionByName("OnTick"), false));
            Assert.True(Platform.AllowMqlEdit(Platform.GetFunctionByName("OnTick"), true));
            Assert.Equal(new[] { "parameter", "advanced" }, Platform.ParameterCategories.Take(2));
        }

        [Fact]
        public void ExternsOfTheSelectedSystemAreCreatedListedUpdatedAndBuilt()
        {
            var system = NewSelectedSystem("ExternsJob");
            Assert.True(Platform.SaveToDatabase(Variable(system, "TakeProfit", input: true)));
            Assert.True(Platform.SaveToDatabase(Variable(system, "internalState")));

            // Only the variable on the input list becomes an extern; internalState is left out.
            Platform.CreateExterns();
            var externs = Platform.GetExterns(system.ElementGuid);
            Assert.Equal(new[] { "TakeProfit" }, externs.Select(v => v.Name));

            externs.Single().DefaultValue = "50";
            // UpdateExterns stores the edited default, and it is read back as 50.
            Platform.UpdateExterns(externs);
            Assert.Equal("50", Platform.GetExterns(system.ElementGuid).Single().DefaultValue);

            string mqlFileName = "";
            // StartBuild returns 0 and sets mqlFileName to the written file. In that file the
            // extern carries the updated default of 50.
            Assert.Equal(0, Platform.StartBuild(Ide, ref mqlFileName, true));
            Assert.Contains("extern double TakeProfit = 50;", File.ReadAllLines(mqlFileName));
        }
    }
}
