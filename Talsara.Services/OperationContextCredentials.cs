/*
 * A username and password pair, set in the constructor and passed to and from message headers by
 * OperationContextExtensions.
 */
namespace Talsara.Services
{
    public class OperationContextCredentials
    {
        public OperationContextCredentials(string userName, string password)
        {
            this.UserName = userName;
            this.Password = password;
        }

        public string UserName { get; private set; }

        public string Password { get; private set; }
    }
}
