// Stand-in for the phone platform (Xamarin.Forms on Android) and its camera scanner, which are not
// rebuilt here: starts the app as the phone would and reads the user's commands from standard input,
// typed or piped, printing what the screen shows and what happens.
using System;
using System.Text;

Console.OutputEncoding = Encoding.UTF8;
Console.InputEncoding = Encoding.UTF8;
Terminal.Platform.Aninda = Console.Write;
Terminal.Platform.Baslat();
Console.Write(Terminal.Platform.Oku());
string satir;
while (!Terminal.Platform.CikisIstendi && (satir = Console.ReadLine()) != null)
{
    if (Console.IsInputRedirected) Console.WriteLine("> " + satir);
    Console.Write(Terminal.Platform.Komut(satir));
}
