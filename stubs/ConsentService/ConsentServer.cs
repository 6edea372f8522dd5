// Stand-in for the consent service that EuConsentControl asks (http://consent.example/geo/iseu.php): a small
// HTTP server on this machine's loopback that answers "1" when the country it is started for is in the EU,
// else "0". The game reaches it as its proxy, through the setting http_proxy.
// Start: dotnet run --project stubs/ConsentService -- COUNTRY PORT   (COUNTRY a two-letter code, as DE)
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

public class ConsentServer
{
    static readonly string[] EuCountries = { "AT", "BE", "BG", "CY", "CZ", "DE", "DK", "EE", "ES", "FI", "FR", "GR", "HR", "HU",
        "IE", "IT", "LT", "LU", "LV", "MT", "NL", "PL", "PT", "RO", "SE", "SI", "SK" };

    readonly TcpListener listener;
    readonly string answer;

    /// <summary>Port 0 takes a free port.</summary>
    public ConsentServer(string country, int port)
    {
        answer = Array.IndexOf(EuCountries, country.ToUpperInvariant()) >= 0 ? "1" : "0";
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Task.Run(Serve);
    }

    public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

    async Task Serve()
    {
        while (true)
        {
            using (var client = await listener.AcceptTcpClientAsync())
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream);
                while (!string.IsNullOrEmpty(await reader.ReadLineAsync())) { }
                var writer = new StreamWriter(stream);
                await writer.WriteAsync("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: 1\r\nConnection: close\r\n\r\n" + answer);
                await writer.FlushAsync();
            }
        }
    }

    public static void Main(string[] args)
    {
        var server = new ConsentServer(args[0], int.Parse(args[1]));
        Console.WriteLine("consent service for " + args[0] + " on 127.0.0.1:" + server.Port + ", answering " + server.answer);
        Thread.Sleep(Timeout.Infinite);
    }
}
