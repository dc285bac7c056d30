using System;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Collections.Generic;
using Microsoft.VisualBasic;

namespace Common
{
    public class WinGroupsUsers2
    {
        public enum AccountType
        {
            User = 0,
            Group = 1,
            Other = 2
        }

        public class AccountInfo
        {
            private string _firstName = string.Empty;
            private string _lastName = string.Empty;

            public AccountInfo(string firstName, string lastName)
            {
                _firstName = firstName;
                _lastName = lastName;
            }

            public virtual string FirstName
            {
                get { return _firstName; }
                set { _firstName = value; }
            }

            public virtual string LastName
            {
                get { return _lastName; }
                set { _lastName = value; }
            }
        }

        #region Public Methods

        ///////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Parses a login to see if it includes the domain name.
        /// </summary>
        /// <remarks>
        /// To Parse any of the following return: 
        ///     "MyDomain\\MyLogin"
        ///     "MyLogin@MyDomain"
        /// </remarks>
        /// <param name="login">string to check</param>
        /// <param name="domainName">The domain name parsed out of login</param>
        /// <param name="accountName">The account name parsed out of login</param>
        public static void ParseLoginString(string login, ref string domainName, ref string accountName)
        {
            // If there is nothing to parse, fail
            if (string.IsNullOrEmpty(login)) throw new ArgumentNullException("login");

            login = login.Replace("/", @"\");

            if (Strings.InStr(login, @"\") != 0)
            {
                // Format is: Domain\Login
                domainName = Strings.Trim(Strings.Left(login, Strings.InStr(login, @"\") - 1));
                accountName = Strings.Trim(Strings.Right (login, Strings.Len(login) - Strings.InStr(login, @"\")));
            }
            else if (Strings.InStr(login, "@") != 0)
            {
                // Format is: Login@domain
                domainName = Strings.Trim(Strings.Right(login, Strings.Len(login) - Strings.InStr(login, "@")));
                accountName = Strings.Trim(Strings.Left(login, Strings.InStr(login, "@") - 1));
            }
            else
            {
                // No domain in the login....must be local account
                domainName = Environment.GetEnvironmentVariable("USERDOMAIN");
                accountName = login;
            }
        }

        /// <summary>
        /// Returns the login formated as domain\login
        /// </summary>
        /// <remarks>
        ///		If no domain is included with login, 
        ///		the current logged in users domain will be prepended to login.
        /// </remarks>
        /// <param name="login">login to reformat</param>
        /// <returns>login formatted as domain\login</returns>
        public static string GetFullLoginName(string login)
        {
            string domainName = null, loginName = null;
            ParseLoginString(login, ref domainName, ref loginName);
            return domainName + "\\" + loginName;
        }

        ///////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// A simple function to determine if a given login account exists
        /// </summary>
        /// <param name="login">The login to check for validity</param>
        /// <returns>True if login is valid or false otherwise</returns>
        public static bool IsAccountValid(string login)
        {
            try
            {
                GetDirectoryEntry(login).Dispose(); // If this is invalid, it will throw an exception
                return true;
            }
            catch
            {
                // Account not found
            }

            return false;
        }

        /// <summary>
        /// A function to test if a password is valid for the login account
        /// </summary>
        /// <param name="login">Account login to test</param>
        /// <param name="password">Password to test</param>
        /// <returns>True if password is valid or false otherwise</returns>
        public static bool IsPasswordValid(string login, string password)
        {
            PrincipalContext principalContext;

            string domainName = null;
            string accountName = null;

            ParseLoginString(login, ref domainName, ref accountName);

            if (domainName.ToLower() == WinGroupsUsers.GetMyComputerName().ToLower())
            {
                principalContext = new PrincipalContext(ContextType.Machine);
            }
            else
            {
                principalContext = new PrincipalContext(ContextType.Domain, domainName);
            }

            using (principalContext)
            {
                return principalContext.ValidateCredentials(accountName, password);
            }
        }

        /// <summary>
        /// Get the first and last name of an account
        /// </summary>
        /// <param name="login">account login</param>
        /// <returns>the names of the account</returns>
        public static AccountInfo GetAccountInfo(string login)
        {
            using DirectoryEntry de = GetDirectoryEntry(login);
            string firstName = Convert.ToString(de.Properties["givenname"].Value);
            string lastName;

            if (string.IsNullOrEmpty(firstName))
            {
                // No first name, use the account name instead
                string domainName = null;
                string accountName = null;
                ParseLoginString(login, ref domainName, ref accountName);
                firstName = accountName;
            }

            lastName = Convert.ToString(de.Properties["sn"].Value);

            if (string.IsNullOrEmpty(lastName))
            {
                lastName = Convert.ToString(de.Properties["fullname"].Value);
            }

            return new AccountInfo(firstName, lastName);
        }

        /// <summary>
        /// Test if login is a user or group
        /// </summary>
        /// <param name="login">account login to test</param>
        /// <returns>THE AccountType enum as needed</returns>
        public static AccountType GetAccountType(string login)
        {
            using DirectoryEntry de = GetDirectoryEntry(login);
            switch (de.SchemaEntry.Name.ToUpper())
            {
                case "USER":
                    return AccountType.User;
                case "GROUP":
                    return AccountType.Group;
                default:
                    return AccountType.Other;
            }
        }

        /// <summary>
        /// Get the groups of a user, locally or in the domain
        /// </summary>
        /// <param name="login">account login</param>
        /// <returns>a list of groups the user belongs to</returns>
        public static List<string> GetGroupsOfUser(string login)
        {
            string domainName = null;
            string accountName = null;

            ParseLoginString(login, ref domainName, ref accountName);

            if (domainName.ToLower() == WinGroupsUsers.GetMyComputerName().ToLower())
            {
                // We have a local account
                return GetLocalGroupsOfUser(accountName);
            }
            // We have an AD account
            return GetADGroupsOfUser(domainName, accountName);
        }


        ///////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Tries to get the associated NetBiosDomain name if supplied with the DNSDomainName (ie. corp.example.com)
        /// </summary>
        /// <returns>The Net-Bios Domain Name (ie. CORP) or returns the DNS name on failure</returns>
        /// 
        public static string GetNetbiosDomainName(string dnsDomainName)
        {
            string searchPath = string.Empty;
            string searchFilter = string.Empty;
            string netbiosDomain = dnsDomainName;

            try
            {
                using DirectoryEntry rootDse = new DirectoryEntry(string.Format("LDAP://{0}/RootDSE", dnsDomainName));
                string configurationNamingContext = rootDse.Properties["configurationNamingContext"][0].ToString();

                searchPath = "LDAP://cn=Partitions," + configurationNamingContext;
                searchFilter = string.Format("(&(objectcategory=Crossref)(dnsRoot={0})(netBIOSName=*))", EscapeLdapFilterValue(dnsDomainName));

                using DirectoryEntry entry = new DirectoryEntry(searchPath);
                using DirectorySearcher ds = new DirectorySearcher(entry);

                ds.SearchScope = SearchScope.OneLevel;
                ds.Filter = searchFilter;

                SearchResult sr = ds.FindOne();

                if (sr != null)
                {
                    netbiosDomain = sr.Properties["netbiosname"][0].ToString();
                }
            }
            catch (Exception)
            {
                // default to the DNS domain name
                netbiosDomain = dnsDomainName;
            }

            return netbiosDomain;
        }

        /// <summary>
        /// Test if login can be found in AD
        /// </summary>
        /// <param name="domainName">the AD domain name</param>
        /// <param name="accountName">account name</param>
        /// <returns>a DirectoryEntry</returns>
        private static DirectoryEntry GetADDirectoryEntry(string domainName, string accountName)
        {
            using var de = new DirectoryEntry("LDAP://" + domainName);

            //////////////////////////////////////////////////////
            // Checking to see if can connect to the domain.
            var dummy = de.NativeObject;
            //
            //////////////////////////////////////////////////////

            using var ds = new DirectorySearcher(de)
            {
                Filter = "(SAMAccountName=" + EscapeLdapFilterValue(accountName) + ")"
            };
            
            ds.PropertiesToLoad.Add("cn");
            var sr = ds.FindOne();

            if (sr == null)
            {
                throw new Exception("Account '" + accountName + "' not found in domain '" + domainName + "'");
            }

            return new DirectoryEntry(sr.Path);
        }

        /// <summary>
        /// Test if login can be found locally
        /// </summary>
        /// <param name="accountName">account name</param>
        /// <returns>a DirectoryEntry for the account</returns>
        private static DirectoryEntry GetLocalDirectoryEntry(string accountName)
        {
            var de = new DirectoryEntry("WinNT://./" + accountName);

            //////////////////////////////////////////////////////
            // Checking to see if an account exists.
            var dummy = de.NativeObject;
            //
            //////////////////////////////////////////////////////

            return de;
        }

        /// <summary>
        /// Test if login is valid
        /// </summary>
        /// <param name="login">account login</param>
        /// <returns>a DirectoryEntry for login</returns>
        private static DirectoryEntry GetDirectoryEntry(string login)
        {
            string domainName = null;
            string accountName = null;

            ParseLoginString(login, ref domainName, ref accountName);

            if (domainName.ToLower() == WinGroupsUsers.GetMyComputerName().ToLower())
            {
                // Local account
                return GetLocalDirectoryEntry(accountName);
            }
            // AD account
            return GetADDirectoryEntry(domainName, accountName);
        }

        /// <summary>
        /// Get a list of group names that a user belongs to
        /// </summary>
        /// <param name="domainName">user account domain name</param>
        /// <param name="accountName">account login name</param>
        /// <returns>a list of groups</returns>
        private static List<string> GetADGroupsOfUser(string domainName, string accountName)
        {
            using var ds = new DirectorySearcher("LDAP://" + domainName)
            {
                Filter = "(SAMAccountName=" + EscapeLdapFilterValue(accountName) + ")"
            };
            
            ds.PropertiesToLoad.Add("memberOf");
            var results = new List<string>();
            SearchResult result = ds.FindOne();

            if (result != null)
            {
                for (int propertyCounter = 0; propertyCounter <= (result.Properties["memberOf"].Count - 1); propertyCounter++)
                {
                    string groupPath = (string)result.Properties["memberOf"][propertyCounter];

                    // No domain in the login.... get it from where we found the record
                    string groupDomainName = domainName;

                    int eqIndex, commaIndex;
                    eqIndex = groupPath.IndexOf("=", 1);
                    commaIndex = groupPath.IndexOf(",", 1);
                    if (-1 != eqIndex)
                    {
                        results.Add(groupDomainName + "\\" + groupPath.Substring((eqIndex + 1), (commaIndex - eqIndex - 1)));
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Get a list of group names that a user belongs to
        /// </summary>
        /// <param name="accountName">account login name</param>
        /// <returns>a list of groups</returns>
        private static List<string> GetLocalGroupsOfUser(string accountName)
        {
            var userDE = GetLocalDirectoryEntry(accountName);
            dynamic localObjects = userDE.Invoke("groups");

            var results = new List<string>();
            foreach (var localObject in localObjects)
            {
                // Get the COM object and then retrieve the group name from it
                results.Add(WinGroupsUsers.GetMyComputerName() + "\\" + new DirectoryEntry(localObject).Name);
            }

            return results;
        }

        /// <summary>
        /// Escapes the characters that have a meaning in an LDAP search filter
        /// </summary>
        /// <param name="value">value to put into a filter</param>
        /// <returns>the escaped value</returns>
        private static string EscapeLdapFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value)) return value;

            var escaped = new System.Text.StringBuilder();
            foreach (char character in value)
            {
                switch (character)
                {
                    case '\\': escaped.Append(@"\5c"); break;
                    case '*': escaped.Append(@"\2a"); break;
                    case '(': escaped.Append(@"\28"); break;
                    case ')': escaped.Append(@"\29"); break;
                    case '\0': escaped.Append(@"\00"); break;
                    default: escaped.Append(character); break;
                }
            }
            return escaped.ToString();
        }

        #endregion
    }
}
