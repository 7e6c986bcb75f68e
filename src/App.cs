using System;
using System.IO;
using RenraZo.DataBase;
using RenraZo.Modull;
using Xamarin.Forms;

namespace RenraZo
{
    public class App : Application
    {
        static Veritabani database;

        /// <summary>The local store, in the user's local application data folder.</summary>
        public static Veritabani Database
        {
            get
            {
                if (database == null)
                {
                    database = new Veritabani(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RenraZo.db3"));
                }
                return database;
            }
        }

        public App()
        {
            // The pages read the first settings row without a check, so one must exist.
            if (Database.VerileriGetirAsync().Result.Count == 0)
            {
                Database.KaydetAsync(new Ayar2()).Wait();
            }
            MainPage = new MainPage();
        }
    }
}
