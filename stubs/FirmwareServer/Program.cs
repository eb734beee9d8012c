// Stand-in for the firmware web service, used by the app through the environment variable
// FW_UPGRADE_HOST=http://127.0.0.1:PORT. Serves GET /fleetservices/Mobility/account?CR300A_Request={json}
// and GET /firmware.bin?f=1. Options: --port N (5080), --version N (200), --size N (payload bytes, 1000).

using System;
using System.Buffers.Binary;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;

namespace FirmwareServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 5080;
            uint version = 200;
            int size = 1000;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--version": version = uint.Parse(args[i + 1]); break;
                    case "--size": size = int.Parse(args[i + 1]); break;
                    default: Console.Error.WriteLine("Unknown option " + args[i]); return 2;
                }
            }

            string baseUrl = "http://127.0.0.1:" + port;
            byte[] image = BuildImage(version, size);

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(baseUrl + "/");
            listener.Start();
            Console.WriteLine("Firmware server on {0} (version {1})", baseUrl, version);

            // Ctrl+C or SIGTERM closes the listener, which ends the loop below.
            bool stopping = false;
            Action<PosixSignalContext> onSignal = c => { c.Cancel = true; stopping = true; listener.Close(); };
            using PosixSignalRegistration sigInt = PosixSignalRegistration.Create(PosixSignal.SIGINT, onSignal);
            using PosixSignalRegistration sigTerm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, onSignal);
            while (!stopping)
            {
                try
                {
                    Handle(listener.GetContext(), version, baseUrl, image);
                }
                catch (Exception ex)
                {
                    if (!stopping)
                    {
                        Console.WriteLine("Error: " + ex.Message);
                    }
                }
            }
            Console.WriteLine("Firmware server stopped");
            return 0;
        }

        private static void Handle(HttpListenerContext context, uint version, string baseUrl, byte[] image)
        {
            HttpListenerRequest request = context.Request;
            HttpListenerResponse response = context.Response;
            Console.WriteLine("{0} {1}", request.HttpMethod, request.Url.PathAndQuery);
            string path = request.HttpMethod == "GET" ? request.Url.AbsolutePath : "";
            int status = 404;
            string contentType = "text/plain";
            byte[] body = Encoding.UTF8.GetBytes("Not found");
            if (path == "/fleetservices/Mobility/account")
            {
                status = 400;
                body = Encoding.UTF8.GetBytes("Missing or bad CR300A_Request");
                if (IsJsonObject(request.QueryString["CR300A_Request"]))
                {
                    status = 200;
                    contentType = "application/json";
                    body = JsonSerializer.SerializeToUtf8Bytes(new { Key = version, Path = baseUrl });
                }
            }
            else if (path == "/firmware.bin")
            {
                status = 200;
                contentType = "application/octet-stream";
                body = image;
            }
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        private static bool IsJsonObject(string json)
        {
            try
            {
                using JsonDocument doc = JsonDocument.Parse(json ?? "");
                return doc.RootElement.ValueKind == JsonValueKind.Object;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        private static byte[] BuildImage(uint version, int size)
        {
            // The payload is a generated byte pattern rather than real firmware, though its header
            // still carries the given version and a CRC-32 of that payload.
            byte[] image = new byte[24 + size];
            for (int i = 0; i < size; i++)
            {
                image[24 + i] = (byte)((i * 7 + 3) & 0xFF);
            }
            // Header: magic, payload length, 4 free bytes, timestamp, version, CRC-32 of the payload.
            uint[] header = { 0xAA55AA55, (uint)size, 0, (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds(), version, Crc32(image, 24, size) };
            for (int i = 0; i < header.Length; i++)
            {
                BinaryPrimitives.WriteUInt32LittleEndian(image.AsSpan(i * 4, 4), header[i]);
            }
            return image;
        }

        private static uint Crc32(byte[] data, int offset, int count)
        {
            uint crc = 0xFFFFFFFF;
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return ~crc;
        }
    }
}
