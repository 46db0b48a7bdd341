using System.Data.SqlClient;
using BelneVio;
using AlveNia.Repository;
using CyleFen;
using CyleFen.Models.DW;
using DaltaLorResources;
using AlveNia;
using DaltaLorResources.Resources;

namespace AlbeRio
{
    /// <summary>
    /// Plain flags with no logic; both default to false.
    /// </summary>
    public class Permissions
    {
        public bool AllowViewFields;
        public bool AllowEditFields;
    }
}
