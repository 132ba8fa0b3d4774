// Stands in for WelviLin's telemetry server, which is not available here: it listens on
// http://localhost:5080/, prints each posted body on one line and answers 204.
using System;
using System.IO;
using System.Net;

var listener = new HttpListener();
listener.Prefixes.Add("http://localhost:5080/");
listener.Start();
Console.WriteLine("Listening on http://localhost:5080/");
while (true)
{
    var context = listener.GetContext();
    using (var reader = new StreamReader(context.Request.InputStream))
    {
        Console.WriteLine(reader.ReadToEnd().ReplaceLineEndings(" "));
    }

    context.Response.StatusCode = 204;
    context.Response.Close();
}
