/*
 * Integration tests for SftpFileService against an SFTP server on this machine, port 2222. Each
 * test instance connects its own SftpClient and creates a uniquely named remote folder. The client
 * prepares and checks remote files without going through the code under test. Dispose closes the
 * client and removes the temp file and that folder. Most tests pass a ServidorFTP to the service,
 * and a few pass the already connected client instead. The failure tests also count server-side
 * connections before and after, to show that a failing call leaves no connection open.
 */
using System;
using System.IO;
using System.Linq;
using Renci.SshNet;
using Renci.SshNet.Common;
using Xunit;

namespace tsSFTP.Pruebas
{
    /// <summary>
    /// Runs against the OpenSSH server that servidor-sftp.sh starts; each test works in a fresh
    /// remote folder of its own.
    /// </summary>
    public class PruebasSftpFileService : IDisposable
    {
        /// <summary>
        /// Both fields use the same server and account: the ServidorFTP goes to the service, and
        /// the client is used by the tests directly.
        /// </summary>
        private readonly ServidorFTP Servidor = new ServidorFTP("127.0.0.1", 2222, "sftpprueba", "prueba123");
        private readonly SftpClient Cliente = new SftpClient("127.0.0.1", 2222, "sftpprueba", "prueba123");
        /// <summary>
        /// A GUID without hyphens gives each test instance its own folder, so tests never see each
        /// other's files.
        /// </summary>
        private readonly string Carpeta = "/home/sftpprueba/prueba-" + Guid.NewGuid().ToString("N");
        /// <summary>
        /// GetTempFileName creates an empty file, so Local exists from the start; tests that need a
        /// missing local file append ".no".
        /// </summary>
        private readonly string Local = Path.GetTempFileName();

        public PruebasSftpFileService()
        {
            Cliente.Connect();
            Cliente.CreateDirectory(Carpeta);
        }

        public void Dispose()
        {
            Cliente.Dispose();
            File.Delete(Local);
            // The remote folder is deleted through the local filesystem, which works because the
            // server runs on this machine and uses the same path.
            Directory.Delete(Carpeta, true);
        }

        [Fact]
        public void EnviaFicheroSubeElContenido()
        {
            File.WriteAllText(Local, "hola");
            SftpFileService.EnviaFichero(Local, Carpeta + "/a.txt", Servidor);
            Assert.Equal("hola", Cliente.ReadAllText(Carpeta + "/a.txt"));
        }

        [Fact]
        public void DescargaFicheroReemplazaElFicheroLocal()
        {
            Cliente.WriteAllText(Carpeta + "/a.txt", "corto");
            // The local file is longer than the download, so the assertion passes only if the old
            // content is truncated, not overwritten in place.
            File.WriteAllText(Local, "un contenido mucho más largo");
            SftpFileService.DescargaFichero(Local, Carpeta + "/a.txt", Servidor);
            Assert.Equal("corto", File.ReadAllText(Local));
        }

        [Fact]
        public void DescargaFicheroConClienteLoDejaConectado()
        {
            Cliente.WriteAllText(Carpeta + "/a.txt", "hola");
            SftpFileService.DescargaFichero(Local, Carpeta + "/a.txt", Cliente);
            Assert.Equal("hola", File.ReadAllText(Local));
            Assert.True(Cliente.IsConnected);
        }

        [Fact]
        public void BorrarFicheroLoQuita()
        {
            Cliente.WriteAllText(Carpeta + "/a.txt", "hola");
            SftpFileService.BorrarFichero(Carpeta + "/a.txt", Servidor);
            Assert.False(Cliente.Exists(Carpeta + "/a.txt"));
        }

        [Fact]
        public void CreaDirectorioDosVeces()
        {
            SftpFileService.CreaDirectorio(Carpeta + "/nueva", Servidor);
            // The second call on an existing folder must not throw.
            SftpFileService.CreaDirectorio(Carpeta + "/nueva", Servidor);
            Assert.True(Cliente.GetAttributes(Carpeta + "/nueva").IsDirectory);
        }

        [Fact]
        public void RenombrarArchivoLoMueve()
        {
            Cliente.WriteAllText(Carpeta + "/a.txt", "hola");
            SftpFileService.RenombrarArchivo(Carpeta + "/a.txt", Carpeta + "/b.txt", Servidor);
            Assert.False(Cliente.Exists(Carpeta + "/a.txt"));
            Assert.Equal("hola", Cliente.ReadAllText(Carpeta + "/b.txt"));
        }

        [Fact]
        public void ListaFicherosDevuelveRutasCompletas()
        {
            Cliente.WriteAllText(Carpeta + "/a.txt", "a");
            Cliente.WriteAllText(Carpeta + "/b.txt", "b");
            // Both overloads face the same assertions; the entries must be full paths, not bare
            // file names.
            foreach (var Lista in new[] { SftpFileService.ListaFicheros(Carpeta, Servidor), SftpFileService.ListaFicheros(Carpeta, Cliente) })
            {
                Assert.Contains(Carpeta + "/a.txt", Lista);
                Assert.Contains(Carpeta + "/b.txt", Lista);
            }
        }

        [Fact]
        public void ExisteArchivoParaFicheroCarpetaYRutaQueFalta()
        {
            Cliente.WriteAllText(Carpeta + "/a.txt", "hola");
            Assert.True(SftpFileService.ExisteArchivo(Carpeta + "/a.txt", Servidor));
            // A folder counts as existing, not just a file.
            Assert.True(SftpFileService.ExisteArchivo(Carpeta, Servidor));
            Assert.False(SftpFileService.ExisteArchivo(Carpeta + "/no.txt", Servidor));
        }

        /// <summary>
        /// Connections that the test server (port 2222, 08AE in /proc/net/tcp) still holds open, counted at its own end.
        /// </summary>
        private static int Conexiones()
        {
            // Each line is split on runs of spaces: field 1 is the local address:port in hex and
            // field 3 the state, where 01 means established. The header line's field 1 is a column
            // name, so it never matches.
            return File.ReadLines("/proc/net/tcp").Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)).Count(c => c[1].EndsWith(":08AE") && c[3] == "01");
        }

        [Fact]
        public void EnviaFicheroQueFallaLanzaYLoCierraTodo()
        {
            // Antes already includes the test's own client connection, so an equal count
            // afterwards means the failing calls left none of their own open.
            int Antes = Conexiones();
            Assert.Throws<FileNotFoundException>(() => SftpFileService.EnviaFichero(Local + ".no", Carpeta + "/a.txt", Servidor));
            // The first call fails on the missing local file, this one on the missing remote
            // folder.
            Assert.Throws<SftpPathNotFoundException>(() => SftpFileService.EnviaFichero(Local, Carpeta + "/no/a.txt", Servidor));
            // Opening Local exclusively throws if a failing call left a stream on it open.
            File.Open(Local, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            Assert.Equal(Antes, Conexiones());
        }

        [Fact]
        public void DescargaFicheroRemotoQueFaltaLanzaYLoCierraTodo()
        {
            int Antes = Conexiones();
            Assert.Throws<SftpPathNotFoundException>(() => SftpFileService.DescargaFichero(Local, Carpeta + "/no.txt", Servidor));
            // With the client overload, the remote error must still leave no local stream or extra
            // connection behind.
            Assert.Throws<SftpPathNotFoundException>(() => SftpFileService.DescargaFichero(Local, Carpeta + "/no.txt", Cliente));
            File.Open(Local, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            Assert.Equal(Antes, Conexiones());
        }

        [Fact]
        public void ListaFicherosDeCarpetaQueFaltaEnvuelveElError()
        {
            // Assert.Throws matches the exact type, so listing a missing folder raises a plain
            // Exception that wraps the SFTP error.
            var Error = Assert.Throws<Exception>(() => SftpFileService.ListaFicheros(Carpeta + "/no", Servidor));
            Assert.IsType<SftpPathNotFoundException>(Error.InnerException);
        }

        [Fact]
        public void ContraseñaErroneaLanza()
        {
            var Erroneo = new ServidorFTP("127.0.0.1", 2222, "sftpprueba", "mala");
            // A wrong password reaches the caller as the SSH library's own exception, not wrapped.
            Assert.Throws<SshAuthenticationException>(() => SftpFileService.ExisteArchivo(Carpeta, Erroneo));
        }
    }
}
