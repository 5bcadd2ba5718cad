// Stand-in for the GraphQL.Client and GraphQL.Client.Serializer.Newtonsoft packages, which no
// registry here serves: only the members FormMain.PostRequest calls. It posts {"query": …} as
// JSON to EndPoint with the given HttpClient and reads "data" and "errors" of the answer.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using GraphQL.Client.Serializer.Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GraphQL
{
    public class GraphQLRequest
    {
        public string Query { get; set; }
    }

    public class GraphQLResponse<T>
    {
        public T Data { get; set; }
        public JArray Errors { get; set; }
    }
}

namespace GraphQL.Client.Serializer.Newtonsoft
{
    public class NewtonsoftJsonSerializer
    {
        public string Serialize(GraphQLRequest request)
        {
            return JsonConvert.SerializeObject(new { query = request.Query });
        }

        public GraphQLResponse<T> Deserialize<T>(string json)
        {
            var answer = JObject.Parse(json);
            var data = answer["data"];
            return new GraphQLResponse<T>
            {
                Data = data == null || data.Type == JTokenType.Null ? default(T) : data.ToObject<T>(),
                Errors = answer["errors"] as JArray
            };
        }
    }
}

namespace GraphQL.Client.Http
{
    public class GraphQLHttpClientOptions
    {
        public Uri EndPoint { get; set; }
    }

    public class GraphQLHttpClient : IDisposable
    {
        readonly GraphQLHttpClientOptions options;
        readonly NewtonsoftJsonSerializer serializer;
        readonly HttpClient httpClient;

        public GraphQLHttpClient(GraphQLHttpClientOptions options, NewtonsoftJsonSerializer serializer, HttpClient httpClient)
        {
            this.options = options;
            this.serializer = serializer;
            this.httpClient = httpClient;
        }

        public async Task<GraphQLResponse<T>> SendMutationAsync<T>(GraphQLRequest request)
        {
            var content = new StringContent(serializer.Serialize(request), Encoding.UTF8, "application/json");
            // This stub reads the body whatever the HTTP status, while GraphQL.Client throws
            // GraphQLHttpRequestException for a status that is not success.
            using (var response = await httpClient.PostAsync(options.EndPoint, content))
                return serializer.Deserialize<T>(await response.Content.ReadAsStringAsync());
        }

        public void Dispose()
        {
            httpClient.Dispose();
        }
    }
}
