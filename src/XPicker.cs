/*
 * Declares a Picker subclass with no members of its own.
 */
using Xamarin.Forms;

namespace RenraZo
{
    public class XPicker : Picker
    {
    }
}
