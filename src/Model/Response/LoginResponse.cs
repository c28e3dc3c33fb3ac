/*
 * Login reply data carrying the token string.
 */
namespace TellaRa.Model.Response
{
    public class LoginResponse
    {
        public string Token { get; set; }
    }
}
