/*
 * Describes one to-do type: display order, inactive and locked flags, an external id, a cron
 * trigger string, an image name and optional colors, linked to contract to-dos and to per-culture
 * text rows.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Generic;

namespace CyleFen
{
    public class TodoType
    {
        /// <summary>
        /// Both collections start as empty sets, so callers can add to them without a null check;
        /// the public setters can still replace them with null later.
        /// </summary>
        public TodoType()
        {
            this.ContractTodos = new HashSet<ContractTodo>();
            this.TodoTypesLNGs = new HashSet<TodoTypesLNG>();
        }
    
        public long TodoTypeID { get; set; }
        public System.Guid OrganizationIdentifier { get; set; }
        public Nullable<int> DisplayOrder { get; set; }
        public bool Inactive { get; set; }
        public bool Locked { get; set; }
        public string ExternalID { get; set; }
        public byte[] TS { get; set; }
        public string TodoTypeCronTrigger { get; set; }
        public string ImageName { get; set; }
        /// <summary>
        /// ForeColor and BackColor are nullable, so "no color stored" (null) is kept apart from 0.
        /// </summary>
        public Nullable<int> ForeColor { get; set; }
        public Nullable<int> BackColor { get; set; }
    
        public virtual AppSetting AppSetting { get; set; }
        public virtual ICollection<ContractTodo> ContractTodos { get; set; }
        public virtual ICollection<TodoTypesLNG> TodoTypesLNGs { get; set; }
    }
}
