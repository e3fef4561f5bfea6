/*
 * Sends a request body to a server or URL and turns the reply into a Message. HTTP addresses go
 * through the local HttpWebRequest built by CreateRequest, and ReadResponse reads the reply back;
 * other server addresses go through TcpManager. The server overload of Invoke can retry and can
 * swap servers through CheckConnectionAndExchange, while InvokeHandler makes one attempt. The URL
 * overload follows 302 redirects, and InvokeCR runs Unity's WWW inside a coroutine. Failures are
 * rethrown wrapped with the elapsed duration and the URL.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

using Drarorel.Collections;
using Drarorel.Utilities;

using Drarorel.Communication;
using Drarorel.Context;
using Drarorel.Framework.Net;
using Drarorel.Framework.Net.Sockets;
using Drarorel.Runtime.Services;
using Drarorel.Net.Http;
using Drarorel.Diagnostics;
using Drarorel.Diagnostics.Configuration;

namespace Drarorel.Net.Communication
{
	public class ClientCommunicationProvider : ICommunicationProvider
	{
		/// <summary>
		/// The retry test is ++repeatCounter &lt; retryCount. With 2, the first failure (counter 1)
		/// may be retried and the second (counter 2) is always thrown.
		/// </summary>
		private int retryCount = 2;
		
		public ClientCommunicationProvider()
		{
		}
	
		#region ICommunicationProvider implementation
		/// <summary>
		/// Sends to a raw URL and follows 302 redirects by looping with the new location; a
		/// non-HTTP URL is not supported and throws.
		/// </summary>
		public Message Invoke(string url, HeaderTable headers, byte[] inputBytes)
		{
			DateTime startTime = DateTime.UtcNow;

			Exception prevException = null;

			int repeatCounter = 0;

			Message response = Message.Empty;

			HttpWebRequest httpWebHRequest = null;
			
			while (true)
			{
				ICommunicator connection = null;
				
				try
				{
					// A null body becomes StreamUtil.Empty, which the hasContent test treats as no
					// content, so the request goes out as a GET.
					if (inputBytes == null) { inputBytes = StreamUtil.Empty; }
					
					if (IsHttp(url))
					{
						bool hasContent = StreamUtil.IsNotNullOrEmpty(inputBytes);

						// Each pass pops its own connection for the current URL, and the finally
						// block disposes it, so a redirect pass starts with a fresh connection.
						connection = ConnectionManager.Pop(url);						
						httpWebHRequest = CreateRequest(connection, headers);
						httpWebHRequest.Method = hasContent ? "POST" : "GET";
						httpWebHRequest.AcceptGzip = true;
						httpWebHRequest.Write(inputBytes);
						
						ConnectionManager.OnBeginAction(httpWebHRequest.connection, CommunicationSection.Instance.TimeoutConnect);
						
						string redirectUrl;
						ConnectionFallbackData fallbackData;
						ConnectionState connectionState = httpWebHRequest.connection.Connect(out redirectUrl, out fallbackData);
						
						ConnectionManager.OnEndAction(httpWebHRequest.connection);
						
						// GetResponseUrl puts only the path and query in the request line. The
						// response is disposed when this block ends, including on the redirect
						// continue.
						using (HttpWebResponse httpWebResponse = httpWebHRequest.GetResponseUrl())
						{
							if (httpWebResponse == null)
							{
								throw ExceptionUtil.Create(new Exception("Error sending request!"), new Item("DURATION", DateTimeUtil.ToDurationString(startTime)), new Item("URL", url));
							}
						
							if (httpWebResponse.responseStream == null)
							{
								// null body allowed only for redirect response (302) or for Not Modified response (304)
								// otherwise as error
								if (httpWebResponse.statusCode == HttpStatusCode.Redirect)
								{							
									// A 302 without a Location header does not throw; like a 304,
									// it falls through to ReadResponse.
									string location = httpWebResponse.Headers.GetString("Location", false);
									if (StringUtil.IsNotNullOrEmpty(location))
									{
										// The loop restarts with the Location value as the new
										// URL. Nothing counts the hops, so the loop ends only by
										// returning or throwing.
										url = location;
										
										if (httpWebHRequest.connection != null)
										{
											httpWebHRequest.connection.Dispose();
										}
										
										continue;
									}
								}
								else if (httpWebResponse.statusCode != HttpStatusCode.NotModified)
								{
									throw ExceptionUtil.Create(new Exception("Error sending request!"), new Item("DURATION", DateTimeUtil.ToDurationString(startTime)), new Item("URL", url));
								}
							}
														
							response = ReadResponse(httpWebResponse);
							
							return response;
						}
					}
					// Reached only for non-HTTP URLs. The catch below wraps this exception with
					// the duration and URL like any other failure.
					throw new NotSupportedException("Only http urls are supported!");
				}
				catch (Exception e)
				{
					response.Dispose();

                    if (++repeatCounter < retryCount && RepeatRequest(startTime, headers))
					{
						prevException = e;
					}
					
					throw ExceptionUtil.Create(e, new Item("DURATION", DateTimeUtil.ToDurationString(startTime)), new Item("URL", url), new Item("EXCEPTION_PREV", prevException == null ? string.Empty : prevException.Message));
				}
				finally
				{
					// Runs after every pass, including the redirect continue and the successful
					// return.
					if (httpWebHRequest != null && httpWebHRequest.connection != null)
					{
						httpWebHRequest.connection.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Coroutine variant using Unity's WWW; the input bytes are sent as the request body, and
		/// null input issues a body-less request.
		/// </summary>
		public System.Collections.IEnumerator InvokeCR(string url, HeaderTable headers, byte[] inputBytes, Action<Message> callback)
		{
			// Yielding the WWW object suspends the coroutine until the download finishes.
			var www = new UnityEngine.WWW(url, inputBytes, headers);
			yield return www;
			HeaderTable responseHeaders = new HeaderTable();

			responseHeaders.InsertRange(www.responseHeaders, false, false);
			Message result;
			// Any non-empty error text gives a 500 Message with no body. Otherwise the result is
			// reported as 200 with the downloaded bytes, and the actual status is not read.
			if (StringUtil.IsNotNullOrEmpty(www.error)) // error
				result = new Message(HttpStatusCode.InternalServerError, responseHeaders, (BinaryStream)null);
			else
				result = new Message(HttpStatusCode.OK, responseHeaders, www.bytes, Encoding.Default);
			
			callback(result);
		}

		/// <summary>
		/// Sends to a server and allows at most one retry. A failed attempt is repeated only when
		/// retryCount and RepeatRequest allow it and the connection settings report Changing. In
		/// that case CheckConnectionAndExchange may replace server before the next pass.
		/// </summary>
		public Message Invoke(IServer server, HeaderTable headers, byte[] inputBytes, ConnectionFallbackData fallbackData)
		{
			DateTime startTime = DateTime.UtcNow;
			
			Exception prevException = null;
			int repeatCounter = 0;
			
			// Starts as an empty 200 Message, so the catch block always has an object to dispose.
			Message response = new Message(HttpStatusCode.OK, (HeaderTable)null, (BinaryStream)null);

			// HttpWebRequest marks a communicator's Error as Fault when a send fails, so a
			// connection that still carries such an error is closed before the first attempt.
			if (server.GetConnection(true).Error != SocketError.Success)
			{
				server.CloseConnection();
			}

			while (true)
			{
				try
				{
					ConnectionMonitor.OnRequest(server, headers);

					if (inputBytes == null) { inputBytes = StreamUtil.Empty; }

					// Each attempt waits for the server manager's next check, which connects the
					// endpoint again if it was closed; if connection settings are changing, a
					// possibly different server is swapped in before sending.
					if (ContextContainer.CommunicatorSettings.WaitForNextEnsure(this) == ConnectionStatus.Changing)
					{
						CheckConnectionAndExchange(ref server, headers);
					}
	
					if (IsHttp(server.SecuredUri))
					{
						bool hasContent = StreamUtil.IsNotNullOrEmpty(inputBytes);
						// The connection is fetched again on each pass, so after an exchange the
						// new server's connection is used.
						HttpWebRequest httpWebHRequest = CreateRequest(server.GetConnection(true), headers); // request for current service type
						httpWebHRequest.Method = hasContent ? "POST" : "GET";

						httpWebHRequest.AcceptGzip = true;
						httpWebHRequest.Write(inputBytes);

						try
						{
							using (var httpWebResponse = httpWebHRequest.GetResponse(fallbackData))
							{
								// An empty reply from an address containing "events" anywhere is
								// not an error; the loop ends with a 410 Gone Message that has no
								// body. Any other empty reply throws into the retry logic.
								if (httpWebResponse == null || httpWebResponse.responseStream == null)
								{
									if (StringUtil.Contains(server.SecuredUri, "events"))
									{
										response = new Message(HttpStatusCode.Gone, new HeaderTable(), (BinaryStream)null);
										break;
									}
									else
									{
										throw ExceptionUtil.Create(new Exception("Error sending request!"),
																	new Item("DURATION", DateTimeUtil.ToDurationString(startTime)),
																	new Item("RID", headers.RequestID),
																	new Item("URL", server.SecuredUri));
									}
								}
	
								response = ReadResponse(httpWebResponse);
							}
						}
						catch (Exception)
						{
							// The server connection is closed and the request's communicator
							// disposed before rethrowing, so the next attempt does not reuse this
							// socket.
							server.CloseConnection();
							httpWebHRequest.connection.Dispose();
							
							throw;
						}
						
						break;
					}
	
					try
					{
						response = TcpManager.GetResponse(server, headers, inputBytes);
						break;
					}
					catch (Exception)
					{
						server.CloseConnection();
						throw;
					}
				}
				catch (Exception e)
				{
					// RELEASE RESPONSE AS A RESPONSE STREAM
					response.Dispose();

					// Worked case with retryCount 2. The first failure sets the counter to 1; it
					// retries only if RepeatRequest agrees, the settings are Changing and a
					// connected server is found. If the settings are not Changing, execution falls
					// through and throws. A second failure makes the counter 2 and always throws.
					if (++repeatCounter < retryCount && RepeatRequest(startTime, headers))
					{
						prevException = e;
						Logger.WriteWarning(e, "ClientCommunicationProvider.Invoke", "Error invoking method " + headers.ServiceMethod + " RQ" + headers.RequestID + "! Retrying attempt...");

						// check if session is still valid								
						if (ContextContainer.CommunicatorSettings.WaitForNextEnsure(this) == ConnectionStatus.Changing)
						{
							if (!CheckConnectionAndExchange(ref server, headers))
							{
								// When no connected server is available, the caller gets an
								// HttpException with MovedPermanently and ServerInvalid set,
								// wrapping the original failure.
								throw new HttpException(HttpStatusCode.MovedPermanently, "ServerObjectInstanceInvalid", true, ExceptionUtil.Create(e, new Item("DURATION", DateTimeUtil.ToDurationString(startTime)), new Item("URL", server.SecuredUri), new Item("RID", headers.RequestID), new Item("EXCEPTION_PREV", prevException == null ? string.Empty : prevException.Message)));
							}

							continue;
						}
					}

					throw ExceptionUtil.Create(e, new Item("DURATION", DateTimeUtil.ToDurationString(startTime)), new Item("URL", server.SecuredUri), new Item("RID", headers.RequestID), new Item("EXCEPTION_PREV", prevException == null ? string.Empty : prevException.Message));
				}
			}

			return response;
		}
		
		/// <summary>
		/// Single-attempt form of the server Invoke: no retry, no settings wait, no server
		/// exchange. An empty reply is always an error, even for events addresses.
		/// </summary>
		public Message InvokeHandler(IServer server, HeaderTable headers, byte[] inputBytes, ConnectionFallbackData fallbackData)
		{
			DateTime startTime = DateTime.UtcNow;
			Message response = Message.Empty;

			try
			{
				ConnectionMonitor.OnRequest(server, headers);

				if (inputBytes == null) { inputBytes = StreamUtil.Empty; }

				if (IsHttp(server.SecuredUri))
				{
					bool hasContent = StreamUtil.IsNotNullOrEmpty(inputBytes);
					HttpWebRequest httpWebHRequest = CreateRequest(server.GetConnection(true), headers); // request for current service type
					httpWebHRequest.Method = hasContent ? "POST" : "GET";

					httpWebHRequest.AcceptGzip = true;
					httpWebHRequest.Write(inputBytes);
					
					try
					{
						using (var httpWebResponse = httpWebHRequest.GetResponse(fallbackData))
						{
							if (httpWebResponse == null || httpWebResponse.responseStream == null)
							{
								throw ExceptionUtil.Create(new Exception("Error sending handler request!"),
															new Item("DURATION", DateTimeUtil.ToDurationString(startTime)),
															new Item("URL", httpWebHRequest.Uri.ToString()));
							}
	
							response = ReadResponse(httpWebResponse);
							
							return response;
						}
					}
					catch (Exception)
					{
						server.CloseConnection();
						httpWebHRequest.connection.Dispose();
						
						throw;
					}
				}

				try
				{
					response = TcpManager.GetResponse(server, headers, inputBytes);
					
					return response;
				}
				catch (Exception)
				{
					server.CloseConnection();
					throw;
				}
			}
			catch (Exception e)
			{
				// RELEASE RESPONSE AS A RESPONSE STREAM
				response.Dispose();
				throw ExceptionUtil.Create(e, new Item("DURATION", DateTimeUtil.ToDurationString(startTime)));
			}
		}
		#endregion

		#region Implementation
		/// <summary>
		/// A plain prefix test, so https addresses also take the HttpWebRequest path.
		/// </summary>
		protected bool IsHttp(string url)
		{
			return StringUtil.StartsWith(url, "http");
		}

		/// <summary>
		/// Returns true when the current connection is connected. Otherwise, for non-HTTP servers
		/// only, it stores the replacement from CommunicatorSettings.Exchange in the caller's
		/// variable, even when that replacement is not connected, and returns whether it is
		/// connected. An unconnected HTTP server gives false without an exchange.
		/// </summary>
		private bool CheckConnectionAndExchange(ref IServer server, HeaderTable headers)
		{
			if (server.GetConnection(false) != null && server.GetConnection(false).Connected)
			{
				return true;
			}
			else if (!IsHttp(server.SecuredUri)) // do not exchange for http server
			{
				server = ContextContainer.CommunicatorSettings.Exchange(server, true);
				if (server.GetConnection(false) != null && server.GetConnection(false).Connected)
				{
					Logger.WriteDebug("ClientCommunicationProvider.Invoke", "Exchange of server for method " + headers.ServiceMethod + " RQ" + headers.RequestID + " performed from tcp connection to " + (IsHttp(server.SecuredUri) ? "http" : "tcp"));
                    return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// A repeat is refused when the headers disable it, for the Tracing.Send method, and when a
		/// testOK, testSessionOK or HN header is present.
		/// </summary>
		private bool RepeatRequest(DateTime startTime, HeaderTable headers)
		{
			if (!headers.RepeatIfFails)
			{
				return false;
			}
			
			if (StringUtil.IsEquals(headers.ServiceMethod, "Tracing.Send", true))
			{
				return false;
			}
			
			if (headers.ContainsKey("testOK") || headers.ContainsKey("testSessionOK") || headers.ContainsKey("HN"))
			{
				return false;
			}
							
			return true;
		}

		/// <summary>
		/// Content-Type and User-Agent go through their properties. Content-Length is skipped
		/// because GetResponseInternal derives it from the body. Any other header is set as is, and
		/// a failure is rethrown carrying the header name and value.
		/// </summary>
		private HttpWebRequest CreateRequest(ICommunicator client, HeaderTable headers)
		{
			HttpWebRequest request = new HttpWebRequest(client, headers.TimeoutMillis);

			foreach (string header in headers.Keys)
			{
				switch (header)
				{
					case "Content-Type":
						request.ContentType = headers.GetString(header, false);
						break;

					case "User-Agent":
						request.UserAgent = headers.GetString(header, false);
						break;

					case "Content-Length":
						break;
						
					case "HN":
					
						// A non-empty HN rewrites the request URI instead of becoming a header.
						// Every "/events" is replaced by the value, or the value is appended when
						// "/events" is absent. For example, a URI ending "/events" with value "/x"
						// ends up ending "/x".
						string hostname = headers.GetString(header, false);
						if (StringUtil.IsNotNullOrEmpty(hostname))
						{
							string currentUri = request.Uri.ToString();
							
							if (currentUri.Contains("/events"))
							{
								currentUri = currentUri.Replace("/events", hostname);
							}
							else
							{
                                currentUri = currentUri + hostname;
							}
							
							request.Uri = new System.Uri(currentUri);
						}
						
						break;

					default:
						try
						{
							if (header.Length == 2)
							{
								request.SetHeader(header, headers.GetString(header, false));
							}
							else
							{
								request.SetHeader(header, headers.GetString(header, false));
							}
						}
						catch (Exception ex)
						{
							throw ExceptionUtil.Create(ex, new Item("HEADER_NAME", header), new Item("HEADER_VALUE", headers.GetString(header, false)));
						}
						
						break;
				}
			}

			return request;
		}

		/// <summary>
		/// With a positive Content-Length, exactly that many bytes are copied; otherwise the stream
		/// is read byte by byte until the end. An empty or absent body leaves the Message body
		/// null. No encoding is set for a missing or gzip content encoding; any other name goes to
		/// Encoding.GetEncoding, which throws for an unknown name.
		/// </summary>
		private Message ReadResponse(HttpWebResponse httpResponse)
		{
			BinaryStream stream = null;

			using (var httpResponseStream = httpResponse.GetResponseStream())
			{
				if (httpResponse.ContentLength > 0)
				{
					
					stream = BinaryStream.GetFactory();
					string encoding = httpResponse.ContentEncoding;
					stream.Encoding = StringUtil.IsNullOrEmpty(encoding) || string.CompareOrdinal(encoding, "gzip") == 0 ? null : Encoding.GetEncoding(encoding);
					
					stream.WriteFrom(httpResponseStream, httpResponse.ContentLength);
				}
				else if (httpResponseStream != null)
				{
					// Reading one byte first separates an empty body from a non-empty one, so no
					// BinaryStream is created for an empty reply.
					int value = httpResponseStream.ReadByte();
					
					if (value != -1)
					{
						stream = BinaryStream.GetFactory();
						string encoding = httpResponse.ContentEncoding;
						stream.Encoding = StringUtil.IsNullOrEmpty(encoding) || string.CompareOrdinal(encoding, "gzip") == 0 ? null : Encoding.GetEncoding(encoding);
						stream.WriteByte((byte) value);
							
						while ((value = httpResponseStream.ReadByte()) != -1)
						{
							stream.WriteByte((byte) value);
						}
					}
				}
			}
			
			return new Message(httpResponse.StatusCode, httpResponse.Headers, stream);
		}
		#endregion
		
	}
}
