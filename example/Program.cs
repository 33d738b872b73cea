// Starts the host with the mods and reads lines from standard input, printing what each does.
using System;
using System.IO;
using Example;

string dataPath = args.Length > 1 && args[0] == "--data" ? args[1] : Path.Combine(Environment.CurrentDirectory, "data");
var session = new ExampleSession(dataPath, Console.WriteLine);
Console.WriteLine($"started; data in {dataPath}; type a verb, a .client or /server command, or # for a comment");
string? line;
while ((line = Console.ReadLine()) != null)
{
    if (line.StartsWith("#") || line.Trim().Length == 0) continue;
    Console.WriteLine("> " + line);
    session.Run(line);
}
