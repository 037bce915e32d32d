using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SoltaNix.Base.Biometria
{
    /// <summary>
    /// Formulário base da captura: as dez caixas dos dedos, a barra de status e as mensagens.
    /// </summary>
    public partial class FormBaseBiometria : Form
    {
        private readonly PictureBox[] pictureBoxDedos;

        public FormBaseBiometria()
        {
            InitializeComponent();

            pictureBoxDedos = new[] { pictureBoxDedo1, pictureBoxDedo2, pictureBoxDedo3, pictureBoxDedo4, pictureBoxDedo5,
                pictureBoxDedo6, pictureBoxDedo7, pictureBoxDedo8, pictureBoxDedo9, pictureBoxDedo10 };
        }

        protected void Logar(string mensagem)
        {
            labelMensagem.Text = mensagem;
        }

        /// <summary>
        /// Fecha o formulário a partir de qualquer thread; sem encerramento imediato a última mensagem fica 5 segundos na tela.
        /// </summary>
        public void EncerrarSistema(bool imediato)
        {
            Task.Delay(imediato ? 0 : 5000).ContinueWith(t => BeginInvoke(new Action(Close)));
        }

        protected void AtribuirPictureBoxDedoClick(EventHandler handler)
        {
            foreach (PictureBox pictureBox in pictureBoxDedos)
            {
                pictureBox.Click += handler;
            }
        }

        protected void AplicarSelecao(int dedo, Color cor)
        {
            pictureBoxDedos[dedo - 1].Image = Draw(cor);
        }

        protected void DeselecionarDedo(int dedo)
        {
            pictureBoxDedos[dedo - 1].Image = null;
        }

        /// <summary>
        /// Limpa a marcação dos dedos ainda selecionáveis; os já capturados mantêm a sua.
        /// </summary>
        protected void LimparSelecao()
        {
            foreach (PictureBox pictureBox in pictureBoxDedos)
            {
                if (pictureBox.Cursor == Cursors.Hand)
                {
                    pictureBox.Image = null;
                }
            }
        }

        protected Image Draw(Color cor)
        {
            var imagem = new Bitmap(pictureBoxDedo1.Width, pictureBoxDedo1.Height);
            using (Graphics graphics = Graphics.FromImage(imagem))
            {
                graphics.Clear(cor);
            }
            return imagem;
        }
    }
}
