namespace RalreLia.Shared.Project.Account
{
    /// <summary>
    /// The bearer token handed out at login. CreatedAt is the server's clock at issue time, in the
    /// universal date format, and is used to work out the offset between server and client.
    /// </summary>
    public class LoginToken
    {
        public string Token { get; set; }
        public string CreatedAt { get; set; }
    }
}
