/*
 * Extension methods for HttpClient that send a request, read the response body as text, and then
 * check the status and wrap the result as typed JSON data, a string, bytes or a stream. Each
 * request method routes any exception through HandleRestException. That method turns the exception
 * type, the HTTP status and the body text into one of RestException, NetworkException,
 * ServerException, OAuthException or RedirectException. Other helpers resolve relative request
 * URIs against a base URL, keep a per-request timeout in the request options, and add OS and app
 * version headers.
 */
using System.IO;
using System.Net;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.Maui.Devices;
using Mobile.Core;
using Newtonsoft.Json;
using SAL = Mobile.Core.SAL;

namespace System.Net.Http;

public static class HttpExtensions
{
	const int TruncateDebugMessage = 4096;

	public static async Task<SAL.RestResponse<T>> RequestAsync<T>(this HttpClient client, HttpRequestMessage message, params JsonConverter[] converters)
	{
		// A placeholder response lets HandleRestException read a status even if SendAsync throws.
		// Its default status is OK, so in that case the status-based branches do not match and the
		// exception type or message decides the result.
		var response = new HttpResponseMessage();
		var serverMessage = String.Empty;

		try
		{
			using (response = await client.SendAsync(message).ConfigureAwait(false))
			{
				try
				{
					// The body is read before EnsureSuccessStatusCode so that an error body can be
					// put into the exception text. If reading fails, serverMessage stays empty.
					serverMessage = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
				}
				catch (Exception)
				{
					//do nothing.. this is to see the error
				}

				// A non-2xx status throws HttpRequestException here. The catch block then
				// classifies it using this response's status code.
				response.EnsureSuccessStatusCode();

				var resp = new SAL.RestResponse<T>();
				resp.StatusCode = response.StatusCode;
				resp.Message = response.ReasonPhrase;
				resp.ResponseHeaders = response.Headers;
				using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
				{
					// Deserialization failures surface as JsonException, which HandleRestException
					// maps to "Error parsing response data".
					resp.Data = stream.ToJson<T>(converters);
				}

				return resp;
			}
		}
		catch (Exception e)
		{
			throw HandleRestException(response, e, serverMessage);
		}
	}

	public static async Task<SAL.RestResponse> RequestAsync(this HttpClient client, HttpRequestMessage message)
	{
		var response = new HttpResponseMessage();
		var serverMessage = String.Empty;

		try
		{
			using (response = await client.SendAsync(message).ConfigureAwait(false))
			{
				try
				{
					serverMessage = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
				}
				catch (Exception)
				{
					//do nothing.. this is to see the error
				}

				response.EnsureSuccessStatusCode();

				var resp = new SAL.RestResponse();
				resp.StatusCode = response.StatusCode;
				resp.Message = response.ReasonPhrase;
				resp.ResponseHeaders = response.Headers;
				// This is the text already read above, or empty if that read failed.
				resp.Content = serverMessage;

				return resp;
			}
		}
		catch (Exception e)
		{
			throw HandleRestException(response, e, serverMessage);
		}
	}

	/// <summary>
	/// EnsureSuccessStatusCode is not called, so 4xx and 5xx responses come back as ordinary
	/// results with their status and body. Only send or read failures reach HandleRestException.
	/// </summary>
	public static async Task<SAL.RestResponse> RequestAsyncAllowNonSuccess(this HttpClient client, HttpRequestMessage message)
	{
		var response = new HttpResponseMessage();
		var serverMessage = String.Empty;

		try
		{
			using (response = await client.SendAsync(message).ConfigureAwait(false))
			{
				try
				{
					serverMessage = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
				}
				catch (Exception)
				{
					//do nothing.. this is to see the error
				}
				var resp = new SAL.RestResponse();
				resp.StatusCode = response.StatusCode;
				resp.Message = response.ReasonPhrase;
				resp.ResponseHeaders = response.Headers;
				resp.Content = serverMessage;
				return resp;
			}
		}
		catch (Exception e)
		{
			throw HandleRestException(response, e, serverMessage);
		}
	}

	/// <summary>
	/// Checks run in order and the first match wins. For example, a TaskCanceledException becomes
	/// "Request Timeout" even if a WebException is its inner exception.
	/// </summary>
	private static Exception HandleRestException(HttpResponseMessage response, Exception e, String serverMessage)
	{
		if (e is JsonException)
		{
			return new RestException("Error parsing response data", e);
		}

		if (e is TaskCanceledException)
		{
			return new RestException("Request Timeout", e);
		}

		// Both a direct WebException and an HttpRequestException wrapping a WebException or
		// IOException are treated as network failures.
		if (e is WebException ||
			(e.InnerException != null &&
			(e.InnerException is WebException || e.InnerException is System.IO.IOException)))
		{
			return new NetworkException("Error Executing Request: " + serverMessage, e);
		}

		if (
			e.Message.Contains("Unable to resolve host")
			|| (e.InnerException != null
				&& e.InnerException.Message.Contains("Unable to resolve host")))
		{
			return new NetworkException("Error Executing Request: " + serverMessage, e);
		}

		// Only status failures and other HttpRequestExceptions get to this point. From here the
		// status code, and for 401 and 403 the body text, select the exception type.
		if (e is HttpRequestException)
		{
			if (response.StatusCode == HttpStatusCode.Unauthorized)
			{
				if (!String.IsNullOrEmpty(serverMessage) && serverMessage.Contains("Error 492: Not a SA5 database."))
				{
					return new ServerException(response.StatusCode, "Not a SA5 database", e);
				}
				else if (!String.IsNullOrEmpty(serverMessage) && serverMessage.Contains("Telematics Error"))
				{
					// A 401 whose body mentions "Telematics Error" returns the original
					// HttpRequestException unwrapped, so callers see no OAuthException.
					return e;
				}
				else
				{
					return new OAuthException("Server responded with Unauthorized", e);
				}
			}
			if (response.StatusCode == HttpStatusCode.Forbidden)
			{
				if (!String.IsNullOrEmpty(serverMessage) &&
					serverMessage.Contains("Error 403: You do not have a valid license to use this application. Contact your company’s administrator for further assistance."))
				{
					return new ServerException(response.StatusCode, "You do not have a valid license to use this application. Contact your company’s administrator for further assistance.", e);
				}
				else
				{
					return new ServerException(
						response.StatusCode,
						$"Status Code:{response?.StatusCode}: {response.ReasonPhrase}: {serverMessage}",
						e);
				}
			}
			// The redirect exception carries the body text along with the status.
			if (response.StatusCode == HttpStatusCode.Moved)
			{
				return new RedirectException(response.StatusCode, "Server responded with Moved Permanently", e, serverMessage);
			}
			// 503, 502, or a message containing "No such host is known" or "offline" in the
			// exception or its inner exception, count as network errors rather than server errors.
			if (response.StatusCode == HttpStatusCode.ServiceUnavailable ||
				response.StatusCode == HttpStatusCode.BadGateway ||
				(e.InnerException != null && (e.InnerException.Message.Contains("No such host is known") || e.InnerException.Message.Contains("offline")) || (e.Message.Contains("No such host is known") || e.Message.Contains("offline")))
				)
			{
				return new NetworkException("Error Executing Request: " + serverMessage, e);
			}

			return new ServerException(
				response.StatusCode,
				$"Status Code:{response?.StatusCode}: {response.ReasonPhrase}: {serverMessage}",
				e);
		}

		// This is reached by any exception type not matched above.
		return new RestException("Unknown Error Executing Request: " + serverMessage, e);
	}

	public static async Task<SAL.BinaryRestResponse> RequestBinaryAsync(this HttpClient client, HttpRequestMessage message)
	{
		var response = new HttpResponseMessage();
		var serverMessage = String.Empty;

		try
		{
			using (response = await client.SendAsync(message).ConfigureAwait(false))
			{
				try
				{
					serverMessage = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
				}
				catch (Exception)
				{
					//do nothing.. this is to see the error
				}
				response.EnsureSuccessStatusCode();

				var resp = new SAL.BinaryRestResponse
				{
					StatusCode = response.StatusCode,
					Message = response.ReasonPhrase,
					ResponseHeaders = response.Headers,
					Content = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false)
				};

				return resp;
			}
		}
		catch (Exception e)
		{
			throw HandleRestException(response, e, serverMessage);
		}
	}

	public static void CheckBaseUrlRequest(this HttpRequestMessage request, String? baseUrl)
	{
		if (request == null || request?.RequestUri == null)
		{
			throw new ArgumentNullException("request");
		}
		if (!request.RequestUri.OriginalString.StartsWith("http", StringComparison.InvariantCultureIgnoreCase))
		{
			request.RequestUri = new Uri(new Uri(baseUrl!), request.RequestUri.OriginalString);
		}
	}

	public static async Task<SAL.StreamRestResponse> RequestStreamAsync(this HttpClient client, HttpRequestMessage message)
	{
		var response = new HttpResponseMessage();
		var serverMessage = String.Empty;

		try
		{
			// No using block here, because the returned Content stream belongs to this response.
			// Disposing the response would close the stream, so the caller owns it.
			var responseFromService = await client.SendAsync(message).ConfigureAwait(false);
			response = responseFromService;

			try
			{
				serverMessage = await responseFromService.Content.ReadAsStringAsync().ConfigureAwait(false);
			}
			catch (Exception)
			{
				//do nothing.. this is to see the error
			}

			// On failure, serverMessage already holds the body text for the error message.
			responseFromService.EnsureSuccessStatusCode();

			var resp = new Mobile.Core.SAL.StreamRestResponse
			{
				StatusCode = responseFromService.StatusCode,
				Message = responseFromService.ReasonPhrase,
				ResponseHeaders = responseFromService.Headers,
				Content = await responseFromService.Content.ReadAsStreamAsync().ConfigureAwait(false)
			};

			return resp;
		}
		catch (Exception e)
		{
			throw HandleRestException(response, e, serverMessage);
		}
	}

	/// <summary>
	/// This is the options key shared by SetTimeout and GetTimeout. Both build the key with type
	/// TimeSpan?, and the key name and type must match for the lookup to find the value.
	/// </summary>
	private static String TimeoutPropertyKey = "RequestTimeout";

	public static void SetTimeout(this HttpRequestMessage request, TimeSpan? timeout)
	{
		if (request == null)
		{
			throw new ArgumentNullException("request");
		}

		// A null timeout is stored as well, and GetTimeout reads it back as null.
		request.Options.Set(new HttpRequestOptionsKey<TimeSpan?>(TimeoutPropertyKey), timeout);
	}

	public static TimeSpan? GetTimeout(this HttpRequestMessage request)
	{
		if (request == null)
		{
			throw new ArgumentNullException("request");
		}

		// The result is null both when no timeout was set and when null was stored.
		if (request.Options.TryGetValue(new HttpRequestOptionsKey<TimeSpan?>(TimeoutPropertyKey), out var value) && value.HasValue)
			return value.Value;

		return null;
	}

	public static void EnsureHeadersForVersioning(this HttpRequestMessage request)
	{
		// TryAddWithoutValidation skips header format checks. The values come from MAUI's device
		// info and version tracking for the running app.
		request.Headers.TryAddWithoutValidation("os_version", DeviceInfo.Current.VersionString);
		request.Headers.TryAddWithoutValidation("os_type", DeviceInfo.Current.Platform.ToString());
		request.Headers.TryAddWithoutValidation("app_version", Microsoft.Maui.ApplicationModel.VersionTracking.CurrentVersion);
	}
}
