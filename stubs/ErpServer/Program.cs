// Stand-in for the ERP's web API (a server that cannot be had here): starts it and prints the address it listens on.
var app = ErpServer.Sunucu.Baslat(args.Length > 0 ? args[0] : "http://127.0.0.1:5080");
Console.WriteLine(ErpServer.Sunucu.Adres(app));
app.WaitForShutdown();
