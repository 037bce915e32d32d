/*
 * Obtains and releases component licenses from one license server through NLicense. It remembers
 * which components this instance obtained so they can all be released together when the program
 * ends. GetLicense skips the server when a component is already activated, and otherwise retries
 * ObtainComponents up to the configured count.
 */
using Neurotec.Licensing;
using System;
using System.Collections.Generic;

namespace SoltaNix.Desktop.Neurotec.V3
{
    public class LicenseManager
    {
        private readonly string _address;
        private readonly int _port;
        private readonly int _numeroTentativas;

        /// <summary>
        /// Components obtained or found already active, each held once because AddComponent checks
        /// before adding.
        /// </summary>
        private readonly List<string> componentsObtidos = new List<string>();

        public LicenseManager(string address, int port, int numeroTentativas = 3)
        {
            _address = address;
            _port = port;
            _numeroTentativas = numeroTentativas;
        }

        private void AddComponent(string component)
        {
            if (!componentsObtidos.Contains(component))
            {
                componentsObtidos.Add(component);
            }
        }

        public bool GetLicense(string component)
        {
            bool retorno = false;
            try
            {
                if (NLicense.IsComponentActivated(component))
                {
                    AddComponent(component);
                    return true;
                }

                // Stops at the first success; with zero or negative attempts the loop is skipped
                // and the method throws. Program passes 100, so a server that never grants costs
                // 100 calls before failing.
                for (int i = 0; i < _numeroTentativas; i++)
                {
                    retorno = NLicense.ObtainComponents(_address, _port, component);
                    if (retorno)
                    {
                        break;
                    }
                }

                if (!retorno)
                    throw new Exception(string.Format("Não foi possível obter a licença [{0}]", component));

                AddComponent(component);
            }
            catch (Exception)
            {
                // Any failure, whether the throw just above or an error from NLicense, comes out
                // as a new exception with the same message and no inner exception.
                throw new Exception(string.Format("Não foi possível obter a licença [{0}]", component));
            }
            return retorno;
        }

        public void ReleaseLicense(string component)
        {
            try
            {
                NLicense.ReleaseComponents(component);

                if (componentsObtidos.Contains(component))
                {
                    componentsObtidos.Remove(component);
                }
            }
            catch (Exception)
            {
                throw new Exception(string.Format("Não foi possível liberar a licença [{0}]", component));
            }
        }

        public void ReleaseAllLicenses()
        {
            try
            {
                // An exception from any release ends the loop and is replaced by one general
                // message; the list itself is left as it is.
                foreach (string componente in componentsObtidos)
                {
                    NLicense.ReleaseComponents(componente);
                }
            }
            catch (Exception)
            {
                throw new Exception("Não foi possível liberar as licenças em uso");
            }
        }
    }
}
