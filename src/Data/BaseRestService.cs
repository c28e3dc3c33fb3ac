/*
 * Sends REST requests through RestSharp to addresses built by Constants.GetUrl, optionally with
 * the stored bearer token. The verb methods and PostFileAsync only build a RestRequest and pass it
 * to ExecutarAsync. ExecutarAsync creates a new client for each call and turns exceptions, and
 * responses that never completed, into null. Callers must still check the status code, since a
 * completed response with an error status is returned as is.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;
using TellaRa.Util;

namespace TellaRa.Data
{
    /// <summary>
    /// Acesso ao servidor REST. Cada método devolve a resposta, ou null sem conexão ou quando a
    /// requisição falha.
    /// </summary>
    public class BaseRestService : IDisposable
    {
        #region Requisições

        /// <summary>
        /// parameters is appended to resource with no separator, so it must carry its own "?" or
        /// "/".
        /// </summary>
        public Task<IRestResponse> GetAsync(string resource, string parameters, bool authenticated = false)
        {
            return ExecutarAsync(resource + parameters, new RestRequest(Method.GET), authenticated);
        }

        public Task<IRestResponse> PostAsync(string resource, object body, bool authenticated = false)
        {
            return ExecutarAsync(resource, ComCorpo(new RestRequest(Method.POST), body), authenticated);
        }

        public Task<IRestResponse> PutAsync(string resource, object body, bool authenticated = false)
        {
            return ExecutarAsync(resource, ComCorpo(new RestRequest(Method.PUT), body), authenticated);
        }

        public Task<IRestResponse> DeleteAsync(string resource, bool authenticated = false)
        {
            return ExecutarAsync(resource, new RestRequest(Method.DELETE), authenticated);
        }

        /// <summary>
        /// Reads the whole stream into memory first, then sends it as a multipart file field named
        /// "file" under fileInfo.Name. The stream itself is not closed here.
        /// </summary>
        public async Task<IRestResponse> PostFileAsync(string resource, Stream stream, FileInfo fileInfo, bool authenticated = false)
        {
            var bytes = new MemoryStream();
            await stream.CopyToAsync(bytes);
            var request = new RestRequest(Method.POST);
            request.AddFile("file", bytes.ToArray(), fileInfo.Name);
            return await ExecutarAsync(resource, request, authenticated);
        }

        #endregion

        #region Métodos Auxiliares

        /// <summary>
        /// Há conexão quando o servidor aceita uma conexão em até dois segundos.
        /// </summary>
        public bool TemConexao()
        {
            // A refused connect faults the task, so Wait throws and the catch answers false. A
            // connect still pending after 2000 ms makes Wait return false. The client is disposed
            // either way.
            try
            {
                var uri = new Uri(Constants.GetUrl(string.Empty));
                using (var client = new TcpClient())
                {
                    return client.ConnectAsync(uri.Host, uri.Port).Wait(2000) && client.Connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// As mensagens de erro de uma resposta; uma mensagem geral quando ela não traz nenhuma.
        /// </summary>
        public List<string> TrataErros(BaseResponse<object> content)
        {
            // A null response, or a null or empty Errors list, gives a one-message list, so
            // callers always get something to show.
            if (content?.Errors == null || content.Errors.Count == 0)
                return new List<string> { "Erro ao processar a requisição." };

            return content.Errors;
        }

        /// <summary>
        /// The body is serialized with Json.NET and sent as the raw request body with content type
        /// application/json.
        /// </summary>
        static RestRequest ComCorpo(RestRequest request, object body)
        {
            request.AddParameter("application/json", JsonConvert.SerializeObject(body), ParameterType.RequestBody);
            return request;
        }

        async Task<IRestResponse> ExecutarAsync(string resource, RestRequest request, bool authenticated)
        {
            try
            {
                // The token is read when the request is sent, so replacing Constants.Token affects
                // only later requests.
                if (authenticated)
                    request.AddHeader("Authorization", "Bearer " + Constants.Token);

                // A request that never reached the server (no connection) answers null.
                var response = await new RestClient(Constants.GetUrl(resource)).ExecuteAsync(request);
                return response.ResponseStatus == ResponseStatus.Completed ? response : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
