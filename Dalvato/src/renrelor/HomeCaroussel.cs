/*
 * Holds a single settable Image string and no other state.
 */
namespace Dalvato.renrelor
{
    public class HomeCaroussel
    {
        public string Image { get; set; }
    }
}
