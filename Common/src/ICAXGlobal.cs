/*
 * Declares shared services: a replaceable log, a MessageBoxA and the product name.
 */
namespace Common
{
    public interface ICAXGlobal
    {
        ILogFile LogFile { get; set; }

        MessageBoxA MessageBox { get; }

        string GetProductName();
    }
}
