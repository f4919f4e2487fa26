/*
 * Holds the soft-delete flag, last modification date and author that table rows share. The copy
 * constructor takes these three values from any IModelBase.
 */
using System;
using LannoTix.Interfaces.Api;

namespace LannoTix.Models.Table
{
    public class TableBase : IModelBase
    {
        public TableBase()
        {
            
        }
        
        public TableBase(IModelBase other)
        {
            IsDeleted = other.IsDeleted;
            LastModificationDate = other.LastModificationDate;
            ModifiedBy = other.ModifiedBy;
        }

        public bool IsDeleted { get; set; }
        public DateTime LastModificationDate { get; set; }
        public string ModifiedBy { get; set; }
    }
}
