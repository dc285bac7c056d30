/*
 * Stand-in for Windows' ADSI COM type library (ActiveDs), which no registry serves and Mono lacks.
 * It holds only the three interfaces WinGroupsUsers names; nothing here implements them, as no
 * WinNT directory answers on this machine.
 */
using System.Collections;

namespace ActiveDs
{
    public interface IADsGroup
    {
        string Name { get; }
    }

    public interface IADsUser
    {
    }

    public interface IADsMembers : IEnumerable
    {
    }
}
