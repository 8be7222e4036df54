/*
 * Tests an HRESULT-style status: zero or any positive value counts as success.
 */
namespace Setup.Bootstrapper 
{
    internal class Hresult
    {
        public static bool Succeeded(int status)
        {
            return (0 <= status);
        }
    }
}
