// Stand-in for OWIN self-host (Owin, Microsoft.Owin.Hosting, Microsoft.AspNet.WebApi.Owin), which no registry serves.
// Only the members that the program calls: WebApp.Start listens with System.Net.HttpListener and hands each
// request to Web API's own HttpServer for the configuration given to UseWebApi.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Owin;

namespace Owin
{
    public interface IAppBuilder
    {
        IAppBuilder Use(object middleware);
    }

    public static class WebApiAppBuilderExtensions
    {
        public static IAppBuilder UseWebApi(this IAppBuilder builder, HttpConfiguration configuration)
        {
            return builder.Use(new HttpServer(configuration));
        }
    }
}

namespace Microsoft.Owin.Hosting
{
    public static class WebApp
    {
        public static IDisposable Start<TStartup>(string url)
        {
            var builder = new AppBuilder();
            object startup = Activator.CreateInstance(typeof(TStartup));
            typeof(TStartup).GetMethod("Configuration").Invoke(startup, new object[] { builder });
            return new Host(url, builder.Handler);
        }

        private class AppBuilder : IAppBuilder
        {
            public HttpMessageHandler Handler;

            public IAppBuilder Use(object middleware)
            {
                // Each call replaces the handler, so only the last middleware given to Use serves
                // requests, unlike Katana, which chains every middleware into one pipeline.
                Handler = (HttpMessageHandler)middleware;
                return this;
            }
        }

        private class Host : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            private readonly HttpMessageInvoker invoker;

            public Host(string url, HttpMessageHandler handler)
            {
                invoker = new HttpMessageInvoker(handler, true);
                listener.Prefixes.Add(url.EndsWith("/") ? url : url + "/");
                listener.Start();
                Task.Run(Listen);
            }

            private async Task Listen()
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    var _ = Serve(context);
                }
            }

            private async Task Serve(HttpListenerContext context)
            {
                HttpListenerRequest request = context.Request;
                HttpListenerResponse response = context.Response;
                try
                {
                    var message = new HttpRequestMessage(new HttpMethod(request.HttpMethod), request.Url);
                    var body = new MemoryStream();
                    await request.InputStream.CopyToAsync(body);
                    message.Content = new ByteArrayContent(body.ToArray());
                    foreach (string name in request.Headers.AllKeys)
                    {
                        string[] values = request.Headers.GetValues(name);
                        if (!message.Headers.TryAddWithoutValidation(name, values))
                        {
                            message.Content.Headers.TryAddWithoutValidation(name, values);
                        }
                    }

                    using (HttpResponseMessage answer = await invoker.SendAsync(message, CancellationToken.None))
                    {
                        response.StatusCode = (int)answer.StatusCode;
                        byte[] content = answer.Content == null ? new byte[0] : await answer.Content.ReadAsByteArrayAsync();
                        var headers = answer.Content == null ? answer.Headers : answer.Headers.Concat(answer.Content.Headers);
                        foreach (var header in headers.Where(h => h.Key != "Content-Length"))
                        {
                            response.Headers.Add(header.Key, string.Join(", ", header.Value));
                        }
                        response.ContentLength64 = content.Length;
                        await response.OutputStream.WriteAsync(content, 0, content.Length);
                    }
                }
                catch (Exception)
                {
                    response.StatusCode = 500;
                }
                finally
                {
                    response.Close();
                }
            }

            public void Dispose()
            {
                listener.Close();
                invoker.Dispose();
            }
        }
    }
}
