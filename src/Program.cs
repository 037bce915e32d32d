/*
 * Starts the desktop registration app. It ends older running copies, checks the command line
 * through ProgramManager, and hosts the local Web API while the form runs. The form is kept in the
 * static formulario property so the controller can reach it. Licenses obtained through the
 * LicenseManager are released when the message loop ends.
 */
using Microsoft.Owin.Hosting;
using SoltaNix.Base.Biometria;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using ProdutoEnum = SoltaNix.Desktop.Neurotec.V3.Enum.ProdutoEnum;

namespace SoltaNix.Desktop.Neurotec.V3
{
    public static class Program
    {
        public static FormCadastro formulario { get; set; }



        [STAThread]
        static void Main()
        {
            // Copies are matched by the entry executable's file name, and each one started before
            // this process is killed, so the newest launch keeps running.
            if (Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location)).Count() > 1)
            {

                var processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location));
                foreach (Process item in processes)
                {
                    if (item.StartTime < Process.GetCurrentProcess().StartTime)
                    {
                        item.Kill();
                        item.Close();
                    }
                }
            }

            string currentVersion = GetPublishedVersion();

            //Busca os parâmetros enviados
            string[] parametros = Environment.GetCommandLineArgs();

            // Key says whether start-up may go on, and Value becomes the finger number passed to
            // AbrirCadastramento.
            var inicio = ProgramManager.Run(parametros, "soltanix", "SoltaNix");
            if (!inicio.Key)
            {
                Application.Exit();
                return;
            }

            #region Start OWIN host
            string baseUrl = "http://localhost:9123/";
            try
            {
                // Disposing the host stops the listener, so the API answers only while the form's
                // message loop runs.
                using (WebApp.Start<Startup>(url: baseUrl))
                {
                    int parametroProduto = 0;
                    // The product comes from index 2, because index 0 is the executable path. A
                    // missing or non-numeric value leaves 0.
                    if (parametros.Length > 2)
                    {
                        int.TryParse(parametros[2], out parametroProduto);
                    }

                    AbrirCadastramento(inicio.Value, (ProdutoEnum)parametroProduto);
                }
            }
            catch (Exception erro)
            {
                Helpers.LogTxt("Main", erro.Message);
                MessageBox.Show(erro.GetBaseException().Message);
            }
            #endregion
        }

        /// <summary>
        /// Reads the version attribute from the first child of the second top-level node in the
        /// manifest file beside the assembly. Any failure, such as a missing manifest, yields an
        /// empty string.
        /// </summary>
        public static string GetPublishedVersion()
        {
            string version = string.Empty;

            try
            {
                var xmlFile = new XmlDocument();
                string xmlFilePath = new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath;
                xmlFile.Load(xmlFilePath + ".manifest");

                if (xmlFile.HasChildNodes)
                {
                    version = xmlFile.ChildNodes[1].ChildNodes[0].Attributes.GetNamedItem("version").Value.ToString();
                }

            }
            catch (Exception)
            {
            }

            return version;
        }


        /// <summary>
        /// The server address comes from settings, the port is fixed, and each component gets up to
        /// 100 attempts.
        /// </summary>
        private static LicenseManager ObterLicenseManager()
        {
            string address = Properties.Settings.Default.EnderecoServidorLicenca;
            int port = 1077;

            return new LicenseManager(address, port, 100);
        }

        private static void AbrirCadastramento(int dedo, ProdutoEnum produto)
        {
            int? idEquipamento = null;
            int? idDedo = dedo;
            // A finger of 0 means none was chosen and is passed on as null; for example, 3 stays
            // 3.
            if (idDedo == 0)
            {
                idDedo = null;
            }

            var dedosSelecionados = new System.Collections.Generic.List<int>();

            LicenseManager oLicenseManager = null;
            try
            {
                oLicenseManager = ObterLicenseManager();
            }
            catch (Exception)
            {
                MessageBox.Show(@"Ocorreu um erro tentando obter as parâmetros ...", "SoltaNix", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
                return;
            }

            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                formulario = new FormCadastro(Guid.NewGuid(), oLicenseManager, idEquipamento, idDedo, dedosSelecionados, produto);
                Application.Run(formulario);
            }
            catch (Exception erro)
            {
                Helpers.LogTxt("AbrirCadastramento", erro.Message);
                return;
            }
            finally
            {
                // Runs after the form closes or startup fails, releasing every component the
                // manager recorded.
                if (oLicenseManager != null)
                {
                    oLicenseManager.ReleaseAllLicenses();
                }
            }
        }
    }
}
