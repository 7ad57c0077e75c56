// Stand-in for the DrDump crash report service, which can't be reached from here: it keeps the
// reports it is sent in memory, answers as the service does and prints every request's values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace DrDumpStandIn
{
    public class DrDumpServer
    {
        public readonly List<Dictionary<string, string>> Reports = new List<Dictionary<string, string>>();
        readonly HttpListener _listener = new HttpListener();

        public DrDumpServer(string address)
        {
            _listener.Prefixes.Add(address);
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        static void Main(string[] args)
        {
            new DrDumpServer(args.Length > 0 ? args[0] : "http://127.0.0.1:5080/");
            Thread.Sleep(Timeout.Infinite);
        }

        void Listen()
        {
            while (true)
            {
                var context = _listener.GetContext();
                var values = new Dictionary<string, string>();
                Console.WriteLine(context.Request.Url.AbsolutePath);
                foreach (var pair in new StreamReader(context.Request.InputStream).ReadToEnd().Split('&'))
                {
                    var parts = pair.Split('=');
                    values[parts[0]] = Uri.UnescapeDataString(parts[1].Replace('+', ' '));
                    Console.WriteLine("  " + parts[0] + ": " + values[parts[0]]);
                }

                string answer;
                lock (Reports)
                {
                    if (context.Request.Url.AbsolutePath.EndsWith("/SendAnonymousReport"))
                    {
                        Reports.Add(values);
                        answer = (Reports.Count - 1).ToString();
                    }
                    else
                    {
                        foreach (var value in values)
                            Reports[int.Parse(values["id"])][value.Key] = value.Value;
                        answer = context.Request.Url.GetLeftPart(UriPartial.Authority) + "/reports/" + values["id"];
                    }
                }
                using (var writer = new StreamWriter(context.Response.OutputStream))
                    writer.Write(answer);
                context.Response.Close();
            }
        }
    }
}
