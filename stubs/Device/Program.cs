// The phone's command line: launches the app and takes commands from standard input, one a line, printing the screen after each.
using System;

namespace PhoneDevice
{
    static class Program
    {
        static void Main(string[] args)
        {
            var phone = Phone.Launch(args);
            Console.WriteLine(phone.Screen());
            string line;
            while (!phone.Closed && (line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                if (Console.IsInputRedirected)
                {
                    Console.WriteLine("> " + line);
                }
                Console.WriteLine();
                Console.WriteLine(phone.Run(line));
            }
            phone.Quit();
        }
    }
}
