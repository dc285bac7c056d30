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

    public class PrincipalContext
    {
        public PrincipalContext(ContextType contextType)
        {
        }

        public bool ValidateCredentials(string userName, string password)
        {
            return false;
        }
    }
}
