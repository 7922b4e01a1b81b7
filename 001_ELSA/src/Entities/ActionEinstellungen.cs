/*
 * Maps the einstellungen table as key/value settings rows, with a string primary key in column
 * objn and an untyped value in column objv.
 */
using System;
using SQLite.Net.Attributes;

namespace ELSA.Entities
{
    [Table("einstellungen")]
    public class ActionEinstellungen
    {
        public ActionEinstellungen()
        {
        }

        /// <summary>
        /// id
        /// </summary>
        [PrimaryKey, Column("objn")]
        public string ID { get; set; }
        
        /// <summary>
        /// name
        /// </summary>
        [Column("objv")]
        public Object Name { get; set; }
    }
}
