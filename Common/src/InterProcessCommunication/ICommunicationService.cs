/*
 * Cross-process calls to log text, set a progress maximum and step it.
 */
namespace Common.InterProcessCommunication
{
    public interface ICommunicationService
    {
        void AddToLog(string text);

        void InitProgressBar(int maximum);

        void SetProgressBarValue();
    }
}
