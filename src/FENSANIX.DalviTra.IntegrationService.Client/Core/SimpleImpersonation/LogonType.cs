namespace FENSANIX.DalviTra.IntegrationService.Client.Core.SimpleImpersonation {
    /// <summary>
    /// Provides information about the type of logon event
    /// </summary>
    public enum LogonType {
        /// <summary>
        /// This logon type is intended for users who will be interactively 
        /// using the computer.
        /// </summary>
        Interactive = 2,

        /// <summary>
        /// This logon type is intended for high performance servers to 
        /// authenticate plaintext passwords. It uses 
        /// a clear text password authentication package. 
        /// User name and password are passed to the server and not cached.
        /// </summary>
        Network = 3,

        /// <summary>
        /// This is intended for batch servers, where processes may be executing 
        /// on behalf of a user without their direct intervention 
        /// (i.e. a remote shell). The specified user must right to logon as batch.
        /// </summary>
        Batch = 4,

        /// <summary>
        /// Indicates a service-type logon. The specified user must have the service 
        /// right.
        /// </summary>
        Service = 5,

        /// <summary>
        /// This type of logon is for GINA DLLs that log on users who will be 
        /// interactively using the computer. 
        /// This logon can generate a similar network logon type to NetworkClear, 
        /// because the GINA DLL may use
        /// LogonUser, specifying MSV1_0 in the AuthenticationPackage member of 
        /// the PMSV1_0_INTERACTIVE_LOGON 
        /// structure pointed to by pAuthenticationInformation.
        /// The logon session created by Winlogon can generate a similar interactive
        /// logon type
        /// </summary>
        Unlock = 7,

        /// <summary>
        /// This is the same as Network except that it allows authentication of 
        /// clear text password,
        /// which can pose a security risk. User name and password are passed to 
        /// the server and not cached.
        /// </summary>
        NetworkCleartext = 8,

        /// <summary>
        /// This parameter should be used when cloning the current user. 
        /// A new logon session is created with the same LUID, and the current token 
        /// is duplicated.
        /// </summary>
        NewCredentials = 9,
    }
}
