/*
 * Holds a StartRow and EndRow pair plus an int for each ExcelTemplateField in FieldRows.
 */
using System.Collections.Generic;

using ClosedXML.Excel;
using BelneVio;
using AlveNia;
using TopContractsBLBase;


namespace ObreVia
{
    //must stay internal


    internal class ExcelPageTypeTemplateGroup
    {
        public int StartRow { get; set; }
        public int EndRow { get; set; }

        public Dictionary<ExcelTemplateField, int> FieldRows { get; set; }

    }
}
