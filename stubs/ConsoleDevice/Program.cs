// Stand-in for the phone (no Android device can be had here): starts the app on the console.
// --server sets the gym server's address, --data the app's private folder. Type a command a line:
// N taps element N, "N text" types into field N, b goes back, q quits.
using System;
using System.IO;
using System.Text;
using ConsoleDevice;

var server = "http://127.0.0.1:5080/Data/";
var data = Path.Combine(AppContext.BaseDirectory, "device-data");
for (var i = 0; i + 1 < args.Length; i += 2)
{
    if (args[i] == "--server")
    {
        server = args[i + 1];
    }
    else if (args[i] == "--data")
    {
        data = args[i + 1];
    }
}

Console.OutputEncoding = Encoding.UTF8;
using (var phone = new Phone(server, data, screen => Console.WriteLine(Environment.NewLine + screen + "> ")))
{
    string line;
    while ((line = Console.ReadLine()) != null && line.Trim() != "q")
    {
        phone.Send(line);
    }
}
