// Stand-in for the phone's web browser (IExplorer.exe): writes the address it was
// asked to open on its standard output and exits.
using System;

class IExplorer
{
    static void Main(string[] args)
    {
        Console.WriteLine(string.Join(" ", args));
    }
}
