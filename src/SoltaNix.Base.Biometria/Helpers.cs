using System;
using System.IO;

namespace SoltaNix.Base.Biometria
{
    public static class Helpers
    {
        private static readonly string[] dedos =
        {
            "Polegar direito", "Indicador direito", "Médio direito", "Anelar direito", "Mínimo direito",
            "Polegar esquerdo", "Indicador esquerdo", "Médio esquerdo", "Anelar esquerdo", "Mínimo esquerdo"
        };

        /// <summary>
        /// Descrição do dedo: 1 a 5 mão direita, 6 a 10 mão esquerda, do polegar ao mínimo.
        /// </summary>
        public static string ObterDescricaoDedo(int dedo)
        {
            return dedos[dedo - 1];
        }

        /// <summary>
        /// Grava uma linha datada no arquivo de log da pasta do programa.
        /// </summary>
        public static void LogTxt(string metodo, string texto)
        {
            try
            {
                string arquivo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SoltaNix.log");
                File.AppendAllText(arquivo, string.Format("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2}{3}", DateTime.Now, metodo, texto, Environment.NewLine));
            }
            catch (Exception)
            {
            }
        }
    }
}
