/*
 * Plain holder of two public flags, for viewing and for editing fields, with no logic of its own.
 */
using System.Data.SqlClient;
using BelneVio;
using AlveNia.Repository;
using CyleFen;
using AlveNia;

namespace AlbeRio
{
    public class Permissions
    {
        public bool AllowViewFields;
        public bool AllowEditFields;
    }
}
