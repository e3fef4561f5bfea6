// Stands in for the game's server, which can't be had here. Usage: GameServer [port] [content.json] [config.xml]
// The address comes from the client's own platform config (communication/http uri); a port given here overrides it.
using System;
using System.IO;
using System.Threading;
using System.Xml;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string dir = AppContext.BaseDirectory;
            string content = args.Length > 1 ? args[1] : Path.Combine(dir, "content.json");
            string config = args.Length > 2 ? args[2] : Path.Combine(dir, "platform_local.xml.txt");
            XmlDocument xml = new XmlDocument();
            xml.Load(config);
            Uri uri = new Uri(((XmlElement)xml.SelectSingleNode("//drarorel/communication/http")).GetAttribute("uri"));
            int port = args.Length > 0 ? int.Parse(args[0]) : uri.Port;
            using (HttpFront front = new HttpFront(new Server(File.ReadAllText(content)), uri.Host, port))
            {
                Console.WriteLine("game server stand-in listening on " + front.BaseUrl);
                Console.Out.Flush();
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
