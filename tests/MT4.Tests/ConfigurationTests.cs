/*
 * Exercises the platform's lookup and setup data: choose lists and enumerations, the fallback
 * order for a parameter's list, user lists, options, IDE configuration rows, translations, name
 * checks, and the product folders with the folder copy. Most tests store a variable, list or
 * option and read it back through a different call. The expected values therefore mix what the
 * test stored with lists the platform already holds, such as prices, timeframe and direction.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using UxDto;
using Xunit;

namespace MT4.Tests
{
    /// <summary>
    /// Choose lists, options, IDE data, languages, name validation, product and folders
    /// </summary>
    public class ConfigurationTests : ProgramTest
    {
        /// <summary>
        /// Builds one user list in which each value's index is both its UserValue and its
        /// DisplayOrder. For example, ("probeList", "FIRST", "SECOND") gives FIRST=0 and SECOND=1.
        /// </summary>
        private static List<uxDtoChooseItem> UserList(string name, params string[] values)
        {
            return values.Select((v, i) => new uxDtoChooseItem { ListName = name, Name = v, UserValue = i.ToString(), DisplayOrder = i }).ToList();
        }

        [Fact]
        public void ChooseListsComeFromTheEnumerationsAndTheVariables()
        {
            var system = NewSelectedSystem("ListsJob");
            var variable = new uxDtoVariable { ElementGuid = Guid(), Name = "direction", Type = "variable", DataType = "int", VarType = "system",
                Value = "DIRECTION_BUY", EnumName = "direction", SystemGuid = system.ElementGuid, SystemName = system.Name };
            Assert.True(Platform.SaveToDatabase(variable));

            // GetAllChooseLists returns five lists in this order, each named by its first item's
            // ListName. Index 3 is Variables and holds only the given system's variables.
            var all = Platform.GetAllChooseLists(system.ElementGuid);
            Assert.Equal(new[] { "Bar", "Prices", "PickList", "Variables", "Functions" }, all.Select(l => l.First().ListName));
            Assert.Equal(new[] { "direction" }, all[3].Select(i => i.Name));

            // For a variable, the choose lists are the bar prices at shift 1, then the prices list
            // beginning with PRICE_CLOSE, then the enumeration named by the variable's EnumName.
            var choose = Platform.GetChooseLists(variable.ElementGuid);
            Assert.Equal(new[] { "Open[1]", "High[1]", "Low[1]", "Close[1]", "Volume[1]" }, choose[0].Select(i => i.Name));
            Assert.Equal("PRICE_CLOSE", choose[1].First().Name);
            Assert.Equal(new[] { "DIRECTION_BUY", "DIRECTION_SELL" }, choose[2].Select(i => i.Name));

            Assert.Equal(new[] { "DIRECTION_BUY", "DIRECTION_SELL" }, Platform.GetEnumerationByName("direction"));
            Assert.Equal(new[] { "DIRECTION_BUY", "DIRECTION_SELL" }, Platform.GetAutoCompleteList(variable.ElementGuid).Take(2));
            // direction is reported as a user list, and a name with no list gives "none".
            Assert.Equal("user", Platform.GetEnumerationType("direction"));
            Assert.Equal("none", Platform.GetEnumerationType("no-such-list"));
            // The timeframe list keeps its numeric values, so PERIOD_H1 has the value 60.
            Assert.Contains(Platform.GetAllEnumerations(true), i => i.ListName == "timeframe" && i.Name == "PERIOD_H1" && i.UserValue == "60");
            Assert.Equal(new[] { "System Functions", "Indicators", "Custom Indicators" }, Platform.GetTreeViewMenus().Select(t => t.MenuNames));

            // The second system's Variables list holds only spread, not the direction variable of
            // the first system.
            var other = NewSelectedSystem("OtherListsJob");
            Assert.True(Platform.SaveToDatabase(new uxDtoVariable { ElementGuid = Guid(), Name = "spread", Type = "variable", DataType = "int", VarType = "system", SystemGuid = other.ElementGuid, SystemName = other.Name }));
            Assert.Equal(new[] { "spread" }, Platform.GetAllChooseLists(other.ElementGuid)[3].Select(i => i.Name));
        }

        [Fact]
        public void ParameterEnumerationFallsBackFromEnumToFunctionParameterFunctionParameterThenVariables()
        {
            var system = NewSelectedSystem("FallbackJob");
            Assert.True(Platform.SaveToDatabase(new uxDtoVariable { ElementGuid = Guid(), Name = "fallbackLevel", Type = "variable", DataType = "double",
                VarType = "system", SystemGuid = system.ElementGuid, SystemName = system.Name }));
            // Lists named "fnProbe.mode", "fnProbe" and "mode" mark each level of the lookup, so
            // the assertions show which level answered.
            Platform.Save(UserList("fnProbe.mode", "BY_FUNCTION_PARAMETER"));
            Platform.Save(UserList("fnProbe", "BY_FUNCTION"));
            Platform.Save(UserList("mode", "BY_PARAMETER"));

            // A named list that exists wins, so prices gives PRICE_CLOSE first. Otherwise
            // function.parameter is tried first, then the function name, then the parameter name.
            Assert.Equal("PRICE_CLOSE", Platform.GetParameterEnumeration("prices", "fnProbe", "mode", "int").First());
            Assert.Equal(new[] { "BY_FUNCTION_PARAMETER" }, Platform.GetParameterEnumeration("no-such-list", "fnProbe", "mode", "int"));
            Assert.Equal(new[] { "BY_FUNCTION" }, Platform.GetParameterEnumeration("", "fnProbe", "other", "int"));
            Assert.Equal(new[] { "BY_PARAMETER" }, Platform.GetParameterEnumeration("", "fnOther", "mode", "int"));
            // When no list matches at any level, the system's variables are offered, here its one
            // variable fallbackLevel.
            Assert.Equal(new[] { "fallbackLevel" }, Platform.GetParameterEnumeration("", "fnOther", "other", "double"));
            // Auto-complete gathers all three levels in that order instead of stopping at the
            // first that matches.
            Assert.Equal(new[] { "BY_FUNCTION_PARAMETER", "BY_FUNCTION", "BY_PARAMETER" }, Platform.GetParameterAutoComplete("", "fnProbe", "mode", "int"));
        }

        [Fact]
        public void UserListIsSavedAndAReadOnlyListRefused()
        {
            // Saving probeList again replaces its items, so only ONLY remains, with the value 0.
            // Saving into prices is refused: the list keeps its 7 items and the refusal is written
            // to the IDE output.
            Platform.Save(UserList("probeList", "FIRST", "SECOND"));
            Platform.Save(UserList("probeList", "ONLY"));
            Platform.Save(UserList("prices", "PRICE_NONE"));

            Assert.Equal(new[] { "ONLY" }, Platform.GetEnumerationByName("probeList"));
            Assert.Contains(Platform.GetAllEnumerations(true), i => i.ListName == "probeList" && i.Name == "ONLY" && i.UserValue == "0" && i.Source == "user");
            Assert.Equal(7, Platform.GetEnumerationByName("prices").Count);
            Assert.Contains("Can not save read-only list:prices", Ide.Output.Text);
        }

        [Fact]
        public void OptionsAreStoredPerCultureAndReadBack()
        {
            // The values are sorted so the check does not depend on the stored order of the two
            // values.
            Assert.Equal(new[] { "false", "true" }, Platform.OptionsGetAll().Single(o => o.Name == "AllPlatforms").EnumList.OrderBy(v => v));

            // Each setter is read back through a getter. SetOption stores "one", and
            // SetOptionValue with true writes "two", which GetOption shows as DefaultValue.
            Platform.SetOption(new uxDtoOption { Name = "Probe", DisplayName = "Probe", Category = "Test", DataType = "string", Value = "one", Lang = "en", DisplayOrder = 99 });
            Assert.Equal("one", Platform.GetOptionValue("Probe"));
            Platform.SetOptionValue("Probe", "two", true);
            Assert.Equal("two", Platform.GetOption("Probe").DefaultValue);
            var option = Platform.OptionsGetAll().Single(o => o.Name == "Probe");
            // SetOptions and then OptionsSave, through a model UserOption, each replace the value
            // in turn. A name that was never set reads as an empty string.
            option.Value = "three";
            Platform.SetOptions(new List<uxDtoOption> { option });
            Assert.Equal("three", Platform.GetOptionValue("Probe"));
            Platform.OptionsSave(new List<BLL.dtoOption> { new BLL.dtoOption().Set(new MT4.Model.UserOption { Name = "Probe", Value = "four", Lang = "en", DisplayOrder = 99 }) });
            Assert.Equal("four", Platform.GetOptionValue("Probe"));
            Assert.Equal("", Platform.GetOptionValue("no-such-option"));
        }

        [Fact]
        public void IdeConfigurationRowsAreThoseOfTheCulture()
        {
            // With no culture given, the English rows come back; for "fr" there are no toolbox
            // rows.
            Assert.Equal(new[] { "Logic", "Function", "Variable", "Loop", "End" }, Platform.GetToolBox().Select(t => t.Name));
            Assert.Empty(Platform.GetToolBox("fr"));
            Assert.Equal(new[] { "Logic", "Function" }, Platform.GetPanels().Select(p => p.Name));
            // The counts and names below are those of the configuration rows the platform holds,
            // and the drawing-pad rows end with one that has no out text.
            Assert.Equal(6, Platform.GetTreeViews().Count);
            Assert.Equal(new[] { "start", "logic", "function", "variable", "end", "loop" }, Platform.GetDrawingPadNodes().Select(n => n.ElementType));
            Assert.Equal(new[] { "Next", "True", "False", "" }, Platform.GetDrawingPadNodeRows().Select(r => r.OutText));
            Assert.Equal(new[] { "Delete", "Properties" }, Platform.GetContexts("en").Select(c => c.Name));
            Assert.Equal(new[] { "New System", "Build", "Export" }, Platform.GetCommands().Select(c => c.Name));
            Assert.Equal("New System", Platform.GetWelcomeIcons().Single().DisplayName);
            Assert.Equal("Build an Expert Advisor", Platform.GetHowTos().Single().Title);
        }

        [Fact]
        public void TextIsTranslatedForTheCultureElseKept()
        {
            Assert.Equal(new[] { "English" }, Platform.LanguageGetAll().Select(l => l.Name));
            Assert.Equal("English", Platform.GetLanguage("en").Name);
            // The German row is added straight through the language DAL. BuildLanguageTables must
            // run after that insert, before _T, so that the new row is used.
            using (var dal = new MT4.Model.LanguageDAL<MT4.Model.Translation>())
                dal.AddAndSave(new MT4.Model.Translation { OriginalText = "Build Success", TranslatedText = "Erstellt", Culture = "de" });

            Platform.BuildLanguageTables();

            // Text with a translation for the culture is replaced. The default culture keeps the
            // English text, and text with no translation comes back unchanged.
            Assert.Equal("Erstellt", Platform._T("Build Success", "de"));
            Assert.Equal("Build Success", Platform._T("Build Success"));
            Assert.Equal("Build Failed", Platform._T("Build Failed", "de"));
        }

        [Fact]
        public void NamesAreRefusedWithTheirMessage()
        {
            // The system created here makes ValidateJob a taken name.
            var system = NewSelectedSystem("ValidateJob");
            var box = new TextBox();

            // Each bad name returns its message. Names already in use include the type name double
            // and the system's name. A leading underscore passes even though the rule says a
            // letter, and a valid name returns an empty string.
            Assert.Equal("Can not be empty or blank", Platform.Validate(box, "  "));
            Assert.Equal("Must begin with a letter", Platform.Validate(box, "1st"));
            Assert.Equal("No spaces allowed", Platform.Validate(box, "my name"));
            Assert.Equal("Name not available", Platform.Validate(box, "double"));
            Assert.Equal("Name not available", Platform.Validate(box, "ValidateJob"));
            Assert.Equal("", Platform.Validate(box, "_myName"));
        }

        [Fact]
        public void ProductAndFoldersAreUnderTheWorkingFolder()
        {
            // Every path below is built under this base folder, which is data/iEA_dev/MT4 below
            // Home.
            var baseFolder = Platform.GetBaseFolder();
            Assert.Equal(Path.Combine(Home, "data", "iEA_dev", "MT4"), baseFolder);
            Assert.Equal(new[] { "MT4", "mq4", "ex4", "Visual Trader Studio EA Builder for MT4" },
                new[] { Platform.GetPlatform(), Platform.GetPlatformTextExtension(), Platform.GetPlatformBinaryExtension(), Platform.GetProductAndFolderName() });
            Assert.Equal("1.0.0.0", Platform.GetAppVersion());
            Assert.Equal(Path.Combine(baseFolder, "logs", "build.txt"), Platform.GetLogFile("build"));
            Assert.Equal(Path.Combine(baseFolder, "images"), Platform.GetImageFolder());
            Assert.Equal(Path.Combine(baseFolder, "database"), Platform.GetFolderSqlPlatform());
            Assert.True(Directory.Exists(Platform.GetExtensionDirectory()) && Platform.GetExtensionDirectory().StartsWith(baseFolder));
            Assert.Equal(new[] { "System Variables", "System Functions", "System Logics", "System Loops" },
                new[] { Platform.TreeviewVariableMenu, Platform.TreeviewFunctionMenu, Platform.TreeviewLogicMenu, Platform.TreeviewLoopMenu });

            // The source folder holds a.txt and sub/b.txt, and the target already has its own
            // a.txt.
            var source = Directory.CreateDirectory(Path.Combine(Home, "copy-source", "sub")).Parent.FullName;
            File.WriteAllText(Path.Combine(source, "a.txt"), "new");
            File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "new");
            var target = Directory.CreateDirectory(Path.Combine(Home, "copy-target")).FullName;
            File.WriteAllText(Path.Combine(target, "a.txt"), "kept");
            // Copy adds files missing from the target, subfolders included, but leaves the
            // existing a.txt as it was.
            Platform.Copy(source, target);
            Assert.Equal("kept", File.ReadAllText(Path.Combine(target, "a.txt")));
            Assert.Equal("new", File.ReadAllText(Path.Combine(target, "sub", "b.txt")));
        }
    }
}
