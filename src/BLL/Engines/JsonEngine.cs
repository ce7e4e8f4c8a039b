/*
 * Exports one system as a zip file. The functions, variables, logic elements and managers that
 * Utils returns for the system guid are each serialized to JSON and stored as separate entries,
 * together with a manifest.txt that gives one line per object. The archive is built in memory and
 * written to the target file only once it is complete, so nothing is written to disk before that
 * point. Errors are logged through Globals.Message and reported as a false result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace BLL.Engines
{
    /// <summary>
    /// 
    /// </summary>
    public class JsonEngine
    {
        #region Export Functions

        /// <summary>
        /// 
        /// </summary>
        /// <param name="systemGuid"></param>
        /// <returns></returns>
        public static bool ExportSystem(string systemGuid, string filename)
        {
            try
            {
                // The whole archive stays in this stream until the end, and the file is written in
                // one call.
                MemoryStream ms = new MemoryStream();
                ZipArchive archive = new ZipArchive(ms, ZipArchiveMode.Create);

                System.Text.StringBuilder manifest = new System.Text.StringBuilder();

                // Functions
                List<UxDto.uxDtoFunction> functions = Utils.GetFunctions(systemGuid);

                foreach (UxDto.uxDtoFunction f in functions)
                {
                    // Each entry is named type_guid.json; e.g. an object of type function with
                    // guid ABC becomes function_ABC.json.
                    string json = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(f);
                    byte[] fileContent = System.Text.Encoding.UTF8.GetBytes(json);
                    AddEntry(f.Type + "_" + f.ElementGuid + ".json", fileContent, archive);

                    // Each exported object adds one manifest line, in the same order as its entry.
                    manifest.AppendLine("function:" + f.Name + " FunctionTypeType: " + f.FunctionTypeType + " SystemName:" + f.SystemName + " Author:" + f.Author + " LibraryFunctionName:" + f.LibraryFunctionName + " ElementGuid:" + f.ElementGuid);
                }

                // Variables
                List<UxDto.uxDtoVariable> variables = Utils.GetVariables(systemGuid);

                foreach (UxDto.uxDtoVariable v in variables)
                {
                    string json = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(v);
                    byte[] fileContent = System.Text.Encoding.UTF8.GetBytes(json);
                    AddEntry(v.Type + "_" + v.ElementGuid + ".json", fileContent, archive);

                    manifest.AppendLine("variable:" + v.Name + " VarType: " + v.VarType + " SystemName:" + v.SystemName + " DataType:" + v.DataType + " FunctionParameterGuid:" + v.FunctionParameterGuid);
                }

                // Logics
                List<UxDto.uxDtoElement> elements = Utils.GetElements(systemGuid);

                foreach (UxDto.uxDtoElement e in elements)
                {
                    // Only elements whose type is logic, ignoring case and surrounding spaces, are
                    // exported; other elements returned by GetElements are left out.
                    string ElementType = e.Type.ToLower().Trim();
                    if (ElementType == "logic")
                    {
                        string json = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(e);
                        byte[] fileContent = System.Text.Encoding.UTF8.GetBytes(json);
                        AddEntry(e.Type + "_" + e.ElementGuid + ".json", fileContent, archive);

                        manifest.AppendLine("logic:" + e.Name + " SystemName:" + e.SystemName);

                    }
                }

                // Managers
                List<UxDto.uxDtoManager> managers = Utils.GetManagers(systemGuid);

                foreach (UxDto.uxDtoManager manager in managers)
                {
                    // Managers are filtered on their element's type, and their entry name uses
                    // that lower-cased type instead of the raw one.
                    string ElementType = manager.Element.Type.ToLower().Trim();
                    if (ElementType == "manager")
                    {
                        string json = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(manager);
                        byte[] fileContent = System.Text.Encoding.UTF8.GetBytes(json);
                        AddEntry(ElementType + "_" + manager.ElementGuid + ".json", fileContent, archive);

                        manifest.AppendLine("manager:" + manager.Element.Name + " ManagerTypeType:" + manager.ManagerTypeType + " SystemName:" + manager.Element.SystemName);

                    }
                }

                byte[] txtContent = System.Text.Encoding.UTF8.GetBytes(manifest.ToString());
                AddEntry("manifest.txt", txtContent, archive);

                // End & Save
                archive.Dispose();

                // The zip's central directory is written when the archive is disposed, so ToArray
                // must come after Dispose for the bytes to form a complete zip.
                File.WriteAllBytes(filename, ms.ToArray());

                Globals.Message.Log("System exported to:" + filename);
            }
            catch (Exception ex)
            {
                Globals.Message.Log(ex);
                // Any exception, such as a null Type on an element, ends the export with false.
                return false;
            }

            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="fileContent"></param>
        private static void AddEntry(string fileName, byte[] fileContent, ZipArchive archive)
        {
            // The entry stream is closed before returning, because in create mode only one entry
            // may be open for writing at a time.
            ZipArchiveEntry zipItem = archive.CreateEntry(fileName);

            using (Stream fileStreamInZip = zipItem.Open())
            {
                fileStreamInZip.Write(fileContent, 0, fileContent.Length);
            }
        }

        #endregion
    }
}
