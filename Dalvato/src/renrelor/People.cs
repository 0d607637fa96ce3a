/*
 * Holds name, age and location as settable strings; Age is text.
 */
namespace Dalvato.renrelor
{
    class People
    {
        public string Name { get; set; }
        public string Age { get; set; }
        public string Location { get; set; }
    }
}
