/*
 * Reports whether the current Windows user is in the built-in Administrators role, returning false
 * rather than throwing when the identity can't be read or checked.
 */
using System;
using System.Security.Principal;

namespace Talsara.Security
{
    public static class UserHelper
    {
        public static bool IsUserAdministrator()
        {
            bool isAdmin = false;
            try
            {
                WindowsIdentity userIdentity = WindowsIdentity.GetCurrent();
                if (userIdentity != null)
                {
                    WindowsPrincipal windowsPrincipal = new WindowsPrincipal(userIdentity);
                    isAdmin = windowsPrincipal.IsInRole(WindowsBuiltInRole.Administrator);
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Every exception yields false, so callers can't tell a failed check from a user
                // who is not an administrator.
                isAdmin = false;
            }
            catch (Exception)
            {
                isAdmin = false;
            }

            return isAdmin;
        }
    }
}
