/*
 * Contract mapping a given path string to another string through GetPath.
 */
namespace QRMobile.Infrastructure
{
    public interface IBaseUrl
    {
        string GetPath(string path);
    }
}
