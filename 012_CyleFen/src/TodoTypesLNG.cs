using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CyleFen
{
    public class TodoTypesLNG
    {
        public string CultureId { get; set; }
        public long TodoTypeID { get; set; }
        public string DescShort { get; set; }
        public string DescLong { get; set; }
        public byte[] TS { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
    
        public virtual Language Language { get; set; }
        public virtual TodoType TodoType { get; set; }
    }
}
