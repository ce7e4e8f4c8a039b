/*
 * Builds the catalogue of custom indicator functions from the platform binaries in a folder, and
 * stores indicator definition files in the configuration database. LoadAll turns each binary into
 * an icustom function with a fixed set of parameters, then replaces every stored function whose
 * SystemName is icustom with the new list, using two separate database sessions. LoadFromIdfFile
 * replaces the stored rows for one indicator and platform with one row per non-blank line of a
 * comma-separated file. Both methods log exceptions instead of throwing them.
 */
using System.Collections.Generic;
using System;
using Interface;
using MT4.Model;
using System.Linq;
using System.IO;
using Model = MT4.Model;

namespace BLL
{
    public class CustomIndicators
    {
        /// <summary>
        /// If the folder does not exist, the list is empty and the database is left untouched; on
        /// an exception, the error is logged and whatever was built so far is returned.
        /// </summary>
        public List<dtoFunction> LoadAll(string path)
        {

            var list = new List<dtoFunction>();

            try
            {
                if (Directory.Exists(path))
                {

                    // The search pattern uses the current platform's binary extension, so only
                    // files with that extension are listed.
                    var files = Directory.GetFiles(path,"*."+Interface.PlatformService.Instance.GetPlatformBinaryExtension());

                    foreach (var file in files)
                    {
                        // Every run gives each indicator and parameter a new guid, so the stored
                        // guids change on each reload.
                        var drawing = new dtoFunction(Guid.NewGuid().ToString(), "icustom");

                        drawing.Name = Path.GetFileNameWithoutExtension(file);
                        drawing.FunctionTypeType = "function-icustom";
                        drawing.LibraryFunctionName = "icustom";
                        drawing.bAllowClone = true;
                        drawing.Configured = false;
                        // Cleared before the function gets its two menu entries, one under
                        // Indicators and one under Custom Indicators.
                        drawing.DisplayInfoes.Clear();

                        drawing.DisplayInfoes.Add( new dtoDisplayInfo () { ElementGuid=drawing.ElementGuid, TreeviewName="treeview-function", TreeviewMenuPath="Indicators", IconIndexMedium=0, DisplayOrder=1});

                        drawing.DisplayInfoes.Add(new dtoDisplayInfo { ElementGuid = drawing.ElementGuid, TreeviewName = "treeview-function", TreeviewMenuPath = "Custom Indicators", IconIndexMedium = 0, DisplayOrder = 2 });

                        drawing.Parameters.Add(new dtoVariable() { Name="symbol",  Value = "CHART", ElementGuid=Guid.NewGuid().ToString(), FunctionParameterGuid=drawing.ElementGuid, DataType="string",VarType="parameter", SystemName=drawing.SystemName,  DisplayOrder=1, ParmCategory="parameter", bReadOnly=false});

                        drawing.Parameters.Add(new dtoVariable() { Name = "timeframe", Value = "CHART", ElementGuid = Guid.NewGuid().ToString(), FunctionParameterGuid = drawing.ElementGuid, DataType = "integer", VarType = "parameter", SystemName = drawing.SystemName, DisplayOrder = 2, ParmCategory = "parameter", bReadOnly = false });

                        // Read-only, and its value is the file name without extension.
                        drawing.Parameters.Add(new dtoVariable() { Name = "name", Value = drawing.Name,  ElementGuid = Guid.NewGuid().ToString(), FunctionParameterGuid = drawing.ElementGuid, DataType = "string", VarType = "parameter", SystemName = drawing.SystemName, DisplayOrder = 3, ParmCategory = "parameter", bReadOnly=true });

                        // Carries an NVP that pairs icustom with ci_add_parameter, plus a
                        // translated label and tooltip.
                        drawing.Parameters.Add(new dtoVariable() { Name = "ci_add_parameter",  ElementGuid = Guid.NewGuid().ToString(), FunctionParameterGuid = drawing.ElementGuid, DataType = "void", VarType = "parameter", SystemName = drawing.SystemName, DisplayOrder = 4, ParmCategory = "parameter", Value=_T("Add Paramter"), ToolTip= _T("Click to configure input parameters and output lines of Custom Indicator ") +drawing.Name, NVPs=new List<dtoNVP>()
                        { new dtoNVP () {   Name="icustom", Value="ci_add_parameter"}}
                        });

                        // DisplayOrder 98 and 99 place mode and shift after the first four
                        // parameters.
                        drawing.Parameters.Add(new dtoVariable() { Name = "ci_mode_parameter", Value = "0", ElementGuid = Guid.NewGuid().ToString(), FunctionParameterGuid = drawing.ElementGuid, DataType = "integer", VarType = "parameter", SystemName = drawing.SystemName, DisplayOrder = 98, ParmCategory = "parameter", bReadOnly=false, NVPs = new List<dtoNVP>()
                        { new dtoNVP () {   Name="icustom", Value="ci_mode_parameter"}}
                        });

                        drawing.Parameters.Add(new dtoVariable() { Name = "shift", Value = "1", ElementGuid = Guid.NewGuid().ToString(), FunctionParameterGuid = drawing.ElementGuid, DataType = "integer", VarType = "parameter", SystemName = drawing.SystemName, DisplayOrder = 99, ParmCategory = "parameter", bReadOnly=false });

                        list.Add(drawing);
                    }

                    // All earlier icustom functions are deleted and saved first, and the new list
                    // is added in a second session; if the second save fails, the old entries are
                    // already gone.
                    using (var dal = new PlatformDAL<Model.Function>())
                    {
                        var drawings = dal.Table.Where(f => f.SystemName == "icustom").ToList();

                        foreach (var d in drawings)
                        {
                            dal.Table.Remove(d);
                        }

                        dal.SaveChanges();
                    }

                    using (var dal = new PlatformDAL<Model.Function>())
                    {
                        foreach (dtoFunction dto in list)
                        {
                            // Model.Function().Set(dto) turns each dto into a row the context can
                            // store.
                            dal.Table.Add(new Model.Function().Set(dto));
                        }

                        dal.SaveChanges();

                    }
                }
            }
            catch (Exception ex)
            {
                Utils.Log(ex);
            }

            return list;
        }

        public void LoadFromIdfFile(string fullpathfilename)
        {
            Utils.Log("Load Idf " + fullpathfilename);
            try
            {

                if (System.IO.File.Exists(fullpathfilename))
                {
                    // The indicator name is the file name without extension, and the platform name
                    // is lower-cased before it is used as a key.
                    var name = Path.GetFileNameWithoutExtension(fullpathfilename);
                    var platform = ProgramMain.Program.Platform.ToLower();
                    using (var config = new ConfigDAL<IdfTable>())
                    {
                        // Old rows for this indicator and platform are removed in the same session
                        // that adds the new ones, so a single SaveChanges replaces them together.
                        config.Table.RemoveRange(config.Table.Where(i => i.CiName == name && i.Platform == platform));
                        int order = 0;
                        // Lines that are blank or hold only whitespace are skipped and get no
                        // order number.
                        foreach (var line in File.ReadAllLines(fullpathfilename).Where(l => l.Trim().Length > 0))
                        {
                            // Four empty strings are appended so short lines still have four
                            // cells; "double, Period" gives ValueType double, DataName Period and
                            // empty DataType and DataValue. Cells beyond the fourth are ignored.
                            var cells = line.Split(',').Select(c => c.Trim()).Concat(new[] { "", "", "", "" }).ToArray();
                            // DisplayOrder counts from 1 in file order.
                            config.Table.Add(new IdfTable { Platform = platform, CiName = name, ValueType = cells[0], DataName = cells[1], DataType = cells[2], DataValue = cells[3], DisplayOrder = ++order });
                        }
                        config.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                // A file that does not exist leads to no change; errors are logged and not
                // rethrown.
                Utils.Log(ex);
            }
        }

        private string _T(string text)
        {
            return Utils._T(text);
        }

    }
}
