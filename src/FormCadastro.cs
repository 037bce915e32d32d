/*
 * Enrolls one fingerprint at a time from the first attached device with the Neurotec biometric
 * client and hands the result to shared Globals. The Load handler builds the client, checks that
 * devices exist, binds the scanner and takes the extraction license, then either captures a
 * preselected finger or waits for a click on one of the ten finger boxes. Each capture runs
 * asynchronously; its completion handler returns to the UI thread and either encodes the template
 * and WSQ image as Base64 or retries after five seconds. _scanning blocks overlapping captures,
 * _ok gates clicks, and _dedoSelecionado holds the finger in progress.
 */
using SoltaNix.Desktop.Neurotec.V3.Enum;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Client;
using Neurotec.Devices;
using System.Security.Cryptography;
using SoltaNix.Base.Biometria;
using System.Text;
using SoltaNix.Desktop.Neurotec.V3.Properties;
using Neurotec.Images;
using Neurotec.IO;

namespace SoltaNix.Desktop.Neurotec.V3
{
    public class FormCadastro : FormBaseBiometria
    {
        private NDeviceManager _deviceManager;
        private NBiometricClient _biometricClient;
        private NSubject _subject;
        private NFinger _subjectFinger;
        /// <summary>
        /// Copied into Globals._REQUEST when a template is produced.
        /// </summary>
        private Guid _request;
        private int? _condutorId;
        private int? _dedoSelecionado;
        private ProdutoEnum _produto;
        private bool _edicao;
        /// <summary>
        /// True once the scanner is bound and no finger is being captured; SelecionarDedo clears it
        /// and Escape sets it again, and clicks are ignored while it is false.
        /// </summary>
        private bool _ok;
        private LicenseManager _licenseManager;
        private bool licenseExtractorOK;
        /// <summary>
        /// Set by Capturar and cleared at the start of OnEnrollCompleted, so a second Capturar call
        /// while a task is pending does nothing.
        /// </summary>
        private bool _scanning;
        private IContainer components;
        /// <summary>
        /// Fingers already enrolled; the constructor replaces this list with the caller's, which
        /// must not be null because the click handler reads its Count, and clicks are refused once
        /// it holds 10 entries.
        /// </summary>
        private List<int> _biometrias = new List<int>();

        /// <summary>
        /// Passing a finger number makes the Load handler start capturing that finger at once
        /// instead of waiting for a click.
        /// </summary>
        public FormCadastro(Guid request, LicenseManager licenseManager, int? condutorId, int? dedoSelecionado, List<int> dedosSelecionados, ProdutoEnum produto)
        {
            InitializeComponent();

            _request = request;
            _licenseManager = licenseManager;
            _condutorId = condutorId;
            _dedoSelecionado = dedoSelecionado;
            _biometrias = dedosSelecionados;
            _produto = produto;

            if (_dedoSelecionado != null)
            {
                _edicao = false;
            }

            AtribuirPictureBoxDedoClick(pictureBoxDedo_Click);
        }

        private void pictureBoxDedo_Click(object sender, EventArgs e)
        {
            var pictureBox = (PictureBox)sender;
            // The finger number comes from the control name, e.g. "pictureBoxDedo7" gives 7; a
            // name that does not end in digits throws FormatException.
            int value = Convert.ToInt32(pictureBox.Name.Replace("pictureBoxDedo", ""));
            // A Hand cursor marks a finger still available; PopularDedo switches enrolled fingers
            // to the default cursor so they cannot be picked again.
            bool enable = pictureBox.Cursor == Cursors.Hand;

            // A click starts capture only if the box is available, the scanner is ready, no finger
            // is in progress and fewer than 10 fingers are already enrolled.
            if (enable && _ok && _dedoSelecionado == null && _biometrias.Count < 10)
            {
                SelecionarDedo(value);
            }
        }

        /// <summary>
        /// Seleciona o dedo informado e inicia a captura.
        /// </summary>
        private void SelecionarDedo(int dedo)
        {
            // The finger is stored and _ok cleared before Capturar, because Capturar casts
            // _dedoSelecionado to int and further clicks must be ignored during the capture.
            _dedoSelecionado = dedo;
            _ok = false;
            Capturar();
        }

        /// <summary>
        /// Há alguns cenários em que os leitores rejeitam a digital antes de chamar o método através de OnEnrollCompleted.
        /// Quando isso acontecer, captura novamente.
        /// </summary>
        private void TratarBaixaQualidade()
        {
            Logar("A imagem apresenta baixa qualidade, Aguarde 5 segundos...");
            // Any pending task is cancelled so its completion returns early on the Canceled status
            // instead of starting a competing retry.
            CancelScanning();
            int interval = 5000;
            Task.Factory.StartNew(() =>
            {
                // Aguarda o tempo para tentar capturar novamente com baixa qualidade.
                System.Threading.Thread.Sleep(interval);
                // The wait runs on a pool thread so the UI stays responsive; Invoke brings
                // Capturar back to the UI thread because it touches controls and the client.
                this.Invoke(new Action(() => Capturar()));
            });
        }

        private void ProcessarTemplate(string template, string wsq)
        {
            try
            {
                // Marks the finger box as enrolled before the results are published.
                PopularDedo(_dedoSelecionado.Value);

                // The captured finger, request and Base64 data are handed to the caller through
                // Globals rather than a return value.
                Globals._ISCADASTRADO = true;
                Globals._DEDO_SELECIONADO = Helpers.ObterDescricaoDedo(_dedoSelecionado.Value);
                Globals._ID_DEDO_SELECIONADO = _dedoSelecionado.Value;
                Globals._REQUEST = _request;
                Globals._TEMPLATE = template;
                Globals._WSQ = wsq;

                //Encerrar o formulário somente em caso de edição da biometria.
                if (_edicao)
                {
                    // The form is closed here only when _edicao is true; otherwise it stays open.
                    EncerrarSistema(true);
                }
            }
            catch (Exception ex)
            {
                var error = ex.Message + Environment.NewLine;
                var innerError = ex.InnerException?.Message + Environment.NewLine;
                var stackTrace = ex.StackTrace + Environment.NewLine;
                var log = $"[Message: {error}] - [InnerException: {innerError}] - [StackTrace: {stackTrace}]";

                Base.Biometria.Helpers.LogTxt("ProcessarTemplate", log);

                //Loga e continua no método de captura da biometria.
                Logar("Digital não cadastrada, aguarde 5 segundos...");
                // Failure path: cancel, drop the subject and retry the same finger after five
                // seconds, mirroring TratarBaixaQualidade.
                CancelScanning();
                _subject = null;
                _subjectFinger = null;
                int interval = 5000;
                Task.Factory.StartNew(() =>
                {
                    // Aguarda o tempo para tentar capturar novamente com baixa qualidade.
                    System.Threading.Thread.Sleep(interval);
                    this.Invoke(new Action(() => Capturar()));
                });
            }
        }

        /// <summary>
        /// Handler.
        /// </summary>
        private void OnEnrollCompleted(IAsyncResult r)
        {
            if (this.InvokeRequired)
            {
                // The client calls back on a worker thread; the handler re-posts itself with the
                // same result onto the UI thread and stops.
                this.BeginInvoke(new AsyncCallback(OnEnrollCompleted), new object[] { r });
                return;
            }

            // Cleared before the status is read, so even a cancelled task lets the next Capturar
            // start a new one.
            _scanning = false;

            try
            {
                var status = _biometricClient.EndPerformTask(r).Status;

                // Escape and the retry paths cancel the task, which ends here with nothing to do.
                if (status == NBiometricStatus.Canceled)
                {
                    return;
                }

                if (status == NBiometricStatus.Ok)
                {
                    // The template comes from the subject, while the raw finger image is
                    // re-encoded as WSQ; both are sent on as Base64 text.
                    var template = _subject.GetTemplateBuffer().ToArray();
                    NBuffer nBuffer = _subjectFinger.Image.Save(NImageFormat.Wsq);

                    var base64_template = Convert.ToBase64String(template);
                    var wsq = Convert.ToBase64String(nBuffer.ToArray());
                    ProcessarTemplate(base64_template, wsq);
                }
                else
                {
                    // Any other status discards the subject and retries, since Capturar builds a
                    // fresh subject and finger each time.
                    _subject = null;
                    _subjectFinger = null;

                    TratarBaixaQualidade();
                }
            }
            catch (Exception ex)
            {
                var error = ex.Message + Environment.NewLine;
                var innerError = ex.InnerException?.Message + Environment.NewLine;
                var stackTrace = ex.StackTrace + Environment.NewLine;
                var log = $"[Message: {error}] - [InnerException: {innerError}] - [StackTrace: {stackTrace}]";

                Base.Biometria.Helpers.LogTxt("OnEnrollCompleted", log);

                // An exception while finishing the task shows the message and closes the form
                // instead of retrying.
                toolStripLabel1.Text = "Erro: Ocorreu um erro capturando a biometria " + ex.Message;
                _subject = null;
                _subjectFinger = null;
                EncerrarSistema(true);
            }
        }

        /// <summary>
        /// Encrypts ASCII text with TripleDES in ECB mode and returns Base64; with default PKCS7
        /// padding, a 5-character input pads to 8 bytes and yields 12 Base64 characters.
        /// </summary>
        public string Criptografar(string entrada)
        {
            //Cria uma instancia sobre o algoritimo de criptografia, nesse caso o TrippleDES
            TripleDESCryptoServiceProvider tripleDesCryptoServiceProvider = new TripleDESCryptoServiceProvider();

            //Cria uma instancia para clacular o MD5 CheckSum, pois o CryproServiceProvider sempre nenessita de parametros
            //MD5 do licenceado
            string md5Licenciado = "<CHAVE_LICENCIADO>";
            // MD5 yields a 16-byte hash, which TripleDES accepts as a two-part key.
            MD5CryptoServiceProvider md5CryptoServiceProvider = new MD5CryptoServiceProvider();

            //Informa qual string sera convertida em MD5 CheckSum
            tripleDesCryptoServiceProvider.Key = md5CryptoServiceProvider.ComputeHash(Encoding.ASCII.GetBytes(md5Licenciado));

            tripleDesCryptoServiceProvider.Mode = CipherMode.ECB;

            //Cria uma interface para executar a encriptação
            ICryptoTransform transform = tripleDesCryptoServiceProvider.CreateEncryptor();

            // ASCII encoding maps any non-ASCII character to '?', so such inputs encrypt the same
            // as their replaced form.
            byte[] toEncryptArray = Encoding.ASCII.GetBytes(entrada);

            //Retorna o valor convertido
            return Convert.ToBase64String(transform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length));
        }

        private int GetScannersList()
        {
            // A local flag, so the finally block releases the scanner license only when this call
            // actually obtained it.
            bool licenseExtractorOK = false;
            var count = 0;

            try
            {
                licenseExtractorOK = _licenseManager.GetLicense("Devices.FingerScanners");
                // Counts every device the manager reports, not only finger scanners.
                count = _deviceManager.Devices.Count;
            }
            catch (Exception ex)
            {
                var error = ex.Message + Environment.NewLine;
                var innerError = ex.InnerException?.Message + Environment.NewLine;
                var stackTrace = ex.StackTrace + Environment.NewLine;
                var log = $"[Message: {error}] - [InnerException: {innerError}] - [StackTrace: {stackTrace}]";

                Base.Biometria.Helpers.LogTxt("GetScannersList", log);
                // After logging, the exception is rethrown so the Load handler can report it and
                // close the form.
                throw;
            }
            finally
            {
                if (licenseExtractorOK)
                {
                    _licenseManager.ReleaseLicense("Devices.FingerScanners");
                }
            }

            return count;
        }

        private void Capturar()
        {
            if (!_scanning)
            {
                // A new subject and finger are created for each attempt so no data from a previous
                // capture carries over.
                _subjectFinger = new NFinger();
                _subject = new NSubject();
                _subject.Fingers.Add(_subjectFinger);
                _scanning = true;
                _biometricClient.FingersTemplateSize = NTemplateSize.Large;

                // One task both captures the image and builds the template; OnEnrollCompleted
                // receives the result.
                NBiometricTask task = _biometricClient.CreateTask(NBiometricOperations.Capture | NBiometricOperations.CreateTemplate, _subject);
                _biometricClient.BeginPerformTask(task, OnEnrollCompleted, null);
                // Highlights the finger being captured in green.
                AplicarSelecao((int)_dedoSelecionado, Color.Green);
            }
        }

        private void PrepareForCapture()
        {
            // The extraction license result is kept in the field; Load calls this before any
            // capture starts.
            licenseExtractorOK = _licenseManager.GetLicense("Biometrics.FingerExtraction");
        }

        private void CancelScanning()
        {
            _biometricClient.Cancel();
        }

        private void FormCadastro_Load(object sender, EventArgs e)
        {
            try
            {
                // Each setup step below has its own try block, so a failure logs, shows a message
                // and closes the form before later steps run.
                _biometricClient = new NBiometricClient
                {
                    UseDeviceManager = true,
                    BiometricTypes = NBiometricType.Finger,
                };
                _biometricClient.Initialize();
            }
            catch (Exception ex)
            {
                var error = ex.Message + Environment.NewLine;
                var innerError = ex.InnerException?.Message + Environment.NewLine;
                var stackTrace = ex.StackTrace + Environment.NewLine;
                var log = $"[Message: {error}] - [InnerException: {innerError}] - [StackTrace: {stackTrace}]";

                Base.Biometria.Helpers.LogTxt("FormCadastro_Load", log);

                Logar(ex.Message);
                EncerrarSistema(false);
                return;
            }

            try
            {
                _deviceManager = _biometricClient.DeviceManager;
                // No devices means there is nothing to capture from, so the form closes.
                if (GetScannersList() == 0)
                {
                    Logar("Leitor biométrico não encontrado, encerrando...");
                    EncerrarSistema(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                var error = ex.Message + Environment.NewLine;
                var innerError = ex.InnerException?.Message + Environment.NewLine;
                var stackTrace = ex.StackTrace + Environment.NewLine;
                var log = $"[Message: {error}] - [InnerException: {innerError}] - [StackTrace: {stackTrace}]";

                Base.Biometria.Helpers.LogTxt("FormCadastro_Load", log);

                Logar(ex.Message);
                EncerrarSistema(false);
                return;
            }

            try
            {
                // The first device is used as the finger scanner.
                _biometricClient.FingerScanner = (NFScanner)(_deviceManager.Devices[0] as NFingerScanner);
            }
            catch (Exception ex)
            {
                var error = ex.Message + Environment.NewLine;
                var innerError = ex.InnerException?.Message + Environment.NewLine;
                var stackTrace = ex.StackTrace + Environment.NewLine;
                var log = $"[Message: {error}] - [InnerException: {innerError}] - [StackTrace: {stackTrace}]";

                Base.Biometria.Helpers.LogTxt("FormCadastro_Load", log);

                Logar("Problema ao acessar o scanner, encerrando...");
                EncerrarSistema(false);
                return;
            }

            // Set before the license step so a pre-selected capture or a click can proceed
            // afterwards.
            _ok = true;

            try
            {
                PrepareForCapture();
            }
            catch (Exception ex)
            {
                var error = ex.Message + Environment.NewLine;
                var innerError = ex.InnerException?.Message + Environment.NewLine;
                var stackTrace = ex.StackTrace + Environment.NewLine;
                var log = $"[Message: {error}] - [InnerException: {innerError}] - [StackTrace: {stackTrace}]";

                Base.Biometria.Helpers.LogTxt("FormCadastro_Load", log);

                Logar(ex.Message);
                EncerrarSistema(false);
                return;
            }

            // A finger passed to the constructor is captured at once; otherwise the user must
            // click one.
            if (_dedoSelecionado != null)
            {
                SelecionarDedo(_dedoSelecionado.Value);
            }
            else
            {
                AguardarSelecao();
            }
        }


        /// <summary>
        /// Exibe as informações de log e configura os campos para aguardar a seleção do dedo.
        /// </summary>
        private void AguardarSelecao()
        {
            // Resets the status text, prompts for a finger and clears any highlighted box.
            toolStripLabel1.Text = "Aguardando captura";
            Logar("Clique no dedo que deseja capturar a biometria");
            LimparSelecao();
        }


        /// <summary>
        /// Fill the selected picture box with biometric. 
        /// </summary>
        private void PopularDedo(int dedo)
        {
            // Obtém a controle.
            var picBox = (PictureBox)this.Controls.Find("pictureBoxDedo" + dedo, true).FirstOrDefault();

            // The search returns null when no box has that number, in which case nothing is drawn.
            if (picBox != null)
            {
                // Orange marks an enrolled finger and the default cursor stops it being clicked
                // again.
                picBox.Image = Draw(Color.Orange);
                picBox.Cursor = Cursors.Default;
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Escape only acts during a capture: it cancels the task, clears the highlight and
            // returns to waiting for a click.
            if (keyData == Keys.Escape && _scanning)
            {
                CancelScanning();
                _subject = null;
                _subjectFinger = null;
                _ok = true;
                DeselecionarDedo((int)_dedoSelecionado);
                _dedoSelecionado = null;
                AguardarSelecao();
            }

            // The key is still passed to the base handling after a cancel.
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void FormCadastro_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (_biometricClient != null)
            {
                // The client is cancelled before disposal and set to null, so a second close does
                // nothing.
                _biometricClient.Cancel();
                _biometricClient.Dispose();
                _biometricClient = null;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only designer components are disposed here; the biometric client is released in the
            // FormClosed handler.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires the Load and FormClosed handlers, and wraps the ten finger boxes, numbered 1 to 10
        /// to match the names the click handler parses, in BeginInit and EndInit.
        /// </summary>
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDedo1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDedo2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDedo3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDedo4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDedo5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDedo6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDedo7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDedo8)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDedo9)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDedo10)).BeginInit();
            this.SuspendLayout();
            // 
            // FormCadastro
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(534, 414);
            this.Name = "FormCadastro";
            this.Text = "Cadastro Biométrico - Neurotec V4";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormCadastro_FormClosed);
            this.Load += new System.EventHandler(this.FormCadastro_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDedo1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDedo2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDedo3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDedo4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDedo5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDedo6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDedo7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDedo8)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDedo9)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDedo10)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
