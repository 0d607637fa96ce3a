/*
 * Declares an empty helper class with only a parameterless constructor.
 */
namespace Dalvato.utils
{
    public class TitleHelper
    {
		public TitleHelper()
        {
		}
	}
}
