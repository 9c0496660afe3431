/*
 * Integration tests for KGnAplog that run it against the in-process ServidorHost, whose answers
 * are built from each call's own inputs, so every expected value can be traced through that
 * server's code. Most tests open a host on a fresh port, point a client at it with Set_Appserver,
 * log in, make calls and compare the results. The reconnection tests close the host and reopen it
 * on the same port, then check which client calls fail with the inactivity message and which log
 * in again and succeed. Server faults are expected to reach the caller as COMException.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using AppServer;
using KGnAplogBD;
using Xunit;

namespace KGnAplogBD.Tests
{
    public class KGnAplogTests
    {
        /// <summary>
        /// This is the last port handed out; it is static, so it keeps counting across the separate
        /// instances xUnit creates for each test. Interlocked.Increment returns 18601, 18602 and so
        /// on, so no two hosts share a port, even if this is called from several threads.
        /// </summary>
        static int ultimoPuerto = 18600;
        /// <summary>
        /// These are the names the host serves. AS_GetProviderNames joins them into
        /// "Clientes,Pedidos", and any other provider name makes ValidaProveedor fault.
        /// </summary>
        static readonly string[] Proveedores = { "Clientes", "Pedidos" };
        /// <summary>
        /// This is the text the tests expect at the end of the COMException message when a call
        /// fails after the host was closed and reopened.
        /// </summary>
        const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        static int NuevoPuerto()
        {
            return Interlocked.Increment(ref ultimoPuerto);
        }

        /// <summary>
        /// Builds a client for localhost:puerto without logging in, for tests that need a session
        /// with no user.
        /// </summary>
        static KGnAplog Crear(int puerto)
        {
            KGnAplog aplog = new KGnAplog();
            aplog.Set_Appserver("localhost", puerto.ToString());
            return aplog;
        }

        /// <summary>
        /// Logs in as "ana" and asserts 0. Without this, each server call other than ProgramLogin
        /// faults in ValidaSesion with "La sesion no tiene login".
        /// </summary>
        static KGnAplog Conectar(int puerto)
        {
            KGnAplog aplog = Crear(puerto);
            object datos;
            string error;
            Assert.Equal(0, aplog.ProgramLogin(new object[] { "ana" }, out datos, out error));
            return aplog;
        }

        [Fact]
        public void ProgramLogin_DevuelveLosDatosOElErrorDelServidor()
        {
            int puerto = NuevoPuerto();
            using (ServidorHost host = ServidorHost.Abrir(puerto, Proveedores))
            {
                KGnAplog aplog = Crear(puerto);
                object datos;
                string error;
                // An empty user fails the server's IsNullOrEmpty check, which gives 1 and its
                // error text.
                Assert.Equal(1, aplog.ProgramLogin(new object[] { "" }, out datos, out error));
                Assert.Equal("Se requiere un usuario", error);
                Assert.Equal(0, aplog.ProgramLogin(new object[] { "ana" }, out datos, out error));
                // On success the server echoes the user back as the single element of pDataOUT.
                Assert.Equal(new object[] { "ana" }, datos);
                Assert.Equal("", error);
            }
        }

        [Fact]
        public void Proveedor_DevuelveLosDatosDelServidor()
        {
            int puerto = NuevoPuerto();
            using (ServidorHost host = ServidorHost.Abrir(puerto, Proveedores))
            {
                KGnAplog aplog = Conectar(puerto);
                Assert.Equal("Clientes,Pedidos", aplog.AS_GetProviderNames());
                int recs;
                // Params is an object that holds an object[]. The server returns { CommandText,
                // Params }, so rec nests the array, and RecsOut is Count echoed back, here 5.
                object parametros = new object[] { 7, "x" };
                object owner = "dueno";
                object rec = aplog.AS_GetRecords("Clientes", 5, out recs, 0, "SELECT *", ref parametros, ref owner);
                Assert.Equal(5, recs);
                Assert.Equal(new object[] { "SELECT *", new object[] { 7, "x" } }, rec);
                // AS_GetParams returns OwnerData unchanged, so "dueno" comes back.
                Assert.Equal("dueno", aplog.AS_GetParams("Pedidos", ref owner));
                Assert.Equal("fila", aplog.AS_RowRequest("Clientes", "fila", 1, ref owner));
                Assert.Equal(new object[] { "dato" }, aplog.AS_DataRequest("Clientes", new object[] { "dato" }));
            }
        }

        [Fact]
        public void AS_ApplyUpdates_DevuelveErroresYDBNull()
        {
            int puerto = NuevoPuerto();
            KGnAplog aplog;
            int errores = -1;
            object owner = "";
            using (ServidorHost host = ServidorHost.Abrir(puerto, Proveedores))
            {
                aplog = Conectar(puerto);
                object res = aplog.AS_ApplyUpdates("Clientes", "delta", 10, out errores, ref owner);
                Assert.Equal(0, errores);
                // The server returns null, yet the test expects DBNull.Value, so a null result is
                // expected to reach the caller as DBNull.
                Assert.Equal(DBNull.Value, res);
            }
            using (ServidorHost host = ServidorHost.Abrir(puerto, Proveedores))
            {
                // Under Mono the first call after the server went away times out: the delta is not
                // sent again, and the next call runs on the new session.
                Assert.EndsWith(Inactividad, Assert.Throws<COMException>(() => aplog.AS_ApplyUpdates("Clientes", "delta", 10, out errores, ref owner)).Message);
                // This call can only pass on a session that has a login, because the new host's
                // ValidaProveedor faults otherwise. Passing therefore shows that the client logged
                // in again.
                Assert.Equal(DBNull.Value, aplog.AS_ApplyUpdates("Clientes", "delta", 10, out errores, ref owner));
            }
        }

        [Fact]
        public void AS_Execute_DevuelveLosParamsDelServidor()
        {
            int puerto = NuevoPuerto();
            using (ServidorHost host = ServidorHost.Abrir(puerto, Proveedores))
            {
                object parametros = "";
                object owner = "";
                Conectar(puerto).AS_Execute("Pedidos", "DELETE", ref parametros, ref owner);
                // The server's AS_Execute writes CommandText into Params, so the ref argument
                // comes back as "DELETE".
                Assert.Equal("DELETE", parametros);
            }
        }

        [Fact]
        public void Generic_DevuelveLaRespuesta()
        {
            int puerto = NuevoPuerto();
            using (ServidorHost host = ServidorHost.Abrir(puerto, Proveedores))
            {
                object salida;
                // Generic echoes its input and returns its length, here 2.
                Assert.Equal(2, Conectar(puerto).Generic(new object[] { "a", 3 }, out salida));
                Assert.Equal(new object[] { "a", 3 }, salida);
            }
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFecha()
        {
            int puerto = NuevoPuerto();
            using (ServidorHost host = ServidorHost.Abrir(puerto, Proveedores))
            {
                DateTime fecha = Conectar(puerto).BuscarFechaServidor();
                // The in-process server returns its own DateTime.Now, so a window of one minute
                // either side is enough.
                Assert.InRange(fecha, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void ActualizarSalidas_LlegaAlServidor()
        {
            int puerto = NuevoPuerto();
            using (ServidorHost host = ServidorHost.Abrir(puerto, Proveedores))
            {
                TextWriter consola = Console.Out;
                StringWriter salida = new StringWriter();
                // ActualizarSalidas on the server writes "Salida de ana: NOM001" to Console. The
                // host runs in this process, so redirecting Console.Out captures that line.
                Console.SetOut(salida);
                try
                {
                    Conectar(puerto).ActualizarSalidas("NOM001");
                }
                finally
                {
                    // Console.Out is restored in finally, so that a failed call does not leave the
                    // whole process writing into salida.
                    Console.SetOut(consola);
                }
                Assert.Contains("ana: NOM001", salida.ToString());
            }
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveLasRutas()
        {
            int puerto = NuevoPuerto();
            using (ServidorHost host = ServidorHost.Abrir(puerto, Proveedores))
            {
                object rutas;
                Conectar(puerto).BuscarPathProgramaArreglo(new object[] { "NOM", "PER" }, "-x", "A", "ana", out rutas);
                // The server appends ".exe " plus pStParams to each program name.
                Assert.Equal(new object[] { "NOM.exe -x", "PER.exe -x" }, rutas);
            }
        }

        [Fact]
        public void GenerarRMT_DevuelveLaRespuesta()
        {
            int puerto = NuevoPuerto();
            using (ServidorHost host = ServidorHost.Abrir(puerto, Proveedores))
            {
                // The server returns the number of elements it received.
                Assert.Equal(3, Conectar(puerto).GenerarRMT(new object[] { "a", "b", "c" }));
            }
        }

        [Fact]
        public void AsignaEmpresa_SeVeEnEjecutarSQL()
        {
            int puerto = NuevoPuerto();
            using (ServidorHost host = ServidorHost.Abrir(puerto, Proveedores))
            {
                KGnAplog aplog = Conectar(puerto);
                // The company is stored on this session's Servidor instance, one instance per
                // session, and EjecutarSQL returns it at index 1 of its result.
                aplog.AsignaEmpresa(new object[] { "E01" });
                object datos;
                string error;
                aplog.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error);
                Assert.Equal("E01", ((object[])datos)[1]);
            }
        }

        [Fact]
        public void EjecutarSQL_DevuelveLosDatosOElError()
        {
            int puerto = NuevoPuerto();
            using (ServidorHost host = ServidorHost.Abrir(puerto, Proveedores))
            {
                KGnAplog aplog = Conectar(puerto);
                object datos;
                string error;
                Assert.Equal(0, aplog.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
                // No AsignaEmpresa was called on this session, so the company slot at index 1 is
                // null.
                Assert.Equal(new object[] { "SELECT 1", null }, datos);
                Assert.Equal("", error);
                // An empty statement fails the server's IsNullOrEmpty check, which gives 1 and its
                // error text.
                Assert.Equal(1, aplog.EjecutarSQL(new object[] { "" }, out datos, out error));
                Assert.Equal("La sentencia SQL esta vacia", error);
            }
        }

        [Fact]
        public void Reconexion_RepiteElLoginYLaLlamada()
        {
            int puerto = NuevoPuerto();
            KGnAplog registros, sql;
            using (ServidorHost host = ServidorHost.Abrir(puerto, Proveedores))
            {
                registros = Conectar(puerto);
                sql = Conectar(puerto);
            }
            // The new host has no session for either client. Both calls below are expected to
            // succeed right away, which requires each client to log in again and repeat the call.
            using (ServidorHost host = ServidorHost.Abrir(puerto, Proveedores))
            {
                int recs;
                object parametros = new object[] { 1 };
                object owner = "";
                object rec = registros.AS_GetRecords("Clientes", 2, out recs, 0, "SELECT", ref parametros, ref owner);
                Assert.Equal(new object[] { "SELECT", new object[] { 1 } }, rec);
                object datos;
                string error;
                Assert.Equal(0, sql.EjecutarSQL(new object[] { "SELECT 2" }, out datos, out error));
                Assert.Equal(new object[] { "SELECT 2", null }, datos);
            }
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            int puerto = NuevoPuerto();
            using (ServidorHost host = ServidorHost.Abrir(puerto, Proveedores))
            {
                KGnAplog aplog = Conectar(puerto);
                aplog.Dispose();
                // After Dispose, any further call is expected to fail as a COMException rather
                // than reach the server.
                Assert.Throws<COMException>(() => aplog.BuscarFechaServidor());
            }
        }

        [Fact]
        public void FalloDelServidor_LlegaComoCOMExceptionConSuTexto()
        {
            int puerto = NuevoPuerto();
            using (ServidorHost host = ServidorHost.Abrir(puerto, Proveedores))
            {
                KGnAplog aplog = Crear(puerto);
                // A call before any login faults on the server, and its FaultException text is
                // expected inside the COMException message.
                Assert.Contains("La sesion no tiene login", Assert.Throws<COMException>(() => aplog.BuscarFechaServidor()).Message);
                object datos;
                string error;
                aplog.ProgramLogin(new object[] { "ana" }, out datos, out error);
                int recs;
                object parametros = "";
                object owner = "";
                // "Nada" is not among the host's providers, so ValidaProveedor faults with that
                // name.
                COMException ex = Assert.Throws<COMException>(() => aplog.AS_GetRecords("Nada", 1, out recs, 0, "", ref parametros, ref owner));
                Assert.Contains("Proveedor desconocido: Nada", ex.Message);
            }
        }

        [Fact]
        public void ConexionCaida_GenericYFechaNoReconectanYLoginDevuelveUno()
        {
            int puerto = NuevoPuerto();
            KGnAplog generic, fecha, login;
            using (ServidorHost host = ServidorHost.Abrir(puerto, Proveedores))
            {
                generic = Conectar(puerto);
                fecha = Conectar(puerto);
                login = Conectar(puerto);
            }
            // Unlike AS_GetRecords and EjecutarSQL, Generic and BuscarFechaServidor are expected
            // to fail with the inactivity message and not reconnect. ProgramLogin is expected to
            // return 1, an integer 0 in pDataOUT and a non-empty error.
            using (ServidorHost host = ServidorHost.Abrir(puerto, Proveedores))
            {
                object salida;
                Assert.EndsWith(Inactividad, Assert.Throws<COMException>(() => generic.Generic(new object[] { "a" }, out salida)).Message);
                Assert.EndsWith(Inactividad, Assert.Throws<COMException>(() => fecha.BuscarFechaServidor()).Message);
                string error;
                Assert.Equal(1, login.ProgramLogin(new object[] { "ana" }, out salida, out error));
                Assert.Equal(0, salida);
                Assert.False(string.IsNullOrEmpty(error));
            }
        }

        [Fact]
        public void ValoresDeCOM_SeEnvianComoLosEsperaElServidor()
        {
            int puerto = NuevoPuerto();
            using (ServidorHost host = ServidorHost.Abrir(puerto, Proveedores))
            {
                KGnAplog aplog = Conectar(puerto);
                object salida;
                // The server echoes whatever array arrives, so the result { "" } shows that
                // DBNull.Value is expected to be sent as a one-element array holding an empty
                // string. The returned length is therefore 1.
                Assert.Equal(1, aplog.Generic(DBNull.Value, out salida));
                Assert.Equal(new object[] { "" }, salida);
                Assert.Equal(new object[] { "" }, aplog.AS_DataRequest("Clientes", DBNull.Value));
                int recs;
                object parametros = 9;
                object owner = "";
                // A null CommandText is expected to arrive as "", and a scalar 9 as the array { 9
                // }. The server leaves Params as it received them, but the test expects the local
                // parametros to read "" after the call.
                object rec = aplog.AS_GetRecords("Clientes", 1, out recs, 0, null, ref parametros, ref owner);
                Assert.Equal(new object[] { "", new object[] { 9 } }, rec);
                Assert.Equal("", parametros);
            }
        }

        [Fact]
        public void LlamadaSinSetAppserver_LanzaCOMException()
        {
            // A client whose Set_Appserver was never called is expected to throw COMException on
            // its first call.
            Assert.Throws<COMException>(() => new KGnAplog().BuscarFechaServidor());
        }
    }
}
