using System;
using System.DirectoryServices;
using System.Runtime.InteropServices;
using System.Collections;

namespace Common
{



    public partial class WinGroupsUsers
    {
        private static ArrayList _groupsOfUser;
        private static string _groupsOfUserKey;
        private static string _logOnServerName;
        private static string _domainName;
        private static string _computerName;
        private static string _userName;

        #region DLL imports for NetWkstaGetInfo function

        //var declarations for API function NetWkstaGetInfo
        [DllImport("netapi32.dll", CharSet = CharSet.Auto)]
        private static extern int NetWkstaGetInfo(string server, int level, out System.IntPtr info);

        [DllImport("netapi32.dll")]
        private static extern int NetApiBufferFree(System.IntPtr pBuf);

        // var declarations for NetWkstaGetInfo structure
        // Microsoft datatype: http://www.pinvoke.net/default.aspx/netapi32/wkstaGetInfo_WStructure.html
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private class WKSTA_INFO_100
        {
            public int wki100_platform_id;
            [MarshalAs(UnmanagedType.LPWStr)] public string wki100_computername;
            [MarshalAs(UnmanagedType.LPWStr)] public string wki100_langroup;
            public int wki100_ver_major;
            public int wki100_ver_minor;
        }

        #endregion

        #region Constructors

        private WinGroupsUsers()
        {
        }

        #endregion
         
        #region Public Functions

        /// <summary>
        /// Get all groups on the current machines logon server
        /// </summary>
        public static ArrayList GetAllGroups()
        {
            return GetAllGroups(null);
        }

        /// <summary>
        /// Get all groups on the specified server
        /// </summary>
        /// <param name="logOnServerName">the name of the logon server</param>
        public static ArrayList GetAllGroups(string logOnServerName)
        {
            string serverName = null;

            if (!string.IsNullOrEmpty(logOnServerName))
            {
                serverName = logOnServerName;
            }
            else
            {
                serverName = GetLogOnServerName() + (GetLogOnServerName().ToLower() != GetMyComputerName().ToLower() ? "." + GetMyDomainName() : "");
            }

            if (serverName.ToLower() == GetMyComputerName().ToLower())
            {
                // Is is better to use a dot ('.') to describe the local machine
                serverName = ".";
            }

            DirectoryEntry machineDE = null;

            // Temp catch to suppress annoying "the server is not operational" error
            try
            {
                machineDE = new DirectoryEntry("WinNT://" + serverName);
                // Binding reaches the server, so an unreachable one fails here
                var dummy = machineDE.NativeObject;
            }
            catch (Exception)
            {
                machineDE = null;
            }

            if (machineDE == null && string.IsNullOrEmpty(logOnServerName) && serverName != ".")
            {
                serverName = GetLogOnServerName();
                // Temp catch to suppress annoying "the server is not operational" error
                try
                {
                    machineDE = new DirectoryEntry("WinNT://" + serverName);
                    // Binding reaches the server, so an unreachable one fails here
                    var dummy = machineDE.NativeObject;
                }
                catch (Exception)
                {
                    machineDE = null;
                }
            }


            if (machineDE == null)
            {
                throw new Exception("Unable to access logon server");
            }

            var groups = new ArrayList();

            foreach (DirectoryEntry childDE in machineDE.Children)
            {
                if (childDE.NativeObject is ActiveDs.IADsGroup)
                {
                    groups.Add(childDE.Name);
                }
                childDE.Dispose();
            }
            machineDE.Dispose();

            return groups;
        }

        /// <summary>
        /// Get all users on the current machines logon server
        /// </summary>
        public static ArrayList GetAllUsers()
        {
            return GetAllUsers(null);
        }

        /// <summary>
        /// Get all users on the specified server
        /// </summary>
        /// <param name="logOnServerName">the name of the logon server</param>
        public static ArrayList GetAllUsers(string logOnServerName)
        {
            string serverName = null;

            if (!string.IsNullOrEmpty(logOnServerName))
            {
                serverName = logOnServerName;
            }
            else
            {
                serverName = GetLogOnServerName() + (GetLogOnServerName().ToLower() != GetMyComputerName().ToLower() ? "." + GetMyDomainName() : "");
            }

            if (serverName.ToLower() == GetMyComputerName().ToLower())
            {
                // Is is better to use a dot ('.') to describe the local machine
                serverName = ".";
            }

            DirectoryEntry machineDE = null;

            try
            {
                machineDE = new DirectoryEntry("WinNT://" + serverName);
                // Binding reaches the server, so an unreachable one fails here
                var dummy = machineDE.NativeObject;
            }
            catch (Exception)
            {
                machineDE = null;
            }

            if (machineDE == null && string.IsNullOrEmpty(logOnServerName) && serverName != ".")
            {
                serverName = GetLogOnServerName();
                try
                {
                    machineDE = new DirectoryEntry("WinNT://" + serverName);
                    // Binding reaches the server, so an unreachable one fails here
                    var dummy = machineDE.NativeObject;
                }
                catch (Exception)
                {
                    machineDE = null;
                }
            }


            if (machineDE == null)
            {
                throw new Exception("Unable to access logon server");
            }

            var users = new ArrayList();

            foreach (DirectoryEntry childDE in machineDE.Children)
            {
                if (childDE.NativeObject is ActiveDs.IADsUser)
                {
                    users.Add(childDE.Name);
                }
                childDE.Dispose();
            }
            machineDE.Dispose();

            return users;
        }

        /// <summary>
        /// gets a list of groups for given UserName
        /// </summary>
        /// <param name="userName">the name of the user account</param>
        public static ArrayList GetAllGroupsOfUser(string userName)
        {
            return GetAllGroupsOfUser(userName, null);
        }

        /// <summary>
        /// gets a list of groups for given UserName
        /// </summary>
        /// <param name="userName">the name of the user account</param>
        /// <param name="logOnServerName">the name of the logon server</param>
        /// 
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static ArrayList GetAllGroupsOfUser(string userName, string logOnServerName)
        {
            // If the user name or logon server supplied has changed then reload the groups
            var cacheKey = logOnServerName + "\\" + userName;
            if (_groupsOfUserKey != cacheKey)
            {

                _groupsOfUserKey = null;

                // Create a local ArrayList
                _groupsOfUser = new ArrayList();

                string serverName;

                if (!string.IsNullOrEmpty(logOnServerName))
                {
                    serverName = logOnServerName;
                }
                else
                {
                    serverName = GetLogOnServerName() + (GetLogOnServerName().ToLower() != GetMyComputerName().ToLower() ? "." + GetMyDomainName() : "");
                }

                if (serverName.ToLower() == GetMyComputerName().ToLower())
                {
                    // Is is better to use a dot ('.') to describe the local machine
                    serverName = ".";
                }

                DirectoryEntry userDE = null;
                // Temp catch to suppress annoying "the server is not operational" error
                try
                {
                    userDE = new DirectoryEntry("WinNT://" + serverName + "/" + userName + ", user");
                    // Binding reaches the server, so an unreachable one fails here
                    var dummy = userDE.NativeObject;
                }
                catch (Exception)
                {
                    // Only where the short name is tried below; else reading the groups reports the failure
                    if (string.IsNullOrEmpty(logOnServerName) && serverName != ".") userDE = null;
                }

                if (userDE == null && string.IsNullOrEmpty(logOnServerName) && serverName != ".")
                {
                    serverName = GetLogOnServerName();
                    // Temp catch to suppress annoying "the server is not operational" error
                    try
                    {
                        userDE = new DirectoryEntry("WinNT://" + serverName + "/" + userName + ", user");
                    }
                    catch (Exception)
                    {
                        // Dont need to do anything here
                    }
                }


                if (userDE != null)
                {
                    using (userDE)
                    {
                        foreach (object group in (ActiveDs.IADsMembers)userDE.Invoke("groups"))
                        {
                            _groupsOfUser.Add(((ActiveDs.IADsGroup)group).Name);
                        }
                    }
                    // Kept only once the groups are read, so a failed lookup is tried again
                    _groupsOfUserKey = cacheKey;
                }
            }

            return _groupsOfUser;
        }

        /// <summary>
        /// Get the hostname of the current logonserver
        /// </summary>
        public static string GetLogOnServerName()
        {
            if (string.IsNullOrEmpty(_logOnServerName))
            {
                _logOnServerName = Environment.GetEnvironmentVariable("LOGONSERVER")?.Replace(@"\\", null) ?? GetMyComputerName();
            }

            return _logOnServerName;
        }

        private static string GetMachineNetBiosDomain()
        {
            string result;
            int ret = NetWkstaGetInfo(null, 100, out System.IntPtr pWkstaInfo);

            if (ret != 0)
            {
                result = GetMyComputerName().ToLower();
            }
            else
            {
                // Marshal the returned information to a structure

                WKSTA_INFO_100 wkstaInfo = (WKSTA_INFO_100)Marshal.PtrToStructure(pWkstaInfo, typeof(WKSTA_INFO_100));

                result = wkstaInfo.wki100_langroup;

                NetApiBufferFree(pWkstaInfo);
            }

            return result;
        }

        /// <summary>
        /// Get the NetBIOS name of the domain of the current machine
        /// </summary>
        public static string GetMyDomainName()
        {
            if (string.IsNullOrEmpty(_domainName))
            {
                _domainName = GetMachineNetBiosDomain();
            }

            return _domainName;
        }

        /// <summary>
        /// Get the name of the computer that we are currently using
        /// </summary>
        public static string GetMyComputerName()
        {
            if (string.IsNullOrEmpty(_computerName))
            {
                _computerName = Environment.MachineName;
            }

            return _computerName;
        }

        /// <summary>
        /// Get the name of the user that we are currently logged in as
        /// </summary>
        public static string GetMyUserName()
        {
            if (string.IsNullOrEmpty(_userName))
            {
                _userName = Environment.UserName;
            }

            return _userName;
        }

        #endregion
    }
}
