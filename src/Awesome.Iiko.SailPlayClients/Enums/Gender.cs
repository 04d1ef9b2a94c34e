/*
 * Gender codes, with None as 0, the enum's default value.
 */
namespace Awesome.Iiko.SailPlayClients.Enums
{
    public enum Gender
    {
        None = 0,
        Male = 1,
        Female = 2
    }
}
