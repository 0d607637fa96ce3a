/*
 * Holds three settable strings: name, phone and email, with no behaviour.
 */
namespace Dalvato.renrelor
{
    class Contact
    {
        public string Name { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
    }
}
