/*
 * Declares an asynchronous scan operation whose task completes with a string result.
 */
using System.Threading.Tasks;

namespace RenraZo.QRServis
{
    public interface IQrScanningService
    {
        Task<string> ScanAsync();
    }
}
