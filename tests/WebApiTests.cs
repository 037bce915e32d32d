/*
 * Tests the HTTP API hosted with OWIN from Startup on localhost port 9124. Get returns the capture
 * result from Globals as a JSON string and sends a CORS header. Fechar closes the registration
 * window and releases the extraction license. A path with no controller gets 404. Each test starts
 * the host in a using block, so the port is free again for the next test.
 */
using Microsoft.Owin.Hosting;
using Neurotec.Licensing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SoltaNix.Base.Biometria;
using SoltaNix.Desktop.Neurotec.V3.Enum;
using System;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Xunit;

namespace SoltaNix.Desktop.Neurotec.V3.Tests
{
    public class WebApiTests : TesteDeJanela
    {
        private const string Url = "http://localhost:9124/";
        private readonly HttpClient client = new HttpClient();

        [Fact]
        public async Task Get_devolve_o_resultado_com_cors()
        {
            // These Globals are what the Get response is built from.
            Globals._ISCADASTRADO = true;
            Globals._DEDO_SELECIONADO = "Polegar direito";
            Globals._ID_DEDO_SELECIONADO = 1;
            Globals._TEMPLATE = "VA==";
            Globals._WSQ = "Vw==";
            Globals._REQUEST = Guid.NewGuid();

            using (WebApp.Start<Startup>(url: Url))
            {
                var request = new HttpRequestMessage(HttpMethod.Get, Url + "SoltaNix/Get");
                // The Origin header makes the request a cross-origin request, so the CORS header
                // is expected in the response.
                request.Headers.Add("Origin", "http://pagina.local");
                HttpResponseMessage response = await client.SendAsync(request);

                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Equal("*", string.Join(",", response.Headers.GetValues("Access-Control-Allow-Origin")));
                // The body is a JSON string that itself holds JSON, so it is deserialized to a
                // string first and then parsed.
                var resultado = JObject.Parse(JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync()));
                Assert.True((bool)resultado["Enviada"]);
                Assert.Equal("Polegar direito", (string)resultado["Dedo"]);
                Assert.Equal(1, (int)resultado["IdDedoSelecionado"]);
                Assert.Equal("VA==", (string)resultado["Template"]);
                Assert.Equal("Vw==", (string)resultado["Imagens"]);
                Assert.Equal(Globals._REQUEST, (Guid)resultado["Request"]);
            }
        }

        [Fact]
        public async Task Fechar_encerra_a_janela_e_libera_as_licencas()
        {
            Ativar();
            // AbrirCadastramento is private static, so it is reached through reflection.
            MethodInfo abrirCadastramento = typeof(Program).GetMethod("AbrirCadastramento", BindingFlags.NonPublic | BindingFlags.Static);

            using (WebApp.Start<Startup>(url: Url))
            {
                // The arguments are finger 3 and ProdutoEnum value 0.
                Executar(() => abrirCadastramento.Invoke(null, new object[] { 3, (ProdutoEnum)0 }));
                // The request is sent only once the license is active and the message label is
                // empty.
                Esperar(() => NLicense.IsComponentActivated("Biometrics.FingerExtraction") && Mensagem == "");

                HttpResponseMessage response = await client.GetAsync(Url + "SoltaNix/Fechar");

                Assert.True(response.IsSuccessStatusCode);
                // The window's thread ends once the form has closed.
                Esperar(() => Fechada);
                Assert.False(NLicense.IsComponentActivated("Biometrics.FingerExtraction"));
            }
        }

        [Fact]
        public async Task Caminho_sem_controller_responde_404()
        {
            using (WebApp.Start<Startup>(url: Url))
            {
                // "Outro" matches no controller.
                Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync(Url + "Outro/Get")).StatusCode);
            }
        }
    }
}
