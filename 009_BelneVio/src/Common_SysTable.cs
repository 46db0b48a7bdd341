/*
 * Two generic contracts for system tables: saving a T reports any failure as an Exception, and
 * unique tables also load through Get.
 */
using System;
using System.Xml.Serialization;

namespace BelneVio
{
    public interface iSysTableBase<T>
    {
        #region Data Modifying Methods
        Exception Save(T Data);
        #endregion
    }

    public interface iSysTableUnique<T> :
        iSysTableBase<T>
    {
        #region Data Acquisition Methods
        Exception Get();
        #endregion
    }
}
