/*
 * Stand-in for System.DirectoryServices.AccountManagement, which Mono does not have. It is a
 * sign-in service, so it is not rebuilt: ValidateCredentials refuses every sign-in.
 */
namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType
    {
        Machine = 0,
        Domain = 1
    }

    public class PrincipalContext : IDisposable
    {
        public PrincipalContext(ContextType contextType)
        {
        }

        public PrincipalContext(ContextType contextType, string name)
        {
        }

        public void Dispose()
        {
        }

        public bool ValidateCredentials(string userName, string password)
        {
            return false;
        }
    }
}
