/*
 * Command-line demo that runs each SftpFileService operation once against the server named in the
 * arguments, printing every result. It creates the remote folder and uploads the local file into
 * it. It then lists the folder, renames the upload and checks both names. Last, it downloads the
 * renamed file next to the local one and deletes it remotely. Each step works on what the previous
 * one left, so the order matters. Any exception, including a port that is not a number, prints its
 * message and gives exit code 1.
 */
using System;
using System.IO;

namespace tsSFTP
{
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 6)
            {
                Console.WriteLine("Uso: dotnet run --project ejemplo -- SERVIDOR PUERTO USUARIO CONTRASEÑA FICHERO_LOCAL CARPETA_REMOTA");
                return 1;
            }
            try
            {
                var Servidor = new ServidorFTP(args[0], Int32.Parse(args[1]), args[2], args[3]);
                // Trimming trailing slashes keeps a folder given as "/tmp/" from producing
                // "/tmp//name" below.
                string Carpeta = args[5].TrimEnd('/');
                string Remoto = Carpeta + "/" + Path.GetFileName(args[4]);
                string Renombrado = Remoto + ".renombrado";
                // The download goes beside the local source under a new name, so the original file
                // is never overwritten.
                string Copia = args[4] + ".descargado";
                SftpFileService.CreaDirectorio(Carpeta, Servidor);
                Console.WriteLine("CreaDirectorio " + Carpeta + ": hecho");
                SftpFileService.EnviaFichero(args[4], Remoto, Servidor);
                Console.WriteLine("EnviaFichero " + Remoto + ": hecho");
                foreach (var Ruta in SftpFileService.ListaFicheros(Carpeta, Servidor))
                    Console.WriteLine("ListaFicheros: " + Ruta);
                SftpFileService.RenombrarArchivo(Remoto, Renombrado, Servidor);
                Console.WriteLine("RenombrarArchivo a " + Renombrado + ": hecho");
                Console.WriteLine("ExisteArchivo " + Remoto + ": " + SftpFileService.ExisteArchivo(Remoto, Servidor));
                Console.WriteLine("ExisteArchivo " + Renombrado + ": " + SftpFileService.ExisteArchivo(Renombrado, Servidor));
                SftpFileService.DescargaFichero(Copia, Renombrado, Servidor);
                Console.WriteLine("DescargaFichero en " + Copia + ": " + new FileInfo(Copia).Length + " bytes");
                SftpFileService.BorrarFichero(Renombrado, Servidor);
                Console.WriteLine("BorrarFichero " + Renombrado + ": hecho; ExisteArchivo: " + SftpFileService.ExisteArchivo(Renombrado, Servidor));
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return 1;
            }
        }
    }
}
