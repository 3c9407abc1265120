/*
 * Status values for login and privilege refresh, plus the two platform kinds win32 and uwp.
 */
namespace EasyPay
{
    public enum LoginStatus
    {
        Loading,
        Suc,
        Fail
    }

    public enum PrivilegeStatus
    {
        Refreshing,
        Suc,
        Fail
    }

    public enum Platform
    {
        win32,
        uwp
    }
}
