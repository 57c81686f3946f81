// Stand-in for the program's update server: a small HTTP server on 127.0.0.1. It answers
// GET /?product=NAME with the update record of a product it was told about (Publish), in the
// form UpdateChecker reads: key=value entries joined by the separator, where the keys and the
// separator are the StringDecoder stand-in's tokens. Unknown products and other requests get 404.
// Standalone: mcs -d:UPDATE_SERVER stubs/UpdateServer.cs stubs/StringDecoder.cs -out:update-server.exe
//             mono update-server.exe PORT PRODUCT VERSION
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

internal sealed class UpdateServer : IDisposable
{
  private readonly TcpListener listener;
  private readonly Dictionary<string, string> versions = new Dictionary<string, string>();

  // Port 0 takes a free port.
  internal UpdateServer(int port)
  {
    listener = new TcpListener(IPAddress.Loopback, port);
    listener.Start();
    Thread thread = new Thread(Serve);
    thread.IsBackground = true;
    thread.Start();
  }

  internal string Url
  {
    get { return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/"; }
  }

  internal void Publish(string product, string version)
  {
    lock (versions)
      versions[product] = version;
  }

  public void Dispose()
  {
    listener.Stop();
  }

  private void Serve()
  {
    while (true)
    {
      TcpClient client;
      try
      {
        client = listener.AcceptTcpClient();
      }
      catch (SocketException)
      {
        return;
      }
      catch (ObjectDisposedException)
      {
        return;
      }
      using (client)
      using (NetworkStream stream = client.GetStream())
      {
        StreamReader reader = new StreamReader(stream, Encoding.ASCII);
        string[] requestLine = (reader.ReadLine() ?? string.Empty).Split(' ');
        while (!string.IsNullOrEmpty(reader.ReadLine()))
        {
        }
        string body = requestLine.Length == 3 && requestLine[0] == "GET" ? Answer(requestLine[1]) : null;
        byte[] content = Encoding.UTF8.GetBytes(body ?? "not found");
        byte[] head = Encoding.ASCII.GetBytes((body != null ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") +
          "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
        stream.Write(head, 0, head.Length);
        stream.Write(content, 0, content.Length);
      }
    }
  }

  // The record for "/?product=NAME", or null.
  private string Answer(string target)
  {
    string prefix = "/?product=";
    if (!target.StartsWith(prefix))
      return null;
    string product = Uri.UnescapeDataString(target.Substring(prefix.Length).Replace('+', ' '));
    string version;
    lock (versions)
      if (!versions.TryGetValue(product, out version))
        return null;
    string separator = StringDecoder.Decode(-1375337979);
    return StringDecoder.Decode(-1375316545) + "=" + version + separator +
      StringDecoder.Decode(-1375316482) + "=" + Url + "download/" + Uri.EscapeDataString(product) + "/" + version + separator +
      StringDecoder.Decode(-1375315384) + "=" + Url;
  }

#if UPDATE_SERVER
  private static void Main(string[] args)
  {
    UpdateServer server = new UpdateServer(int.Parse(args[0]));
    server.Publish(args[1], args[2]);
    Console.WriteLine(server.Url);
    Thread.Sleep(Timeout.Infinite);
  }
#endif
}
