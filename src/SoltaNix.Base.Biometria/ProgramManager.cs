/*
 * Registers a per-user URL protocol that starts this program, then turns the launch argument into
 * a finger number. Run must be given the same protocol name the page uses, because that name is
 * both registered and stripped from the argument. The result's key says whether the argument was
 * valid, and its value is the finger, where 0 means none was named.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;

namespace SoltaNix.Base.Biometria
{
    public static class ProgramManager
    {
        /// <summary>
        /// Registra o protocolo para o usuário atual e lê o dedo enviado pela página (protocolo://N).
        /// </summary>
        public static KeyValuePair<bool, int> Run(string[] parametros, string protocolo, string nome)
        {
            RegistrarProtocolo(protocolo, nome);

            if (parametros.Length < 2)
            {
                return new KeyValuePair<bool, int>(true, 0);
            }

            string valor = parametros[1];
            if (valor.StartsWith(protocolo + ":", StringComparison.OrdinalIgnoreCase))
            {
                valor = valor.Substring(protocolo.Length + 1);
            }

            int dedo;
            if (int.TryParse(valor.Trim('/'), out dedo) && dedo >= 0 && dedo <= 10)
            {
                return new KeyValuePair<bool, int>(true, dedo);
            }

            Helpers.LogTxt("ProgramManager.Run", "Parâmetro inválido: " + parametros[1]);
            return new KeyValuePair<bool, int>(false, 0);
        }

        private static void RegistrarProtocolo(string protocolo, string nome)
        {
            string executavel = typeof(ProgramManager).Assembly.Location;

            // Rewritten on every run, so the registered command follows the current location of
            // the assembly.
            using (RegistryKey chave = Registry.CurrentUser.CreateSubKey(@"Software\Classes\" + protocolo))
            {
                chave.SetValue("", "URL:" + nome);
                chave.SetValue("URL Protocol", "");

                using (RegistryKey comando = chave.CreateSubKey(@"shell\open\command"))
                {
                    comando.SetValue("", "\"" + executavel + "\" \"%1\"");
                }
            }
        }
    }
}
