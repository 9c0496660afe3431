/*
 * Declares the COM-visible contract, with a fixed interface GUID, that KGnAplog implements:
 * choosing the server, logging in, generic calls, the server date, program path lookup, company
 * assignment and SQL execution. Arguments are typed as plain object so COM variants can carry
 * arrays, and the implementation casts them to object[].
 */
using System;
using System.Runtime.InteropServices;
using System.Data.Common;
using System.ServiceModel;
using System.Resources;
using System.Runtime.CompilerServices;
using KGnAplogBD.ServiceReference;

namespace KGnAplogBD
{
    [ComVisible(true), Guid("A3BF08A2-5E18-404E-8EE3-F7914DDC3EC4")]
    public interface IKGnAplog
    {
        void Set_Appserver(string servidor, string puerto);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
