/*
 * Declares a class whose constructor and Step method do nothing.
 */
namespace RapidHDL
{
    public class ProgramInterface
    {
        public ProgramInterface()
        {
        }
        public void Step()
        {
        }
    }
}
