/*
 * Base class for window tests. It sets NEUROTEC_SCANNER_IMAGE to a temporary PNG path and runs the
 * registration form on its own STA thread. Reads and clicks are sent to the form's thread through
 * Invoke. Parallel test runs are disabled because Program.formulario, Globals and the environment
 * variable are shared process-wide. Dispose closes any open window, releases both licensed
 * components, clears the variable and deletes the image file.
 */
using Neurotec.Licensing;
using SoltaNix.Base.Biometria;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SoltaNix.Desktop.Neurotec.V3.Tests
{
    /// <summary>
    /// Abre o FormCadastro como o Program o abre, numa thread própria, e o conduz como um usuário:
    /// o vidro do leitor é um arquivo temporário onde o teste coloca as imagens que desenha.
    /// </summary>
    public abstract class TesteDeJanela : IDisposable
    {
        /// <summary>
        /// A new GUID per instance gives each test its own path, and nothing is written there until
        /// Colocar runs, so VidroOcupado starts false.
        /// </summary>
        private readonly string vidro = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
        private Thread thread;

        protected TesteDeJanela()
        {
            Environment.SetEnvironmentVariable("NEUROTEC_SCANNER_IMAGE", vidro);
            // Reset so a registration left over from an earlier test does not carry into this one.
            Globals._ISCADASTRADO = false;
        }

        protected static FormCadastro Form => Program.formulario;

        /// <summary>
        /// Needs Executar to have run first, because thread is null until then.
        /// </summary>
        protected bool Fechada => !thread.IsAlive;

        protected bool VidroOcupado => File.Exists(vidro);

        /// <summary>
        /// Find searches child controls recursively; [0] throws if no label with that name exists.
        /// </summary>
        protected string Mensagem => Na(() => Form.Controls.Find("labelMensagem", true)[0].Text);

        protected static void Ativar()
        {
            NLicense.ActivateForTests("Devices.FingerScanners", "Biometrics.FingerExtraction");
        }

        protected void Executar(Action abrir)
        {
            // Cleared first, so the wait below sees the new form and not one left over from an
            // earlier test.
            Program.formulario = null;
            thread = new Thread(() => abrir());
            // Windows Forms requires its UI thread to be single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // The handle must exist before Invoke can marshal calls onto the form's thread.
            Esperar(() => Form != null && Form.IsHandleCreated);
        }

        protected void Abrir(int? dedo, Guid request = default(Guid))
        {
            Executar(() =>
            {
                Program.formulario = new FormCadastro(request, new LicenseManager("127.0.0.1", 1077, 1), null, dedo, new List<int>(), 0);
                Application.Run(Program.formulario);
            });
        }

        protected void Fechar()
        {
            if (!Fechada)
            {
                Form.EncerrarSistema(true);
                // The join gives up after 10 seconds, and Fechada stays false if the thread is
                // still running.
                thread.Join(10000);
            }
        }

        protected T Na<T>(Func<T> acao)
        {
            // Invoke blocks until the delegate has run on the UI thread and returns its result as
            // object, hence the cast.
            return (T)Form.Invoke(acao);
        }

        private PictureBox Caixa(int dedo)
        {
            return (PictureBox)Form.Controls.Find("pictureBoxDedo" + dedo, true)[0];
        }

        /// <summary>A cor (ARGB) da marcação da caixa do dedo, ou 0 sem marcação.</summary>
        protected int Cor(int dedo)
        {
            // The marker color is read from the top-left pixel.
            return Na(() => Caixa(dedo).Image == null ? 0 : ((Bitmap)Caixa(dedo).Image).GetPixel(0, 0).ToArgb());
        }

        protected void Clicar(int dedo)
        {
            // OnClick is protected, so reflection is used to raise Click the way a real click
            // would.
            MethodInfo onClick = typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance);
            Na(() => onClick.Invoke(Caixa(dedo), new object[] { EventArgs.Empty }));
        }

        protected void Colocar(Bitmap imagem)
        {
            // The image is written under a ".tmp" name and then moved into place, so the reader
            // never sees a half-written file; File.Move throws if the previous image is still at
            // the destination.
            imagem.Save(vidro + ".tmp", ImageFormat.Png);
            File.Move(vidro + ".tmp", vidro);
        }

        /// <summary>Cristas concêntricas com o espaçamento dado.</summary>
        protected static Bitmap Digital(int passo)
        {
            var imagem = new Bitmap(120, 160);
            using (Graphics graphics = Graphics.FromImage(imagem))
            {
                graphics.Clear(Color.White);
                // With passo 10, this draws seven circles of radius 10 to 70 around the center
                // (60, 80).
                for (int raio = passo; raio < 80; raio += passo)
                {
                    graphics.DrawEllipse(new Pen(Color.Black, 2), 60 - raio, 80 - raio, 2 * raio, 2 * raio);
                }
            }
            return imagem;
        }

        protected static void Esperar(Func<bool> condicao, int segundos = 10)
        {
            DateTime fim = DateTime.Now.AddSeconds(segundos);
            // Polls every 50 ms until the condition holds or the deadline passes.
            while (!condicao() && DateTime.Now < fim)
            {
                Thread.Sleep(50);
            }
            // The condition is checked once more, so a timeout fails the test.
            Assert.True(condicao());
        }

        public void Dispose()
        {
            // thread is null when the test never opened a window, so there is nothing to close.
            if (thread != null)
            {
                Fechar();
            }
            NLicense.ReleaseComponents("Devices.FingerScanners");
            NLicense.ReleaseComponents("Biometrics.FingerExtraction");
            Environment.SetEnvironmentVariable("NEUROTEC_SCANNER_IMAGE", null);
            File.Delete(vidro);
        }
    }
}
