/*
 * Treats two FieldGroup objects as equal when their IDs match, and hashes the ID so hashing agrees
 * with equality.
 */
using System.Collections.Generic;

namespace AlveNia.SystemTables
{
    public class FieldGroupEqualityComparer : IEqualityComparer<FieldGroup>
    {
        public bool Equals(FieldGroup x, FieldGroup y)
        {
            return x.ID == y.ID;
        }

        public int GetHashCode(FieldGroup obj)
        {
            return obj.ID.GetHashCode();
        }
    }
}
