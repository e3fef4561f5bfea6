/*
 * Sends one request to a server over HTTP or TCP, returns the response message and retries once
 * when allowed. Invoke picks the transport from the URI, builds the HTTP request from the header
 * table in CreateRequest and reads the body in ReadResponse. On failure, RepeatRequest and the
 * connection check decide whether to try again; otherwise the error is rethrown with duration and
 * URL details. The other interface members here throw NotSupportedException.
 */
using Drarorel.Collections;
using Drarorel.Context;
using Drarorel.Framework.Net.Sockets;
using Drarorel.Runtime.Services;
using Drarorel.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Net.Sockets;

namespace Drarorel.Net.Communication
{
  public class ClientCommunicationProvider : ICommunicationProvider
  {
    /// <summary>
    /// Counts attempts, not retries: with 2, a request runs at most twice.
    /// </summary>
    private int retryCount = 2;

    #region ICommunicationProvider implementation

    public void Register(string uri) { throw new NotSupportedException(); }

    public List<CustomTable> GetServicePoints(string uri) { throw new NotSupportedException(); }

    public IAsyncResult BeginInvoke(AsyncCallback cb, AsyncState state, string url, HeaderTable headers, byte[] inputBytes = null) { throw new NotSupportedException(); }

    public Message EndInvoke(IAsyncResult ar) { throw new NotSupportedException(); }

    [Obsolete("Do not use!", true)]
    public Message Invoke(string url, HeaderTable headers, byte[] inputBytes = null)
    {
      throw new NotSupportedException("Do not use!");
    }

    public Message Invoke(IServer server, HeaderTable headers, byte[] inputBytes = null)
    {
      DateTime startTime = DateTime.UtcNow;

      Exception prevEx = null;
      int retryNum = 0;
      // Starts as Message.Empty so the catch can dispose it even when the failure came before any
      // response.
      Message response = Message.Empty;

      while (true)//restart call
      {

        try
        {
          ConnectionMonitor.OnRequest(server, headers);

          if (inputBytes == null)
          {
            // A null body becomes the empty buffer, which makes the request a GET below.
            inputBytes = StreamUtil.Empty;
          }

          // Any URI starting with "http", including "https", goes over HTTP; every other URI goes
          // to TcpManager.
          if (IsHttp(server.SecuredUri))
          {
            bool hasInput = StreamUtil.IsNotNullOrEmpty(inputBytes);

            HttpWebRequest httpRequest = this.CreateRequest(server, headers);
            httpRequest.Method = hasInput ? "POST" : "GET";
            httpRequest.AcceptGzip = true;

            httpRequest.Write(inputBytes);
            using (HttpWebResponse httpResponse = httpRequest.GetResponse())
            {
              if(httpResponse == null || httpResponse.responseStream == null)
              {
                // A missing body is accepted only for URLs containing "events" or for test
                // requests, and these yield a Gone message instead of an error.
                if(httpResponse != null && httpResponse.responseStream == null && (StringUtil.Contains(server.SecuredUri, "events") || headers.ContainsKey("testOK")))
                {
                  response = new Message(HttpStatusCode.Gone, new HeaderTable(), null);
                  break;
                }
                else
                  throw ExceptionUtil.Create(new Exception("Error sending request!"),
                    new Item("DURATION", DateTimeUtil.ToDurationString(startTime)),
                    new Item("URL", server.SecuredUri));
              }

              response = ReadResponse(httpResponse);
            }
          }
          else
          {
            response = TcpManager.GetResponse(server, headers, inputBytes);
          }
        }
        catch (Exception ex)
        {
          response.Dispose();//clean resources

          // Example: the first failure makes retryNum 1, which is below 2, so a repeatable request
          // is retried once the connection reports Online; a second failure makes it 2, and the
          // exception is thrown with the first failure's message attached.
          retryNum++;
          if ( retryNum < this.retryCount && this.RepeatRequest(startTime, headers))
          {
            prevEx = ex;

            if (ContextContainer.CommunicatorSettings.WaitForNextEnsure(this, false) == ConnectionStatus.Online)
            {
              continue;
            }
          }

          throw ExceptionUtil.Create(ex,
            new Item("DURATION", DateTimeUtil.ToDurationString(startTime)),
            new Item("URL", server.SecuredUri),
            new Item("EXCEPTION_PREV", prevEx != null ? prevEx.Message : String.Empty));
        }
        // Leaves the restart loop after a successful attempt; only the continue above repeats it.
        break;
      }

      return response;
    }
    #endregion ICommunicationProvider implementation

    #region Internal methods

    /// <summary>
    /// Requests not marked RepeatIfFails, "Tracing.Send" calls and test requests are not retried.
    /// </summary>
    private bool RepeatRequest(DateTime startTime, HeaderTable headers)
    {
      if (!headers.RepeatIfFails)
      {
        return false;
      }

      if (StringUtil.IsEquals(headers.ServiceMethod, "Tracing.Send"))
      {
        return false;
      }

      if (headers.ContainsKey("testOK"))
      {
        return false;
      }

      return true;
    }

    private HttpWebRequest CreateRequest(IServer server, HeaderTable headers)
    {
      // The connection and timeout come from the server and the headers; the loop then maps each
      // header onto the request.
      HttpWebRequest httpRequest = new HttpWebRequest(server.GetConnection(true), headers.Timeout);

      foreach (string key in headers.Keys)
      {
        switch (key)
        {
          case "Content-Type":
            httpRequest.ContentType = headers.GetString(key);
            // continue moves on to the next header, so the mapped keys skip the generic SetHeader
            // below.
            continue;
          case "User-Agent":
            httpRequest.UserAgent = headers.GetString(key);
            continue;
          // Content-Length is not copied from the table.
          case "Content-Length"://is ignored
            continue;
          case "testOK":
            httpRequest.SetHeader("testOK", "true");
            continue;
        }

        try
        {
          if (key.Length == 2)
          {
            httpRequest.SetHeader(key, headers.GetString(key));
          }
          else
          {
            httpRequest.SetHeader(key, headers.GetString(key));
          }
        }
        catch (Exception ex)
        {
          // A header that the request rejects is rethrown with its name and value.
          throw ExceptionUtil.Create(ex,
            new Item("HEADER_NAME", key),
            new Item("HEADER_VALUE", headers.GetString(key)));
        }
      }
      return httpRequest;
    }

    private Message ReadResponse(HttpWebResponse httpResponse)
    {
      BinaryStream messageBytes = null;

      using (Stream responseStream = httpResponse.GetResponseStream())
      {
        // With a known positive length, exactly that many bytes are copied; otherwise the stream
        // is read byte by byte until it ends.
        if (httpResponse.ContentLength > 0)
        {
          messageBytes = BinaryStream.GetFactory();

          var encoding = httpResponse.ContentEncoding;
          // No encoding is set for gzip or a missing Content-Encoding; any other name is looked up
          // with Encoding.GetEncoding.
          messageBytes.Encoding = StringUtil.IsNullOrEmpty(encoding) || string.CompareOrdinal(encoding, "gzip") == 0 ? null : Encoding.GetEncoding(encoding);
          messageBytes.WriteFrom(responseStream, httpResponse.ContentLength);
        }
        else if (responseStream != null)
        {
          int value = responseStream.ReadByte();
          if (value != -1)
          {
            messageBytes = BinaryStream.GetFactory();
            var encoding = httpResponse.ContentEncoding;
            messageBytes.Encoding = StringUtil.IsNullOrEmpty(encoding) || string.CompareOrdinal(encoding, "gzip") == 0 ? null : Encoding.GetEncoding(encoding);

            messageBytes.WriteByte((byte)value);
            while ((value = responseStream.ReadByte()) != -1)
            {
              messageBytes.WriteByte((byte)value);
            }
          }
        }
      }

      // messageBytes stays null when the body is empty, so the message then carries no body.
      return new Message(httpResponse.StatusCode, httpResponse.Headers, messageBytes);
    }

    protected bool IsHttp(string url)
    {
      return StringUtil.StartsWith(url, "http");
    }

    #endregion Internal methods
  }
}
