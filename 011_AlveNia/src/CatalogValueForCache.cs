/*
 * Carries an ID, a string value, an optional currency ID and a field-group ID.
 */
using System;
using System.Web;

public class CatalogValueForCache
{
    public long     ID          { get; set; }
    public string   Value       { get; set; }
    public Nullable<long> CurrencyID { get; set; }
    public long     FieldGroupID { get; set; }
}
