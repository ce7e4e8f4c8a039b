/*
 * Exercises how systems and their elements leave and re-enter the program. ExportedSystem builds a
 * selected system holding a function, a variable, a logic and a manager, which the export tests
 * zip and the load test reads back from JSON. Other tests build custom indicators from .ex4 files
 * and store .idf rows, parse function prototypes from code, and check default values for each data
 * type. All tests share the one platform instance and IDE window that ProgramTest starts, so
 * elements saved by one test stay in the database for later tests.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using UxDto;
using Xunit;

namespace MT4.Tests
{
    /// <summary>
    /// Export, JSON import, custom indicators, prototypes, code engines and extensions
    /// </summary>
    public class ExchangeTests : ProgramTest
    {
        /// <summary>
        /// Creates the system through the IDE so that it becomes the selected one, then saves one
        /// element of each kind against its guid and name. The returned object is whatever
        /// GetSystem gives for the selected guid.
        /// </summary>
        private static uxDtoFunction ExportedSystem()
        {
            var system = NewSelectedSystem("ExportJob");
            // The single parameter "bars" with Value "3" is what the load test later expects back
            // as "bars=3".
            var function = new uxDtoFunction
            {
                ElementGuid = Guid(), Name = "fnExport", Type = "function", FunctionTypeType = "function-mql", ReturnType = "int", Author = "user", Version = "1.0",
                SystemGuid = system.ElementGuid, SystemName = system.Name, LibraryFunctionName = "fnExport", Code = "int fnExport(int bars) { return(bars); }",
                Parameters = new List<uxDtoVariable> { new uxDtoVariable { ElementGuid = Guid(), Name = "bars", Type = "variable", DataType = "int", VarType = "parameter", Value = "3", DisplayOrder = 1 } }
            };
            Assert.True(Platform.SaveToDatabase(function));
            Assert.True(Platform.SaveToDatabase(new uxDtoVariable { ElementGuid = Guid(), Name = "exportVar", Type = "variable", DataType = "double", VarType = "system", SystemGuid = system.ElementGuid, SystemName = system.Name }));
            Assert.True(Platform.SaveToDatabase(new uxDtoLogic { ElementGuid = Guid(), Name = "exportLogic", Type = "logic", SystemGuid = system.ElementGuid, SystemName = system.Name }));
            var managed = new uxDtoElement { ElementGuid = Guid(), Name = "exportManager", Type = "manager", SystemGuid = system.ElementGuid, SystemName = system.Name };
            // The manager wraps an element that has the same ElementGuid. That element's Name
            // "exportManager" is the name the manifest line shows.
            Assert.True(Platform.SaveToDatabase(new uxDtoManager { ElementGuid = managed.ElementGuid, ManagerTypeType = "trailing", Element = managed }));
            return system;
        }

        [Fact]
        public void ExportSystemZipsAJsonEntryPerElementAndAManifest()
        {
            var system = ExportedSystem();
            var file = Path.Combine(Home, "export.zip");

            Assert.True(Platform.ExportSystem(system.ElementGuid, file));
            // A target folder that does not exist makes ExportSystem return false instead of
            // throwing.
            Assert.False(Platform.ExportSystem(system.ElementGuid, Path.Combine(Home, "no-such-folder", "export.zip")));

            using (var zip = ZipFile.OpenRead(file))
            {
                // Entry names start with the element type followed by '_', so splitting on '_'
                // leaves the type, while "manifest.txt" has no '_' and stays whole. Exactly six
                // names are expected: one per saved element, the system and the manifest. The
                // function's "bars" parameter therefore gets no variable entry of its own.
                Assert.Equal(new[] { "function", "logic", "manager", "manifest.txt", "system", "variable" },
                    zip.Entries.Select(e => e.Name.Split('_')[0]).OrderBy(n => n));
                // Carriage returns are removed before splitting, so the lines compare the same
                // whether the manifest uses "\r\n" or "\n".
                var manifest = new StreamReader(zip.GetEntry("manifest.txt").Open()).ReadToEnd().Replace("\r", "").Split('\n');
                // The function line is matched only by its start because it ends with the
                // function's random ElementGuid.
                Assert.Contains(manifest, l => l.StartsWith("function:fnExport FunctionTypeType: function-mql SystemName:ExportJob Author:user LibraryFunctionName:fnExport ElementGuid:"));
                // A system variable that belongs to no function is listed with
                // FunctionParameterGuid:0.
                Assert.Contains("variable:exportVar VarType: system SystemName:ExportJob DataType:double FunctionParameterGuid:0", manifest);
                Assert.Contains("logic:exportLogic SystemName:ExportJob", manifest);
                Assert.Contains("manager:exportManager ManagerTypeType:trailing SystemName:ExportJob", manifest);
            }
        }

        [Fact]
        public void FunctionOfAnExportIsLoadedBackFromItsJsonFile()
        {
            var system = ExportedSystem();
            var file = Path.Combine(Home, "load.zip");
            Assert.True(Platform.ExportSystem(system.ElementGuid, file));
            var json = Path.Combine(Home, "fnExport.json");
            using (var zip = ZipFile.OpenRead(file))
                zip.Entries.Single(e => e.Name.StartsWith("function_") && new StreamReader(e.Open()).ReadToEnd().Contains("fnExport(")).ExtractToFile(json, true);

            var function = Platform.LoadJsonFile(json);

            Assert.Equal("fnExport", function.Name);
            Assert.Equal("bars=3", string.Join(",", function.Parameters.Select(p => p.Name + "=" + p.Value)));

            // Raising Version from "1.0" to "9.9" in the JSON makes a plain LoadJsonFile return
            // null. With true as the second argument, the same file still loads.
            File.WriteAllText(json, File.ReadAllText(json).Replace("\"Version\":\"1.0\"", "\"Version\":\"9.9\""));
            Assert.Null(Platform.LoadJsonFile(json));
            Assert.Equal("fnExport", Platform.LoadJsonFile(json, true).Name);
        }

        [Fact]
        public void CustomIndicatorsAreMadeFromTheEx4FilesAndTheirIdfRowsLoaded()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Home, "Indicators")).FullName;
            File.WriteAllText(Path.Combine(folder, "Trend.ex4"), "");
            File.WriteAllText(Path.Combine(folder, "Bands.ex4"), "");
            // Each row is value type, name, data type and value, separated by commas. The blank
            // row produces no entry, so three rows are expected later, with DisplayOrder 1 to 3.
            File.WriteAllText(Path.Combine(folder, "Bands.idf"), "input,Period,int,20\ninput,Deviation,double,2.0\n\nline,Upper,double,0\n");

            var indicators = Platform.GetAllCustomIndicators(folder);
            Assert.Equal(new[] { "Bands", "Trend" }, indicators.Select(i => i.Name).OrderBy(n => n));
            Assert.All(indicators, i => Assert.Equal("function-icustom", i.FunctionTypeType));
            // Every custom indicator gets these six fixed parameters, in this order. None of them
            // come from the .idf rows.
            Assert.Equal(new[] { "symbol", "timeframe", "name", "ci_add_parameter", "ci_mode_parameter", "shift" }, indicators[0].Parameters.Select(p => p.Name));
            Assert.Equal(new[] { "Bands", "Trend" }, Platform.GetTreeviewFunctions().Where(f => f.SystemName == "icustom").Select(f => f.Name).OrderBy(n => n));

            // A second scan of the same folder adds no duplicates: the "icustom" functions in the
            // tree stay at two.
            Platform.GetAllCustomIndicators(folder);
            Assert.Equal(2, Platform.GetTreeviewFunctions().Count(f => f.SystemName == "icustom"));

            // Every 100 ms the timer closes each open form other than the IDE and counts it. If
            // LoadFromIdfFile opened a modal dialog, that dialog's message loop would still run
            // the tick, so a nonzero count reveals a dialog instead of the test hanging.
            var dialogs = 0;
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) => { foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f != Ide).ToList()) { dialogs++; form.Close(); } };
            timer.Start();
            Platform.LoadFromIdfFile(Path.Combine(folder, "Bands.idf"));
            timer.Stop();
            Assert.Equal(0, dialogs);
            // The stored rows are read straight from the IdfTable configuration table, ordered by
            // DisplayOrder.
            using (var config = new MT4.Model.ConfigDAL<MT4.Model.IdfTable>())
                Assert.Equal(new[] { "1 input Period int 20", "2 input Deviation double 2.0", "3 line Upper double 0" },
                    config.Table.Where(i => i.CiName == "Bands").OrderBy(i => i.DisplayOrder).ToList().Select(i => i.DisplayOrder + " " + i.ValueType + " " + i.DataName + " " + i.DataType + " " + i.DataValue));
        }
    
        [Fact]
        public void PrototypeIsReadFromCodeWithItsDependenciesAndWrittenBack()
        {
            var function = new uxDtoFunction
            {
                ElementGuid = Guid(), Name = "fnPointsToPips", Type = "function", FunctionTypeType = "function-mql", Author = "user",
                Code = "//depend:fnWriteComment\nint fnPointsToPips(double points, double factor, int shift = 1)\n{\n   fnWriteComment(\"pips\");\n   return(points * factor);\n}",
                DisplayInfoes = new List<uxDtoDisplayInfo> { new uxDtoDisplayInfo { TreeviewName = "treeview-function", DisplayOrder = 1 } }
            };

            // The function is passed by ref, so the method can replace the object the variable
            // refers to.
            Platform.ParseFunctionPrototypeFromCode(ref function);

            Assert.Equal("int", function.ReturnType);
            Assert.Equal("fnPointsToPips", function.LibraryFunctionName);
            // The "//depend:fnWriteComment" line becomes a dependency on "platform-" plus the
            // lower-cased function name.
            Assert.Equal("platform-fnwritecomment", function.Dependencies.Single().DependencyGuid);
            // A parameter that has a default value ("shift = 1") is put in the "advanced"
            // category. The others are "parameter".
            Assert.Equal(new[] { "points:parameter", "factor:parameter", "shift:advanced" }, function.Parameters.Select(p => p.Name + ":" + p.ParmCategory));
            // The rebuilt prototype drops the default value and the spaces after commas.
            Assert.Equal("int fnPointsToPips(double points,double factor,int shift)", Platform.GetCodePrototype(function));

            // After the parameter list is reversed and saved, the prototype read back is still in
            // declared order, so saving does not take the order from list position.
            function.Parameters.Reverse();
            Assert.True(Platform.SaveToDatabase(function));
            Assert.Equal("int fnPointsToPips(double points,double factor,int shift)", Platform.GetCodePrototype(Platform.GetFunctionByName("fnPointsToPips")));
        }

        [Fact]
        public void PrototypeOfAChangedParameterListKeepsTheValuesByNameThenByPlace()
        {
            var function = new uxDtoFunction { ElementGuid = Guid(), Name = "fnBands", Code = "double fnBands(int period, double deviation)",
                DisplayInfoes = new List<uxDtoDisplayInfo> { new uxDtoDisplayInfo { TreeviewName = "treeview-function", DisplayOrder = 1 } } };
            Platform.ParseFunctionPrototypeFromCode(ref function);
            function.Parameters[0].Value = "20";
            function.Parameters[1].Value = "2.5";

            // The changed code renames the second parameter and adds a third. "period" keeps 20
            // because its name matches, "width" takes 2.5 from the same place, and the new "shift"
            // starts empty.
            function.Code = "double fnBands(int period, double width, int shift)";
            Platform.ParseFunctionPrototypeFromCode(ref function);

            Assert.Equal(new[] { "period=20", "width=2.5", "shift=" }, function.Parameters.Select(p => p.Name + "=" + p.Value));
        }

        [Fact]
        public void DefaultValueAndParameterDataTypeFollowTheDataType()
        {
            // "string" defaults to two quote characters, "color" to Black, and "void" to an empty
            // string.
            Assert.Equal(new[] { "0", "0", "false", "\"\"", "Black", "" }, new[] { "int", "double", "bool", "string", "color", "void" }.Select(Platform.DefaultValue));
            // "boolean" as well as "int", "datetime" and "double" maps to a ParamterDataType
            // value.
            Assert.Equal(new[] { PlatformEnum.ParamterDataType.Integer, PlatformEnum.ParamterDataType.Boolean, PlatformEnum.ParamterDataType.DateTime, PlatformEnum.ParamterDataType.Double },
                new[] { "int", "boolean", "datetime", "double" }.Select(Platform.GetParameterDataType).ToArray());
        }
    }
}
