/*
 * Narrows a query of contracts to those holding a numeric field value that satisfies one
 * comparison taken from a search item. The item's two text values are parsed to doubles once, then
 * the operator picks a single bound or a range. Three further inputs decide which stored field
 * rows qualify and which extra conditions apply: the record counter, the item's currency and its
 * original field id. Every filter runs in memory against each contract's ContractFields,
 * converting the stored text row by row. When no record counter is given, the call also bumps the
 * class-level SearchParamsCount and, for a group already present, its count in
 * groupsMultipleRecords.
 */
namespace AlveNia
{
    using System;
    using System.Linq;

    using BelneVio;
    using CyleFen;
    using ValriBex;
    using TopContractsStorage;

    public partial class Contracts
    {
        /// <summary>
        /// Returns queryFields narrowed by one numeric condition and never widened, so feeding each
        /// result into the next call keeps only contracts meeting every condition. fieldID is the
        /// id that stored rows are matched against: as FieldID when the item has no
        /// OriginalFieldID, or as CatalogFieldID otherwise. recordCounter, when set, confines the
        /// match to rows of that one record.
        /// </summary>
        private IQueryable<CyleFen.Contract> ContractSearchWithNumericOperations(FieldSearchItem fieldSearchItem, IQueryable<CyleFen.Contract> queryFields, long? recordCounter, int fieldID)
        {
            double numericParamValue1 = double.MinValue;
            double numericParamValue2 = double.MinValue;
            double.TryParse(fieldSearchItem.FieldValue, out numericParamValue1);
            // FieldValue2 becomes the lower bound. Only GreaterThan, GreaterThanEqualto and the
            // four range operators read it; EqualTo, LessThan and LessThanEqualTo ignore it
            // entirely.
            double.TryParse(fieldSearchItem.FieldValue2, out numericParamValue2);

            // A value matching none of the nine case labels falls through the switch, so the query
            // comes back unchanged and neither counter moves.
            switch (fieldSearchItem.OperatorValue)
            {
                // EqualTo compares parsed doubles exactly, so text formatting does not matter but
                // any numeric difference does. Example: search "2.50" matches stored "2.5", but
                // stored "2.5000001" does not.
                case NumericTypeOperators.EqualTo:
                    // With no record counter, a field row from any record of the contract can
                    // satisfy the test. This is the only path that updates the search counters
                    // further down.
                    if (!recordCounter.HasValue)
                    {
                        // A FieldCurrencyID of 0 means the stored row's currency is not checked at
                        // all. Any other value must equal the row's FieldCurrencyID.
                        if (fieldSearchItem.FieldCurrencyID == 0)
                        {
                            // A non-zero OriginalFieldID changes the identity test. The row's
                            // FieldID must equal the item's own FieldID and its CatalogFieldID
                            // must equal the fieldID argument. Example: item FieldID 7 with
                            // fieldID 40 keeps only rows carrying FieldID 7 and CatalogFieldID 40.
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldSearchItem.FieldID && !string.IsNullOrEmpty(fld.FieldValue) && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) == numericParamValue1)).AsQueryable();
                            }
                            else
                            {
                                // Without OriginalFieldID, the fieldID argument is compared with
                                // the row's FieldID, and neither CatalogFieldID nor the item's own
                                // FieldID plays any part. The FieldID test comes first, so rows of
                                // other fields are rejected before their text is converted; a
                                // malformed value in an unrelated field therefore never throws.
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldID && !string.IsNullOrEmpty(fld.FieldValue) && Convert.ToDouble(fld.FieldValue) == numericParamValue1)).AsQueryable();
                            }
                        }
                        else
                        {
                            // Same two identity tests as above, with the row's currency as one
                            // more condition.
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                // Any demands that every condition hold on one and the same row.
                                // Example: a contract with 100 in currency 5 on one row and 80 in
                                // currency 3 on another fails EqualTo 100 in currency 3, because
                                // no single row has both.
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldSearchItem.FieldID && !string.IsNullOrEmpty(fld.FieldValue) && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) == numericParamValue1 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldID && !string.IsNullOrEmpty(fld.FieldValue) && Convert.ToDouble(fld.FieldValue) == numericParamValue1 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                        }

                        // Counted when the filter is built, not when it runs, and whether or not
                        // any contract ends up matching. The record-counter branch never reaches
                        // this.
                        SearchParamsCount += 1;
                        // Only a group id already present as a key gets its count raised; an
                        // absent id is not inserted. Example: with {5: 1}, FieldGroupId 5 leaves
                        // {5: 2}, while FieldGroupId 6 leaves the pairs as they were.
                        if (groupsMultipleRecords.Any(gmr => gmr.Key == fieldSearchItem.FieldGroupId))
                        {
                            groupsMultipleRecords[fieldSearchItem.FieldGroupId] = groupsMultipleRecords[fieldSearchItem.FieldGroupId] + 1;
                        }
                    }
                    else
                    {
                        // With a record counter, only rows whose RecordCounter equals it can
                        // match, so value, ids and currency are all tested within that one record.
                        // This path leaves SearchParamsCount and groupsMultipleRecords untouched.
                        if (fieldSearchItem.FieldCurrencyID == 0)
                        {
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                // The lambda captures recordCounter, fieldID, numericParamValue1
                                // and the fieldSearchItem object itself. Item properties such as
                                // FieldID are read at enumeration, so changing the item before the
                                // query runs changes what it matches.
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldSearchItem.FieldID && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) == numericParamValue1)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldID && Convert.ToDouble(fld.FieldValue) == numericParamValue1)).AsQueryable();
                            }
                        }
                        else
                        {
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldSearchItem.FieldID && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) == numericParamValue1 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldID && Convert.ToDouble(fld.FieldValue) == numericParamValue1 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                        }
                    }

                    break;

                // LessThan is strict and bounded by FieldValue alone. Example: FieldValue "10"
                // keeps stored 9.99 and -3, drops 10, and drops empty rows through the
                // IsNullOrEmpty guard.
                case NumericTypeOperators.LessThan:
                    if (!recordCounter.HasValue)
                    {
                        if (fieldSearchItem.FieldCurrencyID == 0)
                        {
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                // A FieldValue that failed to parse puts the bound at 0, so only
                                // negative stored values pass this test.
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldSearchItem.FieldID && !string.IsNullOrEmpty(fld.FieldValue) && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) < numericParamValue1)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldID && !string.IsNullOrEmpty(fld.FieldValue) && Convert.ToDouble(fld.FieldValue) < numericParamValue1)).AsQueryable();
                            }
                        }
                        else
                        {
                            // The currency test sits after the conversion in these predicates. A
                            // row with matching ids but a different currency is therefore still
                            // parsed before being rejected.
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldSearchItem.FieldID && !string.IsNullOrEmpty(fld.FieldValue) && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) < numericParamValue1 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldID && !string.IsNullOrEmpty(fld.FieldValue) && Convert.ToDouble(fld.FieldValue) < numericParamValue1 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                        }

                        SearchParamsCount += 1;

                        if (groupsMultipleRecords.Any(gmr => gmr.Key == fieldSearchItem.FieldGroupId))
                        {
                            groupsMultipleRecords[fieldSearchItem.FieldGroupId] = groupsMultipleRecords[fieldSearchItem.FieldGroupId] + 1;
                        }
                    }
                    else
                    {
                        // Record-scoped LessThan: a contract passes only if the row in this record
                        // is below the bound. A lower value stored in another record does not
                        // count.
                        if (fieldSearchItem.FieldCurrencyID == 0)
                        {
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldSearchItem.FieldID && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) < numericParamValue1)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldID && Convert.ToDouble(fld.FieldValue) < numericParamValue1)).AsQueryable();
                            }
                        }
                        else
                        {
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldSearchItem.FieldID && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) < numericParamValue1 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldID && Convert.ToDouble(fld.FieldValue) < numericParamValue1 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                        }
                    }

                    break;

                // LessThanEqualTo includes the bound. Example: FieldValue "10" keeps 10 and 9.5
                // and drops 10.01.
                case NumericTypeOperators.LessThanEqualTo:
                    if (!recordCounter.HasValue)
                    {
                        if (fieldSearchItem.FieldCurrencyID == 0)
                        {
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldSearchItem.FieldID && !string.IsNullOrEmpty(fld.FieldValue) && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) <= numericParamValue1)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldID && !string.IsNullOrEmpty(fld.FieldValue) && Convert.ToDouble(fld.FieldValue) <= numericParamValue1)).AsQueryable();
                            }
                        }
                        else
                        {
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldSearchItem.FieldID && !string.IsNullOrEmpty(fld.FieldValue) && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) <= numericParamValue1 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldID && !string.IsNullOrEmpty(fld.FieldValue) && Convert.ToDouble(fld.FieldValue) <= numericParamValue1 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                        }

                        SearchParamsCount += 1;

                        if (groupsMultipleRecords.Any(gmr => gmr.Key == fieldSearchItem.FieldGroupId))
                        {
                            groupsMultipleRecords[fieldSearchItem.FieldGroupId] = groupsMultipleRecords[fieldSearchItem.FieldGroupId] + 1;
                        }
                    }
                    else
                    {
                        // Record-scoped form of the inclusive upper bound; the RecordCounter test
                        // comes first in each predicate, so rows from other records are rejected
                        // before any conversion.
                        if (fieldSearchItem.FieldCurrencyID == 0)
                        {
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldSearchItem.FieldID && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) <= numericParamValue1)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldID && Convert.ToDouble(fld.FieldValue) <= numericParamValue1)).AsQueryable();
                            }
                        }
                        else
                        {
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldSearchItem.FieldID && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) <= numericParamValue1 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldID && Convert.ToDouble(fld.FieldValue) <= numericParamValue1 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                        }
                    }

                    break;

                // GreaterThan reads its bound from FieldValue2, not FieldValue, in the same way
                // the range operators use FieldValue2 as their lower end. Example: FieldValue2
                // "50" keeps 50.5 and drops 50. An empty FieldValue2 makes the bound 0, so any
                // positive stored value passes.
                case NumericTypeOperators.GreaterThan:
                    if (!recordCounter.HasValue)
                    {
                        if (fieldSearchItem.FieldCurrencyID == 0)
                        {
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldSearchItem.FieldID && !string.IsNullOrEmpty(fld.FieldValue) && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) > numericParamValue2)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldID && !string.IsNullOrEmpty(fld.FieldValue) && Convert.ToDouble(fld.FieldValue) > numericParamValue2)).AsQueryable();
                            }
                        }
                        else
                        {
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldSearchItem.FieldID && !string.IsNullOrEmpty(fld.FieldValue) && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) > numericParamValue2 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldID && !string.IsNullOrEmpty(fld.FieldValue) && Convert.ToDouble(fld.FieldValue) > numericParamValue2 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                        }

                        SearchParamsCount += 1;

                        if (groupsMultipleRecords.Any(gmr => gmr.Key == fieldSearchItem.FieldGroupId))
                        {
                            groupsMultipleRecords[fieldSearchItem.FieldGroupId] = groupsMultipleRecords[fieldSearchItem.FieldGroupId] + 1;
                        }
                    }
                    else
                    {
                        // Record-scoped GreaterThan still takes its bound from numericParamValue2;
                        // FieldValue plays no part on this path.
                        if (fieldSearchItem.FieldCurrencyID == 0)
                        {
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldSearchItem.FieldID && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) > numericParamValue2)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldID && Convert.ToDouble(fld.FieldValue) > numericParamValue2)).AsQueryable();
                            }
                        }
                        else
                        {
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldSearchItem.FieldID && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) > numericParamValue2 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldID && Convert.ToDouble(fld.FieldValue) > numericParamValue2 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                        }
                    }

                    break;

                case NumericTypeOperators.GreaterThanEqualto:
                    if (!recordCounter.HasValue)
                    {
                        if (fieldSearchItem.FieldCurrencyID == 0)
                        {
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldSearchItem.FieldID && fld.CatalogFieldID == fieldID && !string.IsNullOrEmpty(fld.FieldValue) && Convert.ToDouble(fld.FieldValue) >= numericParamValue2)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldID && !string.IsNullOrEmpty(fld.FieldValue) && Convert.ToDouble(fld.FieldValue) >= numericParamValue2)).AsQueryable();
                            }
                        }
                        else
                        {
                            // With a currency, the id and empty checks run first, then the
                            // conversion and comparison, and the currency test comes last.
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldSearchItem.FieldID && !string.IsNullOrEmpty(fld.FieldValue) && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) >= numericParamValue2 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldID && !string.IsNullOrEmpty(fld.FieldValue) && Convert.ToDouble(fld.FieldValue) >= numericParamValue2 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                        }

                        SearchParamsCount += 1;

                        if (groupsMultipleRecords.Any(gmr => gmr.Key == fieldSearchItem.FieldGroupId))
                        {
                            groupsMultipleRecords[fieldSearchItem.FieldGroupId] = groupsMultipleRecords[fieldSearchItem.FieldGroupId] + 1;
                        }
                    }
                    else
                    {
                        if (fieldSearchItem.FieldCurrencyID == 0)
                        {
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                // Here RecordCounter, FieldID and CatalogFieldID are all tested
                                // before the empty check, so only rows of the requested record and
                                // field are ever parsed.
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && fld.FieldID == fieldSearchItem.FieldID && fld.CatalogFieldID == fieldID && !string.IsNullOrEmpty(fld.FieldValue) && Convert.ToDouble(fld.FieldValue) >= numericParamValue2)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && fld.FieldID == fieldID && !string.IsNullOrEmpty(fld.FieldValue) && Convert.ToDouble(fld.FieldValue) >= numericParamValue2)).AsQueryable();
                            }
                        }
                        else
                        {
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && fld.FieldID == fieldSearchItem.FieldID && fld.CatalogFieldID == fieldID && !string.IsNullOrEmpty(fld.FieldValue) && Convert.ToDouble(fld.FieldValue) >= numericParamValue2 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && fld.FieldID == fieldID && !string.IsNullOrEmpty(fld.FieldValue) && Convert.ToDouble(fld.FieldValue) >= numericParamValue2 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                        }
                    }

                    break;

                // GreaterThanLessThan keeps the open interval between FieldValue2 (lower) and
                // FieldValue (upper). Example: FieldValue2 "10" and FieldValue "100" keep 50 and
                // drop 10 and 100. If FieldValue2 is not below FieldValue, no number lies strictly
                // between them and every contract is filtered out.
                case NumericTypeOperators.GreaterThanLessThan:
                    if (!recordCounter.HasValue)
                    {
                        if (fieldSearchItem.FieldCurrencyID == 0)
                        {
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldSearchItem.FieldID && !string.IsNullOrEmpty(fld.FieldValue) && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) < numericParamValue1 && Convert.ToDouble(fld.FieldValue) > numericParamValue2)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldID && !string.IsNullOrEmpty(fld.FieldValue) && Convert.ToDouble(fld.FieldValue) < numericParamValue1 && Convert.ToDouble(fld.FieldValue) > numericParamValue2)).AsQueryable();
                            }
                        }
                        else
                        {
                            // Range plus currency: the value must fall inside the interval and the
                            // row's currency must equal FieldCurrencyID, all on the same row.
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldSearchItem.FieldID && !string.IsNullOrEmpty(fld.FieldValue) && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) < numericParamValue1 && Convert.ToDouble(fld.FieldValue) > numericParamValue2 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldID && !string.IsNullOrEmpty(fld.FieldValue) && Convert.ToDouble(fld.FieldValue) < numericParamValue1 && Convert.ToDouble(fld.FieldValue) > numericParamValue2 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                        }

                        SearchParamsCount += 1;

                        if (groupsMultipleRecords.Any(gmr => gmr.Key == fieldSearchItem.FieldGroupId))
                        {
                            groupsMultipleRecords[fieldSearchItem.FieldGroupId] = groupsMultipleRecords[fieldSearchItem.FieldGroupId] + 1;
                        }
                    }
                    else
                    {
                        // Record-scoped range: only the row of the given record is checked against
                        // both bounds. A value inside the range in another record is ignored.
                        if (fieldSearchItem.FieldCurrencyID == 0)
                        {
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldSearchItem.FieldID && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) < numericParamValue1 && Convert.ToDouble(fld.FieldValue) > numericParamValue2)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldID && Convert.ToDouble(fld.FieldValue) < numericParamValue1 && Convert.ToDouble(fld.FieldValue) > numericParamValue2)).AsQueryable();
                            }
                        }
                        else
                        {
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldSearchItem.FieldID && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) < numericParamValue1 && Convert.ToDouble(fld.FieldValue) > numericParamValue2 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldID && Convert.ToDouble(fld.FieldValue) < numericParamValue1 && Convert.ToDouble(fld.FieldValue) > numericParamValue2 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                        }
                    }

                    break;

                // GreaterThanLessThanEqualTo keeps the half-open interval above FieldValue2 up to
                // and including FieldValue. Example: bounds 10 and 100 keep 100 and drop 10.
                case NumericTypeOperators.GreaterThanLessThanEqualTo:
                    if (!recordCounter.HasValue)
                    {
                        if (fieldSearchItem.FieldCurrencyID == 0)
                        {
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldSearchItem.FieldID && !string.IsNullOrEmpty(fld.FieldValue) && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) <= numericParamValue1 && Convert.ToDouble(fld.FieldValue) > numericParamValue2)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldID && !string.IsNullOrEmpty(fld.FieldValue) && Convert.ToDouble(fld.FieldValue) <= numericParamValue1 && Convert.ToDouble(fld.FieldValue) > numericParamValue2)).AsQueryable();
                            }
                        }
                        else
                        {
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldSearchItem.FieldID && !string.IsNullOrEmpty(fld.FieldValue) && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) <= numericParamValue1 && Convert.ToDouble(fld.FieldValue) > numericParamValue2 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldID && !string.IsNullOrEmpty(fld.FieldValue) && Convert.ToDouble(fld.FieldValue) <= numericParamValue1 && Convert.ToDouble(fld.FieldValue) > numericParamValue2 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                        }

                        // A two-bound range still counts as one search parameter, exactly like a
                        // single-bound operator.
                        SearchParamsCount += 1;

                        if (groupsMultipleRecords.Any(gmr => gmr.Key == fieldSearchItem.FieldGroupId))
                        {
                            groupsMultipleRecords[fieldSearchItem.FieldGroupId] = groupsMultipleRecords[fieldSearchItem.FieldGroupId] + 1;
                        }
                    }
                    else
                    {
                        // Record-scoped half-open range, with the same ids and currency rules as
                        // the unscoped branch above.
                        if (fieldSearchItem.FieldCurrencyID == 0)
                        {
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldSearchItem.FieldID && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) <= numericParamValue1 && Convert.ToDouble(fld.FieldValue) > numericParamValue2)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldID && Convert.ToDouble(fld.FieldValue) <= numericParamValue1 && Convert.ToDouble(fld.FieldValue) > numericParamValue2)).AsQueryable();
                            }
                        }
                        else
                        {
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldSearchItem.FieldID && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) <= numericParamValue1 && Convert.ToDouble(fld.FieldValue) > numericParamValue2 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldID && Convert.ToDouble(fld.FieldValue) <= numericParamValue1 && Convert.ToDouble(fld.FieldValue) > numericParamValue2 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                        }
                    }

                    break;

                // GreaterThanEqualToLessThan keeps FieldValue2 up to but excluding FieldValue.
                // Example: bounds 10 and 100 keep 10 and drop 100. Equal bounds, such as both 10,
                // leave nothing.
                case NumericTypeOperators.GreaterThanEqualToLessThan:
                    if (!recordCounter.HasValue)
                    {
                        if (fieldSearchItem.FieldCurrencyID == 0)
                        {
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldSearchItem.FieldID && !string.IsNullOrEmpty(fld.FieldValue) && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) < numericParamValue1 && Convert.ToDouble(fld.FieldValue) >= numericParamValue2)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldID && !string.IsNullOrEmpty(fld.FieldValue) && Convert.ToDouble(fld.FieldValue) < numericParamValue1 && Convert.ToDouble(fld.FieldValue) >= numericParamValue2)).AsQueryable();
                            }
                        }
                        else
                        {
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldSearchItem.FieldID && !string.IsNullOrEmpty(fld.FieldValue) && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) < numericParamValue1 && Convert.ToDouble(fld.FieldValue) >= numericParamValue2 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldID && !string.IsNullOrEmpty(fld.FieldValue) && Convert.ToDouble(fld.FieldValue) < numericParamValue1 && Convert.ToDouble(fld.FieldValue) >= numericParamValue2 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                        }

                        SearchParamsCount += 1;

                        // Within this method each unscoped call adds one to its group, whichever
                        // operator was chosen.
                        if (groupsMultipleRecords.Any(gmr => gmr.Key == fieldSearchItem.FieldGroupId))
                        {
                            groupsMultipleRecords[fieldSearchItem.FieldGroupId] = groupsMultipleRecords[fieldSearchItem.FieldGroupId] + 1;
                        }
                    }
                    else
                    {
                        // Record-scoped form of the interval that includes the lower end and
                        // excludes the upper.
                        if (fieldSearchItem.FieldCurrencyID == 0)
                        {
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldSearchItem.FieldID && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) < numericParamValue1 && Convert.ToDouble(fld.FieldValue) >= numericParamValue2)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldID && Convert.ToDouble(fld.FieldValue) < numericParamValue1 && Convert.ToDouble(fld.FieldValue) >= numericParamValue2)).AsQueryable();
                            }
                        }
                        else
                        {
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldSearchItem.FieldID && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) < numericParamValue1 && Convert.ToDouble(fld.FieldValue) >= numericParamValue2 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldID && Convert.ToDouble(fld.FieldValue) < numericParamValue1 && Convert.ToDouble(fld.FieldValue) >= numericParamValue2 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                        }
                    }

                    break;

                // LessThanEqualToGreaterThanEqualTo keeps the closed interval from FieldValue2 to
                // FieldValue, both ends included. Example: bounds 10 and 100 keep 10, 55 and 100.
                // Equal bounds such as 25 and 25 behave like EqualTo 25.
                case NumericTypeOperators.LessThanEqualToGreaterThanEqualTo:
                    if (!recordCounter.HasValue)
                    {
                        if (fieldSearchItem.FieldCurrencyID == 0)
                        {
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldSearchItem.FieldID && !string.IsNullOrEmpty(fld.FieldValue) && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) <= numericParamValue1 && Convert.ToDouble(fld.FieldValue) >= numericParamValue2)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldID && !string.IsNullOrEmpty(fld.FieldValue) && Convert.ToDouble(fld.FieldValue) <= numericParamValue1 && Convert.ToDouble(fld.FieldValue) >= numericParamValue2)).AsQueryable();
                            }
                        }
                        else
                        {
                            // Closed range plus currency: both inclusive bounds and the currency
                            // equality must hold on a single row.
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldSearchItem.FieldID && !string.IsNullOrEmpty(fld.FieldValue) && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) <= numericParamValue1 && Convert.ToDouble(fld.FieldValue) >= numericParamValue2 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.FieldID == fieldID && !string.IsNullOrEmpty(fld.FieldValue) && Convert.ToDouble(fld.FieldValue) <= numericParamValue1 && Convert.ToDouble(fld.FieldValue) >= numericParamValue2 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                        }

                        SearchParamsCount += 1;

                        if (groupsMultipleRecords.Any(gmr => gmr.Key == fieldSearchItem.FieldGroupId))
                        {
                            groupsMultipleRecords[fieldSearchItem.FieldGroupId] = groupsMultipleRecords[fieldSearchItem.FieldGroupId] + 1;
                        }
                    }
                    else
                    {
                        // Record-scoped closed range; the RecordCounter test leads each predicate,
                        // so other records' rows are never converted.
                        if (fieldSearchItem.FieldCurrencyID == 0)
                        {
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldSearchItem.FieldID && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) <= numericParamValue1 && Convert.ToDouble(fld.FieldValue) >= numericParamValue2)).AsQueryable();
                            }
                            else
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldID && Convert.ToDouble(fld.FieldValue) <= numericParamValue1 && Convert.ToDouble(fld.FieldValue) >= numericParamValue2)).AsQueryable();
                            }
                        }
                        else
                        {
                            if (fieldSearchItem.OriginalFieldID != 0)
                            {
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldSearchItem.FieldID && fld.CatalogFieldID == fieldID && Convert.ToDouble(fld.FieldValue) <= numericParamValue1 && Convert.ToDouble(fld.FieldValue) >= numericParamValue2 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                            else
                            {
                                // Last and widest combination: the record, the direct FieldID
                                // match, both inclusive bounds and the currency, all on one row.
                                queryFields = queryFields.AsEnumerable().Where(c => c.ContractFields.Any(fld => fld.RecordCounter == recordCounter && !string.IsNullOrEmpty(fld.FieldValue) && fld.FieldID == fieldID && Convert.ToDouble(fld.FieldValue) <= numericParamValue1 && Convert.ToDouble(fld.FieldValue) >= numericParamValue2 && fld.FieldCurrencyID == fieldSearchItem.FieldCurrencyID)).AsQueryable();
                            }
                        }
                    }

                    break;
            }

            // The returned query holds only deferred, in-memory filters. Conversion errors and the
            // reading of fieldSearchItem's properties happen when the caller enumerates it, while
            // the counter updates above have already taken effect.
            return queryFields;
        }
    }
}
