// Stand-in for the phone: starts the app on the host and reads commands, one a line, printing the
// screen after each. See Host.cs for the commands.
using MauiHost;

var host = Host.Start();
Console.Write(host.Screen());
while (Console.ReadLine() is { } line)
    Console.Write(host.Run(line));
