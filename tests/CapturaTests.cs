/*
 * Drive the capture form end to end against the scanner and licence stubs. The licence stub
 * refuses every server request, so the capture tests call Ativar before opening the form. Each
 * test opens the form either for a finger number or with none, waits on the status message or on
 * the colour of a finger box, and then checks what the capture left in Globals.
 */
using Neurotec.Licensing;
using SoltaNix.Base.Biometria;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace SoltaNix.Desktop.Neurotec.V3.Tests
{
    public class CapturaTests : TesteDeJanela
    {
        /// <summary>
        /// Compared as ARGB ints with what Cor returns; the tests expect a box to be green while
        /// its finger is awaited and orange once the finger is captured.
        /// </summary>
        private static readonly int Verde = Color.Green.ToArgb();
        private static readonly int Laranja = Color.Orange.ToArgb();

        [Fact]
        public void Sem_licenca_mostra_a_recusa_e_fecha()
        {
            // There is no Ativar call and the stub refuses every licence request, so the form must
            // report the scanner licence and close.
            Abrir(3);

            Esperar(() => Mensagem == "Não foi possível obter a licença [Devices.FingerScanners]");
            Esperar(() => Fechada);
        }

        [Fact]
        public void Com_dedo_informado_captura_e_preenche_o_resultado()
        {
            Ativar();
            var request = Guid.NewGuid();
            Abrir(3, request);
            Esperar(() => Cor(3) == Verde);

            Colocar(Digital(6));
            Esperar(() => Cor(3) == Laranja);

            Assert.True(Globals._ISCADASTRADO);
            Assert.Equal(3, Globals._ID_DEDO_SELECIONADO);
            Assert.Equal("Médio direito", Globals._DEDO_SELECIONADO);
            Assert.Equal(request, Globals._REQUEST);
            // The stub saves PNG where WSQ is asked for, so _WSQ decodes as a Bitmap here.
            using (var imagem = new Bitmap(new MemoryStream(Convert.FromBase64String(Globals._WSQ))))
            {
                Assert.Equal(new Size(120, 160), imagem.Size);
            }
            string primeiro = Globals._TEMPLATE;

            Fechar();
            Ativar();
            Abrir(3, request);
            Esperar(() => Cor(3) == Verde);
            // The stub derives the template from the image's shades, so a different template shows
            // it came from this capture and was not left over from the first.
            Colocar(Digital(11));
            Esperar(() => Cor(3) == Laranja);
            Assert.NotEqual(primeiro, Globals._TEMPLATE);
        }

        [Fact]
        public void Sem_dedo_informado_captura_o_dedo_clicado()
        {
            Ativar();
            Abrir(null);
            Esperar(() => Mensagem == "Clique no dedo que deseja capturar a biometria");

            Clicar(7);
            Esperar(() => Cor(7) == Verde);
            Colocar(Digital(6));
            Esperar(() => Cor(7) == Laranja);

            Assert.Equal(7, Globals._ID_DEDO_SELECIONADO);
            Assert.Equal("Indicador esquerdo", Globals._DEDO_SELECIONADO);
        }

        [Fact]
        public void Imagem_ruim_captura_de_novo_apos_5_segundos()
        {
            Ativar();
            Abrir(2);
            Esperar(() => Cor(2) == Verde);

            // A blank bitmap has one shade throughout, which the stub rejects as a bad object.
            Colocar(new Bitmap(120, 160));
            Esperar(() => Mensagem == "A imagem apresenta baixa qualidade, Aguarde 5 segundos...");
            // The timer starts once the message is seen, so the bound is 4 seconds rather than 5,
            // allowing for the lag of that wait.
            var relogio = Stopwatch.StartNew();
            Colocar(Digital(6));
            Esperar(() => Cor(2) == Laranja);

            Assert.True(relogio.Elapsed.TotalSeconds > 4);
            Assert.True(Globals._ISCADASTRADO);
        }

        [Fact]
        public void Escape_cancela_a_captura_e_aguarda_outro_clique()
        {
            Ativar();
            Abrir(null);
            Clicar(4);
            Esperar(() => Cor(4) == Verde);

            // ProcessCmdKey is protected, so reflection sends Escape the way the form's key
            // handling receives it.
            MethodInfo processCmdKey = typeof(Form).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance);
            Na(() => processCmdKey.Invoke(Form, new object[] { new Message(), Keys.Escape }));

            Assert.Equal(0, Cor(4));
            Assert.Equal("Clique no dedo que deseja capturar a biometria", Mensagem);
            // The stub deletes the file as soon as it reads it, so a glass still occupied after
            // ten 100 ms polls shows that no capture was pending.
            Colocar(Digital(6));
            System.Threading.Thread.Sleep(1000);
            Assert.True(VidroOcupado);

            // This captures the image already on the glass, with no new Colocar.
            Clicar(5);
            Esperar(() => Cor(5) == Laranja);
            Assert.Equal(5, Globals._ID_DEDO_SELECIONADO);
        }

        [Fact]
        public void Sem_leitor_avisa_e_fecha()
        {
            // With the variable unset, the stub's device manager lists no scanner.
            Environment.SetEnvironmentVariable("NEUROTEC_SCANNER_IMAGE", null);
            Ativar();
            Abrir(1);

            Esperar(() => Mensagem == "Leitor biométrico não encontrado, encerrando...");
            Esperar(() => Fechada);
        }

        [Fact]
        public void LicenseManager_tenta_o_numero_de_vezes_e_libera_o_que_obteve()
        {
            var licenseManager = new LicenseManager("127.0.0.1", 1077, 3);
            // The counter is static, so the check compares against its earlier value; three
            // refused requests match the attempt count given above.
            int pedidos = NLicense.ObtainRequests;

            var erro = Assert.Throws<Exception>(() => licenseManager.GetLicense("Biometrics.FingerExtraction"));
            Assert.Equal("Não foi possível obter a licença [Biometrics.FingerExtraction]", erro.Message);
            Assert.Equal(pedidos + 3, NLicense.ObtainRequests);

            Ativar();
            Assert.True(licenseManager.GetLicense("Devices.FingerScanners"));
            Assert.True(licenseManager.GetLicense("Biometrics.FingerExtraction"));
            // Each release must reach the stub, which removes the component from its activated
            // set.
            licenseManager.ReleaseLicense("Devices.FingerScanners");
            Assert.False(NLicense.IsComponentActivated("Devices.FingerScanners"));
            licenseManager.ReleaseAllLicenses();
            Assert.False(NLicense.IsComponentActivated("Biometrics.FingerExtraction"));
        }

        [Fact]
        public void Criptografar_cifra_com_TripleDES_e_a_chave_do_licenciado()
        {
            string cifra = new FormCadastro(Guid.NewGuid(), null, null, null, new List<int>(), 0).Criptografar("3;Médio direito");

            var tripleDes = new TripleDESCryptoServiceProvider { Mode = CipherMode.ECB };
            // MD5 yields 16 bytes, a two-key TripleDES key; the mode and the default padding must
            // match the ones Criptografar uses.
            tripleDes.Key = new MD5CryptoServiceProvider().ComputeHash(Encoding.ASCII.GetBytes("<CHAVE_LICENCIADO>"));
            byte[] dados = Convert.FromBase64String(cifra);
            // A single '?' in place of 'é' shows the plaintext was encoded one byte per character,
            // as ASCII encoding does.
            Assert.Equal("3;M?dio direito", Encoding.ASCII.GetString(tripleDes.CreateDecryptor().TransformFinalBlock(dados, 0, dados.Length)));
        }
    }
}
