/*
 * Declares an Entry subclass that adds nothing and inherits all behavior.
 */
namespace RenraZo.Controls
{
    public class XEntry : Xamarin.Forms.Entry
    {
    }
}
