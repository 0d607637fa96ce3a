/*
 * Holds an integer Id, name, company, a string array of roles and a nested Permission object.
 */
namespace Dalvato.renrelor
{
    class User
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Company { get; set; }
        public string[] Roles { get; set; }
        public Permission Permissions { get; set; }
    }
}
