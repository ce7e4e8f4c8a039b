using MT4.Engines;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BLL.Engines 
{
    /// <summary>
    ///     iNativeCodeEngine interface
    /// </summary>
    public interface iNativeCodeEngineBase 
    {
        /// <summary>
        ///     Can be MQL4 / NABLA
        /// </summary>
        string TargetLanguage { get; }


        /// <summary>
        ///     Command to the engine class to build the source code from itlTable
        /// </summary>
        string GetCode(Hashtable itlTable);


        /// <summary>
        ///     Header automation
        /// </summary>
        void GetHeader(StringBuilder mqlCode);


        /// <summary>
        ///     Include automation
        /// </summary>
        void GetIncludes(StringBuilder mqlCode);


        /// <summary>
        ///     DLL automation
        /// </summary>
        void GetDLLs(StringBuilder mqlCode);


        /// <summary>
        ///     Defines
        /// </summary>
        void GetDefines(StringBuilder mqlCode);


        /// <summary>
        ///     Inputs automation
        /// </summary>
        void GetInputs(StringBuilder mqlCode);


        /// <summary>
        ///     variable automation
        /// </summary>
        void GetVariables(StringBuilder mqlCode);


        /// <summary>
        ///     function automation
        /// </summary>
        void GetFunctions(StringBuilder mqlCode);


        /// <summary>
        ///     returns a list of all user created manager for use to create plugin
        /// </summary>
        void GetManagers(List<object> list);

    }
}
