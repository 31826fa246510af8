// Stand-in for Unity's UnityWebRequest (UnityEngine.Networking): real HTTP through one shared HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

		readonly string url;
		readonly string method;
		readonly byte[] body;
		readonly Dictionary<string, string> headers = new Dictionary<string, string>();

		public int timeout;	// seconds; 0 waits without limit
		public DownloadHandler downloadHandler { get; } = new DownloadHandler();
		public bool isNetworkError { get; private set; }
		public bool isHttpError { get; private set; }
		public string error { get; private set; }
		public long responseCode { get; private set; }

		UnityWebRequest(string url, string method, byte[] body)
		{
			this.url = url;
			this.method = method;
			this.body = body;
		}

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET", null); }

		// As Unity: postData is URL-encoded as a form (WWWTranscoder.DataEncode: space as %20, the
		// characters below 32 or above 126 and @&;:<>=?"'/\!#%+$,{}|^[]` as %xx of their UTF-8 bytes).
		public static UnityWebRequest Post(string uri, string postData)
		{
			StringBuilder encoded = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(postData))
				encoded.Append(b == 32 ? "%20" : b < 32 || b > 126 || "@&;:<>=?\"'/\\!#%+$,{}|^[]`".IndexOf((char)b) >= 0 ? "%" + b.ToString("x2") : ((char)b).ToString());
			UnityWebRequest request = new UnityWebRequest(uri, "POST", Encoding.UTF8.GetBytes(encoded.ToString()));
			request.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
			return request;
		}

		// As Unity 2022.2 and later: postData goes out as the raw UTF-8 body with the content type given.
		public static UnityWebRequest Post(string uri, string postData, string contentType)
		{
			UnityWebRequest request = new UnityWebRequest(uri, "POST", Encoding.UTF8.GetBytes(postData));
			request.SetRequestHeader("Content-Type", contentType);
			return request;
		}

		public void SetRequestHeader(string name, string value) { headers[name] = value; }

		// Unity frees the request's native buffers here; the stand-in holds none.
		public void Dispose() { }

		public UnityWebRequestAsyncOperation SendWebRequest() { return new UnityWebRequestAsyncOperation(Task.Run(Send)); }

		// GAME_SERVER_URL (e.g. http://127.0.0.1:8082/) replaces scheme, host and port; path and query are kept.
		static string Target(string url)
		{
			string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			return string.IsNullOrEmpty(server) ? url : server.TrimEnd('/') + new Uri(url).PathAndQuery;
		}

		async Task Send()
		{
			using HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), Target(url));
			if (body != null) request.Content = new ByteArrayContent(body);
			foreach (KeyValuePair<string, string> header in headers)
				if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
				{
					request.Content.Headers.Remove(header.Key);
					request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
			using CancellationTokenSource limit = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
			try
			{
				using HttpResponseMessage response = await client.SendAsync(request, limit.Token);
				responseCode = (long)response.StatusCode;
				downloadHandler.text = await response.Content.ReadAsStringAsync(limit.Token);
				if (responseCode >= 400)
				{
					isHttpError = true;
					error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
				}
			}
			catch (OperationCanceledException)
			{
				isNetworkError = true;
				error = "Request timeout";
			}
			catch (HttpRequestException e)
			{
				isNetworkError = true;
				error = "Cannot connect to destination host: " + e.Message;
			}
		}
	}

	public class DownloadHandler
	{
		public string text { get; internal set; } = string.Empty;
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		readonly Task sending;
		internal UnityWebRequestAsyncOperation(Task sending) { this.sending = sending; }
		public override bool isDone { get { return sending.IsCompleted; } }
		internal override void WaitForCompletion() { sending.Wait(); }
	}
}
