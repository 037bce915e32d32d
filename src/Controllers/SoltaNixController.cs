/*
 * Serves the capture state held in Globals over the self-hosted HTTP API and lets a caller close
 * the running form. Get reads the shared static fields at request time, so each call returns
 * whatever the form last stored there.
 */
using Newtonsoft.Json;
using SoltaNix.Base.Biometria;
using System.Web.Http;
using System.Web.Http.Cors;

namespace SoltaNix.Desktop.Neurotec.V3.Controllers
{
    [EnableCors(origins: "*", headers: "*", methods: "*")]
    public class SoltaNixController : ApiController
    {
        public SoltaNixController()
        {
        }

        [Route("DefaultApi")]
        public string Get()
        {
            // The names here stay PascalCase because the camel-case resolver set up in Startup
            // only sees the finished string, which the JSON formatter encodes again as one quoted
            // string.
            return JsonConvert.SerializeObject(new
            {
                Enviada = Globals._ISCADASTRADO,
                Dedo = Globals._DEDO_SELECIONADO,
                IdDedoSelecionado = Globals._ID_DEDO_SELECIONADO,
                Template = Globals._TEMPLATE,
                Imagens = Globals._WSQ,
                Request = Globals._REQUEST
            });
        }

        [HttpGet]
        [Route("DefaultApi")]
        public void Fechar()
        {
            // Reaches the form through the static property that Program sets before running it.
            Program.formulario.EncerrarSistema(true);
        }
    }
}
