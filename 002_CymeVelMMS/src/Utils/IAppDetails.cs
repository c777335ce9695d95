/*
 * Defines a contract through which callers obtain the application's version number as a string.
 */
namespace CymeVel.MMS.Utils
{
    public interface IAppDetails
    {
        string GetVersionNumber();
    }
}
