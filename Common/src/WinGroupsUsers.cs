using System;
using System.DirectoryServices;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;
using System.Collections;
using Microsoft.VisualBasic.CompilerServices;

namespace Common
{



    public partial class WinGroupsUsers
    {
        private static ArrayList static_GetAllGroupsOfUser_groups;
        private static string static_GetAllGroupsOfUser_lastUserName;
        private static string static_GetLogOnServerName_logonServerName;
        private static string static_GetMyDomainName_domainName;
        private static string static_GetMyComputerName_computerName;
        private static string static_GetMyUserName_userName;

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
                serverName = GetLogOnServerName() + (GetLogOnServerName().ToLower() != GetMyComputerName().ToLower() ? "." + GetMyDomainName() : "").ToString();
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
                serverName = GetLogOnServerName() + (GetLogOnServerName().ToLower() != GetMyComputerName().ToLower() ? "." + GetMyDomainName() : "").ToString();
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
            lock (static_GetAllGroupsOfUser_groups_Init)
            {
                try
                {
                    if (InitStaticVariableHelper(static_GetAllGroupsOfUser_groups_Init))
                    {
                        static_GetAllGroupsOfUser_groups = null;
                    }
                }
                finally
                {
                    static_GetAllGroupsOfUser_groups_Init.State = 1;
                }
            }

            lock (static_GetAllGroupsOfUser_lastUserName_Init)
            {
                try
                {
                    if (InitStaticVariableHelper(static_GetAllGroupsOfUser_lastUserName_Init))
                    {
                        static_GetAllGroupsOfUser_lastUserName = null;
                    }
                }
                finally
                {
                    static_GetAllGroupsOfUser_lastUserName_Init.State = 1;
                }
            }

            // If the user name or logon server supplied has changed then reload the groups
            var cacheKey = logOnServerName + "\\" + userName;
            if (static_GetAllGroupsOfUser_lastUserName != cacheKey)
            {

                static_GetAllGroupsOfUser_lastUserName = null;

                // Create a local ArrayList
                static_GetAllGroupsOfUser_groups = new ArrayList();

                string serverName;

                if (!string.IsNullOrEmpty(logOnServerName))
                {
                    serverName = logOnServerName;
                }
                else
                {
                    serverName = GetLogOnServerName() + (GetLogOnServerName().ToLower() != GetMyComputerName().ToLower() ? "." + GetMyDomainName() : "").ToString();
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
                            static_GetAllGroupsOfUser_groups.Add(((ActiveDs.IADsGroup)group).Name);
                        }
                    }
                    // Kept only once the groups are read, so a failed lookup is tried again
                    static_GetAllGroupsOfUser_lastUserName = cacheKey;
                }
            }

            return static_GetAllGroupsOfUser_groups;
        }

        /// <summary>
        /// Get the hostname of the current logonserver
        /// </summary>
        public static string GetLogOnServerName()
        {
            lock (static_GetLogOnServerName_logonServerName_Init)
            {
                try
                {
                    if (InitStaticVariableHelper(static_GetLogOnServerName_logonServerName_Init))
                    {
                        static_GetLogOnServerName_logonServerName = null;
                    }
                }
                finally
                {
                    static_GetLogOnServerName_logonServerName_Init.State = 1;
                }
            }

            if (string.IsNullOrEmpty(static_GetLogOnServerName_logonServerName))
            {
                static_GetLogOnServerName_logonServerName = Environment.GetEnvironmentVariable("LOGONSERVER")?.Replace(@"\\", null) ?? GetMyComputerName();
            }

            return static_GetLogOnServerName_logonServerName;
        }

        private static string GetMachineNetBiosDomain()
        {
            string result;
            System.IntPtr pWkstaInfo = new System.IntPtr();
            int ret = NetWkstaGetInfo(null, 100, out pWkstaInfo);

            if (ret != 0)
            {
                result = WinGroupsUsers.GetMyComputerName().ToLower();
            }
            else
            {
                // Marshal the returned information to a structure

                WKSTA_INFO_100 wksta_info = (WKSTA_INFO_100)Marshal.PtrToStructure(pWkstaInfo, typeof(WKSTA_INFO_100));

                result = wksta_info.wki100_langroup;

                NetApiBufferFree(pWkstaInfo);
            }

            return result;
        }

        /// <summary>
        /// Get the NetBIOS name of the domain of the current machine
        /// </summary>
        public static string GetMyDomainName()
        {
            lock (static_GetMyDomainName_domainName_Init)
            {
                try
                {
                    if (InitStaticVariableHelper(static_GetMyDomainName_domainName_Init))
                    {
                        static_GetMyDomainName_domainName = null;
                    }
                }
                finally
                {
                    static_GetMyDomainName_domainName_Init.State = 1;
                }
            }

            if (string.IsNullOrEmpty(static_GetMyDomainName_domainName))
            {
                static_GetMyDomainName_domainName = GetMachineNetBiosDomain();
            }

            return static_GetMyDomainName_domainName;
        }

        /// <summary>
        /// Get the name of the computer that we are currently using
        /// </summary>
        public static string GetMyComputerName()
        {
            lock (static_GetMyComputerName_computerName_Init)
            {
                try
                {
                    if (InitStaticVariableHelper(static_GetMyComputerName_computerName_Init))
                    {
                        static_GetMyComputerName_computerName = null;
                    }
                }
                finally
                {
                    static_GetMyComputerName_computerName_Init.State = 1;
                }
            }

            if (string.IsNullOrEmpty(static_GetMyComputerName_computerName))
            {
                static_GetMyComputerName_computerName = Environment.MachineName;
            }

            return static_GetMyComputerName_computerName;
        }

        /// <summary>
        /// Get the name of the user that we are currently logged in as
        /// </summary>
        public static string GetMyUserName()
        {
            lock (static_GetMyUserName_userName_Init)
            {
                try
                {
                    if (InitStaticVariableHelper(static_GetMyUserName_userName_Init))
                    {
                        static_GetMyUserName_userName = null;
                    }
                }
                finally
                {
                    static_GetMyUserName_userName_Init.State = 1;
                }
            }

            if (string.IsNullOrEmpty(static_GetMyUserName_userName))
            {
                static_GetMyUserName_userName = Environment.UserName;
            }

            return static_GetMyUserName_userName;
        }

        #endregion

        private static bool InitStaticVariableHelper(StaticLocalInitFlag flag)
        {
            if (flag.State == 0)
            {
                flag.State = 2;
                return true;
            }
            else if (flag.State == 2)
            {
                throw new IncompleteInitialization();
            }
            else
            {
                return false;
            }
        }

        private static readonly StaticLocalInitFlag static_GetAllGroupsOfUser_groups_Init = new StaticLocalInitFlag();
        private static readonly StaticLocalInitFlag static_GetAllGroupsOfUser_lastUserName_Init = new StaticLocalInitFlag();
        private static readonly StaticLocalInitFlag static_GetLogOnServerName_logonServerName_Init = new StaticLocalInitFlag();
        private static readonly StaticLocalInitFlag static_GetMyDomainName_domainName_Init = new StaticLocalInitFlag();
        private static readonly StaticLocalInitFlag static_GetMyComputerName_computerName_Init = new StaticLocalInitFlag();
        private static readonly StaticLocalInitFlag static_GetMyUserName_userName_Init = new StaticLocalInitFlag();
    }
}
