/*
 * Declares a class whose only member is an empty public constructor.
 */
namespace RapidHDL.Registered
{
    public class Toggled
    {
        public Toggled()
        {
        }
    }
}
