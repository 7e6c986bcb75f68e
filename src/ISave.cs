/*
 * Declares an asynchronous contract for saving a stream under a filename and content type, then
 * viewing it.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace RenraZo
{
    public interface ISave
    {
        Task SaveAndView(String filename, String contentType, MemoryStream stream);
    }
}
