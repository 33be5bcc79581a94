// Stand-in for the maker's HTTP wrapper: real requests with System.Net.Http, answered on the main thread on a later frame.
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public class DraranorHttp {
	public class Response {
		public string ContentType;
	}

	static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

	public Action<DraranorHttp> onResponse;
	/// <summary>Null on success.</summary>
	public string errorMessage;
	/// <summary>The body decoded as UTF-8.</summary>
	public string text;
	public byte[] bytes;
	public WebExceptionStatus webException = WebExceptionStatus.Success;
	public Response response;

	static int inFlight;

	/// <summary>Game time runs ahead of real time here: a frame with requests in flight lasts at least
	/// 1/60 s of real time, so replies come about when they would in a running game.</summary>
	internal static void PaceFrame() {
		DateTime until = DateTime.UtcNow.AddMilliseconds(1000.0 / 60);
		while (Volatile.Read(ref inFlight) > 0 && DateTime.UtcNow < until) {
			Thread.Sleep(1);
		}
	}

	readonly string url;
	readonly CancellationTokenSource cancel = new CancellationTokenSource();

	DraranorHttp(string method, string url, byte[] body, string contentType) {
		this.url = url;
		Console.Error.WriteLine("[DraranorHttp] " + method + " " + url + (body == null ? "" : " (" + body.Length + " bytes " + contentType + ")"));
		PluginLoop.Ensure();
		Interlocked.Increment(ref inFlight);
		Task.Run(() => Send(method, body, contentType));
	}

	public static DraranorHttp Request(string method, string url) {
		return new DraranorHttp(method, url, null, null);
	}

	/// <summary>POST of body; url is a URL string (or any object, taken as its text).</summary>
	public static DraranorHttp Request(object url, byte[] body, string contentType) {
		return new DraranorHttp("POST", url as string ?? Convert.ToString(url), body ?? new byte[0], contentType);
	}

	/// <summary>onResponse still comes, on a later frame, with errorMessage set and RequestCanceled.</summary>
	public void Abort() {
		cancel.Cancel();
	}

	async Task Send(string method, byte[] body, string contentType) {
		try {
			using (var req = new HttpRequestMessage(new HttpMethod(method), url)) {
				if (body != null) {
					req.Content = new ByteArrayContent(body);
					if (!string.IsNullOrEmpty(contentType)) {
						req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
					}
				}
				using (HttpResponseMessage res = await client.SendAsync(req, cancel.Token)) {
					bytes = await res.Content.ReadAsByteArrayAsync(cancel.Token);
					response = new Response { ContentType = res.Content.Headers.ContentType?.ToString() };
					text = Encoding.UTF8.GetString(bytes);
					if (!res.IsSuccessStatusCode) {
						errorMessage = (int)res.StatusCode + " " + res.ReasonPhrase;
						webException = WebExceptionStatus.ProtocolError;
					}
				}
			}
		} catch (Exception e) {
			webException = e is OperationCanceledException ? WebExceptionStatus.RequestCanceled
				: (e as HttpRequestException)?.HttpRequestError == HttpRequestError.NameResolutionError ? WebExceptionStatus.NameResolutionFailure
				: (e as HttpRequestException)?.HttpRequestError == HttpRequestError.ConnectionError ? WebExceptionStatus.ConnectFailure
				: WebExceptionStatus.UnknownError;
			errorMessage = cancel.IsCancellationRequested ? "Aborted" : e.Message;
		}
		PluginLoop.Post(() => {
			Console.Error.WriteLine("[DraranorHttp] " + url + ": " + (errorMessage ?? "ok, " + bytes.Length + " bytes"));
			onResponse?.Invoke(this);
		});
		Interlocked.Decrement(ref inFlight);
	}
}
