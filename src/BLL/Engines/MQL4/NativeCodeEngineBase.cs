/*
 * Abstract contract for engines that turn an ITL table into native source: a public GetCode plus
 * protected per-section writers (header, includes, DLLs, defines, inputs, variables, predefined
 * and other functions) and a manager collector.
 */
using System.Text;
using System.Collections;
using System.Collections.Generic;

namespace BLL.Engines
{
    public abstract class NativeCodeEngineBase
    {
        public abstract string GetCode(Hashtable itlTable);
        abstract protected void GetHeader(StringBuilder mqlCode);
        abstract protected void GetIncludes(StringBuilder mqlCode);
        abstract protected void GetDLLs(StringBuilder mqlCode);
        abstract protected void GetDefines(StringBuilder mqlCode);
        abstract protected void GetInputs(StringBuilder mqlCode);
        abstract protected void GetVariables(StringBuilder mqlCode);
        abstract protected void GetPreDefinedFunctions(StringBuilder mqlCode);
        abstract protected void GetFunctions(StringBuilder mqlCode);
        abstract protected void GetManagers(List<object> list);
    }
}
