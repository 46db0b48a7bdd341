/*
 * Searches stored contracts of one catalog type for those whose field values contain the given
 * search text, and returns their contract IDs. FindCatalogRecords starts from every contract of
 * the type named by the DTO's ID. For each search field it reads the value entered in the first
 * record's first field group and appends a filter; all filters combine with AND.
 * registerCalculatedField adds the field IDs of types 20, 21 and 22 to a list without duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using BelneVio;
using CyleFen;
using System.Data.SqlClient;
using System.Data.Entity.Core.Objects;
using System.Text;
using System.Linq.Expressions;
using Newtonsoft.Json;
using CalcEngine;


namespace AlveNia
{
    public partial class Contracts
    {
        private bool in_FTef_UseFTef;

        public List<long> FindCatalogRecords(EntityRecordDtos entityRecordDtos, object contextOrConnectionString = null)
        {
            List<long> recordIDs = new List<long> { };
            in_FTef_UseFTef = true;
            if (in_FTef_UseFTef)
            {
                // An existing context passed in is reused; any other argument is handed to
                // Utilities.getTestEnvName to build a new context.
                TopContractsV01Entities db = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities(Utilities.getTestEnvName(contextOrConnectionString));
                var searchTypeOfCatalog_ID = entityRecordDtos.ID.Value;
                var queryContracts = from r in db.Contracts
                                     where r.ContractTypeID == searchTypeOfCatalog_ID
                                     select r;
                foreach (FieldDto fieldSearchItem in entityRecordDtos.EntityRecordFields)
                {
                    // Single throws unless exactly one entered field has an EntryId matching the
                    // search field's ID.
                    string fieldValueToSearch = entityRecordDtos.Records[0].ContractFieldGroups[0].ContractFields.Single(x => x.EntryId == fieldSearchItem.ID).FieldValue;
                    if (fieldValueToSearch != null) fieldValueToSearch = fieldValueToSearch.Trim();
                    // Null values add no filter, so a field left unset does not narrow the search.
                    if (fieldValueToSearch != null)
                    {
                        var contractParameter = Expression.Parameter(typeof(CyleFen.Contract), "c");
                        var fieldParameter = Expression.Parameter(typeof(CyleFen.ContractField), "fld");
                        // Builds fld => (long?)fld.FieldID == (long?)fieldSearchItem.ID &&
                        // fld.FieldValue.Contains(value), with the DTO embedded as a constant so
                        // its ID is read into the query.
                        var lambdaContractFieldExpression = Expression.Lambda<Func<CyleFen.ContractField, bool>>(Expression.AndAlso(Expression.Equal(Expression.Convert(Expression.Property(fieldParameter, typeof(CyleFen.ContractField).GetMethod("get_FieldID", new Type[] { })), typeof(long?)), Expression.Convert(Expression.Property(Expression.Constant(fieldSearchItem), typeof(SysTableEntryBaseWithIDDto).GetMethod("get_ID", new Type[] { })), typeof(long?))), Expression.Call(Expression.Property(fieldParameter, typeof(CyleFen.ContractField).GetMethod("get_FieldValue", new Type[] { })), typeof(string).GetMethod("Contains", new Type[] { typeof(String) }), Expression.Constant(fieldValueToSearch))), fieldParameter);
                        // Reflection picks the two-argument Enumerable.Any overload and closes it
                        // over ContractField, giving c => c.ContractFields.Any(...). Each pass
                        // adds another Where, so a contract must match every non-null field.
                        queryContracts = queryContracts.Where(Expression.Lambda<Func<CyleFen.Contract, bool>>(Expression.Call(null, typeof(Enumerable).GetMethods().Single(m => m.Name == "Any" && m.IsGenericMethodDefinition && m.IsStatic == true && m.GetGenericArguments().Length == 1 && m.GetParameters().Length == 2 && m.ReturnType == typeof(bool) && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(new Type[] { typeof(IEnumerable<>).MakeGenericType(m.GetGenericArguments()[0]), typeof(Func<,>).MakeGenericType(m.GetGenericArguments()[0], typeof(bool)) })).MakeGenericMethod(typeof(CyleFen.ContractField)), Expression.Property(contractParameter, typeof(CyleFen.Contract).GetMethod("get_ContractFields", new Type[] { })), lambdaContractFieldExpression), contractParameter));
                    }
                }
                // The query runs only here, when the IDs are projected and listed.
                recordIDs = queryContracts.Select(q => q.ContractID).ToList();
            }
            return recordIDs;
        }

        /// <summary>
        /// The field ID is added only when either value is set and the ID is not already present,
        /// so the list holds each ID once.
        /// </summary>
        private void registerCalculatedField(FieldSearchItem fieldSearchItem, ref List<long> CalculatedFields)
        {
            if (fieldSearchItem.FieldType == 21 || fieldSearchItem.FieldType == 20 || fieldSearchItem.FieldType == 22)
                if ((fieldSearchItem.FieldValue != null) || (fieldSearchItem.FieldValue2 != null))
                    if (!CalculatedFields.Any(cf => cf == fieldSearchItem.FieldID))
                        CalculatedFields.Add(fieldSearchItem.FieldID);
        }
    }
}
