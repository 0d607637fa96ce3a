/*
 * Holds two settable string arrays, Docs and Digitalacademy, with no behaviour.
 */
namespace Dalvato.renrelor
{
    class Permission
    {
        public string[] Docs { get; set; }
        public string[] Digitalacademy { get; set; }
    }
}
