/*
 * Wraps single SFTP operations (download, upload, delete, create directory, rename, list, exists)
 * as static methods over SSH.NET's SftpClient. Each overload taking a ServidorFTP builds its own
 * client from its fields, connects, runs one operation and disconnects, and the using block
 * disposes the client even when a step throws. Overloads taking an SftpClient reuse the caller's
 * client, leaving connection and disposal to the caller. Errors are rethrown unchanged, except in
 * ListaFicheros, which wraps them in a new Exception that keeps the message and holds the original
 * as inner exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renci.SshNet;
using Renci.SshNet.Sftp;
namespace tsSFTP
{
    public class SftpFileService
    {
        public SftpFileService()
        {

        }
        /// <summary>
        /// The local file is opened only after Connect succeeds, so a failed connection creates no
        /// local file. FileMode.Create truncates an existing file, and a download that fails
        /// partway leaves the partly written file behind.
        /// </summary>
        public static void DescargaFichero(string FicheroDestino, string FicheroOrigen, ServidorFTP ServidorFTP)
        {


            try
            {
                using (var sFTP = new SftpClient(ServidorFTP.Servidor, ServidorFTP.Puerto, ServidorFTP.Usuario, ServidorFTP.Contraseña))
                {
                    sFTP.OperationTimeout = TimeSpan.FromMilliseconds(ServidorFTP.Timeout);
                    sFTP.Connect();
                    using (var Fichero = new System.IO.FileStream(FicheroDestino, System.IO.FileMode.Create))
                    {
                        sFTP.DownloadFile(FicheroOrigen, Fichero);
                        Fichero.Close();
                    }
                    sFTP.Disconnect();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// SFTP must already be connected; this method neither connects, disconnects nor disposes
        /// it, so one session can serve many calls.
        /// </summary>
        public static void DescargaFichero(string FicheroDestino, string FicheroOrigen, SftpClient SFTP)
        {


            try
            {

                using (var Fichero = new System.IO.FileStream(FicheroDestino, System.IO.FileMode.Create))
                {
                    SFTP.DownloadFile(FicheroOrigen, Fichero);
                    Fichero.Close();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// FileMode.Open throws if the local file does not exist, and that happens after the
        /// connection is already open.
        /// </summary>
        public static void EnviaFichero(string FicheroOrigen, string FicheroDestino, ServidorFTP ServidorFTP)
        {
            try
            {
                using (var sFTP = new SftpClient(ServidorFTP.Servidor, ServidorFTP.Puerto, ServidorFTP.Usuario, ServidorFTP.Contraseña))
                {
                    sFTP.OperationTimeout = TimeSpan.FromMilliseconds(ServidorFTP.Timeout);
                    sFTP.Connect();
                    using (var Fichero = new System.IO.FileStream(FicheroOrigen, System.IO.FileMode.Open))
                    {
                        sFTP.UploadFile(Fichero, FicheroDestino);
                        Fichero.Close();
                    }
                    sFTP.Disconnect();
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Deletes one remote path, opening a fresh connection for this call alone.
        /// </summary>
        public static void BorrarFichero(string FicheroDestino, ServidorFTP ServidorFTP)
        {
            try
            {

                using (var sFTP = new SftpClient(ServidorFTP.Servidor, ServidorFTP.Puerto, ServidorFTP.Usuario, ServidorFTP.Contraseña))
                {
                    sFTP.OperationTimeout = TimeSpan.FromMilliseconds(ServidorFTP.Timeout);
                    sFTP.Connect();
                    sFTP.Delete(FicheroDestino);
                    sFTP.Disconnect();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public static void CreaDirectorio(string Directorio, ServidorFTP ServidorFTP)
        {
            try
            {
                using (var sFTP = new SftpClient(ServidorFTP.Servidor, ServidorFTP.Puerto, ServidorFTP.Usuario, ServidorFTP.Contraseña))
                {
                    sFTP.OperationTimeout = TimeSpan.FromMilliseconds(ServidorFTP.Timeout);
                    sFTP.Connect();
                    // Exists is true for any entry at the path, so an existing directory, or a
                    // file with that name, skips creation without error.
                    if (!sFTP.Exists(Directorio))
                        sFTP.CreateDirectory(Directorio);
                    sFTP.Disconnect();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// ArchivoA is the current remote path and ArchivoB the new one.
        /// </summary>
        public static void RenombrarArchivo(string ArchivoA, string ArchivoB, ServidorFTP ServidorFTP)
        {
            try
            {
                using (var sFTP = new SftpClient(ServidorFTP.Servidor, ServidorFTP.Puerto, ServidorFTP.Usuario, ServidorFTP.Contraseña))
                {
                    sFTP.OperationTimeout = TimeSpan.FromMilliseconds(ServidorFTP.Timeout);
                    sFTP.Connect();
                    sFTP.RenameFile(ArchivoA, ArchivoB);
                    sFTP.Disconnect();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns full remote paths rather than bare names, so results can be passed straight to
        /// the other methods.
        /// </summary>
        public static List<string> ListaFicheros(string Ruta, SftpClient SFTP)
        {
            try
            {
                var Ficheros = SFTP.ListDirectory(Ruta);
                return Ficheros.Select(x => x.FullName).ToList();
            }
            catch (Exception ex)
            {

                // The new Exception keeps the original message and holds the original as
                // InnerException.
                throw new Exception(ex.Message, ex);
            }
        }
        public static List<string> ListaFicheros(string Ruta, ServidorFTP ServidorFTP)
        {
            try
            {
                using (var sFTP = new SftpClient(ServidorFTP.Servidor, ServidorFTP.Puerto, ServidorFTP.Usuario, ServidorFTP.Contraseña))
                {
                    // Unlike the other ServidorFTP overloads, this one does not set
                    // OperationTimeout, so ServidorFTP.Timeout has no effect here.
                    sFTP.Connect();
                    var Ficheros = sFTP.ListDirectory(Ruta);
                    sFTP.Disconnect();
                    return Ficheros.Select(x => x.FullName).ToList();
                }
            }
            catch (Exception ex)
            {

                throw new Exception(ex.Message, ex);
            }
        }

        public static Boolean ExisteArchivo(string Archivo, ServidorFTP ServidorFTP)
        {
            try
            {
                using (var sFTP = new SftpClient(ServidorFTP.Servidor, ServidorFTP.Puerto, ServidorFTP.Usuario, ServidorFTP.Contraseña))
                {
                    sFTP.OperationTimeout = TimeSpan.FromMilliseconds(ServidorFTP.Timeout);
                    sFTP.Connect();
                    // The result is held so the session can be closed before returning it.
                    var resultado = sFTP.Exists(Archivo);
                    sFTP.Disconnect();
                    return resultado;
                }
            }
            catch (Exception ex)
            {

                throw;
            }
        }


    }
}
