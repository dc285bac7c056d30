/*
 * Runs the Windows account helpers on a machine that no Windows directory serves. The tests expect
 * machine and user names from the environment, directory lookups that throw, login strings parsed
 * into domain and account, and validity checks that answer false. LOGONSERVER and USERDOMAIN are
 * set through process-wide environment variables, so the tests rely on the order they set them in.
 */
using System;
using System.Reflection;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// WinGroupsUsers and WinGroupsUsers2 where no Windows directory answers.
    /// </summary>
    public class AccountTests
    {
        /// <summary>
        /// Computed once, when the test class is first used.
        /// </summary>
        private static readonly string Computer = WinGroupsUsers.GetMyComputerName();

        [Fact]
        public void NamesOfThisMachine()
        {
            // Clears the cached static server name so GetLogOnServerName works it out again. With
            // LOGONSERVER removed, the expected answer is the computer name.
            typeof(WinGroupsUsers).GetField("_logOnServerName", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Environment.SetEnvironmentVariable("LOGONSERVER", null);
            Assert.Equal(Computer, WinGroupsUsers.GetLogOnServerName());
            // With the variable set to "\\" plus the computer name, the expected answer is still
            // the bare name, without the backslashes.
            Environment.SetEnvironmentVariable("LOGONSERVER", @"\\" + Computer);
            Assert.Equal(Environment.MachineName, Computer);
            Assert.Equal(Environment.UserName, WinGroupsUsers.GetMyUserName());
            Assert.Equal(Computer, WinGroupsUsers.GetLogOnServerName());
        }

        [Fact]
        public void DirectoryListsFailInsteadOfAnsweringWrongly()
        {
            Environment.SetEnvironmentVariable("LOGONSERVER", @"\\" + Computer);
            // The group and user lists are expected to throw with this exact message rather than
            // return an empty list.
            Assert.Equal("Unable to access logon server", Assert.ThrowsAny<Exception>(() => WinGroupsUsers.GetAllGroups()).Message);
            Assert.Equal("Unable to access logon server", Assert.ThrowsAny<Exception>(() => WinGroupsUsers.GetAllUsers()).Message);
            Assert.ThrowsAny<Exception>(() => WinGroupsUsers.GetAllGroupsOfUser("nobody"));
            Assert.ThrowsAny<Exception>(() => WinGroupsUsers.GetAllGroupsOfUser("nobody"));
            Assert.ThrowsAny<Exception>(() => WinGroupsUsers2.GetAccountType(Computer + @"\nobody"));
            Assert.ThrowsAny<Exception>(() => WinGroupsUsers2.GetGroupsOfUser(Computer + @"\nobody"));
        }

        /// <summary>
        /// Backslash and slash put the domain first, an @ puts it after the account, and a bare
        /// name takes USERDOMAIN. GetFullLoginName always gives domain\account.
        /// </summary>
        [Theory]
        [InlineData(@"CORP\jdoe", "CORP", "jdoe")]
        [InlineData("CORP/jdoe", "CORP", "jdoe")]
        [InlineData("jdoe@corp.example", "corp.example", "jdoe")]
        [InlineData("jdoe", "HOMEDOMAIN", "jdoe")]
        public void LoginsAreParsed(string login, string domain, string account)
        {
            Environment.SetEnvironmentVariable("USERDOMAIN", "HOMEDOMAIN");
            string parsedDomain = null, parsedAccount = null;
            WinGroupsUsers2.ParseLoginString(login, ref parsedDomain, ref parsedAccount);
            Assert.Equal(new[] { domain, account }, new[] { parsedDomain, parsedAccount });
            Assert.Equal(domain + @"\" + account, WinGroupsUsers2.GetFullLoginName(login));
        }

        [Fact]
        public void AccountChecksRefuseWhatNoDirectoryConfirms()
        {
            // An empty login is expected to throw ArgumentNullException, not ArgumentException.
            Assert.Throws<ArgumentNullException>(() => WinGroupsUsers2.GetFullLoginName(""));
            Assert.False(WinGroupsUsers2.IsAccountValid(Computer + @"\nobody"));
            Assert.False(WinGroupsUsers2.IsPasswordValid(Computer + @"\nobody", "secret"));
            Assert.False(WinGroupsUsers2.IsPasswordValid(@"CORP\jdoe", "secret"));
            // With no directory to ask, the name is expected back unchanged.
            Assert.Equal("localhost", WinGroupsUsers2.GetNetbiosDomainName("localhost"));
        }
    }
}
