/*
 * Entity row for one line of an indicator definition file, keyed by platform and indicator name
 * and ordered by DisplayOrder.
 */
namespace MT4.Model
{
    using System;
    
    public partial class IdfTable
    {
        public string Platform { get; set; }
        public string CiName { get; set; }
        public string ValueType { get; set; }
        public string DataName { get; set; }
        public string DataType { get; set; }
        public string DataValue { get; set; }
        public int DisplayOrder { get; set; }
    }
}
