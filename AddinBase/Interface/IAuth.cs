/*
 * Contract for checking, starting and ending a session and fetching its token.
 */
namespace AddinBase.Interface
{
    public interface IAuth
    {
        bool IsLogin();
        void Login();
        void Logout();
        string GetToken();
    }
}
