using System.Collections.Generic;

namespace ObreVia
{
    /// <summary>
    /// A field group laid out across columns: its header cell (StartRow, StartColumn), the last
    /// column it spans, and the column of each of its fields.
    /// </summary>
    internal class ExcelTableTypeTemplateGroup
    {
        public int StartRow { get; set; }
        public int StartColumn { get; set; }
        public int EndColumn { get; set; }

        public Dictionary<ExcelTemplateField, int> FieldColumns { get; set; }
    }
}
