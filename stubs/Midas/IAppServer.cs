// Stand-in for the interop assembly of the MIDAS type library, which no package registry serves.
// It declares only the provider members that ReportAppServer implements.
using System;

namespace Midas
{
    /// <summary>
    /// The MIDAS provider interface that COM clients call on ReportAppServer.
    /// </summary>
    public interface IAppServer
    {
        Object AS_ApplyUpdates(String ProviderName, Object Delta, Int32 MaxErrors, out Int32 ErrorCount, ref Object OwnerData);
        Object AS_GetRecords(String ProviderName, Int32 Count, out Int32 RecsOut, Int32 Options, String CommandText, ref Object Params, ref Object OwnerData);
        Object AS_DataRequest(String ProviderName, Object Data);
        Object AS_GetProviderNames();
        Object AS_GetParams(String ProviderName, ref Object OwnerData);
        Object AS_RowRequest(String ProviderName, Object Row, Int32 RequestType, ref Object OwnerData);
        void AS_Execute(String ProviderName, String CommandText, ref Object Params, ref Object OwnerData);
    }
}
