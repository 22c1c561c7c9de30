/*
 * Holds the host, port, user, password and timeout that SftpFileService reads to open each SSH.NET
 * SftpClient connection.
 */
using System;

namespace tsSFTP
{
    public class ServidorFTP
    {
        private string _Servidor;
        public string Servidor
        {
            get { return _Servidor; }
            set { _Servidor = value; }
        }
        private Int32 _Puerto;
        public Int32 Puerto
        {
            get { return _Puerto; }
            set { _Puerto = value; }
        }
        /// <summary>
        /// Read as milliseconds: SftpFileService passes it through TimeSpan.FromMilliseconds to
        /// OperationTimeout, so the default 10000 means 10 seconds per operation.
        /// </summary>
        private Int32 _Timeout;
        public Int32 Timeout
        {
            get { return _Timeout; }
            set { _Timeout = value; }
        }
        private string _Usuario;
        public string Usuario
        {
            get { return _Usuario; }
            set { _Usuario = value; }
        }
        private string _Contraseña;
        public string Contraseña
        {
            get { return _Contraseña; }
            set { _Contraseña = value; }
        }
        /// <summary>
        /// Port and credentials are stored unchecked; the first use of a bad value is when
        /// SftpFileService connects.
        /// </summary>
        public ServidorFTP(string Servidor, int Puerto, string Usuario, string Contraseña, Boolean Pasivo = false, int timeout = 10000)
        {
            _Servidor = Servidor;
            _Puerto = Puerto;
            _Timeout = timeout;
            _Usuario = Usuario;
            _Contraseña = Contraseña;
        }

    }
}
