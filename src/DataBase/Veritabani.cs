/*
 * Holds one asynchronous SQLite connection over the given file path. It exposes read, save and
 * delete-all calls for three tables: settings, stocks and customers. The constructor blocks until
 * every table exists, so later calls can assume the tables are present.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RenraZo.Modull;
using SQLite;

namespace RenraZo.DataBase
{
    /// <summary>The local SQLite store: the settings row, the downloaded stocks and customers.</summary>
    public class Veritabani
    {
        readonly SQLiteAsyncConnection baglanti;

        public Veritabani(string yol)
        {
            baglanti = new SQLiteAsyncConnection(yol);
            // Wait blocks the caller until each table is created. Creating a table that already
            // exists keeps its rows.
            baglanti.CreateTableAsync<Ayar2>().Wait();
            baglanti.CreateTableAsync<StokVT2>().Wait();
            baglanti.CreateTableAsync<CarilerKayit2>().Wait();
        }

        public Task<List<Ayar2>> VerileriGetirAsync() => baglanti.Table<Ayar2>().ToListAsync();

        /// <summary>
        /// Yields null when no row has this ID. Callers that use the result directly need an ID
        /// that exists.
        /// </summary>
        public Task<Ayar2> IDileGetirAsync(int id) => baglanti.Table<Ayar2>().Where(i => i.ID == id).FirstOrDefaultAsync();

        /// <summary>
        /// The ID decides between insert and update: 0 inserts a new row, any other value updates
        /// the row with that ID.
        /// </summary>
        public Task<int> KaydetAsync(Ayar2 ayar) => ayar.ID != 0 ? baglanti.UpdateAsync(ayar) : baglanti.InsertAsync(ayar);

        public Task<List<StokVT2>> VerileriGetirStoklarAsync() => baglanti.Table<StokVT2>().ToListAsync();

        /// <summary>
        /// Appends the rows without clearing the table first. To replace the stored stocks, call
        /// SilStoklarAsync before this.
        /// </summary>
        public Task<int> KaydetStoklarAsync2(List<StokVT2> stoklar) => baglanti.InsertAllAsync(stoklar);

        public Task<int> SilStoklarAsync() => baglanti.DeleteAllAsync<StokVT2>();

        public Task<List<CarilerKayit2>> VerileriGetirCariAsync() => baglanti.Table<CarilerKayit2>().ToListAsync();

        public Task<CarilerKayit2> IDileCariGetirAsync(int id) => baglanti.Table<CarilerKayit2>().Where(i => i.ID == id).FirstOrDefaultAsync();

        public Task<int> KaydetCariAsync(CarilerKayit2 cari) => cari.ID != 0 ? baglanti.UpdateAsync(cari) : baglanti.InsertAsync(cari);

        public Task<int> SilCariAsync() => baglanti.DeleteAllAsync<CarilerKayit2>();
    }
}
